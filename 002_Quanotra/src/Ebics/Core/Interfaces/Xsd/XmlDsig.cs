/*
 * Classes that XmlSerializer maps to XML-Signature elements; each carries the DSig namespace from
 * Ns, and its public fields become child elements or attributes in declaration order.
 */
using System.Xml.Serialization;

namespace Quanotra.Ebics.Core.Interfaces.Xsd
{
    // W3C XML-Signature (http://www.w3.org/2000/09/xmldsig#) types used by EBICS H003 and H004
    // messages: only the members the clients use, with the standard's element names.

    [XmlType(Namespace = Ns.DSig)]
    public class SignatureType
    {
        public SignedInfoType SignedInfo;
        public SignatureValueType SignatureValue;
    }

    [XmlType(Namespace = Ns.DSig)]
    public class SignedInfoType
    {
        public CanonicalizationMethodType CanonicalizationMethod;
        public SignatureMethodType SignatureMethod;
        /// <summary>
        /// Without a wrapper, each array entry becomes a repeated Reference element directly under
        /// SignedInfo.
        /// </summary>
        [XmlElement("Reference")]
        public ReferenceType[] Reference;
    }

    [XmlType(Namespace = Ns.DSig)]
    public class CanonicalizationMethodType
    {
        [XmlAttribute(DataType = "anyURI")]
        public string Algorithm;
    }

    [XmlType(Namespace = Ns.DSig)]
    public class SignatureMethodType
    {
        [XmlAttribute(DataType = "anyURI")]
        public string Algorithm;
    }

    [XmlType(Namespace = Ns.DSig)]
    public class DigestMethodType
    {
        [XmlAttribute(DataType = "anyURI")]
        public string Algorithm;
    }

    [XmlType(Namespace = Ns.DSig)]
    public class TransformType
    {
        [XmlAttribute(DataType = "anyURI")]
        public string Algorithm;
    }

    [XmlType(Namespace = Ns.DSig)]
    public class TransformsType
    {
        /// <summary>
        /// Same pattern: Transform elements repeat directly inside Transforms.
        /// </summary>
        [XmlElement("Transform")]
        public TransformType[] Transform;
    }

    [XmlType(Namespace = Ns.DSig)]
    public class ReferenceType
    {
        /// <summary>
        /// XmlArrayItem gives a Transforms wrapper element holding one Transform child per entry.
        /// </summary>
        [XmlArrayItem("Transform", IsNullable = false)]
        public TransformType[] Transforms;
        public DigestMethodType DigestMethod;
        [XmlElement(DataType = "base64Binary")]
        public byte[] DigestValue;
        [XmlAttribute(DataType = "anyURI")]
        public string URI;
    }

    [XmlType(Namespace = Ns.DSig)]
    public class SignatureValueType
    {
        /// <summary>
        /// XmlText writes the base64 value as the element's own text, not as a child element.
        /// </summary>
        [XmlText(DataType = "base64Binary")]
        public byte[] Value;
    }

    [XmlType(Namespace = Ns.DSig)]
    public class RSAKeyValueType
    {
        [XmlElement(DataType = "base64Binary")]
        public byte[] Modulus;
        [XmlElement(DataType = "base64Binary")]
        public byte[] Exponent;
    }

    /// <summary>
    /// Subject name and certificate, kept as parallel arrays (name at each index, DER bytes at
    /// the same index).
    /// </summary>
    [XmlType(Namespace = Ns.DSig)]
    public class X509DataType
    {
        /// <summary>
        /// Each name is written as its own X509SubjectName element.
        /// </summary>
        [XmlElement("X509SubjectName")]
        public string[] ItemsElementName;
        /// <summary>
        /// The only declared item type is byte[], so each entry is written as a base64
        /// X509Certificate element, and entries of other types cannot be serialized.
        /// </summary>
        [XmlElement("X509Certificate", typeof(byte[]), DataType = "base64Binary")]
        public object[] Items;
    }

    /// <summary>
    /// Namespaces of the EBICS documents.
    /// </summary>
    public static class Ns
    {
        /// <summary>
        /// Every XmlType above takes its namespace from here, so changing a value moves all those
        /// types.
        /// </summary>
        public const string DSig = "http://www.w3.org/2000/09/xmldsig#";
        public const string S001 = "http://www.ebics.org/S001";
        /// <summary>
        /// H003 serves EBICS 2.4 messages and H004 serves EBICS 2.5.
        /// </summary>
        public const string H003 = "urn:org:ebics:H003";
        public const string H004 = "urn:org:ebics:H004";
    }
}
