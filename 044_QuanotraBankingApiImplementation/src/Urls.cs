using System;

namespace Quanotra.Banking.Api.Implementation
{
    /// <summary>
    /// Holds commands, queries and query abort urls.
    /// </summary>
    internal class Urls
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Urls"/> class.
        /// </summary>
        /// <param name="instanceId"></param>
        /// <param name="commandUrl"></param>
        /// <param name="queryUrl"></param>
        /// <param name="queryAbortUrl"></param>
        public Urls(Guid instanceId, string commandUrl, string queryUrl, string queryAbortUrl)
        {
            // The values are stored exactly as given, without validation, and are read by
            // IssuersCollection.
            InstanceId   = instanceId;
            CommandUrl   = commandUrl;
            QueryUrl     = queryUrl;
            QueryAbortUrl = queryAbortUrl;
        }

        /// <summary>
        /// Gets the instance id
        /// </summary>
        /// <value>The instance Id.</value>
        public Guid InstanceId { get; }

        /// <summary>
        /// Gets the command url.
        /// </summary>
        /// <value>The command url.</value>
        public string CommandUrl { get; }

        /// <summary>
        /// Gets the query url.
        /// </summary>
        /// <value>The query url.</value>
        public string QueryUrl { get; }

        /// <summary>
        /// Gets the query abort url.
        /// </summary>
        /// <value>The query abort url.</value>
        public string QueryAbortUrl { get; }
    }
}
