/*
 * Copies one stored item file from the bucket folder into the caller's output stream. A missing
 * item named "settings" gives an empty-file result instead of an error. Any other missing or
 * locked file raises a RequestException whose last argument is true. The file is opened
 * exclusively while copying, so other opens of the same file fail until it is closed.
 */
using System.Linq;
using Quanotra.Bucket.HttpClient;
using Quanotra.Bucket.ModelClient;
using Quanotra.Bucket.ModelClient.Results;
using Quanotra.Bucket.ModelCommon.Results;
using Quanotra.Sync.Storage;
using Quanotra.Utility;
using Quanotra.Utility.IO.Model.Adapters;
using Quanotra.Utility.IO.Model.FileSystem;
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Quanotra.Bucket.LocalBucketStore.Requests
{
    internal sealed class BucketDownloader : IBucketDownloader
    {
        private readonly string bucketId;
        private readonly string itemName;
        private IOutputStream output;

        public BucketDownloader(string bucketId, string itemName, IOutputStream output)
        {
            this.bucketId = bucketId;
            // A null name becomes empty, so the path is the bucket folder itself, which
            // File.Exists reports as absent; the missing-file branch then throws with an empty
            // name.
            this.itemName = itemName ?? "";
            this.output = output;
        }

        public async Task<DownloadResult> GetResult(CancellationToken ct)
        {
            string localPath = Path.Combine(LocalStore.Current.LocalStoreFolder, bucketId, itemName);
            // Names may carry a prefix before the first hyphen, and only the part after it is
            // named in the not-found message.
            string[] truncatedItemName = itemName.Split('-');
            string error = truncatedItemName[0];

            if (!File.Exists(localPath))
            {
                //Server returns no file if none has been uploaded yet, git engine would then crash
                if (!    itemName.Equals("settings"))
                {
                    // For "abc-notes-1" the message names "notes-1", the parts after the first
                    // hyphen joined again; a name with no hyphen is reported whole.
                    if (truncatedItemName.Length > 1)
                    {
                        var truncatedItemNameTrueLength = truncatedItemName.ToList().GetRange(1, truncatedItemName.Length - 1);
                        error = string.Join("-", truncatedItemNameTrueLength);
                        throw new RequestException($"File {error} not found in local bucket", error, true);
                    }
                    error = itemName;
                    throw new RequestException($"File {error} not found in local bucket", error, true);
                }
                else
                {
                    // Zero size and the EmptyFile code let callers treat a settings item that was
                    // never uploaded as empty content.
                    return new DownloadResult("no-name", 0, ResultCode.EmptyFile, "");
                }

            }
            if (FileAndDirectory.IsFileLocked(localPath))
            {
                // Here error still holds the text before the first hyphen, for example "abc" for
                // "abc-notes-1".
                throw new RequestException($"File {error} busy, retry later", error, true);
            }
            // ReadWrite access with FileShare.None keeps every other open of this file out until
            // the copy ends and the using block closes it.
            using (var file = File.Open(localPath, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
            {
                await Adapter.Forward(file, output, ct).ConfigureAwait(false);
            }
            return new DownloadResult(itemName, 0, ResultCode.Success, "");
        }
    }

}
