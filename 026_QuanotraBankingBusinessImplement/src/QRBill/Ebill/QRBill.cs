using System.Collections.Generic;
using Quanotra.Ebill.QR.Model;

namespace Quanotra.Ebill.QR
{
    /// <summary>
    /// A Swiss QR bill as its fields, in the order of the payment part's text: header, creditor
    /// account and addresses, amount, debtor, reference, messages and alternative procedures.
    /// </summary>
    public class QRBill
    {
        public string QRType { get; set; }
        public string Version { get; set; }
        public string CodingType { get; set; }
        public string Account { get; set; }
        public QRBillAddress Creditor { get; set; }
        public QRBillAddress UltimateCreditor { get; set; }
        public decimal? Amount { get; set; }
        public string Currency { get; set; }
        public QRBillAddress UltimateDebtor { get; set; }
        public string ReferenceType { get; set; }
        public string Reference { get; set; }
        public string UnstructuredMessage { get; set; }
        public string BillInformation { get; set; }
        public List<string> AlternativeSchemes { get; set; }
    }
}

namespace Quanotra.Ebill.QR.Model
{
    /// <summary>
    /// A QR bill address: "S" structured (street, building number) or "K" combined (two address
    /// lines, the postal code and town in the second).
    /// </summary>
    public class QRBillAddress
    {
        public string AddressType { get; set; }
        public string Name { get; set; }
        public string StreetOrAddressLine1 { get; set; }
        public string BuildingNumberOrAddressLine2 { get; set; }
        public string PostalCode { get; set; }
        public string Town { get; set; }
        public string Country { get; set; }
    }
}
