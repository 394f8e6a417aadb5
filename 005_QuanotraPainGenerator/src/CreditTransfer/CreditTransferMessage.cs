/*
 * Builds a complete pain.001 credit transfer document from a message identification, sender,
 * software and a list of payments. The constructor creates the header and copies the payments.
 * BuildXmlForMessage then picks a Swiss or Euro layout through IsSwissBank and emits the header
 * followed by one block per payment group. It runs the XmlPain001 schema check only for Swiss
 * output and not on Mono. XmlPain001 keeps the current namespace as shared state, so each layout
 * sets its namespace before building elements.
 */
namespace Quanotra.Pain.Generator.CreditTransfer
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using Quanotra.Common.Support.Extensions;
    using Quanotra.Pain.Generator.Tools;
    using System.Xml.Linq;
    using System.Configuration;
    using System;

    public sealed class CreditTransferMessage
    {
        public CreditTransferMessage(SwiftString1To35 messageIdentification, ExtendedSwiftString1To70 senderName, Software software, IEnumerable<Payment> payments)
        {
            ExceptionThrower.ThrowIfNull(messageIdentification, "messageIdentification");
            ExceptionThrower.ThrowIfNull(senderName, "senderName");
            ExceptionThrower.ThrowIfNull(software, "software");
            ExceptionThrower.ThrowIfNull(payments, "payments");

            this.header = new CreditTransferHeader(messageIdentification, new InitiatingParty(senderName, software));
            // ToList takes a snapshot, so later changes to the caller's sequence do not reach the
            // message. The empty and null checks run on that snapshot.
            this.payments = payments.ToList().AsReadOnly();
            if (this.payments.Count == 0) throw new System.ArgumentException("payments cannot be empty");
            if (this.payments.Any(p => p == null)) throw new System.ArgumentException("payments cannot contain null");
        }


        public CreditTransferHeader Header
        {
            get
            {
                return this.header;
            }
        }

        public ReadOnlyCollection<Payment> Payments
        {
            get
            {
                return this.payments;
            }
        }


        /// <summary>
        /// IsSwissBank is evaluated here and again inside GenerateXml, and both calls read the same
        /// configuration and payments. The check therefore validates exactly the Swiss layout that
        /// was generated.
        /// </summary>
        public XDocument BuildXmlForMessage()
        {
            var result = new XDocument(this.GenerateXml());

            bool isMono = Quanotra.Pain.Generator.Tools.Tools.IsMono();

            if(!isMono && this.IsSwissBank())
            {
                XmlPain001.Check(result);
            }            

            return result;
        }

        private XElement GenerateXml()
        {
            if (this.IsSwissBank()) return this.GenerateSwissXml();
            else return this.GenerateEuroXml();
        }

        /// <summary>
        /// Adds an xsi namespace declaration and an xsi:schemaLocation attribute pointing at the
        /// Swiss schema. The header is built without Euro specifics.
        /// </summary>
        private XElement GenerateSwissXml()
        {
            string uriXsi = "http://www.w3.org/2001/XMLSchema-instance";
            string uriNS = "http://www.six-interbank-clearing.com/de/pain.001.001.03.ch.02.xsd  pain.001.001.03.ch.02.xsd";
            // Set again here, since building a Euro message before leaves the ISO namespace set.
            XmlPain001.SetXmlNamespace(XmlPain001.SwissNamespace);

            XName xsl = XNamespace.Xmlns + "xsi";
            XName xslSchemaLocation = XNamespace.Get(uriXsi) + "schemaLocation";

            return XmlPain001.GetXElement
            (
                "Document",
                new XAttribute(xsl, uriXsi),
                new XAttribute(xslSchemaLocation, uriNS),
                XmlPain001.GetXElement("CstmrCdtTrfInitn", this.GetXElementChildren(false))
            );
        }

        /// <summary>
        /// The ISO namespace is set before any element is built, and it stays set afterwards, which
        /// is why the Swiss path resets it. There is no schemaLocation here, and the header is
        /// built with Euro specifics.
        /// </summary>
        private XElement GenerateEuroXml()
        {
            string uriXsi = "http://www.w3.org/2001/XMLSchema-instance";
            string uriNS = "urn:iso:std:iso:20022:tech:xsd:pain.001.001.03";
            XmlPain001.SetXmlNamespace(uriNS);            

            XName xsl = XNamespace.Xmlns + "xsi";
            
            return XmlPain001.GetXElement
            (
                "Document",
                new XAttribute(xsl, uriXsi),
                new XAttribute("xmlns", uriNS),
                XmlPain001.GetXElement("CstmrCdtTrfInitn", this.GetXElementChildren(true))
            );
        }

        /// <summary>
        /// A configuration value of "true" in any letter case forces the Euro layout before the
        /// payments are looked at. Otherwise a single debtor with bank code "08387" switches to
        /// Euro. Debtors without a financial institution or bank code are skipped by the
        /// null-conditional access.
        /// </summary>
        public bool IsSwissBank()
        {
            string euroSpecification = System.Configuration.ConfigurationManager.AppSettings["EuroSpecifications"];
            if(!string.IsNullOrWhiteSpace(euroSpecification))
            {
                if (euroSpecification.ToLowerInvariant() == "true") return false;
            }

            foreach(var payment in this.Payments)
            {
                if(payment.Debtor.FinancialInstitution?.BankCode?.Value == "08387")
                {
                    return false;
                }
            }            

            return true;
        }

        /// <summary>
        /// This is a lazy iterator, so the header and the payment blocks are built only when the
        /// caller's XElement enumerates the content.
        /// </summary>
        private IEnumerable<XElement> GetXElementChildren(bool euroSpecifications = false)
        {
            yield return this.GetXElementForHeader(euroSpecifications);
            foreach (XElement result in this.GetXElementsForPaymentsNew()) yield return result;
        }

        private XElement GetXElementForHeader(bool euroSpecifications = false)
        {
            // The creation time is the local clock at build time, so two builds of the same
            // message differ here. The control sum adds the raw values of every payment regardless
            // of currency. For example, payments of 100.50 and 20 give a sum of 120.50 with 2
            // transfers.
            DateTime now = DateTime.Now;
            decimal controlSum = this.Payments.Sum(p => p.Amount.Value.Value);
            int numberOfTransfers = this.Payments.Count;
            return this.Header.BuildXmlForHeader(now, numberOfTransfers, controlSum, euroSpecifications);
        }

        private IEnumerable<XElement> GetXElementsForPaymentsNew()
        {
            // Payments that PaymentGrouper treats as equal share one B-level block, in the order
            // the groups first appear.
            var paymentGroups = this.Payments.GroupBy(p => p, PaymentGrouper.Instance);

            int bLevelCount = 1;

            foreach (IGrouping<Payment, Payment> groupOfPayment in paymentGroups)
            {
                var paymentsOfGroup = groupOfPayment.ToList();

                var x_paymentInformationIdentification = this.GetPaymentInformationIdentification(bLevelCount);
                int cLevelCount = 1;
                var payment1 = paymentsOfGroup.First();
                // Batch booking is requested only when the group holds more than one payment. The
                // first payment supplies the B-level data for the whole group, including whether a
                // purpose element is present.
                bool batchBooking = (paymentsOfGroup.Count > 1);
                var xmlPayments = payment1.BuildXmlForBLevel(x_paymentInformationIdentification, batchBooking, payment1.PaymentPurpose!=null);

                foreach (var payment in paymentsOfGroup)
                {
                    // The instruction identification is "INSTRID-", then the group number, a dash
                    // and the position within the group. Both counters start at 1, and cLevelCount
                    // restarts for each group.
                    var x_instructionIdentification = GetInstructionIdentification(bLevelCount, cLevelCount);
                    var x_element = payment.BuildXmlForCLevel(x_instructionIdentification);
                    xmlPayments.Add(x_element);
                    ++cLevelCount;
                }

                yield return xmlPayments;
                ++bLevelCount;
            }
        }


        private SwiftString1To35 GetPaymentInformationIdentification(int bLevelCount)
        {
            // The message identification, a dot and the 1-based group number. The result must
            // still fit SwiftString1To35, so a long message identification can make this
            // constructor reject it.
            return new SwiftString1To35(string.Format("{0}.{1}", this.header.MessageIdentification, TextFormater.GetText(bLevelCount)));
        }

        private static SwiftString1To35 GetInstructionIdentification(int bLevelCount, int cLevelCount)
        {
            return new SwiftString1To35("INSTRID-" + TextFormater.GetText(bLevelCount) + "-" + TextFormater.GetText(cLevelCount));
        }
        private readonly CreditTransferHeader header;
        private readonly ReadOnlyCollection<Payment> payments;
    }
}
