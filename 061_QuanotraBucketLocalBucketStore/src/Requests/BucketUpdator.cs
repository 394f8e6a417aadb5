/*
 * Updates a local bucket by returning the given description unchanged in an already completed
 * task. Nothing is written to disk, so the update only echoes what the caller passed in.
 */
using System.Threading;
using System.Threading.Tasks;
using Quanotra.Bucket.ModelClient;
using Quanotra.Bucket.ModelCommon;

namespace Quanotra.Bucket.LocalBucketStore.Requests
{

    internal class BucketUpdator : IBucketUpdater
    {
        private readonly BucketDescription description;

        public BucketUpdator(BucketDescription description)
        {
            this.description = description;
        }

        public Task<BucketDescription> GetResult(CancellationToken ct)
        {
            var taskUpdate = new TaskCompletionSource<BucketDescription>();
            taskUpdate.SetResult(description);
            return taskUpdate.Task;
        }
    }
}
