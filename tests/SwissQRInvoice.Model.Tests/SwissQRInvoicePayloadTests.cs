/*
 * Builds raw Swiss QR bill payloads from CRLF-joined lines, with the account, reference type and
 * reference swappable, and checks SwissQRInvoicePayload.FromRaw. FromRaw must read the fields, the
 * structured billing data and the eBill alternative scheme, and ToString must give back the same
 * text. An account that doesn't fit its reference type must raise ArgumentException. A missing
 * header or trailer must raise ServerException with InvalidPayload.
 */
using System;
using SwissQRInvoice.Model;
using Xunit;

namespace SwissQRInvoice.Model.Tests
{
    public class SwissQRInvoicePayloadTests
    {
        /// <summary>
        /// The defaults pair a QR-IBAN with a QRR reference. The theory below swaps in an ordinary
        /// IBAN with QRR, and the QR-IBAN with an SCOR creditor reference, to force a mismatch.
        /// </summary>
        internal static string Bill(string iban = "CH4431999123000889012", string referenceType = "QRR", string reference = "210000000003139471430009017") => string.Join("\r\n",
            "SPC", "0200", "1", iban,
            "S", "Robert Schneider AG", "Rue du Lac", "1268", "2501", "Biel", "CH",
            "", "", "", "", "", "", "",
            "1949.75", "CHF",
            "S", "Pia-Maria Rutschmann-Schnyder", "Grosse Marktgasse", "28", "9400", "Rorschach", "CH",
            referenceType, reference, "Order of 15 June 2020", "EPD",
            "//S1/10/10201409/11/200701/20/140.000-53/30/102673831/40/0:30",
            "eBill/B/41010560425610173");

        [Fact]
        public void FromRaw_ReadsFieldsBillingInformationAndEBill()
        {
            var bill = SwissQRInvoicePayload.FromRaw(Bill());

            Assert.Equal("Robert Schneider AG", bill.Creditor.Name.Value);
            Assert.Equal("Rorschach", bill.UltimateDebtor.TownName.Value);
            Assert.Equal("1949.75", bill.Amount.Value);
            Assert.Equal("210000000003139471430009017", bill.Reference.Value);
            Assert.Equal("10201409", bill.StructuredBankingInformationPayload.DocumentReference.Value);
            var ebill = Assert.IsType<EBillPayload>(bill.Alt1Payload);
            Assert.Equal("B", ebill.TransactionType.Value);
            Assert.Equal("41010560425610173", ebill.BillRecipientID.Value);
            // Due date: document date 200701 plus the 30 days of the 0% condition.
            Assert.Equal("200731", ebill.DueDate.Value);
            Assert.Null(bill.Alt2Payload);
            // Serialising the parsed bill must yield exactly the input text.
            Assert.Equal(Bill(), bill.ToString());
        }

        // 026 turns these messages into "use a QR IBAN" / "use an IBAN" errors by their last word.
        [Theory]
        [InlineData("CH9300762011623852957", "QRR", "210000000003139471430009017")]
        [InlineData("CH4431999123000889012", "SCOR", "RF18539007547034")]
        public void FromRaw_RefusesAnAccountThatDoesNotFitTheReferenceType(string iban, string referenceType, string reference)
        {
            var ex = Assert.Throws<ArgumentException>(() => SwissQRInvoicePayload.FromRaw(Bill(iban, referenceType, reference)));
            Assert.StartsWith("Invalid IBAN for specified reference type", ex.Message);
            // The message ends with the reference type, such as QRR or SCOR.
            Assert.EndsWith(referenceType, ex.Message);
        }

        [Fact]
        public void FromRaw_RefusesTextWithoutHeaderOrTrailer()
        {
            Assert.Equal("InvalidPayload", Assert.Throws<ServerException>(() => SwissQRInvoicePayload.FromRaw(Bill().Replace("SPC", "XYZ"))).ErrorCode);
            // Each replacement touches only one line, because SPC occurs only in the header and
            // EPD only in the trailer.
            Assert.Equal("InvalidPayload", Assert.Throws<ServerException>(() => SwissQRInvoicePayload.FromRaw(Bill().Replace("EPD", ""))).ErrorCode);
        }
    }
}
