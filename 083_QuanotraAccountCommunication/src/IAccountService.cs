/*
 * Factory contract producing account operations: login and user fetch yield IAccountValidator, and
 * logout yields IAccount.
 */
using System;
using System.Threading;

namespace Quanotra.Account.Communication
{
    public interface IAccountService
    {
        public Uri RootUri { get; }

        IAccountValidator AccountLogin(CancellationToken ct);

        IAccountValidator AccountGetter(CancellationToken ct);

        IAccount AccountLogout(CancellationToken ct);
    }
}
