/*
 * Uploads one item by streaming a PUT body from bytes the caller writes. The class is both the
 * uploader and the output stream. Write queues copies of the data, and the HTTP content drains
 * that queue into the request body. Close marks the queue complete, which ends the body, and
 * returns the pending response. GetResult maps OK and Conflict to an UploadResult carrying the
 * server's item sequence.
 */
using Quanotra.Account.Model;
using Quanotra.Bucket.HttpClient;
using Quanotra.Bucket.ModelClient;
using Quanotra.Bucket.ModelClient.Results;
using Quanotra.Bucket.ModelCommon;
using Quanotra.Bucket.ModelCommon.Results;
using Quanotra.Configuration.Model;
using Quanotra.Utility.IO.Model.FileSystem;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Threading.Tasks.Dataflow;

namespace Quanotra.Bucket.BucketStore.Requests
{
    sealed class BucketUploader : IBucketUploader, IOutputStream
    {
        private readonly Task<HttpResponseMessage> response;
        private readonly BufferBlock<byte[]> queue;

        public BucketUploader(IAccountManager accountManager, IConfiguration configuration, Uri uri, Guid machineId, String bucketId, String itemName, String itemSeq, CancellationToken ct)
        {
            var client = new HttpClientGenerator().GetHttpClient(machineId, accountManager, configuration);

            // The lambda runs when the request body is sent. It writes each queued buffer in order
            // and loops until the queue is both completed and empty. It then flushes and disposes
            // the stream, which ends the body. Until Close is called, the body stays open.
            var content = new PushStreamContent(async (stream, httpContent, context) =>
            {
                while (await queue.OutputAvailableAsync(ct).ConfigureAwait(false))
                {
                    var buffer = await queue.ReceiveAsync(ct).ConfigureAwait(false);
                    await stream.WriteAsync(buffer, 0, buffer.Length, ct).ConfigureAwait(false);
                }

                await stream.FlushAsync().ConfigureAwait(false);
                stream.Dispose();
            });

            // The lambda reads the queue field when it runs, not when it is created. The field
            // only has to be set before PutAsync below starts the request.
            queue = new BufferBlock<byte[]>();

            Uri url = new Uri(uri + $"buckets/" + bucketId + "/items/" + Uri.EscapeDataString(itemName)+"?" 
                + $"seq="+ itemSeq);
            response = client.PutAsync(url, content, ct);
        }

        /// <summary>
        /// The returned task is the PUT itself. Awaiting it waits for the server's response, not
        /// just for the queue to drain.
        /// </summary>
        public Task Close(CancellationToken ct)
        {
            queue.Complete();
            return response;
        }

        public async Task Write(byte[] buffer, int length, CancellationToken ct)
        {
            // Only the first length bytes are copied into a new array. The caller may reuse its
            // buffer as soon as the send completes.
            await queue.SendAsync(buffer.Take(length).ToArray(), ct);
        }

        

        public async Task<UploadResult> GetResult(CancellationToken ct)
        {
            HttpResponseMessage response;
            try
            {
                response = await this.response;
            }
            catch (Exception exception)
            {
                throw new RequestException(exception.Message, HttpStatusCode.ServiceUnavailable, false);
            }

            // Conflict also carries an item body; its sequence is returned with a SequenceMismatch code
            // instead of throwing.
            if (response.StatusCode == HttpStatusCode.OK || response.StatusCode == HttpStatusCode.Conflict)
            {
                var serialized = response.Content.ReadAsStringAsync();
                BucketItemInfo item = JsonConvert.DeserializeObject<BucketItemInfo>(await serialized);

                ResultCode ee = ResultCode.Success;
                if (response.StatusCode == HttpStatusCode.Conflict)
                { ee = ResultCode.SequenceMismatch; }

                return new UploadResult(item.SequenceId, ee);
            } else
            {
                string v = await response.Content.ReadAsStringAsync();
                if (String.IsNullOrEmpty(v))
                {
                    v = response.ReasonPhrase;
                }
                throw new RequestException(v, response.StatusCode, true);
            }
        }
    }
}
