/*
 * Builds one compiled schema set from resources embedded in an assembly and validates XmlDocument
 * or XDocument instances against it. Validation throws at the first schema error.
 */
using System.Collections.Generic;
using System.Reflection;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;

namespace Quanotra.Common.Support
{
	/// <summary>
	/// A schema set read from resources embedded in an assembly.
	/// </summary>
	public sealed class XmlValidator
	{
		private XmlValidator(XmlSchemaSet schemaSet)
		{
			this.SchemaSet = schemaSet;
		}

		public XmlSchemaSet SchemaSet
		{
			get;
		}

		public static XmlValidator Create(Assembly assembly, IEnumerable<string> resourceIds)
		{
			// With a null resolver, includes and imports are not fetched, so every schema they
			// reference must be in the resource list.
			var schemaSet = new XmlSchemaSet { XmlResolver = null };
			foreach (var resourceId in resourceIds)
			{
				using (var stream = assembly.GetManifestResourceStream (resourceId))
				{
					schemaSet.Add (XmlSchema.Read (stream, null));
				}
			}
			// Compiling here resolves references between the schemas once, so a broken set fails
			// at creation rather than at the first validation.
			schemaSet.Compile ();
			return new XmlValidator (schemaSet);
		}

		/// <summary>
		/// Throws XmlSchemaValidationException at the first schema error; warnings pass.
		/// </summary>
		public void Validate(XmlDocument document)
		{
			// An XmlDocument validates against its own Schemas property, so the set is assigned
			// first, replacing any set the document held.
			document.Schemas = this.SchemaSet;
			document.Validate (XmlValidator.ThrowOnError);
		}

		public void Validate(XDocument document)
		{
			document.Validate (this.SchemaSet, XmlValidator.ThrowOnError);
		}

		/// <summary>
		/// Warnings fall through without effect; only Error severity rethrows the exception carried
		/// by the event.
		/// </summary>
		private static void ThrowOnError(object sender, ValidationEventArgs e)
		{
			if (e.Severity == XmlSeverityType.Error)
			{
				throw e.Exception;
			}
		}
	}
}
