using Quanotra.Banking.Transmission.Implementation.Login;
using Quanotra.Banking.Transmission.Login;

namespace Quanotra.Banking.Transmission.Implementation.PostFinance
{
    /// <summary>
    /// PostFinance login data: e-finance number, user id and password, tagged with the PostFinanceEFinance
    /// contract type.
    /// </summary>
    internal class EFinanceLoginCredentials : LoginCredentials, ILoginCredentials
    {
        public EFinanceLoginCredentials(string eFinanceNumber, string userId, string password) : base(Model.Account.ContractType.PostFinanceEFinance)
        {
            this.EFinanceNumber = eFinanceNumber;
            this.UserId = userId;
            this.Password = password;
        }

        public string EFinanceNumber { get; }

        public string UserId { get; }

        public string Password { get; }
    }
}
