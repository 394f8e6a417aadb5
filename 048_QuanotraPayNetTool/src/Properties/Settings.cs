/*
 * Exposes two application-scoped settings, the Paynet DWS address and its test counterpart. Each
 * is read from the settings store under its own key. The attribute's default value is used when
 * the configuration gives none.
 */
namespace Quanotra.PayNetTool.Properties {
    
    
    internal sealed partial class Settings {
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("https://dws.paynet.ch/DWS/DWS")]
        public string PayNetUrl {
            get {
                return ((string)(this["PayNetUrl"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("https://dws-test.paynet.ch/DWS/DWS")]
        public string PayNetTestUrl {
            get {
                return ((string)(this["PayNetTestUrl"]));
            }
        }
    }
}
