/*
 * A session handle that exposes only its ContractType to callers.
 */
using Quanotra.Banking.Model.Account;

namespace Quanotra.Banking.Transmission.Login
{
    public interface ILoginSession
    {
        ContractType Type { get; }
    }
}
