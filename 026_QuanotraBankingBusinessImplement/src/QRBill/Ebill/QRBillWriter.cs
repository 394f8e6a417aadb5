using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Quanotra.Ebill.QR.Model;

namespace Quanotra.Ebill.QR
{
    /// <summary>
    /// Writes a QR bill as the text the QR code holds: one field a line, CR LF between lines,
    /// empty lines for absent fields, "EPD" after the message.
    /// </summary>
    public static class QRBillWriter
    {
        public static string ToString(QRBill bill)
        {
            var lines = new List<string> { bill.QRType, bill.Version, bill.CodingType, bill.Account };
            lines.AddRange(Address(bill.Creditor));
            lines.AddRange(Address(bill.UltimateCreditor));
            lines.Add(bill.Amount?.ToString("0.00", CultureInfo.InvariantCulture));
            lines.Add(bill.Currency);
            lines.AddRange(Address(bill.UltimateDebtor));
            lines.Add(bill.ReferenceType);
            lines.Add(bill.Reference);
            lines.Add(bill.UnstructuredMessage);
            lines.Add("EPD");
            var optional = new List<string> { bill.BillInformation };
            optional.AddRange(bill.AlternativeSchemes ?? new List<string>());
            // Trailing empty optional lines are left out.
            while (optional.Count > 0 && string.IsNullOrEmpty(optional[optional.Count - 1]))
                optional.RemoveAt(optional.Count - 1);
            lines.AddRange(optional);
            return string.Join("\r\n", lines.Select(line => line ?? ""));
        }

        private static IEnumerable<string> Address(QRBillAddress address) => address == null
            ? new string[7]
            : new[] { address.AddressType, address.Name, address.StreetOrAddressLine1, address.BuildingNumberOrAddressLine2, address.PostalCode, address.Town, address.Country };
    }
}
