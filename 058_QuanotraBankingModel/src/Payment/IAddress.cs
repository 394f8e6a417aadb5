/*
 * Address with street, building number, postal box, postcode, town, country and a free-text
 * unstructured line, all as strings.
 */
namespace Quanotra.Banking.Model.Payment
{
    public interface IAddress
    {
        string StreetName { get; }

        string BuildingNumber { get; }

        string PostalBox { get; }

        string Postcode { get; }

        string TownName { get; }

        string Country { get; }

        string Unstructured { get; }
    }
}
