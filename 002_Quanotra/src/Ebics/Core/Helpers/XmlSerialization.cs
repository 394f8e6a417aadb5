using System.Text;
using System.Xml;

namespace Quanotra.Ebics.Core.Helpers
{
    /// <summary>
    /// Writer settings shared by every serialized EBICS message: UTF-8 without BOM, indented.
    /// </summary>
    public static class XmlSerialization
    {
        public static XmlWriterSettings WriterSettings => new XmlWriterSettings
        {
            Encoding = new UTF8Encoding(false),
            Indent = true,
        };
    }
}
