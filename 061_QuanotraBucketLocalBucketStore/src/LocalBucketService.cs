/*
 * Implements the operations of one local bucket by handing each call to a request object, each
 * built with the bucket id stored at construction. The request objects do the file work in a
 * folder named after that id under the local store folder, and callers then await their GetResult.
 * Multi-item upload relies on streams made by ContentCreator, because BucketUploaderItems casts
 * each value to that type when it finishes.
 */
using Quanotra.Bucket.LocalBucketStore.Requests;
using Quanotra.Bucket.ModelClient;
using Quanotra.Bucket.ModelCommon;
using Quanotra.Utility.IO.Model.FileSystem;
using System.Collections.Generic;
using System.Threading;

namespace Quanotra.Bucket.LocalBucketStore
{
    public class LocalBucketService : IBucketService
    {
        public LocalBucketService(string bucketId)
        {
            this.BucketId = bucketId;
        }

        public string BucketId { get; }

        public IBucketDownloader DownloadTo(IBucketItemInfo item, IOutputStream output, CancellationToken ct)
        {
            return new BucketDownloader(this.BucketId, item.ItemName, output);
        }

        public IBucketUploader UploadTo(IBucketItemInfo item, CancellationToken ct)
        {
            return new BucketUploader(this.BucketId,item.ItemName);
        }

        public IBucketUpdater Update(BucketDescription description, CancellationToken ct)
        {
            return new BucketUpdator(description);
        }

        /// <summary>
        /// The before, after and without values are passed on but not kept by
        /// BucketDownloaderItems, and the pattern becomes the prefix of each returned item name
        /// rather than a filter.
        /// </summary>
        public IBucketDownloaderItems DownloadItems(string pattern,long before, long after, long without,CancellationToken ct)
        {
            return new BucketDownloaderItems(BucketId, pattern,before,after,without,ct);
        }

        public IBucketUpdater UploadItems(string prefix, Dictionary<string, IOutputStream> content, CancellationToken ct)
        {
            return new BucketUploaderItems(BucketId,content,prefix);
        }

        /// <summary>
        /// Each call gives a new ContentCreator backed by its own temporary file; UploadItems
        /// finishes these streams.
        /// </summary>
        public IOutputStream ContentCreator(CancellationToken ct)
        {
            return new ContentCreator(ct);
        }
    }
}
