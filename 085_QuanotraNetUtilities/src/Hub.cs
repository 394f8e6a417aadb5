/*
 * Builds a hub URI by appending a hub name to a base URL, inserting a '/' between them when the
 * base has none.
 */
using System;

namespace Quanotra.Net.Utilities
{
    public static class Hub
    {
        public static Uri GetHubUrl(Uri baseUrl, string hubName)
        {
            if (baseUrl is null)
            {
                throw new ArgumentNullException(nameof(baseUrl));
            }

            if (hubName is null)
            {
                throw new ArgumentNullException(nameof(hubName));
            }

            return GetHubUrl(baseUrl.ToString(), hubName);
        }

        public static Uri GetHubUrl(string baseUrl, string hubName)
        {
            if (baseUrl is null)
            {
                throw new ArgumentNullException(nameof(baseUrl));
            }

            if (hubName is null)
            {
                throw new ArgumentNullException(nameof(hubName));
            }

            // A base ending in '/' is joined as is; otherwise a '/' is inserted. Leading slashes
            // in hubName are kept.
            return new Uri(baseUrl.EndsWith('/') ? baseUrl + hubName : baseUrl + "/" + hubName);
        }
    }
}
