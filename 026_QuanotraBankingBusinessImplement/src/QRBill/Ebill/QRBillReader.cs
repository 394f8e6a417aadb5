/*
 * Produces a normalized copy of a QR bill and leaves the input untouched. Text fields are trimmed
 * and blanks become null, the account and reference lose their spaces and go upper case, and codes
 * are upper-cased. Absent header fields get SPC, 0200 and 1, and a missing reference type is
 * derived from the account and reference.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Quanotra.Ebill.QR.Model;

namespace Quanotra.Ebill.QR
{
    /// <summary>
    /// Brings a QR bill into the form its text needs: trimmed fields, IBAN and reference without
    /// spaces, upper-case codes, the standard header, and a reference type taken from the account
    /// and reference when none is given.
    /// </summary>
    public static class QRBillReader
    {
        public static QRBill Normalize(QRBill bill)
        {
            if (bill == null)
                throw new ArgumentNullException(nameof(bill));

            // Compacted first so the guess below sees fixed positions: "CH44 3199 9123 0008 8901
            // 2" becomes "CH4431999123000889012".
            var account = Compact(bill.Account);
            var reference = Compact(bill.Reference);
            // An explicit reference type wins even when it disagrees with the account. At most two
            // non-blank alternative schemes are kept, and a null list stays null.
            return new QRBill
            {
                QRType = Clean(bill.QRType) ?? "SPC",
                Version = Clean(bill.Version) ?? "0200",
                CodingType = Clean(bill.CodingType) ?? "1",
                Account = account,
                Creditor = Normalize(bill.Creditor),
                UltimateCreditor = Normalize(bill.UltimateCreditor),
                Amount = bill.Amount,
                Currency = Clean(bill.Currency)?.ToUpperInvariant(),
                UltimateDebtor = Normalize(bill.UltimateDebtor),
                ReferenceType = Clean(bill.ReferenceType)?.ToUpperInvariant() ?? GuessReferenceType(account, reference),
                Reference = reference,
                UnstructuredMessage = Clean(bill.UnstructuredMessage),
                BillInformation = Clean(bill.BillInformation),
                AlternativeSchemes = bill.AlternativeSchemes?.Select(Clean).Where(scheme => scheme != null).Take(2).ToList(),
            };
        }

        private static QRBillAddress Normalize(QRBillAddress address)
        {
            // An address without a name is dropped as a whole, whatever its other fields hold.
            if (address == null || string.IsNullOrWhiteSpace(address.Name))
                return null;

            return new QRBillAddress
            {
                AddressType = Clean(address.AddressType)?.ToUpperInvariant() ?? "S",
                Name = Clean(address.Name),
                StreetOrAddressLine1 = Clean(address.StreetOrAddressLine1),
                BuildingNumberOrAddressLine2 = Clean(address.BuildingNumberOrAddressLine2),
                PostalCode = Clean(address.PostalCode),
                Town = Clean(address.Town),
                Country = Clean(address.Country)?.ToUpperInvariant(),
            };
        }

        /// <summary>
        /// QRR with a QR-IBAN (institution id 30000 to 31999), SCOR for an "RF" creditor
        /// reference, NON without a reference.
        /// </summary>
        private static string GuessReferenceType(string account, string reference)
        {
            // Checks characters 4 to 8 of the compacted IBAN. For "CH4431999123000889012" they are
            // "31999", inside the range, so the result is QRR; a non-numeric slice fails TryParse
            // and falls through.
            if (account != null && account.Length > 9 && int.TryParse(account.Substring(4, 5), out var iid) && iid >= 30000 && iid <= 31999)
                return "QRR";
            // The case is already upper from Compact: "rf18 5390 0754 7034" becomes
            // "RF18539007547034" and gives SCOR.
            if (reference != null && reference.StartsWith("RF", StringComparison.Ordinal))
                return "SCOR";
            return "NON";
        }

        /// <summary>
        /// A blank or whitespace-only value becomes null, which lets the ?? defaults in Normalize
        /// apply.
        /// </summary>
        private static string Clean(string value) => string.IsNullOrWhiteSpace(value) ? null : value.Trim();

        /// <summary>
        /// Only plain spaces are removed; tabs and other whitespace inside the value stay.
        /// </summary>
        private static string Compact(string value) => Clean(value)?.Replace(" ", "").ToUpperInvariant();
    }
}
