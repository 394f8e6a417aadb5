/*
 * Builds the completion URI from a source's completion URL, adding key and password as query
 * parameters when credentials exist. It returns null when there is no completion.
 */
using System;
using System.Collections.Generic;
using Quanotra.Brirelio.Model;

namespace Quanotra
{
    public static class CompletionLoginInformationExtensions
    {
        public static Uri GetCompletionUri(this ICompletionLoginInformation source)
        {
            var completion = source.Completion;
            if (completion != null)
            {
                // The Uri constructor throws if Url is null or is not an absolute URI, so a
                // completion without a valid URL fails here.
                var uri = new Uri(completion.Url);
                var credentials = source.Credentials;
                if (credentials != null)
                {
                    var parameters = new Dictionary<string,string>
                    {
                        { "key", credentials.Key },
                        { "password", credentials.Password }
                    };

                    return uri.AppendParametersToQueryString(parameters);
                }
                else
                {
                    return uri;
                }
            }

            return null;
        }
    }
}
