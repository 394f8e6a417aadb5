/*
 * Postal address of a bank entry, with street, building number and post box kept apart.
 */
namespace Quanotra.Pay.SixIbanTool
{
    public interface IBankAddress
    {
        string Street { get; }

        string BuildingNumber { get; }

        string POBox { get; }

        string Zip { get; }

        string Town { get; }

        string CountryCode { get; }
    }
}
