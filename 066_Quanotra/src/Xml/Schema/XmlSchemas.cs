/*
 * Parses XSD strings into schemas and compiles them together into one XmlSchemaSet.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Schema;



namespace Quanotra.Xml.Schema
{
	public static class XmlSchemas
	{
		public static XmlSchemaSet CreateSchemaSet(params string[] xsdContents)
		{
			return XmlSchemas.CreateSchemaSet (xsdContents.AsEnumerable ());
		}
		
		public static XmlSchemaSet CreateSchemaSet(IEnumerable<string> xsdContents)
		{
			// With no resolver, external includes and imports are not fetched.
			var set = new XmlSchemaSet { XmlResolver = null };

			xsdContents.Do (x => set.Add (XmlSchemas.CreateSchema (x)));

			set.Compile ();

			return set;
		}

		public static XmlSchema CreateSchema(string xsdContent)
		{
			using (var reader = new StringReader (xsdContent))
			{
				// A null handler makes Read throw on malformed schemas.
				return XmlSchema.Read (reader, null);
			}
		}
	}
}
