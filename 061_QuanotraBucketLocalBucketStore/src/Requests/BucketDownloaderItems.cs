/*
 * Lists every file at the top level of a bucket folder and opens each one exclusively. It returns
 * the open streams keyed by the given prefix and by a name with any three-character tag removed.
 * The streams go to the caller inside the result, and the caller must dispose them. If any file is
 * locked, the streams already opened are disposed before the exception is thrown.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Quanotra.Bucket.HttpClient;
using Quanotra.Bucket.ModelClient;
using Quanotra.Bucket.ModelClient.Results;
using Quanotra.Sync.Storage;
using Quanotra.Utility;


namespace Quanotra.Bucket.LocalBucketStore.Requests
{
    public class BucketDownloaderItems : IBucketDownloaderItems
    {
        private readonly string bucketId;

        private readonly string prefix;

        /// <summary>
        /// The before, after, without and token arguments are accepted but not stored.
        /// </summary>
        public BucketDownloaderItems(string bucketId,string prefix,long before, long after, long without,CancellationToken ct)
        {
            this.bucketId = bucketId;
            this.prefix = prefix;
        }
        public Task<DownloadItemsResult> GetResult(CancellationToken ct)
        {
            string localPath = Path.Combine(LocalStore.Current.LocalStoreFolder, bucketId);
            // GetFiles lists only the top level of the folder and throws if the bucket folder does
            // not exist.
            string[] files = Directory.GetFiles(localPath);


            Dictionary<ItemNameDecomposed, Stream> files2 = new Dictionary<ItemNameDecomposed, Stream>();

            foreach (var file in files)
            {

                var path = file;

                var fileName = Path.GetFileName(file);
                var fileSplitted = fileName.Split('-');
                var name = fileSplitted[0];

                var fileNameTruncated = fileName;

                // A name like "abc-notes" has three characters before its first hyphen, so
                // Substring(4) drops "abc-" and leaves "notes"; "notes" and "ab-notes" keep their
                // full names.
                if (name.Length == 3 && fileSplitted.Length > 1)
                {
                    fileNameTruncated =  fileName.Substring(4);
                }
                else
                {
                    // Server side not active for local bucket

                    var destNameEventually = Path.Combine(Path.GetDirectoryName(file), fileName);

                    // Naming as new file purpose
                    path = destNameEventually;

                    File.Move(file, destNameEventually);
                }
                if (FileAndDirectory.IsFileLocked(path))
                {
                    // The earlier streams are disposed to release their exclusive locks, because
                    // the caller never receives them once the exception is thrown.
                    foreach (var opened in files2.Values)
                    {
                        opened.Dispose();
                    }
                    throw new RequestException($"File {fileName} busy, retry later", fileName, true);
                }

                var stream2 = File.Open(path, FileMode.Open, FileAccess.ReadWrite, FileShare.None);
                // Two files whose truncated names match, such as "abc-x" and "xyz-x", share one
                // key, and the later stream replaces the earlier one in the dictionary.
                files2[new ItemNameDecomposed(prefix, fileNameTruncated)] = stream2;

            }

            var taskDownloaderItems = new TaskCompletionSource<DownloadItemsResult>();
            taskDownloaderItems.SetResult(new DownloadItemsResult(files2,0));
            return taskDownloaderItems.Task;
        }
    }

}
