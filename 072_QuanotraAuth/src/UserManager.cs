using Quanotra.Net.Utilities;

using System;
using System.Threading;
using System.Threading.Tasks;

namespace Quanotra.Auth
{
    /// <summary>
    /// The user store of the account server, which hands it to these extensions.
    /// </summary>
    public interface IReadOnlyUserManager
    {
        /// <summary>The user, or null if there is none with this id.</summary>
        Task<UserIdentity> TryGetUser(Guid id);

        /// <summary>The user holding a credential with this login, or null.</summary>
        Task<UserIdentity> TryGetUser(string login);
    }

    public interface IUserManager : IReadOnlyUserManager
    {
        /// <summary>
        /// Applies the update to the stored user; the result tells whether it was stored, left
        /// unchanged or lost against a concurrent update, with the version now stored.
        /// </summary>
        Task<OptimisticStatusVersion> TryUpdateUser(Guid id, Func<UserIdentity, CancellationToken, Task<Optimistic<UserIdentity>>> update);
    }

    public readonly record struct OptimisticStatusVersion(OptimisticStatus Status, OptimisticLockVersion Version);
}
