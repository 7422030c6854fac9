namespace QuaviRio.Properties {
    
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "16.5.0.0")]
    public sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Average")]
        [global::System.Configuration.SettingsManageabilityAttribute(global::System.Configuration.SettingsManageability.Roaming)]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public string Scan_LightSensitivity {
            get {
                return ((string)(this[StringTables.StringLookup.GetString(20128)]));
            }
            set {
                this[StringTables.StringLookup.GetString(20128)] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.SettingsManageabilityAttribute(global::System.Configuration.SettingsManageability.Roaming)]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Average")]
        public string Scan_MeshDensity {
            get {
                return ((string)(this[StringTables.StringLookup.GetString(20174)]));
            }
            set {
                this[StringTables.StringLookup.GetString(20174)] = value;
            }
        }
        
        [global::System.Configuration.SettingsManageabilityAttribute(global::System.Configuration.SettingsManageability.Roaming)]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string ClinicID {
            get {
                return ((string)(this[StringTables.StringLookup.GetString(16590)]));
            }
            set {
                this[StringTables.StringLookup.GetString(16590)] = value;
            }
        }
        
        [global::System.Configuration.SettingsManageabilityAttribute(global::System.Configuration.SettingsManageability.Roaming)]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string Scan_OutputFolder {
            get {
                return ((string)(this[StringTables.StringLookup.GetString(16976)]));
            }
            set {
                this[StringTables.StringLookup.GetString(16976)] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("v3")]
        [global::System.Configuration.SettingsManageabilityAttribute(global::System.Configuration.SettingsManageability.Roaming)]
        public string PerfectFitVersion {
            get {
                return ((string)(this[StringTables.StringLookup.GetString(20210)]));
            }
            set {
                this[StringTables.StringLookup.GetString(20210)] = value;
            }
        }
        
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        [global::System.Configuration.SettingsManageabilityAttribute(global::System.Configuration.SettingsManageability.Roaming)]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public string ExtraArchHeight {
            get {
                return ((string)(this[StringTables.StringLookup.GetString(20248)]));
            }
            set {
                this[StringTables.StringLookup.GetString(20248)] = value;
            }
        }
        
        [global::System.Configuration.DefaultSettingValueAttribute("SteelBlue")]
        [global::System.Configuration.SettingsManageabilityAttribute(global::System.Configuration.SettingsManageability.Roaming)]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public global::System.Drawing.Color TopColor {
            get {
                return ((global::System.Drawing.Color)(this[StringTables.StringLookup.GetString(3022)]));
            }
            set {
                this[StringTables.StringLookup.GetString(3022)] = value;
            }
        }
        
        [global::System.Configuration.SettingsManageabilityAttribute(global::System.Configuration.SettingsManageability.Roaming)]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("LightSteelBlue")]
        public global::System.Drawing.Color BottomColor {
            get {
                return ((global::System.Drawing.Color)(this[StringTables.StringLookup.GetString(3042)]));
            }
            set {
                this[StringTables.StringLookup.GetString(3042)] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        [global::System.Configuration.SettingsManageabilityAttribute(global::System.Configuration.SettingsManageability.Roaming)]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public bool UpgradeSettings {
            get {
                return ((bool)(this[StringTables.StringLookup.GetString(20282)]));
            }
            set {
                this[StringTables.StringLookup.GetString(20282)] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        public string DummySetting {
            get {
                return ((string)(this[StringTables.StringLookup.GetString(20316)]));
            }
        }
        
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public string FullContactPreset {
            get {
                return ((string)(this[StringTables.StringLookup.GetString(20344)]));
            }
            set {
                this[StringTables.StringLookup.GetString(20344)] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public string InsolePreset {
            get {
                return ((string)(this[StringTables.StringLookup.GetString(20382)]));
            }
            set {
                this[StringTables.StringLookup.GetString(20382)] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public bool ShowRtfOnFileOpen {
            get {
                return ((bool)(this[StringTables.StringLookup.GetString(16814)]));
            }
            set {
                this[StringTables.StringLookup.GetString(16814)] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("50")]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public decimal Smooth_Diameter {
            get {
                return ((decimal)(this[StringTables.StringLookup.GetString(20410)]));
            }
            set {
                this[StringTables.StringLookup.GetString(20410)] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("100")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public decimal Smooth_Strength {
            get {
                return ((decimal)(this[StringTables.StringLookup.GetString(20444)]));
            }
            set {
                this[StringTables.StringLookup.GetString(20444)] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("71")]
        public decimal ImageSettings_DPI {
            get {
                return ((decimal)(this[StringTables.StringLookup.GetString(15850)]));
            }
            set {
                this[StringTables.StringLookup.GetString(15850)] = value;
            }
        }
        
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public string ImageSettings_ImageForward {
            get {
                return ((string)(this[StringTables.StringLookup.GetString(20478)]));
            }
            set {
                this[StringTables.StringLookup.GetString(20478)] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool ImageSettings_FlipLeftRight {
            get {
                return ((bool)(this[StringTables.StringLookup.GetString(16510)]));
            }
            set {
                this[StringTables.StringLookup.GetString(16510)] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("71")]
        public decimal Scan_DPI {
            get {
                return ((decimal)(this[StringTables.StringLookup.GetString(20534)]));
            }
            set {
                this[StringTables.StringLookup.GetString(20534)] = value;
            }
        }
        
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public string SelectedModifiers {
            get {
                return ((string)(this[StringTables.StringLookup.GetString(20554)]));
            }
            set {
                this[StringTables.StringLookup.GetString(20554)] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public string UILanguage {
            get {
                return ((string)(this[StringTables.StringLookup.GetString(20592)]));
            }
            set {
                this[StringTables.StringLookup.GetString(20592)] = value;
            }
        }
        
        [global::System.Configuration.DefaultSettingValueAttribute("0, 0, 0, 0")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public global::System.Drawing.Rectangle Bounds_FileOpenForm {
            get {
                return ((global::System.Drawing.Rectangle)(this[StringTables.StringLookup.GetString(20616)]));
            }
            set {
                this[StringTables.StringLookup.GetString(20616)] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string lastUsedDropBoxToken {
            get {
                return ((string)(this[StringTables.StringLookup.GetString(20658)]));
            }
            set {
                this[StringTables.StringLookup.GetString(20658)] = value;
            }
        }
        
        [global::System.Configuration.SettingsManageabilityAttribute(global::System.Configuration.SettingsManageability.Roaming)]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("-1")]
        public int InputUnit {
            get {
                return ((int)(this[StringTables.StringLookup.GetString(20702)]));
            }
            set {
                this[StringTables.StringLookup.GetString(20702)] = value;
            }
        }
        
        [global::System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public T GetDefaultValue<T>(string name) 
        {
            object defaultValue = this.Properties[name].DefaultValue;
            try
            {
                return (T) global::System.Convert.ChangeType(defaultValue, typeof(T));
            }
            catch
            {
                return default(T);
            }
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void SettingChangingEventHandler(object sender, global::System.Configuration.SettingChangingEventArgs e) {
        }
        
        [global::System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void SettingsSavingEventHandler(object sender, global::System.ComponentModel.CancelEventArgs e) {}
    }
}
