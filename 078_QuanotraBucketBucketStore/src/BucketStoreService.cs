/*
 * Creates new buckets: it holds the root address, machine id, account manager and configuration.
 * CreateBucket returns a BucketCreator whose request is already under way.
 */
using Quanotra.Account.Model;
using Quanotra.Bucket.BucketStore.Requests;
using Quanotra.Bucket.ModelClient;
using Quanotra.Bucket.ModelCommon;
using Quanotra.Configuration.Model;
using System;
using System.Threading;

namespace Quanotra.Bucket.BucketStore
{
    public class BucketStoreService : IBucketStoreService
    {
        public BucketStoreService(Uri rootUri, Guid machineId, IAccountManager accountmanager, IConfiguration configuration)
        {
            // This is the same string join as in BucketService, so both services address the same
            // versioned root.
            RootUri = new Uri(rootUri + "sync/v1/");
            MachineId = machineId;
            AccountManager = accountmanager;
            this.Configuration = configuration;
        }

        public Uri RootUri { get; }
        public Guid MachineId { get; }
        public IAccountManager AccountManager { get; }
        public IConfiguration Configuration { get; }

        public IBucketCreator CreateBucket(BucketDescription description, CancellationToken ct)
        {
            return new BucketCreator(AccountManager, Configuration, RootUri, MachineId, description, ct);
        }
    }
}
