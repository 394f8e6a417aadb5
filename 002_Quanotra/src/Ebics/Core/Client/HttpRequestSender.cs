/*
 * Posts one serialized EBICS request to the session's bank URL and keeps the HTTP status and
 * response body for the caller to read once Send has finished; EbicsCoreClient.Send waits on Send
 * and then reads ResponseBody. ContentFactory holds the response bytes in memory.
 */
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Quanotra.Ebics.Core.Exceptions;
using Quanotra.Ebics.Core.Interfaces;

namespace Quanotra.Ebics.Core.Client
{
    /// <summary>
    /// Posts one EBICS message to the bank URL; an HTTP status other than success throws.
    /// </summary>
    public sealed class HttpRequestSender : IHttpRequestSender
    {
        /// <summary>
        /// One static HttpClient is shared by every sender, so connections are reused across
        /// messages.
        /// </summary>
        private static readonly HttpClient client = new HttpClient();
        private readonly IEbicsCoreSession session;
        private readonly IEbicsRootElement request;

        public HttpRequestSender(IEbicsCoreSession session, IEbicsRootElement request)
        {
            this.session = session;
            this.request = request;
        }

        public async Task Send()
        {
            var content = new ByteArrayContent(this.request.ToByteArray());
            content.Headers.ContentType = new MediaTypeHeaderValue("text/xml") { CharSet = "UTF-8" };
            // The response is disposed when the block ends, so the body is read fully into a byte
            // array inside it.
            using (var response = await client.PostAsync(this.session.Bank.Url, content))
            {
                // The status is stored before the check, so it is set even when Send throws.
                this.HttpStatusCode = response.StatusCode;
                if (!response.IsSuccessStatusCode)
                {
                    throw new EbicsException(string.Format(this.session.Configuration.Res.GetString("http.code.error"), "$" + response.StatusCode));
                }
                // Set only on success; after a failed status it keeps its earlier value.
                this.ResponseBody = new ContentFactory(await response.Content.ReadAsByteArrayAsync());
            }
        }

        public HttpStatusCode HttpStatusCode { get; set; }

        public IContentFactory ResponseBody { get; set; }
    }

    /// <summary>
    /// Message content held in memory.
    /// </summary>
    public sealed class ContentFactory : IContentFactory
    {
        public ContentFactory(byte[] content)
        {
            this.Content = content;
        }

        public byte[] Content { get; }

        /// <summary>
        /// Each read gives a new stream starting at position zero over the same array.
        /// </summary>
        public Stream Stream => new MemoryStream(this.Content);
    }
}
