/*
 * Read-only postal address nested in PayBank; all five strings are stored as the constructor
 * receives them, so null values pass through unchanged.
 */
using Quanotra.Banking.Model.Pay;

namespace Quanotra.Banking.Model.Implementation.Pay
{
    internal class PayAddress : IPayAddress
    {
        public PayAddress(string street, string pOBox, string zip, string town, string countryCode)
        {
            this.Street = street;
            this.POBox = pOBox;
            this.Zip = zip;
            this.Town = town;
            this.CountryCode = countryCode;
        }

        public string Street { get; }
        public string POBox { get; }
        public string Zip { get; }
        public string Town { get; }
        public string CountryCode { get; }
    }
}
