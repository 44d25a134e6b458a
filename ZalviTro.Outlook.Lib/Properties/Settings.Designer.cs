namespace ZalviTro.Outlook.Lib.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "15.1.0.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("https://s3.amazonaws.com/customer-dist/outlook/ZalviTro%20Addin%20Installer.msi")]
        public global::System.Uri LatestInstallerEndpoint {
            get {
                return ((global::System.Uri)(this["LatestInstallerEndpoint"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("https://s3.amazonaws.com/customer-dist/outlook/version.json")]
        public global::System.Uri LatestVersionEndpoint {
            get {
                return ((global::System.Uri)(this["LatestVersionEndpoint"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("https://apps.zalvitro.example/api/v2/rpc/server.php")]
        public global::System.Uri NREndpoint {
            get {
                return ((global::System.Uri)(this["NREndpoint"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("https://apps.zalvitro.example/api/v2/rpc/server.php")]
        public global::System.Uri NRDebugEndpoint {
            get {
                return ((global::System.Uri)(this["NRDebugEndpoint"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("notifyopen")]
        public string NotifyOnOpenKey {
            get {
                return ((string)(this["NotifyOnOpenKey"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("notifyclick")]
        public string NotifyOnClickKey {
            get {
                return ((string)(this["NotifyOnClickKey"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("authinfo")]
        public string BasicAuthInfoKey {
            get {
                return ((string)(this["BasicAuthInfoKey"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("previewsend")]
        public string PreviewSendKey {
            get {
                return ((string)(this["PreviewSendKey"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0.0.2")]
        public string PluginVersion {
            get {
                return ((string)(this["PluginVersion"]));
            }
        }
    }
}
