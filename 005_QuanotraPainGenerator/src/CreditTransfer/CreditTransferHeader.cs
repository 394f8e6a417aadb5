/*
 * Holds the message id and initiating party of a credit transfer and writes them, together with
 * figures supplied at build time, into the GrpHdr element. Counts and sums are not worked out
 * here: the caller passes the creation time, the number of transactions and the control sum to
 * BuildXmlForHeader, which formats them through TextFormater.
 */
namespace Quanotra.Pain.Generator.CreditTransfer
{
    using System;
    using System.Xml.Linq;
    using Quanotra.Common.Support.Extensions;
    using Quanotra.Pain.Generator.Tools;

    /// <summary>
    /// Group header (GrpHdr) of a pain.001 message.
    /// </summary>
    public sealed class CreditTransferHeader
    {
        public CreditTransferHeader(SwiftString1To35 messageIdentification, InitiatingParty initiatingParty)
        {
            // Both parts are required; a null throws ArgumentNullException naming the parameter.
            ExceptionThrower.ThrowIfNull(messageIdentification, "messageIdentification");
            ExceptionThrower.ThrowIfNull(initiatingParty, "initiatingParty");

            this.messageIdentification = messageIdentification;
            this.initiatingParty = initiatingParty;
        }

        public SwiftString1To35 MessageIdentification
        {
            get
            {
                return this.messageIdentification;
            }
        }

        public InitiatingParty InitiatingParty
        {
            get
            {
                return this.initiatingParty;
            }
        }

        /// <summary>
        /// Children are written in the order MsgId, CreDtTm, NbOfTxs, CtrlSum, InitgPty.
        /// euroSpecifications is only passed on; when it is true, the initiating party leaves out
        /// its software contact block.
        /// </summary>
        public XElement BuildXmlForHeader(DateTime creationDateTime, int numberOfTransactions, decimal controlSum, bool euroSpecifications)
        {
            return XmlPain001.GetXElement
            (
                "GrpHdr",
                XmlPain001.GetXElement("MsgId", this.MessageIdentification.Value),
                XmlPain001.GetXElement("CreDtTm", TextFormater.GetText(new Date(creationDateTime), true)),
                XmlPain001.GetXElement("NbOfTxs", TextFormater.GetText(numberOfTransactions)),
                XmlPain001.GetXElement("CtrlSum", TextFormater.GetText(controlSum)),
                this.InitiatingParty.BuildXmlForInitiatingParty(euroSpecifications)
            );
        }

        private readonly SwiftString1To35 messageIdentification;
        private readonly InitiatingParty initiatingParty;
    }
}
