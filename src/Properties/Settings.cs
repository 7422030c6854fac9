/*
 * Adds an indexer that turns each key an accessor passes into the owning property's name, plus
 * three user settings: two folder strings, empty by default, and a decimal defaulting to 0. The
 * key-to-property map is static and built lazily on the first indexer read or write. While it is
 * built, a flag makes the getter report its key instead of reading.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Reflection;

namespace QuaviRio.Properties {

    // The generated accessors read and write their values under hidden keys, while
    // ApplicationSettingsBase knows each setting only by its property's own name. The indexer
    // maps each key to the property whose accessor asks for it, found by calling each accessor
    // once and catching the key it asks for.
    public sealed partial class Settings {

        private static Dictionary<string, string> propertyOfKey;

        /// <summary>
        /// Thread-static, so a probe on one thread does not make reads on other threads throw.
        /// </summary>
        [ThreadStatic]
        private static bool capturingKey;

        private sealed class KeyCapture : Exception {
            public readonly string Key;
            public KeyCapture(string key) { Key = key; }
        }

        public override object this[string propertyName] {
            get {
                // The throw comes before PropertyNameOf, so the probe never recurses into it.
                if (capturingKey) throw new KeyCapture(propertyName);
                return base[PropertyNameOf(propertyName)];
            }
            set {
                base[PropertyNameOf(propertyName)] = value;
            }
        }

        private static string PropertyNameOf(string key) {
            if (propertyOfKey == null) {
                var map = new Dictionary<string, string>();
                foreach (PropertyInfo property in typeof(Settings).GetProperties(BindingFlags.Public | BindingFlags.Instance)) {
                    // Only properties with a SettingAttribute, including derived ones such as
                    // UserScopedSettingAttribute, are probed.
                    if (!Attribute.IsDefined(property, typeof(SettingAttribute), true)) continue;
                    capturingKey = true;
                    try {
                        // Reflection wraps the getter's KeyCapture in a TargetInvocationException;
                        // the filter catches only that. Example: DesignFolder's getter throws
                        // KeyCapture("DesignFolder"), so that key maps to DesignFolder.
                        property.GetValue(defaultInstance);
                    }
                    catch (TargetInvocationException e) when (e.InnerException is KeyCapture capture) {
                        map[capture.Key] = property.Name;
                    }
                    finally {
                        // Reset in finally, so a getter failing some other way does not leave
                        // later reads throwing.
                        capturingKey = false;
                    }
                }
                propertyOfKey = map;
            }
            // A key no accessor asked for is used unchanged as the property name.
            return propertyOfKey.TryGetValue(key, out string name) ? name : key;
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string DesignFolder {
            get {
                return ((string)(this["DesignFolder"]));
            }
            set {
                this["DesignFolder"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string OpenFolder {
            get {
                return ((string)(this["OpenFolder"]));
            }
            set {
                this["OpenFolder"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public decimal Scan_DomeHeight {
            get {
                return ((decimal)(this["Scan_DomeHeight"]));
            }
            set {
                this["Scan_DomeHeight"] = value;
            }
        }
    }
}
