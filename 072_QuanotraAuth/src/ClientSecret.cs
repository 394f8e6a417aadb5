/*
 * Encodes client secrets for the Client-Secret HTTP header and decodes them back. Encode writes
 * UTF-8 bytes as base64 behind a "Base64 " prefix. Decode decodes only prefixed values, so
 * Decode(Encode(s)) returns s.
 */
namespace Quanotra.Auth;

using System;
using System.Net.Http.Headers;
using System.Text;

public static class ClientSecret
{
    private const string Base64Prefix = "Base64 ";

    public const string HeaderFieldName = "Client-Secret";

    public static string Decode(string value)
    {
        if (value == null)
        {
            throw new ArgumentNullException(nameof(value));
        }

        // A value without the prefix, an empty one included, comes back unchanged. Text after the
        // prefix that is not valid base64 makes FromBase64String throw FormatException.
        if (!value.StartsWith(ClientSecret.Base64Prefix, StringComparison.Ordinal))
        {
            return value;
        }

        var bytes = Convert.FromBase64String(value[ClientSecret.Base64Prefix.Length..]);
        return Encoding.UTF8.GetString(bytes);
    }

    public static string Encode(string value)
    {
        if (value == null)
        {
            throw new ArgumentNullException(nameof(value));
        }

        // An empty secret stays empty with no prefix, and Decode passes it through untouched.
        if (value.Length == 0)
        {
            return value;
        }

        // For example, "ab" becomes the bytes 0x61 0x62, then "YWI=", giving "Base64 YWI=".
        var base64 = Convert.ToBase64String(Encoding.UTF8.GetBytes(value));
        return ClientSecret.Base64Prefix + base64;
    }

    public static HttpRequestHeaders AddClientSecret(
        this HttpRequestHeaders headers,
        string secret
    )
    {
        ArgumentNullException.ThrowIfNull(headers);
        ArgumentNullException.ThrowIfNull(secret);

        var value = ClientSecret.Encode(secret);
        headers.Add(ClientSecret.HeaderFieldName, value);
        return headers;
    }
}
