/*
 * A process-wide singleton, built by a static initializer, that provides the default and active
 * server configurations. The default is loaded from a versioned file under common data. If that
 * file is missing or invalid, the default is built from the constants below and written back, so
 * later runs load the file. The active configuration is cached in memory once set and saved to a
 * versioned file under user data. Until then, GetActiveConfig reads that file on each call and
 * falls back to the default.
 */
using System;
using System.Globalization;

using Quanotra.Banking.Base;
using Quanotra.Banking.Storage;
using Quanotra.Banking.Storage.File;

namespace Quanotra.Banking.Shell.Config
{
    class ServerConfigManager
    {
        private ServerConfigManager()
        {
            var fileSystem = InterfaceProvider.Provide<IFileSystem>();
            // The file names include Version, for example "Default_0.8.config", so each Version
            // value keeps its own files.
            this.DefaultFilePath = fileSystem.CombinePath(
                fileSystem.GetCommonDataPath(), string.Format(CultureInfo.InvariantCulture, "Default_{0}.config", ServerConfigManager.Version));
            this.ActiveFilePath = fileSystem.CombinePath(
                fileSystem.GetUserDataPath(), string.Format(CultureInfo.InvariantCulture, "Active_{0}.config", ServerConfigManager.Version));

            this.DefaultConfig = this.GenerateDefaultConfig();
            this.ActiveConfig = null;
        }

        public ServerConfig DefaultConfig
        {
            get;
        }

        public static ServerConfigManager Instance
        {
            get
            {
                return ServerConfigManager.instance;
            }
        }

        private ServerConfig ActiveConfig
        {
            get;
            set;
        }

        /// <summary>
        /// Updates the cache before saving. Passing null clears the cache, so later reads go back
        /// to the file.
        /// </summary>
        public void SetActiveConfig(ServerConfig activeConfig)
        {
            this.ActiveConfig = activeConfig;
            ServerConfig.Save(this.ActiveFilePath, this.ActiveConfig);
        }

        /// <summary>
        /// A config loaded from file is not stored in ActiveConfig, so the file is read again on
        /// each call until SetActiveConfig is used.
        /// </summary>
        public ServerConfig GetActiveConfig()
        {
            if (this.ActiveConfig == null)
            {
                var savedConfig = ServerConfig.Load(this.ActiveFilePath);
                if (savedConfig == null)
                {
                    return this.DefaultConfig;
                }
                else
                {
                    return savedConfig;
                }
            }
            else
            {
                return this.ActiveConfig;
            }
        }

        /// <summary>
        /// Runs only from the constructor, so a missing default file is created at most once per
        /// process.
        /// </summary>
        private ServerConfig GenerateDefaultConfig()
        {
            var config = ServerConfig.Load(this.DefaultFilePath);
            if (config == null)
            {
                config = new ServerConfig(
                    ServerConfigManager.DefaultHost, ServerConfigManager.DefaultPort,
                    ServerConfigManager.DefaultCommandsVerb, 
                    ServerConfigManager.DefaultQueriesVerb, ServerConfigManager.DefaultQueryAbortVerb,
                    ServerConfigManager.DefaultShutdownVerb, ServerConfigManager.DefaultPingVerb,
                    ServerConfigManager.DefaultShutdownTimeout);

                ServerConfig.Save(this.DefaultFilePath, config);
            }
            return config;
        }

        private readonly string DefaultFilePath;
        private readonly string ActiveFilePath;

        private const string DefaultHost = "127.0.0.1";
        private const int DefaultPort = 20022;
        private const string DefaultCommandsVerb = "exec";
        private const string DefaultQueriesVerb = "query";
        private const string DefaultQueryAbortVerb = "abortQuery";
        private const string DefaultShutdownVerb = "shutdown";
        private const string DefaultPingVerb = "ping";
        private const int DefaultShutdownTimeout = 30000;

        private const string Version = "0.8";

        /// <summary>
        /// Initialized with the type, so the constructor's file reads and any write of the default
        /// file happen before Instance first returns.
        /// </summary>
        private static readonly ServerConfigManager instance = new ServerConfigManager();
    }
}
