/*
 * Turns an HttpResponseMessage into a string or a deserialized value. When the status is not a
 * success, it throws HttpRequestException carrying the status code and the body.
 */
using System;
using System.Net.Http;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Quanotra.Net.Json;

#nullable enable

namespace Quanotra.Net.Utilities
{
    public static class HttpResponseMessageExtensions
    {
        public static async Task<string> ExpectSuccessAndReadString(this HttpResponseMessage response, CancellationToken ct = default)
        {
            if (response is null)
            {
                throw new ArgumentNullException(nameof(response));
            }

            // The body is read before the status check so that the error message can include it.
            var resultContentString = await response.Content.ReadAsStringAsync(ct).ConfigureAwait(false);

            if (response.IsSuccessStatusCode)
            {
                return resultContentString;
            }

            var code = response.StatusCode;
            var reason = response.ReasonPhrase ?? "unknown";
            var codeValue = (int)code;
            // For 404 with reason "Not Found", the message ends in ": 404 (Not Found)", followed
            // by the body on the next line.
            throw new HttpRequestException($"Response status code does not indicate success: {codeValue} ({reason})\n{resultContentString}", null, code);
        }

        public static async Task<T> ExpectSuccessAndDeserializeFromJson<T>(this HttpResponseMessage response, CancellationToken ct = default)
        {
            var result = await ExpectSuccessAndDeserializeFromJsonMaybeNull<T>(response, ct).ConfigureAwait(false);

            // Only null results are rejected here. For a value type such as int, an empty body
            // yields 0.
            if (result is null)
            {
                throw new InvalidOperationException("Deserialization failure");
            }

            return result;
        }

        public static async Task<T?> ExpectSuccessAndDeserializeFromJsonMaybeNull<T>(this HttpResponseMessage response, CancellationToken ct = default)
        {
            if (response is null)
            {
                throw new ArgumentNullException(nameof(response));
            }

            var resultContentString = await response.ExpectSuccessAndReadString(ct).ConfigureAwait(false);

            // Only an empty body or exactly "null" returns default. A body such as " null" with
            // whitespace is deserialized to null and throws below.
            if (string.IsNullOrEmpty(resultContentString) || resultContentString == "null")
            {
                return default;
            }

            var result = JsonSerializer.Deserialize<T>(resultContentString!, JsonSupport.Instance.DeserializerOptions);

            if (result is null)
            {
                throw new InvalidOperationException("Deserialization failure");
            }

            return result;
        }
    }
}
