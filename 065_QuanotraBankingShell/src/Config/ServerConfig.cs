/*
 * Immutable server settings: host, port, the verb names of each endpoint and a shutdown timeout.
 * The class also builds URLs from them and loads or saves them as JSON through storage interfaces
 * from InterfaceProvider. URL parts nest: GetFullRoute puts GetHostUrl before GetRelativeRoute,
 * which joins GetProductUrl and the verb. WithPort returns a copy instead of changing this
 * instance.
 */
using System;
using System.Globalization;

using Quanotra.Banking.Api;
using Quanotra.Banking.Base;
using Quanotra.Banking.Storage;
using Quanotra.Banking.Storage.File;

using Newtonsoft.Json;

namespace Quanotra.Banking.Shell.Config
{
    class ServerConfig
    {
        public ServerConfig(string host, int port,
            string execVerb, string queryVerb, string queryAbortVerb,
            string shutdownVerb, string pingVerb,
            int shutdownTimeout)

        {
            this.Host = host;
            this.Port = port;
            this.ExecVerb = execVerb;
            this.QueryVerb = queryVerb;
            this.QueryAbortVerb = queryAbortVerb;
            this.ShutdownVerb = shutdownVerb;
            this.PingVerb = pingVerb;
            this.ShutdownTimeout = shutdownTimeout;
        }

        public string GetHostUrl()
        {
            return string.Format(CultureInfo.InvariantCulture, "http://{0}:{1}",
                this.Host, this.Port);
        }

        /// <summary>
        /// With version true and, say, an API version of 1, this gives "banking/v1". With version
        /// false it gives "banking" alone.
        /// </summary>
        public string GetProductUrl(bool version)
        {
            var factory = InterfaceProvider.Provide<IServiceFactory>();

            var product = "banking";
            var prefix = "";
            if (version)
            {
                prefix = string.Format("/v{0}", factory.GetApiVersion(ApiVersions.CURRENT));
            }
            return string.Format(CultureInfo.InvariantCulture, "{0}{1}",
                product, prefix);
        }

        public string GetRelativeRoute(string verb, bool version = true)
        {
            return string.Format(CultureInfo.InvariantCulture, "/{0}/{1}",
                this.GetProductUrl(version), verb);
        }

        public string GetFullRoute(string verb, bool version = true)
        {
            return string.Format(CultureInfo.InvariantCulture, "{0}{1}",
                this.GetHostUrl(), this.GetRelativeRoute(verb, version));
        }

        public ServerConfig WithPort(int port)
        {
            return new ServerConfig(this.Host, port,
                this.ExecVerb, this.QueryVerb, this.QueryAbortVerb,
                this.ShutdownVerb, this.PingVerb,
                this.ShutdownTimeout);
        }

        public string Host { get; }
        public int Port { get; }
        public string ExecVerb { get; }
        public string QueryVerb { get; }
        public string QueryAbortVerb { get; }
        public string ShutdownVerb { get; }
        public string PingVerb { get; }
        public int ShutdownTimeout { get; }

        /// <summary>
        /// Returns null when the file is missing, when parsing throws, or when any of the six
        /// strings is blank. Port and ShutdownTimeout are not checked. Json.NET fills the get-only
        /// properties through the constructor parameters.
        /// </summary>
        public static ServerConfig Load(string configPath)
        {
            var fileSystem = InterfaceProvider.Provide<IFileSystem>();
            var fileReader = InterfaceProvider.Provide<IFileReader>();

            if (!fileSystem.FileExists(null, configPath))
            {
                return null;
            }

            var rawConfig = fileReader.Read(null, configPath);

            try
            {
                var config = JsonConvert.DeserializeObject<ServerConfig>(rawConfig);
                if (string.IsNullOrWhiteSpace(config.Host) ||
                    string.IsNullOrWhiteSpace(config.ExecVerb) ||
                    string.IsNullOrWhiteSpace(config.QueryVerb) ||
                    string.IsNullOrWhiteSpace(config.ShutdownVerb) ||
                    string.IsNullOrWhiteSpace(config.QueryAbortVerb) ||
                    string.IsNullOrWhiteSpace(config.PingVerb))
                {
                    return null;
                }
                return config;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Serializes every public property, so the file can later be read back by Load.
        /// </summary>
        public static void Save(string configPath, ServerConfig config)
        {
            var writer = InterfaceProvider.Provide<IFileWriter>();

            writer.Write(null, configPath, JsonConvert.SerializeObject(config), false);
        }
    }
}
