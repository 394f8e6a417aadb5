/*
 * Immutable payment address with structured street, building, postcode, town and country fields
 * plus an unstructured form and a postal box, all stored as given.
 */
using Quanotra.Banking.Model.Payment;

namespace Quanotra.Banking.Model.Implementation.Payment
{
    internal sealed class Address : IAddress
    {
        /// <summary>
        /// The parameters end with unstructured and then postalBox, while the properties list
        /// PostalBox third, so positional calls must follow this parameter order.
        /// </summary>
        public Address(string streetName, string buildingNumber, string postcode, string townName, string country, string unstructured, string postalBox)
        {
            this.StreetName = streetName;
            this.BuildingNumber = buildingNumber;
            this.Postcode = postcode;
            this.TownName = townName;
            this.Country = country;
            this.Unstructured = unstructured;
            this.PostalBox = postalBox;
        }

        public string StreetName { get; }
        public string BuildingNumber { get; }
        public string PostalBox { get; }
        public string Postcode { get; }
        public string TownName { get; }
        public string Country { get; }
        public string Unstructured { get; }
    }
}
