/*
 * IBAN lookup result with status text and code, the IBAN, and the main bank and branch.
 */
namespace Quanotra.Banking.Model.Pay
{
    public interface IIbanResponse
    {
        string Status { get; }

        int StatusCode { get; }

        string Iban { get; }

        IPayBank MainBank { get; }

        IPayBank BankBranch { get; }
    }
}
