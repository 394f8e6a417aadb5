/*
 * Holds a status, a status code, an IBAN and two IPayBank records, stored exactly as the
 * constructor receives them with no checks or defaults and exposed through get-only properties.
 */
using Quanotra.Banking.Model.Pay;

namespace Quanotra.Banking.Model.Implementation.Pay
{
    internal class IbanResponse : IIbanResponse
    {
        public IbanResponse(string status, int statusCode, string iban, IPayBank mainBank, IPayBank bankBranch)
        {
            this.Status = status;
            this.StatusCode = statusCode;
            this.Iban = iban;
            this.MainBank = mainBank;
            this.BankBranch = bankBranch;
        }

        public string Status { get; }
        public int StatusCode { get; }
        public string Iban { get; }
        public IPayBank MainBank { get; }
        public IPayBank BankBranch { get; }
    }
}
