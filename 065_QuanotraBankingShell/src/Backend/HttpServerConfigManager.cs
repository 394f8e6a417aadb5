/*
 * Holds the backend's port and builds its URLs and routes from a fixed loopback host and one verb
 * constant per endpoint.
 */
using System.Globalization;
using Quanotra.Banking.Api;
using Quanotra.Banking.Base;

namespace Quanotra.Banking.Shell.Backend
{
    internal class HttpServerConfigManager
    {
        public const string Host = "127.0.0.1";
        public const string CommandsVerb = "exec";

        public const string QueriesVerb = "query";
        public const string QueryAbortVerb = "abortQuery";

        public const string ShutdownVerb = "shutdown";

        public const string SimulateCommunicationProblemVerb = "simulateCommunicationProblem";

        /// <summary>
        /// Created eagerly by the static field initializer, so every caller shares one Port value.
        /// </summary>
        public static HttpServerConfigManager Instance => HttpServerConfigManager.instance;

        public int Port { get; set; }

        public string GetHostUrl()
        {
            return string.Format(CultureInfo.InvariantCulture, "http://{0}:{1}", HttpServerConfigManager.Host, this.Port);
        }

        /// <summary>
        /// Example: with API version 3, true gives "banking/v3" and false gives "banking".
        /// </summary>
        public string GetProductUrl(bool version)
        {
            IServiceFactory serviceFactory = InterfaceProvider.Provide<IServiceFactory>();
            string productUrlPart = "banking";
            string versionUrlPart = "";

            if (version)
            {
                versionUrlPart = $"/v{serviceFactory.GetApiVersion()}";
            }

            return string.Format(CultureInfo.InvariantCulture, "{0}{1}", productUrlPart, versionUrlPart);
        }

        public string GetRelativeRoute(string verb, bool version = true)
        {
            return string.Format(CultureInfo.InvariantCulture, "/{0}/{1}", this.GetProductUrl(version), verb);
        }

        public string GetFullRoute(string verb, bool version = true)
        {
            return string.Format(
                CultureInfo.InvariantCulture,
                "{0}{1}",
                this.GetHostUrl(),
                this.GetRelativeRoute(verb, version));
        }

        private HttpServerConfigManager()
        {
            // Port 0 lets Kestrel choose a free port when Start gets no explicit port; Start then
            // stores the real one here.
            this.Port = 0;
        }

        private static readonly HttpServerConfigManager instance = new HttpServerConfigManager();
    }
}
