/*
 * Builds addresses in structured form, in unstructured form, or with every part given, plus JSON
 * conversion.
 */
using Quanotra.Banking.Base.Json;

namespace Quanotra.Banking.Model.Payment.Factories
{
    public interface IAddressFactory : IJsonSerializable<IAddress>
    {
        IAddress Create(string streetName, string buildingNumber, string postcode, string townName, string country,
            string postalBox, string unstructured);

        IAddress CreateStructured(string streetName, string buildingNumber, string postcode, string townName,
            string country, string postalBox);

        /// <summary>
        /// Only the free-text line and the country are taken here.
        /// </summary>
        IAddress CreateUnstructured(string unstructured, string country);
    }
}
