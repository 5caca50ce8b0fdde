namespace PDCViewer.Properties {
    /// <summary>
    ///   ローカライズされた文字列などを検索するための、厳密に型指定されたリソース クラスです。
    /// </summary>
    // このクラスは StronglyTypedResourceBuilder. ツールを使用して ResGen
    // または Visual Studio のようなツールから自動生成されました。
    // メンバーを追加または削除するには、.ResX ファイルを編集して、/str オプションと共に
    // ResGen を実行し直すか、または VS プロジェクトをビルドし直します。
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   このクラスで使用されているキャッシュされた ResourceManager インスタンスを返します。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("PDCViewer.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   厳密に型指定されたこのリソース クラスを使用して、すべての検索リソースの
        ///   現在のスレッドの CurrentUICulture プロパティをオーバーライドします。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        public static string About_Ack {
            get {
                return ResourceManager.GetString("About_Ack", resourceCulture);
            }
        }
        
        public static string About_versionLabel {
            get {
                return ResourceManager.GetString("About_versionLabel", resourceCulture);
            }
        }
        
        public static string AddByIP {
            get {
                return ResourceManager.GetString("AddByIP", resourceCulture);
            }
        }
        
        public static string AddByIP_FormatError {
            get {
                return ResourceManager.GetString("AddByIP_FormatError", resourceCulture);
            }
        }
        
        public static string AddCamera {
            get {
                return ResourceManager.GetString("AddCamera", resourceCulture);
            }
        }
        
        public static string AddToCameraList {
            get {
                return ResourceManager.GetString("AddToCameraList", resourceCulture);
            }
        }
        
        public static string AddToNetwork {
            get {
                return ResourceManager.GetString("AddToNetwork", resourceCulture);
            }
        }
        
        public static string AlertRec {
            get {
                return ResourceManager.GetString("AlertRec", resourceCulture);
            }
        }
        
        public static string AlertSetting {
            get {
                return ResourceManager.GetString("AlertSetting", resourceCulture);
            }
        }
        
        public static string AlertTemp {
            get {
                return ResourceManager.GetString("AlertTemp", resourceCulture);
            }
        }
        
        public static string AlertTemp_item0 {
            get {
                return ResourceManager.GetString("AlertTemp_item0", resourceCulture);
            }
        }
        
        public static string AlertTemp_item1 {
            get {
                return ResourceManager.GetString("AlertTemp_item1", resourceCulture);
            }
        }
        
        public static string AlertTemp_item2 {
            get {
                return ResourceManager.GetString("AlertTemp_item2", resourceCulture);
            }
        }
        
        public static string AlertTemp_item3 {
            get {
                return ResourceManager.GetString("AlertTemp_item3", resourceCulture);
            }
        }
        
        public static string AlertTemp_item4 {
            get {
                return ResourceManager.GetString("AlertTemp_item4", resourceCulture);
            }
        }
        
        public static string AlertTime {
            get {
                return ResourceManager.GetString("AlertTime", resourceCulture);
            }
        }
        
        public static string AlertTime_item0 {
            get {
                return ResourceManager.GetString("AlertTime_item0", resourceCulture);
            }
        }
        
        public static string AlertTime_item1 {
            get {
                return ResourceManager.GetString("AlertTime_item1", resourceCulture);
            }
        }
        
        public static string AlertTime_item2 {
            get {
                return ResourceManager.GetString("AlertTime_item2", resourceCulture);
            }
        }
        
        public static string AlertTime_item3 {
            get {
                return ResourceManager.GetString("AlertTime_item3", resourceCulture);
            }
        }
        
        public static string AlertTime_item4 {
            get {
                return ResourceManager.GetString("AlertTime_item4", resourceCulture);
            }
        }
        
        public static string AllDisconnect {
            get {
                return ResourceManager.GetString("AllDisconnect", resourceCulture);
            }
        }
        
        public static string AllDispControl {
            get {
                return ResourceManager.GetString("AllDispControl", resourceCulture);
            }
        }
        
        public static string Apply {
            get {
                return ResourceManager.GetString("Apply", resourceCulture);
            }
        }
        
        public static string Browse {
            get {
                return ResourceManager.GetString("Browse", resourceCulture);
            }
        }
        
        public static string CamAdjustment {
            get {
                return ResourceManager.GetString("CamAdjustment", resourceCulture);
            }
        }
        
        public static string CamConfig_Apply {
            get {
                return ResourceManager.GetString("CamConfig_Apply", resourceCulture);
            }
        }
        
        public static string CamConfig_CamNameApply {
            get {
                return ResourceManager.GetString("CamConfig_CamNameApply", resourceCulture);
            }
        }
        
        public static string CamConfig_CloudpiApply {
            get {
                return ResourceManager.GetString("CamConfig_CloudpiApply", resourceCulture);
            }
        }
        
        public static string CamConfig_CloudPiEnable {
            get {
                return ResourceManager.GetString("CamConfig_CloudPiEnable", resourceCulture);
            }
        }
        
        public static string CamConfig_CloudPiSetting {
            get {
                return ResourceManager.GetString("CamConfig_CloudPiSetting", resourceCulture);
            }
        }
        
        public static string CamConfig_ConnectError {
            get {
                return ResourceManager.GetString("CamConfig_ConnectError", resourceCulture);
            }
        }
        
        public static string CamConfig_Disconnect {
            get {
                return ResourceManager.GetString("CamConfig_Disconnect", resourceCulture);
            }
        }
        
        public static string CamConfig_Key {
            get {
                return ResourceManager.GetString("CamConfig_Key", resourceCulture);
            }
        }
        
        public static string CamConfig_LinkQuality {
            get {
                return ResourceManager.GetString("CamConfig_LinkQuality", resourceCulture);
            }
        }
        
        public static string CamConfig_NameErrorMessage {
            get {
                return ResourceManager.GetString("CamConfig_NameErrorMessage", resourceCulture);
            }
        }
        
        public static string CamConfig_Pass {
            get {
                return ResourceManager.GetString("CamConfig_Pass", resourceCulture);
            }
        }
        
        public static string CamConfig_PDCamControl {
            get {
                return ResourceManager.GetString("CamConfig_PDCamControl", resourceCulture);
            }
        }
        
        public static string CamConfig_PDCamReboot {
            get {
                return ResourceManager.GetString("CamConfig_PDCamReboot", resourceCulture);
            }
        }
        
        public static string CamConfig_RebootCaption {
            get {
                return ResourceManager.GetString("CamConfig_RebootCaption", resourceCulture);
            }
        }
        
        public static string CamConfig_RebootMessage {
            get {
                return ResourceManager.GetString("CamConfig_RebootMessage", resourceCulture);
            }
        }
        
        public static string CamConfig_SerchWifi {
            get {
                return ResourceManager.GetString("CamConfig_SerchWifi", resourceCulture);
            }
        }
        
        public static string CamConfig_SetWifi_SSID {
            get {
                return ResourceManager.GetString("CamConfig_SetWifi_SSID", resourceCulture);
            }
        }
        
        public static string CamConfig_SetWifi_WPS {
            get {
                return ResourceManager.GetString("CamConfig_SetWifi_WPS", resourceCulture);
            }
        }
        
        public static string CamConfig_SetWifiSetting {
            get {
                return ResourceManager.GetString("CamConfig_SetWifiSetting", resourceCulture);
            }
        }
        
        public static string CamConfig_SSID {
            get {
                return ResourceManager.GetString("CamConfig_SSID", resourceCulture);
            }
        }
        
        public static string CamConfig_SSIDErrorMessage {
            get {
                return ResourceManager.GetString("CamConfig_SSIDErrorMessage", resourceCulture);
            }
        }
        
        public static string CamConfig_SSIDKeyErrorMessage {
            get {
                return ResourceManager.GetString("CamConfig_SSIDKeyErrorMessage", resourceCulture);
            }
        }
        
        public static string CamConfig_SSIDKeyErrorMessage2 {
            get {
                return ResourceManager.GetString("CamConfig_SSIDKeyErrorMessage2", resourceCulture);
            }
        }
        
        public static string CamConfig_StartWps {
            get {
                return ResourceManager.GetString("CamConfig_StartWps", resourceCulture);
            }
        }
        
        public static string CamConfig_TypeError {
            get {
                return ResourceManager.GetString("CamConfig_TypeError", resourceCulture);
            }
        }
        
        public static string CamConfig_UID {
            get {
                return ResourceManager.GetString("CamConfig_UID", resourceCulture);
            }
        }
        
        public static string CamConfig_UIDErrorMessage {
            get {
                return ResourceManager.GetString("CamConfig_UIDErrorMessage", resourceCulture);
            }
        }
        
        public static string CamConfig_WifiApply {
            get {
                return ResourceManager.GetString("CamConfig_WifiApply", resourceCulture);
            }
        }
        
        public static string CamConfig_x {
            get {
                return ResourceManager.GetString("CamConfig_x", resourceCulture);
            }
        }
        
        public static string CameraConfigration {
            get {
                return ResourceManager.GetString("CameraConfigration", resourceCulture);
            }
        }
        
        public static string CameraConnection {
            get {
                return ResourceManager.GetString("CameraConnection", resourceCulture);
            }
        }
        
        public static string CameraID {
            get {
                return ResourceManager.GetString("CameraID", resourceCulture);
            }
        }
        
        public static string CameraList {
            get {
                return ResourceManager.GetString("CameraList", resourceCulture);
            }
        }
        
        public static string CameraName {
            get {
                return ResourceManager.GetString("CameraName", resourceCulture);
            }
        }
        
        public static string Cancel {
            get {
                return ResourceManager.GetString("Cancel", resourceCulture);
            }
        }
        
        public static string CapAll {
            get {
                return ResourceManager.GetString("CapAll", resourceCulture);
            }
        }
        
        public static string CapSelected {
            get {
                return ResourceManager.GetString("CapSelected", resourceCulture);
            }
        }
        
        public static string CdcMsg_CautionFFC {
            get {
                return ResourceManager.GetString("CdcMsg_CautionFFC", resourceCulture);
            }
        }
        
        public static string CdcMsg_Connecting {
            get {
                return ResourceManager.GetString("CdcMsg_Connecting", resourceCulture);
            }
        }
        
        public static string CdcMsg_NoConnected {
            get {
                return ResourceManager.GetString("CdcMsg_NoConnected", resourceCulture);
            }
        }
        
        public static string CdcMsg_NotSet {
            get {
                return ResourceManager.GetString("CdcMsg_NotSet", resourceCulture);
            }
        }
        
        public static string CdcMsg_WarmingUp {
            get {
                return ResourceManager.GetString("CdcMsg_WarmingUp", resourceCulture);
            }
        }
        
        public static string ChangeFolderError_Message {
            get {
                return ResourceManager.GetString("ChangeFolderError_Message", resourceCulture);
            }
        }
        
        public static string ChangeFolderError_Title {
            get {
                return ResourceManager.GetString("ChangeFolderError_Title", resourceCulture);
            }
        }
        
        public static string ColorTone {
            get {
                return ResourceManager.GetString("ColorTone", resourceCulture);
            }
        }
        
        public static string combDegree {
            get {
                return ResourceManager.GetString("combDegree", resourceCulture);
            }
        }
        
        public static string Connect {
            get {
                return ResourceManager.GetString("Connect", resourceCulture);
            }
        }
        
        public static string Connected {
            get {
                return ResourceManager.GetString("Connected", resourceCulture);
            }
        }
        
        public static string Connecting {
            get {
                return ResourceManager.GetString("Connecting", resourceCulture);
            }
        }
        
        public static string Control {
            get {
                return ResourceManager.GetString("Control", resourceCulture);
            }
        }
        
        public static string Disconnect {
            get {
                return ResourceManager.GetString("Disconnect", resourceCulture);
            }
        }
        
        public static string DisconnectCaption {
            get {
                return ResourceManager.GetString("DisconnectCaption", resourceCulture);
            }
        }
        
        public static string DisconnectMessage {
            get {
                return ResourceManager.GetString("DisconnectMessage", resourceCulture);
            }
        }
        
        public static string DispExchangeAlert {
            get {
                return ResourceManager.GetString("DispExchangeAlert", resourceCulture);
            }
        }
        
        public static string DisplayMode {
            get {
                return ResourceManager.GetString("DisplayMode", resourceCulture);
            }
        }
        
        public static string DisplayOption {
            get {
                return ResourceManager.GetString("DisplayOption", resourceCulture);
            }
        }
        
        public static string Error {
            get {
                return ResourceManager.GetString("Error", resourceCulture);
            }
        }
        
        public static string ExecuteFFC {
            get {
                return ResourceManager.GetString("ExecuteFFC", resourceCulture);
            }
        }
        
        public static string ExplainTempDispMessage {
            get {
                return ResourceManager.GetString("ExplainTempDispMessage", resourceCulture);
            }
        }
        
        public static string ExplainTempDispTitle {
            get {
                return ResourceManager.GetString("ExplainTempDispTitle", resourceCulture);
            }
        }
        
        public static string FaceDetectSetting {
            get {
                return ResourceManager.GetString("FaceDetectSetting", resourceCulture);
            }
        }
        
        public static string FaceDetSetWindow_CascadeFile {
            get {
                return ResourceManager.GetString("FaceDetSetWindow_CascadeFile", resourceCulture);
            }
        }
        
        public static string FaceDetSetWindow_Title {
            get {
                return ResourceManager.GetString("FaceDetSetWindow_Title", resourceCulture);
            }
        }

        public static System.IO.UnmanagedMemoryStream fever {
            get {
                return ResourceManager.GetStream("fever", resourceCulture);
            }
        }
        
        public static string FlipHolizontal {
            get {
                return ResourceManager.GetString("FlipHolizontal", resourceCulture);
            }
        }
        
        public static string FloatingWindow {
            get {
                return ResourceManager.GetString("FloatingWindow", resourceCulture);
            }
        }
        
        public static string FolderNotExist {
            get {
                return ResourceManager.GetString("FolderNotExist", resourceCulture);
            }
        }
        
        public static string FrameRate {
            get {
                return ResourceManager.GetString("FrameRate", resourceCulture);
            }
        }
        
        public static string FrameRate_High {
            get {
                return ResourceManager.GetString("FrameRate_High", resourceCulture);
            }
        }
        
        public static string FrameRate_Low {
            get {
                return ResourceManager.GetString("FrameRate_Low", resourceCulture);
            }
        }
        
        public static string FrameRate_Mid {
            get {
                return ResourceManager.GetString("FrameRate_Mid", resourceCulture);
            }
        }
        
        public static string InputIpAddr {
            get {
                return ResourceManager.GetString("InputIpAddr", resourceCulture);
            }
        }
        
        public static string InvalidValueMessage {
            get {
                return ResourceManager.GetString("InvalidValueMessage", resourceCulture);
            }
        }
        
        public static string IPAddr {
            get {
                return ResourceManager.GetString("IPAddr", resourceCulture);
            }
        }

        public static string license {
            get {
                return ResourceManager.GetString("license", resourceCulture);
            }
        }
        
        public static string LogCtrlWindow_ClosingAlert {
            get {
                return ResourceManager.GetString("LogCtrlWindow_ClosingAlert", resourceCulture);
            }
        }
        
        public static string LogCtrlWindow_LoggingMode1Start {
            get {
                return ResourceManager.GetString("LogCtrlWindow_LoggingMode1Start", resourceCulture);
            }
        }
        
        public static string LogCtrlWindow_LoggingMode1Stop {
            get {
                return ResourceManager.GetString("LogCtrlWindow_LoggingMode1Stop", resourceCulture);
            }
        }
        
        public static string LogCtrlWindow_LoggingMode2Start {
            get {
                return ResourceManager.GetString("LogCtrlWindow_LoggingMode2Start", resourceCulture);
            }
        }
        
        public static string LogCtrlWindow_LoggingMode2Stop {
            get {
                return ResourceManager.GetString("LogCtrlWindow_LoggingMode2Stop", resourceCulture);
            }
        }
        
        public static string LogCtrlWindow_LoggingStart {
            get {
                return ResourceManager.GetString("LogCtrlWindow_LoggingStart", resourceCulture);
            }
        }
        
        public static string LogCtrlWindow_LoggingStop {
            get {
                return ResourceManager.GetString("LogCtrlWindow_LoggingStop", resourceCulture);
            }
        }
        
        public static string LogCtrlWindow_LogOutFolder {
            get {
                return ResourceManager.GetString("LogCtrlWindow_LogOutFolder", resourceCulture);
            }
        }
        
        public static string LogCtrlWindow_Title {
            get {
                return ResourceManager.GetString("LogCtrlWindow_Title", resourceCulture);
            }
        }
        
        public static string LogCtrlWindw_LoggingActivate {
            get {
                return ResourceManager.GetString("LogCtrlWindw_LoggingActivate", resourceCulture);
            }
        }
        
        public static string LogCtrlWindw_LoggingDisactive {
            get {
                return ResourceManager.GetString("LogCtrlWindw_LoggingDisactive", resourceCulture);
            }
        }
        
        public static string LogCtrlWindw_LoggingMode1Activate {
            get {
                return ResourceManager.GetString("LogCtrlWindw_LoggingMode1Activate", resourceCulture);
            }
        }
        
        public static string LogCtrlWindw_LoggingMode2Activate {
            get {
                return ResourceManager.GetString("LogCtrlWindw_LoggingMode2Activate", resourceCulture);
            }
        }
        
        public static string LogOutput {
            get {
                return ResourceManager.GetString("LogOutput", resourceCulture);
            }
        }
        
        public static string MenuHelp {
            get {
                return ResourceManager.GetString("MenuHelp", resourceCulture);
            }
        }
        
        public static string MenuHelp_About {
            get {
                return ResourceManager.GetString("MenuHelp_About", resourceCulture);
            }
        }
        
        public static string MenuHelp_Manual {
            get {
                return ResourceManager.GetString("MenuHelp_Manual", resourceCulture);
            }
        }
        
        public static string MenuHelp_Manual_URL {
            get {
                return ResourceManager.GetString("MenuHelp_Manual_URL", resourceCulture);
            }
        }
        
        public static string MenuLang {
            get {
                return ResourceManager.GetString("MenuLang", resourceCulture);
            }
        }
        
        public static string MenuLang_English {
            get {
                return ResourceManager.GetString("MenuLang_English", resourceCulture);
            }
        }
        
        public static string MenuLang_Japanese {
            get {
                return ResourceManager.GetString("MenuLang_Japanese", resourceCulture);
            }
        }
        
        public static string MenuMode {
            get {
                return ResourceManager.GetString("MenuMode", resourceCulture);
            }
        }
        
        public static string MenuMode_Adapt {
            get {
                return ResourceManager.GetString("MenuMode_Adapt", resourceCulture);
            }
        }
        
        public static string MenuMode_Normal {
            get {
                return ResourceManager.GetString("MenuMode_Normal", resourceCulture);
            }
        }
        
        public static string MenuOutput {
            get {
                return ResourceManager.GetString("MenuOutput", resourceCulture);
            }
        }
        
        public static string MenuSave {
            get {
                return ResourceManager.GetString("MenuSave", resourceCulture);
            }
        }
        
        public static string MenuSave_File {
            get {
                return ResourceManager.GetString("MenuSave_File", resourceCulture);
            }
        }
        
        public static string MenuSave_LogEnable {
            get {
                return ResourceManager.GetString("MenuSave_LogEnable", resourceCulture);
            }
        }
        
        public static string OK {
            get {
                return ResourceManager.GetString("OK", resourceCulture);
            }
        }
        
        public static string PDCViewer {
            get {
                return ResourceManager.GetString("PDCViewer", resourceCulture);
            }
        }
        
        public static string PromoteAdjustDlgDigitMessage {
            get {
                return ResourceManager.GetString("PromoteAdjustDlgDigitMessage", resourceCulture);
            }
        }
        
        public static string PromoteAdjustDlgMessage {
            get {
                return ResourceManager.GetString("PromoteAdjustDlgMessage", resourceCulture);
            }
        }
        
        public static string PromoteAdjustDlgTitle {
            get {
                return ResourceManager.GetString("PromoteAdjustDlgTitle", resourceCulture);
            }
        }
        
        public static string Property {
            get {
                return ResourceManager.GetString("Property", resourceCulture);
            }
        }
        
        public static string RecAll {
            get {
                return ResourceManager.GetString("RecAll", resourceCulture);
            }
        }
        
        public static string RecStart {
            get {
                return ResourceManager.GetString("RecStart", resourceCulture);
            }
        }
        
        public static string RecStop {
            get {
                return ResourceManager.GetString("RecStop", resourceCulture);
            }
        }
        
        public static string Remove {
            get {
                return ResourceManager.GetString("Remove", resourceCulture);
            }
        }
        
        public static string RemoveCaption {
            get {
                return ResourceManager.GetString("RemoveCaption", resourceCulture);
            }
        }
        
        public static string RemoveMessage {
            get {
                return ResourceManager.GetString("RemoveMessage", resourceCulture);
            }
        }
        
        public static string ReScan {
            get {
                return ResourceManager.GetString("ReScan", resourceCulture);
            }
        }
        
        public static string RotateImage {
            get {
                return ResourceManager.GetString("RotateImage", resourceCulture);
            }
        }
        
        public static string SaveFolder {
            get {
                return ResourceManager.GetString("SaveFolder", resourceCulture);
            }
        }
        
        public static string SaveMedia {
            get {
                return ResourceManager.GetString("SaveMedia", resourceCulture);
            }
        }
        
        public static string SearchCamera {
            get {
                return ResourceManager.GetString("SearchCamera", resourceCulture);
            }
        }
        
        public static string SearchCameraWindow {
            get {
                return ResourceManager.GetString("SearchCameraWindow", resourceCulture);
            }
        }
        
        public static string SearchComplete {
            get {
                return ResourceManager.GetString("SearchComplete", resourceCulture);
            }
        }
        
        public static string SearchingForCam {
            get {
                return ResourceManager.GetString("SearchingForCam", resourceCulture);
            }
        }
        
        public static string SelectedCamera {
            get {
                return ResourceManager.GetString("SelectedCamera", resourceCulture);
            }
        }
        
        public static string SelectLogFolder {
            get {
                return ResourceManager.GetString("SelectLogFolder", resourceCulture);
            }
        }
        
        public static string SelectMediaFolder {
            get {
                return ResourceManager.GetString("SelectMediaFolder", resourceCulture);
            }
        }
        
        public static string SelectThisCamera {
            get {
                return ResourceManager.GetString("SelectThisCamera", resourceCulture);
            }
        }
        
        public static string SSIDKey {
            get {
                return ResourceManager.GetString("SSIDKey", resourceCulture);
            }
        }
        
        public static string TempAdjust {
            get {
                return ResourceManager.GetString("TempAdjust", resourceCulture);
            }
        }
        
        public static string TempAlert {
            get {
                return ResourceManager.GetString("TempAlert", resourceCulture);
            }
        }
        
        public static string UsbRelayConfig {
            get {
                return ResourceManager.GetString("UsbRelayConfig", resourceCulture);
            }
        }
        
        public static string UsbRelayStatus {
            get {
                return ResourceManager.GetString("UsbRelayStatus", resourceCulture);
            }
        }
        
        public static string ViewMode {
            get {
                return ResourceManager.GetString("ViewMode", resourceCulture);
            }
        }
        
        public static string WPS {
            get {
                return ResourceManager.GetString("WPS", resourceCulture);
            }
        }
    }
}
