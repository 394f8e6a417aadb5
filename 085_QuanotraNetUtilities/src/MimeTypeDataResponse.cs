/*
 * Holds the body bytes and headers of an HTTP response, with the media type taken from its
 * Content-Type header.
 */
using System;
using System.Net.Http.Headers;

namespace Quanotra.Net.Utilities;

public sealed record MimeTypeDataResponse(
    string MimeType,
    byte[] Data,
    HttpContentHeaders ContentHeaders,
    HttpResponseHeaders ResponseHeaders
)
{
    /// <summary>
    /// A missing Content-Type gives an empty MimeType; null arguments throw before anything is
    /// stored.
    /// </summary>
    public MimeTypeDataResponse(
        byte[] data,
        HttpContentHeaders contentHeaders,
        HttpResponseHeaders responseHeaders
    )
        : this(
            contentHeaders?.ContentType?.MediaType ?? "",
            data ?? throw new ArgumentNullException(nameof(data)),
            contentHeaders ?? throw new ArgumentNullException(nameof(contentHeaders)),
            responseHeaders ?? throw new ArgumentNullException(nameof(responseHeaders))
        ) { }

    public string GetDataAsUtf8String()
    {
        // Decodes the bytes as UTF-8 whatever charset the headers declare.
        return System.Text.Encoding.UTF8.GetString(Data);
    }
}
