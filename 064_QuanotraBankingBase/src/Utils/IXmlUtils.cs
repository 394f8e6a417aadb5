using System.Xml.Linq;

namespace Quanotra.Banking.Base.Utils
{
    public interface IXmlUtils
    {
        string MakeUtf8String(XDocument document);

        /// <summary>
        /// Throws when the document does not match the XSD schema text for the target namespace.
        /// </summary>
        void Validate(XDocument document, string schema, string targetNamespace);
    }
}
