using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;

namespace Quanotra
{
	/// <summary>
	/// Validates XML documents of the salary declaration model against a schema set.
	/// </summary>
	public static class XExtensions
	{
		/// <summary>
		/// Without a handler, the first validation error throws XmlSchemaValidationException.
		/// </summary>
		public static XDocument ValidateEx(this XDocument source, XmlSchemaSet schemas, ValidationEventHandler handler = null)
		{
			source.Validate (schemas, handler);
			return source;
		}

		public static XmlDocument Validate(this XmlDocument source, XmlSchemaSet schemas)
		{
			source.Schemas = schemas;
			source.Validate (null);
			return source;
		}
	}
}
