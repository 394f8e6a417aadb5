/*
 * Holds the sync connection settings (server address, auth type, identity server address and
 * culture) and serializes them to JSON. A shared instance is created on first access to Current,
 * filled with local defaults.
 */
using Quanotra.Configuration.Model;
using System;

namespace Quanotra.Sync.Common
{
    /// <summary>
    /// Static configuration
    /// </summary>
    public class SyncConfiguration : IConfiguration
    {
        public static SyncConfiguration Current
        {
            get
            {
                // The default is built on the first read only. Later reads return that same
                // instance, whose properties stay settable.
                if (current == null)
                {
                    current = SyncConfiguration.CreateDefault();
                }
                return current;
            }
        }
        public SyncConfiguration(Uri serverUri, AuthType auth, Uri idsSrvUri, string culture)
        {
            this.ServerUri = serverUri;
            this.Auth = auth;
            this.IdsSrvUri = idsSrvUri;
            this.Culture = culture;
        }

        public Uri ServerUri { get; set; }

        public AuthType Auth { get; set; }

        public Uri IdsSrvUri { get; set; }

        public string Culture { get; set; }

        private static SyncConfiguration CreateDefault()
        {
            return new SyncConfiguration(new Uri("http://localhost:4321/"), AuthType.None, new Uri("https://localhost:44339"), "en-US");
        }
        /// <summary>
        /// Serializes this instance.
        /// </summary>
        public string Serialize()
        {
            // Json.NET writes the public instance properties. The static Current is not an
            // instance member, so it is left out.
            return Newtonsoft.Json.JsonConvert.SerializeObject(this);
        }
        private static SyncConfiguration current;
    }
}
