/*
 * Base for download request messages. One constructor builds the XML from a request context
 * template plus credentials and insurance; the other wraps an existing document.
 * GetDownloadRequest reads the request id and transmission date back out of the root's request
 * context. It works for both kinds of instance as long as the subclass's root name matches the
 * document's root element.
 */
using Quanotra.Brirelio3.Engine.Data;
using System;
using System.Xml.Linq;
using System.IO;

namespace Quanotra.Brirelio3.Engine.Message
{
    public abstract class AbstractDownloadRequest : AbstractRootedMessage
    {
        public AbstractDownloadRequest(XName rootTag, XElement xmlRequestContext, string requestId, DateTime transmissionTime, Data.CredentialData credentialData, Data.Insurance insurance) :
            base(GetXml(rootTag, xmlRequestContext, requestId, transmissionTime, credentialData, insurance))
        {
        }

        public AbstractDownloadRequest(XDocument data) :
            base(data)
        {
        }

        /// <summary>
        /// soapFile is not read here; it is passed on alongside the extracted values.
        /// </summary>
        public Data.DownloadRequest GetDownloadRequest(FileInfo soapFile)
        {
            var xml = this.GetXmlRoot().Element(XmlTags.SDC.RequestContext);
            var requestId = MessageDataExtractor.GetRequestId(xml);
            var transmissionDate = MessageDataExtractor.GetTransmissionDate(xml);
            return new Data.DownloadRequest(requestId, transmissionDate, soapFile);
        }

        /// <summary>
        /// Writes requestId and transmissionTime into the given context element in place, so the
        /// caller's element is changed. A context lacking either child throws
        /// NullReferenceException. The key and password are embedded as element values next to the
        /// insurance and contract identifiers.
        /// </summary>
        private static XDocument GetXml(XName rootTag, XElement xmlRequestContext, string requestId, DateTime transmissionTime, Data.CredentialData credentialData, Data.Insurance insurance)
        {
            var xformatRequestId = xmlRequestContext.Element(XmlTags.SDC.RequestId);
            xformatRequestId.SetValue(requestId);
            var xformatTransmissionDate = xmlRequestContext.Element(XmlTags.SDC.TransmissionDate);
            xformatTransmissionDate.SetValue(transmissionTime);

            return new XDocument(
                new XElement(rootTag,
                    xmlRequestContext,
                    new XElement(XmlTags.SDC.Domain,
                        new XElement(XmlTags.SDC.BvgLppIdentification,
                            new XElement(XmlTags.SD.Key, credentialData.Key),
                            new XElement(XmlTags.SD.Password, credentialData.Password),
                            new XElement(XmlTags.SD.InsuranceId, insurance.InsuranceId),
                            new XElement(XmlTags.SD.ContractIdentity, insurance.ContractIdentity)
                        )
                    )
                )
            );
        }
    }
}
