/*
 * Groups the seven positioned fields of an address with no logic; each field holds whatever the
 * caller assigns and defaults to a field whose Value is null.
 */
namespace SwissQRInvoice.Model
{
    public class SwissQRInvoiceAddressFields
    {
        public SwissQRInvoiceField Type { get; set; }

        public SwissQRInvoiceField Name { get; set; }

        public SwissQRInvoiceField StreetNameOrAdrLine1 { get; set; }

        public SwissQRInvoiceField BuildingNumberOrAdrLine2 { get; set; }

        public SwissQRInvoiceField PostalCode { get; set; }

        public SwissQRInvoiceField TownName { get; set; }

        public SwissQRInvoiceField CountryCode { get; set; }
    }
}
