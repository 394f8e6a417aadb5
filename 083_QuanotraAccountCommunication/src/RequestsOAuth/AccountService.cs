/*
 * Factory for the HTTP-based account operations. It holds the root URI, machine id, account
 * manager and configuration. Each call creates a new operation object, which starts its request as
 * soon as it is built.
 */
using Quanotra.Account.Model;
using Quanotra.Configuration.Model;
using System;
using System.Net.Http;
using System.Threading;

namespace Quanotra.Account.Communication.RequestsOAuth
{
    public class AccountService : IAccountService
    {
        public AccountService(Uri rootUri, Guid machineId, IAccountManager accountmanager, IConfiguration configuration)
        {
            // String concatenation: a root ending in /api/ gives /api/sync/v1/, while a root
            // without the final slash would join the segments with no separator.
            this.RootUri = new Uri($"{rootUri}sync/v1/");
            this.MachineId = machineId;
            this.Accountmanager = accountmanager;
            this.Configuration = configuration;
        }

        public Uri RootUri { get; }
        public Guid MachineId { get; }
        public IAccountManager Accountmanager { get; }
        public IConfiguration Configuration { get; }

        public IAccountValidator AccountLogin(CancellationToken ct)
        {
            return new AccountLogin(Accountmanager, Configuration, RootUri, MachineId, ct);
        }

        public IAccountValidator AccountGetter(CancellationToken ct)
        {
            return new AccountGetter(Accountmanager, Configuration, RootUri, MachineId, ct);
        }

        public IAccount AccountLogout(CancellationToken ct)
        {
            return new AccountLogout(Accountmanager, Configuration, RootUri, MachineId, ct);
        }

    }
}
