/*
 * Creates buckets for the local store, adding "sync/v1/" to the root address and keeping the
 * account manager and configuration only as properties. Bucket creation goes to BucketCreator,
 * which makes a folder under a new id.
 */
using Quanotra.Account.Model;
using Quanotra.Bucket.LocalBucketStore.Requests;
using Quanotra.Bucket.ModelClient;
using Quanotra.Bucket.ModelCommon;
using Quanotra.Configuration.Model;
using System;
using System.Threading;

namespace Quanotra.Bucket.LocalBucketStore
{
    public class LocalBucketStoreService : IBucketStoreService
    {
        public LocalBucketStoreService(Uri rootUri, IAccountManager accountmanager, IConfiguration configuration)
        {
            this.RootUri = new Uri(rootUri?.ToString() + "sync/v1/");

            this.AccountManager = accountmanager;

            this.Configuration = configuration;
        }

        public Uri RootUri { get; }

        public IAccountManager AccountManager { get; }

        public IConfiguration Configuration { get; }

        public IBucketCreator CreateBucket(BucketDescription description, CancellationToken ct)
        {
            return new BucketCreator(description);
        }

    }
}
