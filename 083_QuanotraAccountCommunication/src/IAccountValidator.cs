/*
 * Contract for an account operation whose awaited result is the resolved IUser.
 */
using Quanotra.Account.Model;
using System.Threading;
using System.Threading.Tasks;

namespace Quanotra.Account.Communication
{
    public interface IAccountValidator
    {
        Task<IUser> GetResult(CancellationToken ct);
    }
}
