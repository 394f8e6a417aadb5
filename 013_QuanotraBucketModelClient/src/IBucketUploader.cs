/*
 * Declares an upload handle that is itself an IOutputStream, so content is written through it, and
 * GetResult yields the UploadResult.
 */
using System.Threading;
using System.Threading.Tasks;
using Quanotra.Bucket.ModelClient.Results;
using Quanotra.Utility.IO.Model.FileSystem;

namespace Quanotra.Bucket.ModelClient
{
	public interface IBucketUploader : IOutputStream
	{
		Task<UploadResult> GetResult(CancellationToken ct);
	}
}
