/*
 * Contract for an account operation whose awaited result carries no value.
 */
using System.Threading;
using System.Threading.Tasks;

namespace Quanotra.Account.Communication
{
    public interface IAccount
    {
        Task GetResult(CancellationToken ct);
    }
}
