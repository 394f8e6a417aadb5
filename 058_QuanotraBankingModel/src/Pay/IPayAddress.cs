/*
 * Address parts as plain strings: street, PO box, zip, town and country code.
 */
namespace Quanotra.Banking.Model.Pay
{
    public interface IPayAddress
    {
        string Street { get; }

        string POBox { get; }

        string Zip { get; }

        string Town { get; }

        string CountryCode { get; }
    }
}
