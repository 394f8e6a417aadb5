using Quanotra.Banking.Model.Account;
using Quanotra.Banking.Transmission.Implementation.Login;

namespace Quanotra.Banking.Transmission.Implementation.PostFinance
{
    /// <summary>
    /// Credentials for the PostFinanceEFinance contract type; the signer casts to this type and expects all three
    /// values to be set.
    /// </summary>
    internal class PostFinanceLoginCredentials : LoginCredentials
    {
        public PostFinanceLoginCredentials(string financeNumber, string userId, string password)
          : base(ContractType.PostFinanceEFinance)
        {
            this.FinanceNumber = financeNumber;
            this.UserId = userId;
            this.Password = password;
        }

        public string FinanceNumber { get; }
        public string UserId { get; }
        public string Password { get; }
    }
}
