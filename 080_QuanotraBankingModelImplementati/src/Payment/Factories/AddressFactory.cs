/*
 * Builds IAddress values in three shapes; the structured and unstructured variants both go through
 * Create and pass null for the other form's fields.
 */
using Quanotra.Banking.Model.Payment;
using Quanotra.Banking.Model.Payment.Factories;

namespace Quanotra.Banking.Model.Implementation.Payment.Factories
{
    internal sealed class AddressFactory : Factory<IAddress, Address>, IAddressFactory
    {
        public IAddress Create(string streetName, string buildingNumber, string postcode, string townName, string country, string postalBox, string unstructured)
        {
            // The Address constructor takes unstructured before postalBox, the reverse of this
            // method's parameter order, so the two are swapped here.
            return new Address(streetName, buildingNumber, postcode, townName, country, unstructured, postalBox);
        }

        public IAddress CreateStructured(string streetName, string buildingNumber, string postcode, string townName, string country, string postalBox)
        {
            return this.Create(streetName, buildingNumber, postcode, townName, country, postalBox, null);
        }

        public IAddress CreateUnstructured(string unstructured, string country)
        {
            return this.Create(null, null, null, null, country, null, unstructured);
        }
    }
}
