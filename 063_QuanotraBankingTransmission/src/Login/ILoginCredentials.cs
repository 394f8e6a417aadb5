using Quanotra.Banking.Model.Account;

namespace Quanotra.Banking.Transmission.Login
{
    /// <summary>
    /// Credentials of a login; Type tells which concrete credentials the JSON holds.
    /// </summary>
    public interface ILoginCredentials
    {
        ContractType Type { get; }
    }
}
