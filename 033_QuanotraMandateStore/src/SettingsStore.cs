/*
 * Reads and writes one configuration as JSON at a file path fixed in the constructor. Both
 * operations run on the thread pool through Task.Run. Loading passes the file text through
 * SettingsPatch before deserializing it with a date-range converter.
 */
using Quanotra.Mandate.Model.Date;
using Quanotra.Mandate.Model.Structure;
using Quanotra.Utility;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace Quanotra.Mandate.Store
{
    public class SettingsStore
    {
        public SettingsStore(string settingsFilePath)
        {
            this.settingsFilePath = settingsFilePath;
        }

        private readonly string settingsFilePath;

        public Task Save(ConfigurationInfo info)
        {  
            return Task.Run(() =>
            {
                var json = JsonConvert.SerializeObject(info);
                Quanotra.Utility.TextFile.ManageFile(settingsFilePath, new List<string> { json }, Utility.WritingType.Text);
            });
        }

        public Task<ConfigurationInfo> Load()
        {
            return Task.Run(() =>
            {
                // A missing file throws inside the task, so the exception only surfaces when the
                // returned task is awaited.
                if (File.Exists(settingsFilePath))
                {
                    var fileContent = Quanotra.Utility.TextFile.ReadAllText(settingsFilePath);
                    // The patch must run before deserializing, so that renamed keys and old
                    // numeric enum values match the current model.
                    fileContent = SettingsPatch.Apply(fileContent);

                    var jsonConverter = new JsonSerializerSettings() {
                        Converters = new JsonConverter[] { new JsonConvertDateRange() }
                    };
                    var configInfo = JsonConvert.DeserializeObject<ConfigurationInfo>(fileContent, jsonConverter);
                    return configInfo;
                }

                throw new System.Exception("No settings file");
            });
        }

        public string SettingsFilePath => this.settingsFilePath;
    }
}
