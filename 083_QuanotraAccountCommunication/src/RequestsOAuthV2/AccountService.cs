/*
 * Factory for the OAuth v2 account operations. Each call wraps the account manager, plus the
 * shared TokenValidator for login and getter, in a new object that does no network work until
 * GetResult is awaited.
 */
using Quanotra.Account.Common;
using Quanotra.Account.Model;
using System;
using System.Net.Http;
using System.Threading;

namespace Quanotra.Account.Communication.RequestsOAuthV2
{
    public class AccountService : IAccountService
    {
        public AccountService(Uri rootUri, IAccountManager accountmanager, TokenValidator tokenValidator)
        {
            // Same concatenation as the HTTP service, so the root needs its trailing slash.
            this.RootUri = new Uri($"{rootUri}sync/v1/");
            this.Accountmanager = accountmanager;
            this.TokenValidator = tokenValidator;
        }

        public Uri RootUri { get; }
        public IAccountManager Accountmanager { get; }
        public TokenValidator TokenValidator { get; }

        public IAccountValidator AccountLogin(CancellationToken ct)
        {
            return new AccountLogin(Accountmanager, TokenValidator);
        }

        public IAccountValidator AccountGetter(CancellationToken ct)
        {
            return new AccountGetter(Accountmanager, TokenValidator);
        }

        public IAccount AccountLogout(CancellationToken ct)
        {
            return new AccountLogout(Accountmanager);
        }

    }
}
