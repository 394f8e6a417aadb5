/*
 * Holds the values of one invoice as read from the source XML and turns them into the keyword
 * table that fills the outgoing template. GetResolver creates a resolver, and Configure registers
 * one "@" keyword per placeholder. The resolver's typed Add overloads do the formatting, so
 * strings, dates, amounts and the PDF each get their own text form. The same BillerID serves as
 * both the interchange sender and the header biller.
 */
using System;

namespace Quanotra.PayNetTool
{
    /// <summary>
    /// Summarizes most of the information to be sent to PayNet in the
    /// XML header and in the document attachment.
    /// </summary>
    public class PayNetConfig
    {
        public PayNetConfig()
        {
        }

        public string SystemID => PayNetConfig.sixPaymentServicesPid;
        public string BillerID { get; set; }
        public string DeliveryID { get; set; }

        public string DocumentID { get; set; }

        public DateTime DocumentDate { get; set; }
        public string DocumentInfo { get; set; }

        public string IsrReferenceNumber { get; set; }
        public string IsrCustomerNumber { get; set; }

        public string BillerName { get; set; }
        public string BillerAddress1 { get; set; }
        public string BillerAddress2 { get; set; }
        public string BillerZip { get; set; }
        public string BillerCity { get; set; }
        public string BillerCountry { get; set; }

        /// <summary>
        /// Numéro IDE (Identification des entreprise)
        /// Format spécifique avec CHE et sans les points de chaque segment
        /// </summary>
        public string BillerTaxID { get; set; }

        public string PayerID { get; set; }
        public string PayerName { get; set; }
        public string PayerAddress1 { get; set; }
        public string PayerAddress2 { get; set; }
        public string PayerZip { get; set; }
        public string PayerCity { get; set; }
        public string PayerCountry { get; set; }

        public DateTime PaymentDueDate { get; set; }

        public decimal TotalInclusiveTax { get; set; }
        public decimal TotalExclusiveTax { get; set; }
        public string Currency { get; set; }

        public string TaxElement { get; set; }

        /// <summary>
        /// PDF attachment
        /// </summary>
        public byte[] Attachment { get; set; }

        /// <summary>
        /// A fresh resolver matters here. Configure adds every keyword through Dictionary.Add, so
        /// configuring the same resolver twice throws on the first repeated keyword.
        /// </summary>
        public XmlInvoiceResolver GetResolver()
        {
            var resolver = new XmlInvoiceResolver();
            this.Configure(resolver);

            return resolver;
        }

        public void Configure(XmlInvoiceResolver resolver)
        {
            resolver.Add("@icSenderID", this.BillerID);
            resolver.Add("@icReceiverID", this.SystemID);
            resolver.Add("@icRef", this.DeliveryID);

            resolver.Add("@hdRef", this.DocumentID);
            // The message date is the clock time when Configure runs, formatted yyyyMMdd, unlike
            // @hdInvoiceDate, which comes from the invoice.
            resolver.Add("@hdMessageDate", System.DateTime.Now);
            resolver.Add("@hdInvoiceDate", this.DocumentDate);
            resolver.Add("@hdInvoiceInfo", this.DocumentInfo);

            resolver.Add("@hdBillerID", this.BillerID);
            resolver.Add("@hdBillerName", this.BillerName);
            resolver.Add("@hdBillerAddress1", this.BillerAddress1);
            resolver.Add("@hdBillerAddress2", this.BillerAddress2);
            resolver.Add("@hdBillerZip", this.BillerZip);
            resolver.Add("@hdBillerCity", this.BillerCity);
            resolver.Add("@hdBillerCountry", this.BillerCountry);
            resolver.Add("@hdBillerTaxNo", this.BillerTaxID);

            resolver.Add("@hdIsrRef", this.IsrReferenceNumber);
            resolver.Add("@hdIsrAccount", this.IsrCustomerNumber);

            resolver.Add("@hdPayerID", this.PayerID);
            resolver.Add("@hdPayerName", this.PayerName);
            resolver.Add("@hdPayerAddress1", this.PayerAddress1);
            resolver.Add("@hdPayerAddress2", this.PayerAddress2);
            resolver.Add("@hdPayerZip", this.PayerZip);
            resolver.Add("@hdPayerCity", this.PayerCity);
            resolver.Add("@hdPayerCountry", this.PayerCountry);

            resolver.Add("@smInvoiceTotal", this.TotalInclusiveTax);
            // VAT is derived rather than read: an inclusive 107.70 minus an exclusive 100.00 gives
            // "7.70", always with two decimals and a period.
            resolver.Add("@smVatTotal", this.TotalInclusiveTax - this.TotalExclusiveTax);
            resolver.Add("@smDueDate", this.PaymentDueDate);
            resolver.Add("@smCurrency", this.Currency);
            // The PDF goes in as Base64 text, and a null or empty attachment resolves to an empty
            // string.
            resolver.Add("@smAttachment", this.Attachment);
            resolver.Add("@smTax", this.TaxElement);
        }

        private static readonly string sixPaymentServicesPid = "41010106799303734";
    }
}
