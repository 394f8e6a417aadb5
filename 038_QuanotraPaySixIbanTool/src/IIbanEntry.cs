/*
 * An IBAN together with the bank entries and ISO information found for it.
 */
namespace Quanotra.Pay.SixIbanTool
{
    public interface IIbanEntry
    {
        string Iban { get; }

        IBankEntry Bank { get; }

        IBankEntry MainBank { get; }

        IBankEntry BankBranch { get; }

        IIsoInformation IsoInformation { get; }
    }
}
