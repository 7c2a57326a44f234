namespace VisWpf.Properties
{
    /// <summary>
    ///  An initial, default settings interface for the VisWpf application.
    /// </summary>
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "10.0.0.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase
    {

        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        public static Settings Default
        {
            get
            {
                return defaultInstance;
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("320")]
        public int scaleWidth
        {
            get
            {
                return ((int)(this["scaleWidth"]));
            }
            set
            {
                this["scaleWidth"] = value;
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("240")]
        public int scaleHeight
        {
            get
            {
                return ((int)(this["scaleHeight"]));
            }
            set
            {
                this["scaleHeight"] = value;
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("200")]
        public int mdsIterations
        {
            get
            {
                return ((int)(this["mdsIterations"]));
            }
            set
            {
                this["mdsIterations"] = value;
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool sstress
        {
            get
            {
                return ((bool)(this["sstress"]));
            }
            set
            {
                this["sstress"] = value;
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0.0001")]
        public double stressAbort
        {
            get
            {
                return ((double)(this["stressAbort"]));
            }
            set
            {
                this["stressAbort"] = value;
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool stress
        {
            get
            {
                return ((bool)(this["stress"]));
            }
            set
            {
                this["stress"] = value;
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("YOUR_FLICKR_API_KEY")]
        public string flickrApiKey
        {
            get
            {
                return ((string)(this["flickrApiKey"]));
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("YOUR_FLICKR_SECRET")]
        public string flickrSecret
        {
            get
            {
                return ((string)(this["flickrSecret"]));
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("5000")]
        public int connectionTimeout
        {
            get
            {
                return ((int)(this["connectionTimeout"]));
            }
            set
            {
                this["connectionTimeout"] = value;
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool solverTypeRussell
        {
            get
            {
                return ((bool)(this["solverTypeRussell"]));
            }
            set
            {
                this["solverTypeRussell"] = value;
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool solverTypeVogel
        {
            get
            {
                return ((bool)(this["solverTypeVogel"]));
            }
            set
            {
                this["solverTypeVogel"] = value;
            }
        }
    }
}
