/*
 * Shared holder of XmlSerializer instances for camt.054 v4 and v2, camt.052 v4, camt.053 v4 and
 * pain.002 v3 documents. Instance creates the holder on first access. Each property builds its
 * serializer on first read and returns that same object afterwards. Every serializer maps the
 * matching generated Document type to a root element named Document in that message's namespace,
 * with empty attribute overrides and no extra types.
 */
using System;
using System.Xml.Serialization;
using Quanotra.Banking.Business.Implementation.Resources.Camt053.V4;
using Quanotra.Banking.Business.Implementation.Resources.Camt052.V4;
using Quanotra.Banking.Business.Implementation.Resources.Camt054.V2;
using Quanotra.Banking.Business.Implementation.Resources.Camt054.V4;
using Quanotra.Banking.Business.Implementation.Resources.Pain002.V3;
using Document = Quanotra.Banking.Business.Implementation.Resources.Camt054.V4.Document;
using DocumentPain002 = Quanotra.Banking.Business.Implementation.Resources.Pain002.V3.Document;
using DocumentV2 = Quanotra.Banking.Business.Implementation.Resources.Camt054.V2.Document;
using DocumentCamt052 = Quanotra.Banking.Business.Implementation.Resources.Camt052.V4.Document;
using DocumentCamt053 = Quanotra.Banking.Business.Implementation.Resources.Camt053.V4.Document;

namespace Quanotra.Banking.Business.Implementation.Utils
{
    public class XmlSerializers
    {
        private static XmlSerializers? instance;
                
        /// <summary>
        /// Each field stays null until its property is first read.
        /// </summary>
        private XmlSerializer? _camt054v4;
        private XmlSerializer? _camt054v2;
        private XmlSerializer? _camt053v4;
        private XmlSerializer? _camt052v4;
        private XmlSerializer? _pain002v3;
        
        public XmlSerializer Camt054v4
        {
            get
            {
                if (_camt054v4 == null)
                {
                    // Document here is the alias for the camt.054 V4 type. The XmlSerializer
                    // constructor overload that takes overrides builds a new serialization
                    // assembly on every call, so keeping and reusing the instance avoids repeating
                    // that cost.
                    _camt054v4 = new XmlSerializer(
                            typeof(Document),
                            new XmlAttributeOverrides(),
                            new Type[] { },
                            new XmlRootAttribute("Document"),
                            "urn:iso:std:iso:20022:tech:xsd:camt.054.001.04");
                }

                return _camt054v4;
            }
        }

        public XmlSerializer Camt054v2
        {
            get
            {
                if (_camt054v2 == null)
                {
                    // Uses the camt.054 V2 type and namespace, so V2 files and V4 files are each
                    // accepted only by their own serializer.
                    _camt054v2 = new XmlSerializer(
                            typeof(DocumentV2),
                            new XmlAttributeOverrides(),
                            new Type[] { },
                            new XmlRootAttribute("Document"),
                            "urn:iso:std:iso:20022:tech:xsd:camt.054.001.02");
                }

                return _camt054v2;
            }
        }

        public XmlSerializer Camt052v4
        {
            get
            {
                if (_camt052v4 == null)
                {
                    // Same construction as above for the camt.052 V4 type; the namespace must
                    // match the incoming files, or CanDeserialize returns false for them.
                    _camt052v4 = new XmlSerializer(
                            typeof(DocumentCamt052),
                            new XmlAttributeOverrides(),
                            new Type[] { },
                            new XmlRootAttribute("Document"),
                            "urn:iso:std:iso:20022:tech:xsd:camt.052.001.04");
                }

                return _camt052v4;
            }
        }

        public XmlSerializer Camt053v4
        {
            get
            {
                if (_camt053v4 == null)
                {
                    // Same construction for the camt.053 V4 type and its namespace.
                    _camt053v4 = new XmlSerializer(
                            typeof(DocumentCamt053),
                            new XmlAttributeOverrides(),
                            new Type[] { },
                            new XmlRootAttribute("Document"),
                            "urn:iso:std:iso:20022:tech:xsd:camt.053.001.04");
                }

                return _camt053v4;
            }
        }

        public XmlSerializer Pain002v3
        {
            get
            {
                if (_pain002v3 == null)
                {
                    // Unlike the camt serializers, this one uses a schema-location style namespace
                    // rather than the ISO urn form.
                    _pain002v3 = new XmlSerializer(
                        typeof(DocumentPain002),
                        new XmlAttributeOverrides(),
                        new Type[] { },
                        new XmlRootAttribute("Document"),
                        "http://www.six-interbank-clearing.com/de/pain.002.001.03.ch.02.xsd");
                }

                return _pain002v3;
            }
        }

        public static XmlSerializers Instance
        {
            get
            {
                // Created on the first read of Instance and returned by every later read.
                if (instance == null)
                {
                    instance = new XmlSerializers();
                }

                return instance!;
            }
        }
    }
}
