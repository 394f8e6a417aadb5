/*
 * Exposes a ContractType and an asynchronous DisposeAsync that returns a Task.
 */
using Quanotra.Banking.Model.Account;
using System.Threading.Tasks;

namespace Quanotra.Banking.Transmission.Login
{
    public interface ISessionListener
    {
        ContractType Type { get; }
        Task DisposeAsync();
    }
}
