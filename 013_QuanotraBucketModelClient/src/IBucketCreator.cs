/*
 * Declares an asynchronous handle whose awaited GetResult yields the CreationResult of creating a
 * bucket.
 */
using System.Threading;
using System.Threading.Tasks;
using Quanotra.Bucket.ModelCommon;
using Quanotra.Bucket.ModelCommon.Results;

namespace Quanotra.Bucket.ModelClient
{
	public interface IBucketCreator
	{
		Task<CreationResult> GetResult(CancellationToken ct);
	}
}
