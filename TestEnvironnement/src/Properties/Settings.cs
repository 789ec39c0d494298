/*
 * Holds application-scoped, read-only settings for the test environment, reached through the
 * shared Default instance. Each property looks up its value by name. It falls back to the default
 * in its attribute when the configuration holds none.
 */
namespace TestEnvironnement.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "12.0.0.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        /// <summary>
        /// Wrapped with ApplicationSettingsBase.Synchronized so the single instance can be used
        /// from several threads.
        /// </summary>
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        /// <summary>
        /// Address of the device under test, reached by Modbus TCP on port 502.
        /// </summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("192.168.0.8")]
        public string DeviceIpAddress {
            get {
                // The indexer returns object, so the stored value is expected to be a string.
                return ((string)(this["DeviceIpAddress"]));
            }
        }
        
        /// <summary>
        /// Address of the trace server that streams the monitor and device traces.
        /// </summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("192.168.0.141")]
        public string TraceServerIpAddress {
            get {
                return ((string)(this["TraceServerIpAddress"]));
            }
        }
    }
}
