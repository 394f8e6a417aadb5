namespace Quanotra.Pain.Generator.Tools
{
    using System;
    using System.Reflection;
    using System.Xml.Linq;
    using System.Xml.Schema;

    public static class Tools
    {
        public static bool IsMono()
        {
            return Type.GetType("Mono.Runtime") != null;
        }

        /// <summary>
        /// Follows the names down from the element; a name with no such child is skipped, so
        /// (Rsn, Cd, Prtry) reads Rsn/Cd or Rsn/Prtry. Null when no name was found.
        /// </summary>
        public static string ExtractValue(XElement element, params XName[] names)
        {
            XElement current = element;
            foreach (XName name in names)
            {
                current = current?.Element(name) ?? current;
            }
            return current == element ? null : current.Value;
        }

        /// <summary>
        /// Validates the document against the schema embedded under the given resource name and
        /// throws XmlSchemaValidationException on the first error.
        /// </summary>
        internal static void Validate(XDocument document, XName rootName, string schemaResource)
        {
            if (document.Root == null || document.Root.Name != rootName)
            {
                throw new XmlSchemaValidationException("The document root is not " + rootName);
            }
            var schemas = new XmlSchemaSet();
            using (var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(schemaResource))
            {
                schemas.Add(XmlSchema.Read(stream, null));
            }
            document.Validate(schemas, null);
        }
    }
}
