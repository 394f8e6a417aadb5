/*
 * Contract for a bucket item whose content can be read as a stream or copied asynchronously, with
 * cancellation, to an output.
 */
using System.IO;
using System.Threading.Tasks;
using Quanotra.Bucket.ModelCommon;
using Quanotra.Utility.IO.Model.FileSystem;

namespace Quanotra.Bucket.ModelCommon
{
    public interface IBucketItem : IBucketItemInfo
    {
        Stream GetStream();
        Task CopyTo(IOutputStream output, System.Threading.CancellationToken ct);
    }
}
