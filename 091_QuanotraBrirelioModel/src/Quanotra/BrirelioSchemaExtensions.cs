/*
 * Validates an XDocument or XmlDocument against the cached compiled schema set for the given
 * version and returns what the schema-based overload returns.
 */
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;

namespace Quanotra
{
	public static class BrirelioSchemaExtensions
	{
		public static XDocument Validate(this XDocument source, Brirelio.BrirelioVersion version)
		{
			return source.ValidateEx(Brirelio.Model.BrirelioSchema.Get(version));
		}

		public static XmlDocument Validate(this XmlDocument source, Brirelio.BrirelioVersion version)
		{
			return source.Validate(Brirelio.Model.BrirelioSchema.Get(version));
		}
	}
}
