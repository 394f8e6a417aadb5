/*
 * Collects written content in a temporary file so it can later be copied to its final location.
 * Each Write appends the given bytes to the temporary file, and MoveFile copies that file to a
 * destination path. BucketUploaderItems calls MoveFile when it finishes an upload.
 */
using Quanotra.Utility;
using Quanotra.Utility.IO.Model.FileSystem;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Quanotra.Bucket.LocalBucketStore.Requests
{
    public class ContentCreator : IOutputStream
    {
        public Stream clonedStream;
        public readonly string tmpFile;
        private IEnumerable<byte> data = new List<byte>();

        public ContentCreator(CancellationToken ct)
        {
            this.clonedStream = new MemoryStream();
            // GetTempFileName creates an empty file with a unique name, so the first Write appends
            // to an existing empty file.
            this.tmpFile = Path.GetTempFileName();
        }

        public Task Close(CancellationToken ct)
        {
            var taskClose = new TaskCompletionSource<bool>();
            taskClose.SetResult(false);
            return taskClose.Task;
        }

        public Task Write(byte[] buffer, int length, CancellationToken ct)
        {

            // Only the first length bytes of the buffer are kept; a 4096-byte buffer with length
            // 10 appends 10 bytes.
            data = buffer.Take(length);


            // Writing to destination file, adding content
            using (FileStream stream = new FileStream(tmpFile, FileMode.Append))
            {
                stream.Write(data.ToArray(), 0, data.Count());
            }

            var taskWrite = new TaskCompletionSource<bool>();
            taskWrite.SetResult(true);
            return taskWrite.Task;
        }

        public void MoveFile(string filePath)
        {

            // The copy goes through TextFile.ExecuteCopyFile with its flag set to true, and
            // tmpFile still names the temporary file afterwards.
            TextFile.ExecuteCopyFile(this.tmpFile, filePath,true);

        }
    }
}
