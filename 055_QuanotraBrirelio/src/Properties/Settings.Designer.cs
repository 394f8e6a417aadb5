namespace Quanotra.Brirelio.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "9.0.0.0")]
    internal sealed class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("https://tst.itserve.ch/itserve/lohnstandard/testing/refapps2/receiver-webs" +
            "ervice/20051002-0.0/SalaryDeclarationService")]
        public string TestSalaryDeclarationServiceUrl {
            get {
                return ((string)(this["TestSalaryDeclarationServiceUrl"]));
            }
            set {
                this["TestSalaryDeclarationServiceUrl"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("https://distributor.brirelio.ch/services/elm-pucs-puns/SalaryDeclaration/20051" +
            "002")]
        public string ProdSalaryDeclarationServiceUrl {
            get {
                return ((string)(this["ProdSalaryDeclarationServiceUrl"]));
            }
            set {
                this["ProdSalaryDeclarationServiceUrl"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Prod")]
        public string OperatingMode {
            get {
                return ((string)(this["OperatingMode"]));
            }
            set {
                this["OperatingMode"] = value;
            }
        }
    }
}
