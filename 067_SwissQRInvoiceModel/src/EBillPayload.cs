/*
 * Reads the eBill alternative text and combines it with the invoice's structured banking data. The
 * parts after the identifier give the transaction type, a recipient and a referenced bill;
 * reference number, business date and due date come from the structured payload. The due date is
 * the document date plus the days of the zero-rate condition, and any failure while computing it
 * leaves the date fields unset. PayableAmountCanBeModified is always "True", and ToJson writes
 * every field.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json;

namespace SwissQRInvoice.Model
{
    public class EBillPayload : AlternativeInformationPayload
    {
        public const string Identifier = "eBill";

        /// <summary>
        /// Matches only ASCII digit strings, including the empty string, so an empty recipient part
        /// is stored as BillRecipientID rather than EmailAddress.
        /// </summary>
        private static Regex RecipientPattern = new(@"^[0-9]*$");

        public EBillPayload()
            : base(Identifier)
        {
        }

        public SwissQRInvoiceField TransactionType { get; set; }

        public SwissQRInvoiceField BusinessCaseDate { get; set; }

        public SwissQRInvoiceField DueDate { get; set; }

        public SwissQRInvoiceField ReferenceNumber { get; set; }

        public SwissQRInvoiceField PayableAmountCanBeModified { get; set; }

        public SwissQRInvoiceField BillerID { get; set; }

        public SwissQRInvoiceField EmailAddress { get; set; }

        public SwissQRInvoiceField BillRecipientID { get; set; }

        public SwissQRInvoiceField ReferencedBill { get; set; }

        protected override void ParseFields(SwissQRInvoicePayload invoicePayload)
        {
            // Not documented; add this line
            PayableAmountCanBeModified = "True".ToField(TextField.Line, TextField.Column);

            TransactionType = GetField(1);

            var recipientAddress = GetField(2);
            if (RecipientPattern.Match(recipientAddress.Value).Success)
                BillRecipientID = recipientAddress;
            else
                EmailAddress = recipientAddress;

            ReferencedBill = GetField(3);

            // With no structured payload, an empty field at the text's own position is used
            // instead.
            ReferenceNumber = invoicePayload.StructuredBankingInformationPayload?.DocumentReference
                ?? "".ToField(TextField.Line, TextField.Column);

            // Any exception here, such as a missing structured payload or a date not in yyMMdd
            // form, is swallowed; BusinessCaseDate may already be set when the date parse then
            // fails, and DueDate stays default.
            try
            {
                BusinessCaseDate = invoicePayload.StructuredBankingInformationPayload.DocumentDate;
                var businessDate = DateTime.ParseExact(BusinessCaseDate.Value, "yyMMdd", CultureInfo.InvariantCulture);

                // e.g. document date "210315" with conditions "0:30" gives 30 days and a due date
                // of "210414".
                int daysToDue = ExtractZeroCondition(invoicePayload.StructuredBankingInformationPayload.Conditions);
                var dueDate = businessDate.AddDays(daysToDue);
                // The due date reuses the business date's line and column.
                DueDate = dueDate.ToString("yyMMdd").ToField(BusinessCaseDate.Line, BusinessCaseDate.Column);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Fields never assigned hold a null Value and are dropped from the JSON by the shared
        /// settings, while fields built with ToField hold at least an empty string and are written.
        /// </summary>
        public override string ToJson()
        {
            return JsonConvert.SerializeObject(new
            {
                Type = Type,
                AdditionalInformation = TextField.Value,
                TransactionType = TransactionType.Value,
                BusinessCaseDate = BusinessCaseDate.Value,
                DueDate = DueDate.Value,
                ReferenceNumber = ReferenceNumber.Value,
                PayableAmountCanBeModified = PayableAmountCanBeModified.Value,
                BillerID = BillerID.Value,
                EmailAddress = EmailAddress.Value,
                BillRecipientID = BillRecipientID.Value,
                ReferencedBill = ReferencedBill.Value,
            }, JsonSettings);
        }

        /// <summary>
        /// Conditions are "rate:days" items separated by ';'. The days of the first item whose rate
        /// is zero are returned, e.g. "2:10;0:30" gives 30; an item without ':' counts as zero
        /// days. Blank text, no zero-rate item (FirstOrDefault returns null and Item2 throws) or
        /// non-integer days all return 0.
        /// </summary>
        private int ExtractZeroCondition(SwissQRInvoiceField conditions)
        {
            if (!string.IsNullOrWhiteSpace(conditions.Value))
            {
                try
                {
                    return int.Parse(
                        conditions.ExtractItems("0")
                        .FirstOrDefault(pair =>
                        {
                            try
                            {
                                // Parsed with the invariant culture so "0.00" also counts as zero;
                                // a rate that fails to parse just skips that item.
                                return decimal.Parse(pair.Item1, CultureInfo.InvariantCulture) == 0.0M;
                            }
                            catch (Exception)
                            {
                                return false;
                            }
                        })
                        .Item2);
                }
                catch (Exception)
                {
                }
            }

            return 0;
        }
    }
}
