/*
 * Declares an update handle whose awaited GetResult yields the resulting BucketDescription.
 */
using System.Threading;
using System.Threading.Tasks;
using Quanotra.Bucket.ModelCommon;

namespace Quanotra.Bucket.ModelClient
{
	public interface IBucketUpdater
	{
		Task<BucketDescription> GetResult(CancellationToken ct);
	}
}
