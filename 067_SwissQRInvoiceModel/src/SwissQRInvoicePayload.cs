using System;
using System.Linq;

namespace SwissQRInvoice.Model
{
    /// <summary>
    /// The text of a Swiss QR bill (Swiss Payments Code "SPC"), one element a line: header, creditor
    /// account and address, ultimate creditor, amount, ultimate debtor, reference, message, trailer
    /// "EPD", then the optional billing information and up to two alternative procedures.
    /// </summary>
    public class SwissQRInvoicePayload
    {
        public const string QRTypeValue = "SPC";
        public const string TrailerValue = "EPD";

        private const int AddressLength = 7;
        private const int TrailerLine = 30;

        private string[] lines;

        public SwissQRInvoiceField QRType { get; set; }

        public SwissQRInvoiceField Version { get; set; }

        public SwissQRInvoiceField CodingType { get; set; }

        public SwissQRInvoiceField Account { get; set; }

        public SwissQRInvoiceAddressFields Creditor { get; set; }

        public SwissQRInvoiceAddressFields UltimateCreditor { get; set; }

        public SwissQRInvoiceField Amount { get; set; }

        public SwissQRInvoiceField Currency { get; set; }

        public SwissQRInvoiceAddressFields UltimateDebtor { get; set; }

        public SwissQRInvoiceField ReferenceType { get; set; }

        public SwissQRInvoiceField Reference { get; set; }

        public SwissQRInvoiceField UnstructuredMessage { get; set; }

        public SwissQRInvoiceField Trailer { get; set; }

        public SwissQRInvoiceField BillInformation { get; set; }

        public StructuredBankingInformationPayload StructuredBankingInformationPayload { get; set; }

        public SwissQRInvoiceField Alt1 { get; set; }

        public SwissQRInvoiceField Alt2 { get; set; }

        public AlternativeInformationPayload Alt1Payload { get; set; }

        public AlternativeInformationPayload Alt2Payload { get; set; }

        /// <summary>
        /// Parses the QR bill text (lines separated by CR LF or LF); characters outside the Swiss QR
        /// character set are dropped.
        /// </summary>
        public static SwissQRInvoicePayload FromRaw(string raw)
        {
            if (raw == null)
                throw new ArgumentNullException(nameof(raw));

            var lines = SwissQRCharacterSet.StripInvalid(raw.Replace("\r\n", "\n").Split('\n'));
            if (lines[0] != QRTypeValue)
                throw new ServerException("The QR bill text must start with " + QRTypeValue, "InvalidPayload", lines[0]);
            if (lines.Length <= TrailerLine || lines[TrailerLine] != TrailerValue)
                throw new ServerException("The QR bill text has no " + TrailerValue + " trailer on line " + (TrailerLine + 1), "InvalidPayload");

            var result = new SwissQRInvoicePayload { lines = lines };
            var line = 0;
            SwissQRInvoiceField Next() => result.Field(line++);

            result.QRType = Next();
            result.Version = Next();
            result.CodingType = Next();
            result.Account = Next();
            result.Creditor = result.Address(ref line);
            result.UltimateCreditor = result.Address(ref line);
            result.Amount = Next();
            result.Currency = Next();
            result.UltimateDebtor = result.Address(ref line);
            result.ReferenceType = Next();
            result.Reference = Next();
            result.UnstructuredMessage = Next();
            result.Trailer = Next();
            result.BillInformation = Next();
            result.Alt1 = Next();
            result.Alt2 = Next();

            CheckAccountForReferenceType(result.Account.Value, result.ReferenceType.Value);

            result.StructuredBankingInformationPayload = StructuredBankingInformationPayload.Parse(result.BillInformation);
            result.Alt1Payload = AlternativeInformationPayload.Parse(result.Alt1, result);
            result.Alt2Payload = AlternativeInformationPayload.Parse(result.Alt2, result);
            return result;
        }

        /// <summary>
        /// A QR reference (QRR) needs a QR-IBAN, whose institution id is 30000 to 31999; the other
        /// reference types need a plain IBAN.
        /// </summary>
        private static void CheckAccountForReferenceType(string account, string referenceType)
        {
            var iban = account.Replace(" ", "");
            var isQRIban = iban.Length > 9 && int.TryParse(iban.Substring(4, 5), out var iid) && iid >= 30000 && iid <= 31999;
            if (isQRIban != (referenceType == "QRR"))
                throw new ArgumentException("Invalid IBAN for specified reference type " + referenceType);
        }

        /// <summary>
        /// The text encoded in the QR code: the parsed lines joined with CR LF.
        /// </summary>
        public override string ToString()
        {
            return string.Join("\r\n", lines ?? Array.Empty<string>());
        }

        private SwissQRInvoiceField Field(int line)
        {
            return new SwissQRInvoiceField(line, 0, line < lines.Length ? lines[line] : null);
        }

        private SwissQRInvoiceAddressFields Address(ref int line)
        {
            var fields = Enumerable.Range(line, AddressLength).Select(Field).ToArray();
            line += AddressLength;
            return new SwissQRInvoiceAddressFields
            {
                Type = fields[0],
                Name = fields[1],
                StreetNameOrAdrLine1 = fields[2],
                BuildingNumberOrAdrLine2 = fields[3],
                PostalCode = fields[4],
                TownName = fields[5],
                CountryCode = fields[6],
            };
        }
    }
}
