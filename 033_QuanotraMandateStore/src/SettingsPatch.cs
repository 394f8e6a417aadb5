/*
 * Rewrites settings JSON text from an older layout to the current one by plain string replacement,
 * so that it can be deserialized into the current model.
 */
namespace Quanotra.Mandate.Store
{
    public static class SettingsPatch
    {
        /// <summary>
        /// This method aims to patches the old versions of the settings. It replaces
        /// several enums to the new ones.
        /// </summary>
        public static string Apply(string json)
        {
            json = json.Replace("\"NrAddAccountEntry\":[", "\"AddEntries\":[");
            json = json.Replace("\"NrRemoveAccountEntry\":[", "\"RemoveEntries\":[");

            // Numeric enum values become names, e.g. "ProcessorType":1 becomes
            // "ProcessorType":"Salx".
            json = json.Replace("\"ProcessorType\":0", "\"ProcessorType\":\"Cre\"");
            json = json.Replace("\"ProcessorType\":1", "\"ProcessorType\":\"Salx\"");
            json = json.Replace("\"ProcessorType\":2", "\"ProcessorType\":\"Fac\"");

            json = json.Replace("\"FileState\":0", "\"FileState\":\"Done\"");
            json = json.Replace("\"FileState\":1", "\"FileState\":\"Pending\"");
            json = json.Replace("\"FileState\":2", "\"FileState\":\"Unknown\"");

            json = json.Replace("\"Status\":0", "\"Status\":\"Enabled\"");
            json = json.Replace("\"Status\":1", "\"Status\":\"Unavailable\"");
            json = json.Replace("\"Status\":2", "\"Status\":\"Disabled\"");
            json = json.Replace("\"Status\":3", "\"Status\":\"Unaccessible\"");

            // The leading quote in the search stops keys such as "ProcessorType" from matching;
            // when no Type key is found, the text is inserted before the last character, e.g.
            // {"Id":"a"} becomes {"Id":"a", "Type":"Shared"}.
            if (!json.Contains(@"""Type"":"))
            {
                json = json.Insert(json.Length - 1, @", ""Type"":""Shared""");
            }

            // Runs after the insertion, so every file ends up with Type "Shared" whether the key
            // was missing or held "Remote".
            json = json.Replace(@"""Type"":""Remote""", @"""Type"":""Shared""");

            return json;
        }
    }
}
