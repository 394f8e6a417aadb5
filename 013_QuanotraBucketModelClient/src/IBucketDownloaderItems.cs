/*
 * Declares a multi-item download handle; awaiting GetResult with a cancellation token yields a
 * DownloadItemsResult.
 */
using System.Threading;
using System.Threading.Tasks;
using Quanotra.Bucket.ModelClient.Results;

namespace Quanotra.Bucket.ModelClient
{
	public interface IBucketDownloaderItems
	{
		Task<DownloadItemsResult> GetResult(CancellationToken ct);
	}
    
}
