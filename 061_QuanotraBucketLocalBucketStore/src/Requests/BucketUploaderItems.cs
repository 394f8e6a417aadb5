/*
 * Uploads several items at once in two phases. The constructor prepares one target file per
 * dictionary key in the bucket folder: it creates missing files empty and passes existing ones to
 * TextFile.ManageFile, skipping "settings" in both cases. GetResult then copies each
 * ContentCreator's temporary file to its target and returns a description carrying the bucket id
 * and Enabled status. Every dictionary value must be a ContentCreator.
 */
using Quanotra.Utility.IO.Model.FileSystem;
using Quanotra.Bucket.HttpClient;
using Quanotra.Bucket.ModelClient;
using Quanotra.Bucket.ModelCommon;
using Quanotra.Sync.Storage;
using Quanotra.Utility;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Quanotra.Bucket.LocalBucketStore.Requests
{
    public class BucketUploaderItems : IBucketUpdater
    {

        public readonly string bucketId;
        private readonly string prefix;
        private Dictionary<string, IOutputStream> contents;

        public BucketUploaderItems(
            string bucketId,
            Dictionary<string, IOutputStream> contents,
            string prefix)
        {
            this.bucketId = bucketId;

            var localPath = Path.Combine(LocalStore.Current.LocalStoreFolder, this.bucketId);
            this.prefix = prefix;
            this.contents = contents;

            foreach (KeyValuePair<string, IOutputStream> kvp in contents)
            {

                // Keys are used as file names relative to the bucket folder.
                var path = Path.Combine(localPath, kvp.Key);

                // Create file in local filesystem
                if (!Directory.Exists(localPath))
                {
                    Directory.CreateDirectory(localPath);
                }

                // A newly created file has no content, so continue skips the lock check and
                // rewrite below.
                if (!File.Exists(path) && !kvp.Key.Equals("settings"))
                {
                    // File.Create returns an open stream, which is closed at once so the file is
                    // not left locked for the later copy.
                    File.Create(path).Close();
                    continue;
                }

                // only do once => overwrite destination file
                if (!kvp.Key.Equals("settings"))
                {
                    if (FileAndDirectory.IsFileLocked(path))
                    {
                        throw new RequestException($"File {kvp.Key} busy, retry later", kvp.Key, true);
                    }

                    TextFile.ManageFile(path, new List<string>() { "" });
                }
            }
        }

        public Task<BucketDescription> GetResult(CancellationToken ct)
        {
            foreach (KeyValuePair<string, IOutputStream> kvp in contents)
            {
                // The as cast yields null for any other stream type, and the MoveFile call would
                // then throw.
                var creation = kvp.Value as ContentCreator;
                var localPath = Path.Combine(LocalStore.Current.LocalStoreFolder, bucketId);
                var destinationPath = Path.Combine(localPath, kvp.Key);
                // Unlike the constructor, this step also handles the settings key and copies its
                // temporary content into place.
                creation.MoveFile(destinationPath);
            }

            var taskUploaderItems = new TaskCompletionSource<BucketDescription>();
            // The other text fields are empty and the number is zero, so callers get back only the
            // id and Enabled status.
            taskUploaderItems.SetResult(new BucketDescription(bucketId,"","","", BucketStatus.Enabled,0));
            return taskUploaderItems.Task;
        }
    }

}
