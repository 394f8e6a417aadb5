/*
 * Base class for typed HTTP API clients. Each helper resolves a request path against the base URL
 * that the API provider returns for this client's service name and version. It sends the request
 * through the provider's retry policy. It then checks the status, deserializes a JSON body, or
 * wraps the raw bytes with their headers. Every helper goes through SendWithRetryPolicy, and the
 * optional error logger gets the body of a failed response before the success check throws. One
 * HttpClient is created from the factory and used by every call on the instance.
 */
#nullable enable

using Quanotra.Net.Json;
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace Quanotra.Net.Utilities
{
    public abstract class AbstractClient<T> where T : AbstractClient<T>
    {
        /// <summary>
        /// All four arguments are required. The service name and version are passed to the provider
        /// on every request, so the base URL is resolved per call, not once at construction.
        /// </summary>
        protected AbstractClient(IHttpClientFactory factory, IApiProvider apiProvider, string serviceName, string serviceVersion)
        {
            ArgumentNullException.ThrowIfNull(factory);
            ArgumentNullException.ThrowIfNull(apiProvider);
            ArgumentNullException.ThrowIfNull(serviceName);
            ArgumentNullException.ThrowIfNull(serviceVersion);
            this.ApiProvider = apiProvider;
            this.serviceName = serviceName;
            this.serviceVersion = serviceVersion;
            this.HttpClient = factory.CreateClient();
        }

        protected IApiProvider ApiProvider { get; }

        protected HttpClient HttpClient { get; }

        /// <summary>
        /// Joins the base URL and the path by plain string concatenation, and ApiProvider returns
        /// base URLs ending in '/'. One leading slash is dropped so the result doesn't get a double
        /// slash: base .../orders/v1/ with path "/items" gives .../orders/v1/items. An empty path
        /// yields the base URL itself.
        /// </summary>
        protected Uri CreateUri(string path)
        {
            ArgumentNullException.ThrowIfNull(path);
            if (path.Length > 0 && path[0] == '/')
            {
                path = path.Substring(1);
            }
            return new Uri($"{ApiProvider.GetServerBaseUrl(serviceName, serviceVersion).AbsoluteUri}{path}");
        }

        /// <summary>
        /// Sends a bodyless GET and ignores the body; a non-success status after retries surfaces
        /// as HttpRequestException from EnsureSuccessStatusCode.
        /// </summary>
        protected async Task Get(string path, Action<HttpRequestHeaders>? setHeaders = null, CancellationToken ct = default)
        {
            ArgumentNullException.ThrowIfNull(path);
            var response = await this.SendWithRetryPolicy(
                path,
                HttpMethod.Get,
                HttpContentProvider.Empty,
                setHeaders ?? new Action<HttpRequestHeaders>(DefaultSetHeaders),
                ct).ConfigureAwait(false);
            response.EnsureSuccessStatusCode();
        }

        protected async Task<TResult> Get<TResult>(string path, Action<HttpRequestHeaders>? setHeaders = null, Action<string>? errorLogger = null, CancellationToken ct = default)
        {
            ArgumentNullException.ThrowIfNull(path);
            var response = await this.SendWithRetryPolicy(
                path,
                HttpMethod.Get,
                HttpContentProvider.Empty,
                setHeaders ?? new Action<HttpRequestHeaders>(DefaultSetHeaders),
                ct).ConfigureAwait(false);
            // The logger reads the error body before the status is checked, so it runs even though
            // the success check below then throws.
            await LogError(errorLogger, response, ct).ConfigureAwait(false);
            // A string result skips JSON and returns the body as text. The (TResult)(object) round
            // trip is how a string is returned as a generic TResult, which the compiler won't
            // convert directly.
            var convert = typeof(TResult) == typeof(string) ?
                (TResult)(object)(await response.ExpectSuccessAndReadString(ct).ConfigureAwait(false)) :
                await response.ExpectSuccessAndDeserializeFromJson<TResult>(ct).ConfigureAwait(false);
            return convert!;
        }

        /// <summary>
        /// Differs from Get&lt;TResult&gt; only in using the MaybeNull deserialization helper and
        /// returning TResult? without the null-forgiving operator.
        /// </summary>
        protected async Task<TResult?> GetMaybeNull<TResult>(string path, Action<HttpRequestHeaders>? setHeaders = null, Action<string>? errorLogger = null, CancellationToken ct = default)
        {
            ArgumentNullException.ThrowIfNull(path);
            var response = await this.SendWithRetryPolicy(
                path,
                HttpMethod.Get,
                HttpContentProvider.Empty,
                setHeaders ?? new Action<HttpRequestHeaders>(DefaultSetHeaders),
                ct).ConfigureAwait(false);
            await LogError(errorLogger, response, ct).ConfigureAwait(false);
            var convert = typeof(TResult) == typeof(string) ?
                (TResult)(object)(await response.ExpectSuccessAndReadString(ct).ConfigureAwait(false)) :
                await response.ExpectSuccessAndDeserializeFromJsonMaybeNull<TResult>(ct).ConfigureAwait(false);
            return convert;
        }

        /// <summary>
        /// Returns the whole body as bytes along with the content and response headers, after the
        /// success check, for callers that need raw data rather than a deserialized object.
        /// </summary>
        protected async Task<MimeTypeDataResponse> GetContent(string path, Action<HttpRequestHeaders>? setHeaders = null, Action<string>? errorLogger = null, CancellationToken ct = default)
        {
            ArgumentNullException.ThrowIfNull(path);
            var response = await this.SendWithRetryPolicy(
                path,
                HttpMethod.Get,
                HttpContentProvider.Empty,
                setHeaders ?? new Action<HttpRequestHeaders>(DefaultSetHeaders),
                ct).ConfigureAwait(false);
            await LogError(errorLogger, response, ct).ConfigureAwait(false);
            response.EnsureSuccessStatusCode();
            return await CreateMimeTypeDataResponse(response, ct).ConfigureAwait(false);
        }

        /// <summary>
        /// Serializes with the shared JsonSupport serializer options (camel case, nulls omitted)
        /// and sends the result as UTF-8 JSON. The response bytes are read and discarded, so only
        /// the success check in SendContent has an effect.
        /// </summary>
        protected async Task SendJson<TBody>(string path, HttpMethod method, TBody body, Action<HttpRequestHeaders>? setHeaders = null, CancellationToken ct = default)
        {
            var serialized = JsonSerializer.SerializeToUtf8Bytes(body, JsonSupport.Instance.SerializerOptions);
            _ = await this.SendContent(
                path,
                method,
                HttpContentProvider.FromUtf8Json(serialized),
                setHeaders,
                null,
                ct).ConfigureAwait(false);
        }

        /// <summary>
        /// A null body throws before anything is sent; the JSON response is deserialized into
        /// TResult.
        /// </summary>
        protected async Task<TResult> SendJson<TBody, TResult>(string path, HttpMethod method, TBody body, Action<HttpRequestHeaders>? setHeaders = null, CancellationToken ct = default)
        {
            ArgumentNullException.ThrowIfNull(path);
            ArgumentNullException.ThrowIfNull(body);
            var serialized = JsonSerializer.SerializeToUtf8Bytes(body, JsonSupport.Instance.SerializerOptions);
            return await this.SendContent<TResult>(
                path,
                method,
                HttpContentProvider.FromUtf8Json(serialized),
                setHeaders,
                null,
                ct).ConfigureAwait(false);
        }

        protected async Task<MimeTypeDataResponse> SendContent(string path, HttpMethod method, HttpContentProvider contentProvider, Action<HttpRequestHeaders>? setHeaders = null, Action<string>? errorLogger = null, CancellationToken ct = default)
        {
            ArgumentNullException.ThrowIfNull(path);
            ArgumentNullException.ThrowIfNull(contentProvider);
            var response = await this.SendWithRetryPolicy(
                path,
                method,
                contentProvider,
                setHeaders ?? new Action<HttpRequestHeaders>(DefaultSetHeaders),
                ct).ConfigureAwait(false);
            await LogError(errorLogger, response, ct).ConfigureAwait(false);
            response.EnsureSuccessStatusCode();
            return await CreateMimeTypeDataResponse(response, ct).ConfigureAwait(false);
        }

        /// <summary>
        /// There is no separate EnsureSuccessStatusCode call here; the success check is left to
        /// ExpectSuccessAndDeserializeFromJson.
        /// </summary>
        protected async Task<TResult> SendContent<TResult>(string path, HttpMethod method, HttpContentProvider contentProvider, Action<HttpRequestHeaders>? setHeaders = null, Action<string>? errorLogger = null, CancellationToken ct = default)
        {
            ArgumentNullException.ThrowIfNull(path);
            ArgumentNullException.ThrowIfNull(contentProvider);
            var response = await this.SendWithRetryPolicy(
                path,
                method,
                contentProvider,
                setHeaders ?? new Action<HttpRequestHeaders>(DefaultSetHeaders),
                ct).ConfigureAwait(false);
            await LogError(errorLogger, response, ct).ConfigureAwait(false);
            return await response.ExpectSuccessAndDeserializeFromJson<TResult>(ct).ConfigureAwait(false);
        }

        /// <summary>
        /// The URI is built once. Each retry attempt creates and disposes its own
        /// HttpRequestMessage because HttpClient will not send one request message twice. The
        /// content provider attaches the body again on each attempt, and the disposable it returns
        /// is released when that attempt ends.
        /// </summary>
        private async Task<HttpResponseMessage> SendWithRetryPolicy(string path, HttpMethod method, HttpContentProvider contentProvider, Action<HttpRequestHeaders> setHeaders, CancellationToken ct)
        {
            var uri = CreateUri(path);
            var result = await this.ApiProvider.RetryPolicy(async (attempt, _) =>
            {
                using var requestMessage = new HttpRequestMessage(method, uri);
                using var cleanup = contentProvider.SetContent(requestMessage);
                setHeaders?.Invoke(requestMessage.Headers);
                var response = await this.HttpClient.SendAsync(requestMessage, ct).ConfigureAwait(false);
                return response;
            }, ct).ConfigureAwait(false);
            return result;
        }

        private static async Task<MimeTypeDataResponse> CreateMimeTypeDataResponse(HttpResponseMessage response, CancellationToken ct)
        {
            return new MimeTypeDataResponse(
                await response.Content.ReadAsByteArrayAsync(ct).ConfigureAwait(false),
                response.Content.Headers,
                response.Headers);
        }

        /// <summary>
        /// Reads the body only when a logger is given and the status is non-success, so successful
        /// responses reach the deserializer unread.
        /// </summary>
        private static async Task LogError(Action<string>? errorLogger, HttpResponseMessage response, CancellationToken ct)
        {
            if (errorLogger != null && !response.IsSuccessStatusCode)
            {
                var content = await response.Content.ReadAsStringAsync(ct).ConfigureAwait(false);
                errorLogger(content);
            }
        }

        /// <summary>
        /// No-op default used when a caller passes no header callback, so the retry lambda always
        /// receives a delegate.
        /// </summary>
        private static void DefaultSetHeaders(HttpRequestHeaders headers)
        { }

        private readonly string serviceName;
        private readonly string serviceVersion;
    }
}
