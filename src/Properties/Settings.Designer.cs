namespace PDCViewer.Properties {

    /// <summary>
    /// The user's settings; Save writes them to the per-user config folder.
    /// </summary>
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {

        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        public static Settings Default {
            get {
                return defaultInstance;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool AlertLogEnable {
            get {
                return ((bool)(this["AlertLogEnable"]));
            }
            set {
                this["AlertLogEnable"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool hasReloaded {
            get {
                return ((bool)(this["hasReloaded"]));
            }
            set {
                this["hasReloaded"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string SaveFolderPath {
            get {
                return ((string)(this["SaveFolderPath"]));
            }
            set {
                this["SaveFolderPath"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool UsbRelayEnable {
            get {
                return ((bool)(this["UsbRelayEnable"]));
            }
            set {
                this["UsbRelayEnable"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool UsbRelayAutConnect {
            get {
                return ((bool)(this["UsbRelayAutConnect"]));
            }
            set {
                this["UsbRelayAutConnect"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string UsbRelayComName {
            get {
                return ((string)(this["UsbRelayComName"]));
            }
            set {
                this["UsbRelayComName"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int MainWindow_DispMode {
            get {
                return ((int)(this["MainWindow_DispMode"]));
            }
            set {
                this["MainWindow_DispMode"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool MainWindow_isFloat {
            get {
                return ((bool)(this["MainWindow_isFloat"]));
            }
            set {
                this["MainWindow_isFloat"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool MainWindow_isWindowStateMaximized {
            get {
                return ((bool)(this["MainWindow_isWindowStateMaximized"]));
            }
            set {
                this["MainWindow_isWindowStateMaximized"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("100")]
        public double MainWindow_Left {
            get {
                return ((double)(this["MainWindow_Left"]));
            }
            set {
                this["MainWindow_Left"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("100")]
        public double MainWindow_Top {
            get {
                return ((double)(this["MainWindow_Top"]));
            }
            set {
                this["MainWindow_Top"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1280")]
        public double MainWindow_Width {
            get {
                return ((double)(this["MainWindow_Width"]));
            }
            set {
                this["MainWindow_Width"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("720")]
        public double MainWindow_Height {
            get {
                return ((double)(this["MainWindow_Height"]));
            }
            set {
                this["MainWindow_Height"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("100")]
        public double MainWindow_Float_Left {
            get {
                return ((double)(this["MainWindow_Float_Left"]));
            }
            set {
                this["MainWindow_Float_Left"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("100")]
        public double MainWindow_Float_Top {
            get {
                return ((double)(this["MainWindow_Float_Top"]));
            }
            set {
                this["MainWindow_Float_Top"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("320")]
        public double MainWindow_Float_Width {
            get {
                return ((double)(this["MainWindow_Float_Width"]));
            }
            set {
                this["MainWindow_Float_Width"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("240")]
        public double MainWindow_Float_Height {
            get {
                return ((double)(this["MainWindow_Float_Height"]));
            }
            set {
                this["MainWindow_Float_Height"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("240")]
        public double MainWindow_ListWidth {
            get {
                return ((double)(this["MainWindow_ListWidth"]));
            }
            set {
                this["MainWindow_ListWidth"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("260")]
        public double MainWindow_CtrlWidth {
            get {
                return ((double)(this["MainWindow_CtrlWidth"]));
            }
            set {
                this["MainWindow_CtrlWidth"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("480")]
        public double MainWindow_HeightMin {
            get {
                return ((double)(this["MainWindow_HeightMin"]));
            }
            set {
                this["MainWindow_HeightMin"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("160")]
        public double MainWindow_LeftToolMinWidth {
            get {
                return ((double)(this["MainWindow_LeftToolMinWidth"]));
            }
            set {
                this["MainWindow_LeftToolMinWidth"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("200")]
        public double MainWindow_RightToolMinWidth {
            get {
                return ((double)(this["MainWindow_RightToolMinWidth"]));
            }
            set {
                this["MainWindow_RightToolMinWidth"] = value;
            }
        }
    }
}
