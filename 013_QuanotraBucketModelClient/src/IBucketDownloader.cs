/*
 * Declares a single-item download handle; awaiting GetResult with a cancellation token yields the
 * DownloadResult.
 */
using System.Threading;
using System.Threading.Tasks;
using Quanotra.Bucket.ModelClient.Results;

namespace Quanotra.Bucket.ModelClient
{
	public interface IBucketDownloader
	{
		Task<DownloadResult> GetResult(CancellationToken ct);
	}
}
