/*
 * Manages a catalog of configuration files in the current local store's catalog folder, one JSON
 * file per configuration id. Every id-based method finds its file through GetConfigPath. Loading
 * goes through SettingsStore, which patches and deserializes the file. GetAllConfigurations loads
 * every JSON file in the folder and can shrink each result to a light form. A separate method
 * builds a hashed copy of a configuration with its shared data emptied.
 */
using Quanotra.Mandate.Model;
using Quanotra.Mandate.Model.Structure;
using Quanotra.Sync.Storage;
using Quanotra.Utility;
using Quanotra.Utility.IO.Model.FileSystem;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Quanotra.Mandate.Store
{
    public class ConfigCatalog
    {
        /// <summary>
        /// Example: id "abc" maps to "abc.json" inside the catalog folder; the id itself is not
        /// checked.
        /// </summary>
        public static string GetConfigPath(string configId)
        {
            var fileName = configId + ".json";
            return Path.Combine(LocalStore.Current.CatalogFolder, fileName);
        }

        public static bool Exist(string configId)
        {
            var path = ConfigCatalog.GetConfigPath(configId);
            if (!File.Exists(path))
            {
                return false;
            }

            return true;
        }

        public static async Task<ConfigurationInfo> GetConfig(string path)
        {
            var settingsStore = new SettingsStore(path);
            var config = await settingsStore.Load();
            return config;
        }

        /// <summary>
        /// Keeps the connection, id, name, description, type and file signature, but gives the copy
        /// empty machine and string lists and status None; the MD5 key is made from this stub, so
        /// the dropped fields do not change it, and WithHash then attaches it.
        /// </summary>
        public static ConfigurationInfo PrepareConfigurationForTicket(ConfigurationInfo config)
        {
            var stubConfig = new ConfigurationInfo(
                config.Connection,
                new SharedInfo(
                    new List<MachineInfo>(),
                    new List<string>()),
                config.Id,
                config.Name,
                config.Description,
                config.Type,
                config.FileSignature,
                Bucket.ModelCommon.BucketStatus.None,
                null,
                default);

            var hash = Md5HashGenerator.GenerateKey(stubConfig);
            return stubConfig.WithHash(hash);
        }

        public static void CreateNewConfiguration(string configId)
        {
            var filePath = ConfigCatalog.GetConfigPath(configId);
            // File.Create truncates an existing file to zero length; the empty using block only
            // disposes the stream, so the file handle is released at once.
            using (var file = File.Create(filePath))
            {
            }
        }

        public static void RemoveConfiguration(string configId)
        {
            Utility.TextFile.Delete(ConfigCatalog.GetConfigPath(configId));
        }

        /// <summary>
        /// Files are loaded one at a time, each awaited before the next starts; with light set,
        /// each result keeps only shared data, id, name, description, type, service URI and last
        /// sync.
        /// </summary>
        public static async Task<List<IConfigurationInfo>> GetAllConfigurations(bool light = true)
        {
            var allConfigurations = new ConcurrentBag<IConfigurationInfo>();

            var allfiles = Directory.GetFiles(LocalStore.Current.CatalogFolder, "*.json")
                .Select(f => f.Normalize());

            foreach (var path in allfiles)
            {
                var file = Path.Combine(LocalStore.Current.CatalogFolder, path);

                var processing = ProcessAsync(file);

                await processing;
            }

            return allConfigurations.ToList();

            async Task ProcessAsync(string configPath)
            {
                IConfigurationInfo config = await ConfigCatalog.GetConfig(configPath);

                if (light)
                {
                    config = new ConfigurationInfoLight(config.Shared, config.Id, config.Name, config.Description, config.Type, config.Connection.ServiceUri, config.LastSync);
                }

                allConfigurations.Add(config);
            }
        }

        public static List<string> GetAllMandateId(IFileSystem fileSystem)
        {
            var configList = new List<string>();

            var files = fileSystem.GetFiles(Quanotra.Sync.Storage.LocalStore.Current.CatalogFolder, "*.json", SearchOption.TopDirectoryOnly);

            foreach (var file in files)
            {
                // Example: a file named "abc.json" yields the id "abc".
                var mandateId = Path.GetFileNameWithoutExtension(file);
                configList.Add(mandateId);
            }

            return configList;
        }
    }
}
