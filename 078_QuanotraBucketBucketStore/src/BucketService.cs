/*
 * Builds request objects for one bucket, all sharing the same root address, bucket id, machine id,
 * account manager and configuration. Each method passes those shared values, plus its own
 * arguments, to a request class in the Requests namespace. That class starts its HTTP call in its
 * constructor, and the caller awaits its GetResult. ContentCreator hands out writable streams. A
 * caller fills and closes them, puts them in a dictionary keyed by item name, and passes that
 * dictionary to UploadItems.
 */
using Quanotra.Account.Model;
using Quanotra.Bucket.BucketStore.Requests;
using Quanotra.Bucket.ModelClient;
using Quanotra.Bucket.ModelCommon;
using Quanotra.Configuration.Model;
using Quanotra.Utility.IO.Model.FileSystem;
using System;
using System.Collections.Generic;
using System.Threading;

namespace Quanotra.Bucket.BucketStore
{
    public class BucketService : IBucketService
    {
        /// <summary>
        /// The root's text and "sync/v1/" are joined as plain strings. The root should therefore
        /// end in a slash, or the text merges into its last path segment instead of adding new
        /// segments.
        /// </summary>
        public BucketService(Uri rootUri, String bucketId, Guid machineId, IAccountManager accountmanager, IConfiguration configuration)
        {
            RootUri = new Uri(rootUri + "sync/v1/");
            BucketId = bucketId;
            MachineId = machineId;
            Accountmanager = accountmanager;
            this.Configuration = configuration;
        }

        public Uri RootUri { get; }
        public string BucketId { get; }
        public Guid MachineId { get; }
        public IAccountManager Accountmanager { get; }
        public IConfiguration Configuration { get; }

        public IBucketDownloader DownloadTo(IBucketItemInfo item, IOutputStream output, CancellationToken ct)
        {
            return new BucketDownloader(Accountmanager, Configuration, RootUri, MachineId, BucketId, item.ItemName, output, ct);
        }

        public IBucketUploader UploadTo(IBucketItemInfo item, CancellationToken ct)
        {
            // The sequence number is formatted with the invariant culture, so the "seq" query
            // value has the same digits and sign on every machine.
            var seq = item.SequenceId.ToString(System.Globalization.CultureInfo.InvariantCulture);
            return new BucketUploader(Accountmanager, Configuration, RootUri, MachineId, BucketId, item.ItemName, seq, ct);
        }
        public IBucketDownloaderItems DownloadItems(string prefix, long before, long after, long without, CancellationToken ct)
        {
            return new BucketDownloaderItems(Accountmanager, Configuration, RootUri, MachineId, BucketId, prefix, before, after, without, ct);
        }

        public IBucketUpdater Update(BucketDescription description, CancellationToken ct)
        {
            return new BucketUpdator(Accountmanager, Configuration, RootUri, MachineId, BucketId, description, ct);
        }
        public IBucketUpdater UploadItems(string prefix, Dictionary<string, IOutputStream> content, CancellationToken ct)
        {
            return new BucketUploaderItems(Accountmanager, Configuration, RootUri, MachineId, BucketId, prefix, content, ct);
        }

        public IOutputStream ContentCreator(CancellationToken ct)
        {
            return new ContentCreator(ct);
        }
    }
}
