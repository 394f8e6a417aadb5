using System.IO;
using System.Linq;
using System.Security.Cryptography.Xml;
using System.Xml;
using Org.BouncyCastle.Security;

namespace Quanotra.Ebics.Core.Helpers
{
    /// <summary>
    /// Random source, nonces and the canonical form of the elements an EBICS signature covers.
    /// </summary>
    public static class Utils
    {
        public static readonly SecureRandom SecureRandom = new SecureRandom();

        /// <summary>
        /// 16 random bytes; also used as the AES key of an upload.
        /// </summary>
        public static byte[] GenerateNonce()
        {
            var nonce = new byte[16];
            SecureRandom.NextBytes(nonce);
            return nonce;
        }

        /// <summary>
        /// Inclusive C14N of every element marked authenticate="true", in document order, joined.
        /// </summary>
        public static byte[] Canonize(byte[] input)
        {
            var document = Load(input);
            var output = new MemoryStream();
            foreach (XmlNode node in document.SelectNodes("//*[@authenticate='true']"))
            {
                Canonize(node, output);
            }
            return output.ToArray();
        }

        /// <summary>
        /// Inclusive C14N of the first ds:SignedInfo element of the document.
        /// </summary>
        public static byte[] CanonizeSignedInfo(byte[] input)
        {
            var document = Load(input);
            var node = document.GetElementsByTagName("SignedInfo", "http://www.w3.org/2000/09/xmldsig#").Cast<XmlNode>().First();
            var output = new MemoryStream();
            Canonize(node, output);
            return output.ToArray();
        }

        private static XmlDocument Load(byte[] input)
        {
            var document = new XmlDocument { PreserveWhitespace = false };
            document.Load(new MemoryStream(input));
            return document;
        }

        private static void Canonize(XmlNode node, Stream output)
        {
            var single = new XmlDocument();
            single.AppendChild(single.ImportNode(node, true));
            var transform = new XmlDsigC14NTransform();
            transform.LoadInput(single);
            ((Stream)transform.GetOutput(typeof(Stream))).CopyTo(output);
        }
    }
}
