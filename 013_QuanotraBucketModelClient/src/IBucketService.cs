/*
 * Declares per-bucket operations, most of which return a handle rather than a finished result: the
 * caller obtains an uploader, downloader or updater, then awaits its GetResult. Content moves
 * through IOutputStream instances, and ContentCreator supplies one for building content.
 */
using System.Collections.Generic;
using System.Threading;
using Quanotra.Bucket.ModelCommon;
using Quanotra.Utility.IO.Model.FileSystem;

namespace Quanotra.Bucket.ModelClient
{
	public interface IBucketService
	{
		IBucketUploader UploadTo(IBucketItemInfo item, CancellationToken ct);
		IBucketDownloader DownloadTo(IBucketItemInfo item, IOutputStream output, CancellationToken ct);
		IBucketUpdater Update(BucketDescription description, CancellationToken ct);
		IBucketDownloaderItems DownloadItems(string prefix, long before, long after, long without, CancellationToken ct);
		IBucketUpdater UploadItems(string prefix, Dictionary<string, IOutputStream> content, CancellationToken ct);
		IOutputStream ContentCreator(CancellationToken ct);
	}
}
