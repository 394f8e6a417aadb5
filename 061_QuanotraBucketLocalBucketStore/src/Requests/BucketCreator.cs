/*
 * Creates a local bucket by making a folder named after a new GUID under the local store folder,
 * and returns that id with the given description.
 */
using Quanotra.Bucket.ModelClient;
using Quanotra.Bucket.ModelCommon;
using Quanotra.Bucket.ModelCommon.Results;
using Quanotra.Sync.Storage;
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Quanotra.Bucket.LocalBucketStore.Requests
{

    internal class BucketCreator : IBucketCreator
    {

        private readonly BucketDescription description;

        public BucketCreator(BucketDescription description)
        {
            this.description = description;
        }

        public Task<CreationResult> GetResult(CancellationToken ct)
        {
            // Format "N" gives 32 hex digits with no hyphens, so the id works directly as a folder
            // name.
            var id = Guid.NewGuid().ToString("N");
            var creationResult = new CreationResult(description, id);
            string localPath = Path.Combine(LocalStore.Current.LocalStoreFolder, id);

            if (!Directory.Exists(localPath))
            {
                Directory.CreateDirectory(localPath);
            }

            // The work runs synchronously, and the result is wrapped in an already completed task
            // to fit the asynchronous interface.
            var taskCreation = new TaskCompletionSource<CreationResult>();
            taskCreation.SetResult(creationResult);

            return taskCreation.Task;

        }
    }

}
