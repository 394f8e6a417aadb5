/*
 * Uploads one item by appending each written buffer to the item file in the bucket folder. The
 * class serves both as the uploader and as the output stream the caller writes into. The
 * constructor prepares the target: it creates the bucket folder and, for an existing item other
 * than "settings", checks the lock and passes the file to TextFile.ManageFile before any appends.
 * An item named "settings" is never written, yet the upload still reports success.
 */
using Quanotra.Utility;
using Quanotra.Utility.IO.Model.FileSystem;
using Quanotra.Bucket.HttpClient;
using Quanotra.Bucket.ModelClient;
using Quanotra.Bucket.ModelClient.Results;
using Quanotra.Bucket.ModelCommon.Results;
using Quanotra.Sync.Storage;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Quanotra.Bucket.LocalBucketStore.Requests
{
    internal sealed class BucketUploader : IBucketUploader, IOutputStream
    {
        private readonly string bucketId;
        private readonly string itemName;
        private readonly string originPath;
        private IEnumerable<byte> data = new List<byte>();

        public BucketUploader(string bucketId, string itemName)
        {
            this.bucketId = bucketId;
            this.itemName = itemName;
            var localPath = Path.Combine(LocalStore.Current.LocalStoreFolder, this.bucketId);
            this.originPath = Path.Combine(localPath, this.itemName);

            if (!Directory.Exists(localPath))
            {
                Directory.CreateDirectory(localPath);
            }

            if (File.Exists(originPath) && IsNotSettings())
            {
                if (FileAndDirectory.IsFileLocked(originPath))
                {
                    throw new RequestException($"File {this.itemName} busy, retry later", this.itemName, true);
                }
                // This runs once per upload, so the later Write calls append after whatever
                // ManageFile leaves in the file.
                TextFile.ManageFile(originPath, new List<string>() { "" }, WritingType.Text);
            }
        }

        /// <summary>
        /// Close does no work, since each Write opens and closes the file itself.
        /// </summary>
        public Task Close(CancellationToken ct)
        {
            var taskClose = new TaskCompletionSource<bool>();
            taskClose.SetResult(false);
            return taskClose.Task;
        }

        public Task Write(byte[] buffer, int length, CancellationToken ct)
        {
            // Only the first length bytes of the buffer count, so with a 4096-byte buffer and a
            // length of 100, 100 bytes are appended.
            data = buffer.Take(length);

            if (IsNotSettings())
            {
                // Writing to destination file, adding content
                using (FileStream stream = new FileStream(originPath, FileMode.Append, FileAccess.Write, FileShare.None))
                {
                    // Append mode creates the file if it is absent, and FileShare.None holds it
                    // exclusively only for the length of this one write.
                    stream.Write(data.ToArray(), 0, data.Count());
                }
            }

            var taskWrite = new TaskCompletionSource<bool>();
            taskWrite.SetResult(true);
            return taskWrite.Task;
        }

        /// <summary>
        /// Success is reported no matter how many writes occurred or whether the item was settings.
        /// </summary>
        public Task<UploadResult> GetResult(CancellationToken ct)
        {
            var taskUpload = new TaskCompletionSource<UploadResult>();
            taskUpload.SetResult(new UploadResult(0, ResultCode.Success));
            return taskUpload.Task;
        }
        private bool IsNotSettings() { return !itemName.Equals("settings"); }
    }
}
