/*
 * Runs the main window of a camera viewer with temperature views. It keeps a serialized list of
 * known cameras, shows it in a list, and starts them on up to four CameraDisplayControl panels,
 * laid out as one, a 2x2 grid, or one large panel over three small ones. Most toolbar and panel
 * handlers act on selectedDisp, so camera_Selected and selectChangeUiUpdate must run whenever the
 * selection changes to keep the side controls in step. Fever events from the displays drive a
 * looping sound, an overlay image, an optional serial relay and an optional text log in the save
 * folder. Language and mode changes restart the process with hasReloaded set, and Window_Closing
 * saves window geometry, the camera list and the mode for the next start.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Dynamic;
using System.Runtime.InteropServices;
using System.Runtime.Serialization.Formatters.Binary;
using System.Diagnostics;
using System.Configuration;
using System.IO;
using System.ComponentModel;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.IO.Ports;
using System.Text;
using OpenCvSharp;
using Window = System.Windows.Window;
using PDCViewer.Properties;
using System.Windows.Interop;
using System.Media;
using System.Windows.Media.Animation;

namespace PDCViewer
{
    /// <summary>
    /// MainWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class MainWindow : Window
    {
        #region 内部変数
        private const bool _OUTPUT_LOG = false;
        private const bool _USB_Relay = false;
        private const bool _FACE_DETECT = false;

        /// <summary>
        /// Backing field for saveFolderPath; an empty string means no folder has been chosen yet,
        /// which the capture, record and log paths test before asking the user through
        /// getSaveFolder.
        /// </summary>
        private string _saveFolderPath = "";

        /// <summary>
        /// Setting the path also forwards it to every display already in camDispList; displays
        /// added to the list later do not receive that assignment.
        /// </summary>
        private string saveFolderPath
        {
            get
            {
                return _saveFolderPath;
            }
            set
            {
                _saveFolderPath = value;
                foreach (CameraDisplayControl dsp in camDispList)
                {
                    dsp.SetFolderPath(_saveFolderPath);
                }
            }
        }
        /// <summary>
        /// File name of the binary-serialized camera list, kept beside the per-user configuration
        /// file; the constructor builds the full path into cameraDataPath.
        /// </summary>
        private const string CAMERA_DATA_PATH = "setting.bin";
        private string cameraDataPath;
        /// <summary>
        /// File name of the mode file; LoadSettingFromFile and SaveSettingToFile treat it as one
        /// line of text holding the mode word.
        /// </summary>
        private const string SETTING_DATA_PATH = "setting2.bin";
        private string settingDataPath;

        /// <summary>
        /// Size of one adjust press passed to shiftAdjustTemp; the up button sends it negated and
        /// the down button sends it as is.
        /// </summary>
        private const int ADJUST_PUSH_STEP = 50;
        private const int ADJUST_PUSH_LIMIT = 4;

        /// <summary>
        /// Port for the relay; btRelayConnect_Click replaces it with a new instance when
        /// connecting, and every write or close checks IsOpen first.
        /// </summary>
        SerialPort usbRelayPort = new SerialPort();

        private string currentLang = "";

        /// <summary>
        /// Maps each localized menu header to a culture name; lang_Click looks the clicked header
        /// up here, so the language menu headers must be exactly these keys.
        /// </summary>
        private Dictionary<string, string> languageDic = new Dictionary<string, string>()
        {
            {Properties.Resources.MenuLang_English, "en"},
            {Properties.Resources.MenuLang_Japanese, "ja-JP"}

        };

        /// <summary>
        /// Same header-to-value lookup for the MODE menu, used by cmode_Click; the values are the
        /// only two words LoadSettingFromFile accepts as a mode.
        /// </summary>
        private Dictionary<string, string> modeDic = new Dictionary<string, string>()
        {
            {Properties.Resources.MenuMode_Normal, "normal"},
            {Properties.Resources.MenuMode_Adapt, "adapt"}
        };
        /// <summary>
        /// Mode word, loaded from the mode file in the constructor before UiInit so the MODE menu
        /// check mark and every display's color mode use it.
        /// </summary>
        private string currentMode = "";

        /** 発熱者アラーム処理開始 **/
        private SoundPlayer alertSound;                                                 //アラート音処理

        /// <summary>
        /// Working copy of the alert-log setting; the File menu handlers change it together with
        /// Settings.Default.AlertLogEnable, and Window_Closing copies it back before saving.
        /// </summary>
        private bool alertLogEnable;

        /** ---------------------- */
        #endregion

        #region TEST 接続監視
        private const int CONNECT_CHECK_INTERVAL = 10;
        /// <summary>
        /// Gates connection monitoring: when true the constructor starts the check timer and
        /// discovered serials refresh notExistCount; when false UiInit zeroes every notExistCount.
        /// </summary>
        private bool ConnectCheckOnOff;
        /// <summary>
        /// Fires every CONNECT_CHECK_INTERVAL seconds to run one discovery search.
        /// </summary>
        private DispatcherTimer checkTimer;
        /// <summary>
        /// Shared discovery instance, fetched in InitConnectCheckTimer before the first tick uses
        /// it.
        /// </summary>
        PDCam_SearchCam searchCam;
        #endregion

        #region CommonUtil
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            IntPtr handle = new WindowInteropHelper(this).Handle;
            int style = GetWindowLong(handle, GWL_STYLE);
            SetWindowLong(handle, GWL_STYLE, style);
        }

        [DllImport("user32.dll")]
        static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll")]
        static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        /// <summary>
        /// Index that makes GetWindowLong and SetWindowLong address the window style bits.
        /// </summary>
        private const int GWL_STYLE = -16;
        private const int WS_MINIMIZE = 0x00020000;
        private const int WS_MAXIMIZE = 0x00010000;

        

        #endregion

        #region 画面配置パターン
        /// <summary>
        /// Layout of the four displays inside gridCamDisplay; its int value is stored in
        /// MainWindow_DispMode between runs.
        /// </summary>
        private enum DispMode
        {
            Single,
            Multi,
            Multi1_3
        }
        private DispMode dispMode;
        private bool isDispTemp = false;


        /// <summary>
        /// The four display panels in the fixed order camDisp1 to camDisp4, filled in UiInit; a
        /// camera's CamDispCtrlIndex is an index into this list.
        /// </summary>
        private List<CameraDisplayControl> camDispList = new List<CameraDisplayControl>();
        #endregion

        #region フロート表示
        /// <summary>
        /// Known cameras, loaded from cameraDataPath, bound to listCameraList and the window
        /// DataContext, and saved back on close.
        /// </summary>
        public ObservableCollection<CameraData> camList;

        #endregion

        #region: フレームレートコンボデータクラス :
        public class FrameRateCombItem
        {
            public FrameRate Id { get; set; }
            public string Name { get; set; }
        }
        #endregion
        private ObservableCollection<FrameRateCombItem> _framerate = new ObservableCollection<FrameRateCombItem>();
        #region メインウインドウ
       
        /// <summary>
        /// True while the window is in borderless float mode; setFloatDispMode compares it with the
        /// requested mode to decide whether the outgoing geometry must be stored.
        /// </summary>
        public bool isFloatDisp = false;

        /// <summary>
        /// Long-press timer for float mode; null means no press is pending, which DockPanel_MouseUp
        /// uses to tell a short click from a long press or a drag.
        /// </summary>
        DispatcherTimer timer = new DispatcherTimer();

        #endregion
        #region カメラ接続処理
        /// <summary>
        /// Display that the right-hand controls act on; null until UiInit selects camDisp1.
        /// </summary>
        private CameraDisplayControl selectedDisp = null;
        private LogControlWindow logCtrl = null;
        /// <summary>
        /// Face detection window opened for the selected display; camera_Selected closes it when
        /// the selection moves.
        /// </summary>
        private FaceDetectSettingWindow fsWindow = null;
        #endregion
        #region アジャスト処理
        /// <summary>
        /// Net count of accepted adjust presses, up counting +1 and down -1; reset when adjust mode
        /// starts or a display reports OnAdjust.
        /// </summary>
        private int adjust_step = 0;
        #endregion

        #region リレー
        #endregion

        // Constructors
        public MainWindow()
        {
            // カレントカルチャの言語取得
            currentLang = ConfigurationManager.AppSettings["language"];
            // An empty language value means no language has been stored yet: the current culture
            // name is written to the configuration so later starts take the else branch and set
            // the resource culture.
            if (currentLang == "")
            {
                //取得失敗なら言語設定して再度取得
                System.Configuration.Configuration config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
                currentLang = System.Globalization.CultureInfo.CurrentCulture.ToString();
                config.AppSettings.Settings["language"].Value = currentLang;
                config.Save();
            }
            else
            {
                // 言語設定があればリソースにも言語設定
                Properties.Resources.Culture = new System.Globalization.CultureInfo(currentLang);
                ((ObjectDataProvider)System.Windows.Application.Current.FindResource("RODP")).Refresh();
            }
            // Runs after the resource culture is set, so resource strings read while the XAML
            // builds come out in the chosen language.
            InitializeComponent();

            // A missing camera file starts an empty list, and LoadFromFile also returns an empty
            // list when reading fails.
            cameraDataPath = System.IO.Path.GetDirectoryName(ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.PerUserRoamingAndLocal).FilePath) + "\\" + CAMERA_DATA_PATH;
            if (File.Exists(cameraDataPath))
            {
                camList = (ObservableCollection<CameraData>)LoadFromFile(cameraDataPath);
            }
            else
            {
                camList = new ObservableCollection<CameraData>();
            }

            // The mode must be loaded before UiInit, which checks the matching MODE menu item and
            // passes currentMode to every display.
            settingDataPath = System.IO.Path.GetDirectoryName(ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.PerUserRoamingAndLocal).FilePath) + "\\" + SETTING_DATA_PATH;
            LoadSettingFromFile(settingDataPath);
            // Path is relative to the working directory; camDisp_ChangeFever loops this sound
            // while any display reports fever.
            alertSound = new SoundPlayer("sound/fever.wav");
            // Relay output is switched off and its menu disabled at every start, so
            // updateUsbRelayStatus in UiInit hides the relay controls.
            Settings.Default.UsbRelayEnable = false;
            menuUsbRelay.IsEnabled = false;
            menuOutput.Visibility = Visibility.Collapsed;
            rbViewMode_Edge.Visibility = Visibility.Visible;
            rbViewMode_Digits.Visibility = Visibility.Collapsed;
            // UiInit needs camList, currentMode and the settings above already in place.
            UiInit();
            // ConnectCheckOnOffがTrueなら接続監視を開始
            if (ConnectCheckOnOff)
            {
                InitConnectCheckTimer();
            }

        }

        #region メインウインドウ
        private void UiInit()
        {
            // Layout, float state, folder and alert-log flag come from user settings; the stored
            // int is cast straight to DispMode, and the switch below sends any value other than
            // Single or Multi to Multi1_3.
            dispMode = (DispMode)Properties.Settings.Default.MainWindow_DispMode;
            isFloatDisp = Properties.Settings.Default.MainWindow_isFloat;
            // Goes through the property setter, which forwards the path to the displays already in
            // camDispList.
            saveFolderPath = Properties.Settings.Default.SaveFolderPath;
            alertLogEnable = Settings.Default.AlertLogEnable;

            // Called with the value just read, so isFloatDisp already equals the request: nothing
            // is stored and only the saved geometry for that mode is applied.
            setFloatDispMode(isFloatDisp);

            this.DataContext = camList;
            // 切断したカメラがある場合は、接続存在数を0にする
            if (!ConnectCheckOnOff)
            {
                // Clears counts stored with the saved list; in this window only
                // SearchCam_onDiscover raises them, and it acts only while monitoring is on.
                foreach (CameraData data in camList)
                {
                    data.notExistCount = 0;
                }
            }
            listCameraList.ItemsSource = camList;
            btLog.Visibility = Visibility.Collapsed;

                btClear.Visibility = Visibility.Collapsed; btFaceDetectSetting.Visibility = Visibility.Collapsed;
            

#region メニューバー設定
            // メニュー(ファイル)に保存を追加
            MenuItem item = new MenuItem();
            // File menu entry that opens the save-folder picker through Save_Click, which refuses
            // while recording.
            item.Header = Properties.Resources.MenuSave_File;
            item.Click += new RoutedEventHandler(Save_Click);
            menuSave.Items.Add(item);

            // メニュー(ファイル)にアラートログ記録の設定を追加
            MenuItem item2 = new MenuItem();
            item2.Header = Properties.Resources.MenuSave_LogEnable;
            item2.IsCheckable = true;
            // Turning the log on first needs a save folder; if the picker is cancelled the handler
            // returns and neither the setting nor alertLogEnable changes.
            item2.Checked += delegate(object s, RoutedEventArgs e)
            {
                if (saveFolderPath == "")
                {
                    if (!getSaveFolder())
                    {
                        return;
                    }
                }
                Properties.Settings.Default.AlertLogEnable = true;
                alertLogEnable = true;
            };
            item2.Unchecked += delegate(object s, RoutedEventArgs e)
            {
                Properties.Settings.Default.AlertLogEnable = false;
                alertLogEnable = false;
            };
            // Assigned after the handlers are attached, so a stored true runs the Checked handler
            // now and may open the folder picker during startup.
            item2.IsChecked = Settings.Default.AlertLogEnable;
            menuSave.Items.Add(item2);
            // メニュー(Language)の設定
            foreach (KeyValuePair<string, string> pair in languageDic)
            {
                // Each language item is checked when its culture name equals the current one;
                // lang_Click maps the header back through languageDic.
                MenuItem item3 = new MenuItem();
                item3.Header = pair.Key;
                item3.Click += new RoutedEventHandler(lang_Click);
                if (currentLang == pair.Value)
                {
                    item3.IsChecked = true;
                }
                menuLanguage.Items.Add(item3);
            }
            // メニュー(MODE)の設定
            foreach (KeyValuePair<string, string> pair in modeDic)
            {
                // Mode items work the same way through modeDic and cmode_Click.
                MenuItem item4 = new MenuItem();
                item4.Header = pair.Key;
                item4.Click += new RoutedEventHandler(cmode_Click);
                if (currentMode == pair.Value)
                {
                    item4.IsChecked = true;
                }
                menuMode.Items.Add(item4);
            }
#endregion
            
#region ヘルプ
                   
            MenuItem itemP = new MenuItem();
            itemP.Header = Properties.Resources.MenuHelp_Manual;
            itemP.Click += new RoutedEventHandler(Manual_Click);
            menuHelp.Items.Add(itemP);

            MenuItem itemA = new MenuItem();
            itemA.Header = Properties.Resources.MenuHelp_About;
            itemA.Click += new RoutedEventHandler(About_Click);
            menuHelp.Items.Add(itemA);
#endregion
            // アラート発生UIの初期化
            SetOverlayImage(false);


            // 映像表示UIリストの構築
            rbViewMode_Natural.IsChecked = true;
            // This order, index 0 to 3, is what CamDispCtrlIndex, selectedDispIndex and the
            // bottom-row placement in Multi1_3 rely on.
            camDispList.Add(camDisp1); camDispList.Add(camDisp2); camDispList.Add(camDisp3); camDispList.Add(camDisp4);
            foreach (var disp in camDispList)
            {
                // Each display gets the mode read from the mode file; a changed mode reaches the
                // displays only through the restart in cmode_Click.
                disp.setColorMode(currentMode);
            }

            // Gives the box starting text; selectChangeUiUpdate later rewrites it from the
            // selected display.
            tbDigitsTempBase.Text = Math.Round(0.0, 1, MidpointRounding.AwayFromZero).ToString();

            // Items are key/value pairs, so SelectedValue yields the enum key while the box shows
            // the label.
            combRotate.SelectedValuePath = "Key";
            combRotate.DisplayMemberPath = "Value";
            // One item per ImageAngle value in declaration order, labelled with its integer value
            // through the combDegree format; btRotate_Click steps through these indexes.
            foreach (ImageAngle angle in Enum.GetValues(typeof(ImageAngle)))
            {
                combRotate.Items.Add(new KeyValuePair<ImageAngle, string>(angle, string.Format(Properties.Resources.combDegree, (int)angle)));
            }
            combRotate.SelectedIndex = 0;

                // Starts on High, the third item.
                combFrameRate.SelectedValuePath = "Key";
                combFrameRate.DisplayMemberPath = "Value";
                combFrameRate.Items.Add(new KeyValuePair<FrameRate, string>(FrameRate.Low, Properties.Resources.FrameRate_Low));
                combFrameRate.Items.Add(new KeyValuePair<FrameRate, string>(FrameRate.Mid, Properties.Resources.FrameRate_Mid));
                combFrameRate.Items.Add(new KeyValuePair<FrameRate, string>(FrameRate.High, Properties.Resources.FrameRate_High));
                combFrameRate.SelectedIndex = 2;
            
                combAlertTemp.SelectedValuePath = "Key";
                combAlertTemp.DisplayMemberPath = "Value";
                combAlertTemp.Items.Add(new KeyValuePair<AlertTemp, string>(AlertTemp.AlertTemp_1_5deg, Properties.Resources.AlertTemp_item0));
                combAlertTemp.Items.Add(new KeyValuePair<AlertTemp, string>(AlertTemp.AlertTemp_2_0deg, Properties.Resources.AlertTemp_item1));
                combAlertTemp.Items.Add(new KeyValuePair<AlertTemp, string>(AlertTemp.AlertTemp_2_5deg, Properties.Resources.AlertTemp_item2));
                combAlertTemp.Items.Add(new KeyValuePair<AlertTemp, string>(AlertTemp.AlertTemp_3_0deg, Properties.Resources.AlertTemp_item3));
                combAlertTemp.Items.Add(new KeyValuePair<AlertTemp, string>(AlertTemp.AlertTemp_3_5deg, Properties.Resources.AlertTemp_item4));
                // Item order fixes the index mapping in selectChangeUiUpdate; index 2 is the 2.5
                // degree entry, which is also that mapping's fallback.
                combAlertTemp.SelectedIndex = 2;

                combAlertTime.SelectedValuePath = "Key";
                combAlertTime.DisplayMemberPath = "Value";
                // Items run 5 s, 10 s, 60 s, manual; selectChangeUiUpdate maps any other AlertTime
                // value to the last, index 3.
                combAlertTime.Items.Add(new KeyValuePair<AlertTime, string>(AlertTime.AlertTime_5sec, Properties.Resources.AlertTime_item1));
                combAlertTime.Items.Add(new KeyValuePair<AlertTime, string>(AlertTime.AlertTime_10sec, Properties.Resources.AlertTime_item2));
                combAlertTime.Items.Add(new KeyValuePair<AlertTime, string>(AlertTime.AlertTime_60sec, Properties.Resources.AlertTime_item3));
                combAlertTime.Items.Add(new KeyValuePair<AlertTime, string>(AlertTime.AlertTime_Manual, Properties.Resources.AlertTime_item4));
                combAlertTime.SelectedIndex = 0;
            


            // Only checks the saved layout's radio button; the grid itself is laid out when
            // camera_Selected below calls DispMode_Checked.
            switch (dispMode)
            {
                case DispMode.Single:
                    rbDispSingle.IsChecked = true;
                    break;
                case DispMode.Multi:
                    rbDispMulti.IsChecked = true;
                    break;
                default:
                    rbDispMulti1_3.IsChecked = true;
                    break;                    
            }

            /* 再読み込みならDispCntrlにカメラ登録*/
            if (Settings.Default.hasReloaded)
            {
                // After a restart from the language or mode menu, each camera that had a display
                // is started again on the same display.
                foreach (CameraData cam in camList)
                {
                    if (cam.CamDispCtrlIndex >= 0)
                    {
                        camDispList[cam.CamDispCtrlIndex].Start(cam, saveFolderPath, Settings.Default.hasReloaded);
                    }
                }
                // Cleared so a later ordinary start does not reattach cameras; Window_Closing
                // saves the settings, including this flag.
                Settings.Default.hasReloaded = false;
            }
            else
            {
                // On an ordinary start no camera is attached, so every stored display index drops
                // to -1, the value the reload branch above skips.
                foreach (CameraData cam in camList)
                {
                    if (cam.CamDispCtrlIndex >= 0)
                    {
                        cam.CamDispCtrlIndex = -1;
                    }
                }
            }
            updateUsbRelayStatus();
            // selectedDisp is still null here, so this takes the full selection path: grid layout
            // and control update for camDisp1.
            camera_Selected(camDisp1, null);
            listCameraList.Items.Refresh();
            // Asks for a folder now when logging is on but no folder was saved.
            if (alertLogEnable && saveFolderPath == "")
            {            
                getSaveFolder();
            }

        }

        /// <summary>
        /// Appends one line per fever event to AlertLog.txt in the save folder, asking for a folder
        /// first and doing nothing if none is chosen. The line is date, time and device name
        /// separated by commas; the '/' and ':' in the format string are replaced by the current
        /// culture's date and time separators.
        /// </summary>
        private void SaveAlertLog(string devName)
        {
            if (saveFolderPath == "")
            {
                if (!getSaveFolder())
                {
                    return;
                }
            }

            // Append mode creates the file when missing and keeps earlier entries.
            using (FileStream fs = new FileStream(saveFolderPath + "\\" + "AlertLog.txt", FileMode.Append, FileAccess.Write, FileShare.Write))
            {
                using (TextWriter writer = new StreamWriter(fs, Encoding.UTF8))
                {
                    DateTime now = DateTime.Now;
                    string text = now.ToString("yyyy/MM/dd,HH:mm:ss,");
                    text += devName;
                    writer.WriteLine(text);
                }
            }
        }
        /** ---------------------- */
        #endregion

        #region MenuBar イベントトリガ
        //画像フォルダの選択Win表示
        private void Save_Click(object sender, RoutedEventArgs e)
        {
            // Changing the folder is refused while any display is recording.
            bool isRec = false;
            foreach (CameraDisplayControl dsp in camDispList)
            {
                if (dsp.isRec)
                {
                    isRec = true;
                    break;
                }
            }
            if (isRec)
            {
                MessageBox.Show(Properties.Resources.ChangeFolderError_Message, Properties.Resources.ChangeFolderError_Title);                
            } 
            else
            {
                getSaveFolder();
            }
        }
        //バージョン情報ダイアログ表示
        private void About_Click(object sender, RoutedEventArgs e)
        {
            AboutWindow aw = new AboutWindow();
            aw.Owner = Window.GetWindow(this);
            aw.ShowDialog();
        }
        private void Manual_Click(object sender, RoutedEventArgs e)
        {
            // Opens the manual address stored in the resources through the shell, which hands it
            // to the default handler.
            System.Diagnostics.Process.Start(Properties.Resources.MenuHelp_Manual_URL);
        }
        // デバイス監視設定
        private void InitConnectCheckTimer()
        {
            checkTimer = new DispatcherTimer();
            checkTimer.Interval = TimeSpan.FromSeconds(CONNECT_CHECK_INTERVAL);
            checkTimer.Tick += new EventHandler(CheckTimer_Tick);
            checkTimer.Start();

            searchCam = PDCam_SearchCam.GetInstance();

            // Runs one tick at once so the first search does not wait a full interval; searchCam
            // has to be assigned before this call.
            CheckTimer_Tick(null, null);
        }

        /// <summary>
        /// Each tick lowers every positive notExistCount by one and then starts a search whose
        /// replies reset matching cameras to 2. A camera that stops replying therefore goes 2, 1, 0
        /// over the next two ticks, about 20 seconds at the 10-second interval.
        /// </summary>
        private void CheckTimer_Tick(object sender, EventArgs e)
        {
            // 接続存在数をディクリメント
            foreach (CameraData data in camList)
            {
                if (data.notExistCount > 0)
                {
                    data.notExistCount--;
                }
            }
            // A new search starts on every tick, and SearchCam_onTimeout ends each one.
            searchCam.StartSearchCam(AppConst.DEFAULT_SEARCH_TIMEOUT_MS, new PDCam_SearchCam.OnDiscover(SearchCam_onDiscover), new PDCam_SearchCam.OnTimeout(SearchCam_onTimeout));
        }

        /// <summary>
        /// Runs on the discovery receive thread, not the UI thread; it only writes counts, and the
        /// list is redrawn later in SearchCam_onTimeout.
        /// </summary>
        private void SearchCam_onDiscover(PDCam_SearchCam.DiscoverCamStatus camStatus)
        {
            // キャプチャ中のカメラはSERIALの一致のみ
            if (ConnectCheckOnOff)
            {
                foreach (CameraData data in camList)
                {
                    if (data.Serial == camStatus.Serial)
                    {
                        data.notExistCount = 2;
                    }
                }
            }
        }

        /// <summary>
        /// Removes the discover handler and gives back this search's share of the receive loop,
        /// then redraws the list on the UI thread through the Dispatcher so the new counts show.
        /// </summary>
        private void SearchCam_onTimeout()
        {
            // サーチを終了させる
            searchCam.StopSearchCam(SearchCam_onDiscover);
            this.Dispatcher.Invoke(new Action(() =>
            {
                listCameraList.Items.Refresh();
            })
            );
        }
        // 言語メニュー
        private void lang_Click(object sender, RoutedEventArgs e)
        {
            // 言語の設定
            MenuItem clickItem = (MenuItem)sender;
            // Headers were taken from languageDic in UiInit, so the clicked header is a key of it.
            string value = languageDic[(string)clickItem.Header];
            // Choosing the current language does nothing. Otherwise the value is saved to the exe
            // configuration, hasReloaded is set, and a new process starts before this one shuts
            // down; Window_Closing then saves the settings, hasReloaded included.
            if (value != currentLang)
            {
                // 言語設定をアプリケーションの設定に反映させて再起動
                System.Configuration.Configuration config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
                config.AppSettings.Settings["language"].Value = value;
                config.Save();
                Properties.Settings.Default.hasReloaded = true;
                System.Diagnostics.Process.Start(Application.ResourceAssembly.Location);
                Application.Current.Shutdown();
            }
        }
        //モード(MODE:　NORMAL, ADAPT)

        private void cmode_Click(object sender, RoutedEventArgs e)
        {
            // モードの設定
            MenuItem clickItem = (MenuItem)sender;
            string value = modeDic[(string)clickItem.Header];
            // The new mode is held only in currentMode; Window_Closing writes it to the mode file
            // during shutdown, and the next process reads it back in LoadSettingFromFile.
            if (value != currentMode)
            {
                
                currentMode = value;
                // 設定を反映するために再起動
                Properties.Settings.Default.hasReloaded = true;
                System.Diagnostics.Process.Start(Application.ResourceAssembly.Location);
                Application.Current.Shutdown();
            }
        }

        #endregion
        /** 終了時 **/
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // 設定の保存
            Properties.Settings.Default.MainWindow_DispMode = (int)dispMode;
            // Float and normal geometry are stored separately, so only the mode in use now is
            // written here; the other mode's values were stored when setFloatDispMode left it.
            Properties.Settings.Default.SaveFolderPath = saveFolderPath;
            Properties.Settings.Default.MainWindow_isFloat = isFloatDisp;
            if (isFloatDisp)
            {
                Properties.Settings.Default.MainWindow_Float_Left = Left;
                Properties.Settings.Default.MainWindow_Float_Top = Top;
                Properties.Settings.Default.MainWindow_Float_Width = Width;
                Properties.Settings.Default.MainWindow_Float_Height = Height;
            }
            else
            {
                Properties.Settings.Default.MainWindow_Left = Left;
                Properties.Settings.Default.MainWindow_Top = Top;
                Properties.Settings.Default.MainWindow_Width = Width;
                Properties.Settings.Default.MainWindow_Height = Height;
                // These are the widths setFloatDispMode restores from MainWindow_ListWidth and
                // MainWindow_CtrlWidth.
                Properties.Settings.Default.MainWindow_ListWidth = gridMain.ColumnDefinitions[0].Width.Value;
                Properties.Settings.Default.MainWindow_CtrlWidth = gridMain.ColumnDefinitions[4].Width.Value;

                Properties.Settings.Default.MainWindow_isWindowStateMaximized = WindowState == WindowState.Maximized;
            }

            Settings.Default.AlertLogEnable = alertLogEnable;

            // One save covers geometry, folder, alert-log flag and any hasReloaded set for a
            // restart.
            Properties.Settings.Default.Save();

            // カメラデータの保存
            SaveToFile(camList, cameraDataPath);
            // The camera list goes to cameraDataPath and the mode to settingDataPath, where the
            // next start reads them.
            SaveSettingToFile(settingDataPath);

            // USBリレー出力があれば切る
            if (usbRelayPort.IsOpen)
            {
                // The relay is switched off before the port closes; any exception is swallowed so
                // closing goes on.
                try
                {
                    UsbRelayControl(false);
                    usbRelayPort.Close();
                }
                catch (Exception)
                {

                }
            }
            // The log window is closed together with the main window.
            if (logCtrl != null)
            {
                logCtrl.Close();
            }
        }

        // 前回カメラリストの読み込み

        public static Object LoadFromFile(string path)
        {
            // Returns the deserialized object for the caller to cast; any failure, such as a
            // damaged file, is written to the console and yields an empty camera collection
            // instead.
            try
            {
                using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read))
                {
                    BinaryFormatter bf = new BinaryFormatter();
                    return bf.Deserialize(fs);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                return new ObservableCollection<CameraData>();
            }
        }

        private void LoadSettingFromFile(string path)
        {
            String str = "";

            // Only the first line counts: it becomes currentMode when it is exactly 'normal' or
            // 'adapt', while a missing file, an empty file, other text or a read error all give
            // 'adapt'.
            if (File.Exists(path))
            {
                try
                {
                    using (StreamReader sr = new StreamReader(path))
                    {
                        str = sr.ReadLine();
                        if (str != null)
                        {
                            if (str.Equals("normal") || str.Equals("adapt"))
                            {
                                currentMode = str;
                            }
                            else
                            {
                                currentMode = "adapt";
                            }
                        }
                        else
                        {
                            currentMode = "adapt";
                        }
                    }
                }
                catch (Exception e)
                {
                    currentMode = "adapt";
                    Console.WriteLine(e.Message);
                }
            }
            else
            {
                currentMode = "adapt";
            }

        }
        // 前回カメラリストの保存
        public static void SaveToFile(Object obj, string path)
        {
            // FileMode.Create replaces any earlier file, so it holds only the latest list.
            FileStream fs = new FileStream(path, FileMode.Create, FileAccess.Write);
            BinaryFormatter bf = new BinaryFormatter();
            bf.Serialize(fs, obj);
            fs.Close();
        }

        private void SaveSettingToFile(string path)
        {
            // Writes currentMode when it is one of the two valid words; null or any other value is
            // replaced by 'adapt' in both the file and the field.
            using (StreamWriter sw = new StreamWriter(path))
            {
                if (currentMode != null)
                {
                    if (currentMode.Equals("normal") || currentMode.Equals("adapt"))
                    {
                        sw.WriteLine(currentMode);
                    }
                    else
                    {
                        currentMode = "adapt";
                        sw.WriteLine(currentMode);
                    }
                }
                else
                {
                    currentMode = "adapt";
                    sw.WriteLine(currentMode);
                }
            }
        }

        private void DispMode_Checked(object sender, RoutedEventArgs e)
        {
            // Recomputes gridCamDisplay's rows and columns and every display's cell from the
            // checked radio button and records the choice in dispMode; nothing happens until
            // gridCamDisplay exists.
            if (gridCamDisplay != null)
            {
                // Star sizes share space in proportion: zero hides a row or column, and rows of 4
                // and 1 in Multi1_3 give the top row four fifths of the height.
                GridLength zero = new GridLength(0, GridUnitType.Star);
                GridLength one = new GridLength(1, GridUnitType.Star);
                GridLength four = new GridLength(4, GridUnitType.Star);

                // All displays are made visible first so leaving Single undoes its hiding.
                foreach (CameraDisplayControl disp in camDispList)
                {
                    disp.Visibility = Visibility.Visible;
                }
                // Single: one cell; with a selection every other display is hidden and the
                // selected one takes cell 0,0, otherwise camDisp1 is placed there.
                if (rbDispSingle.IsChecked.Value)
                {
                    dispMode = DispMode.Single;
                    gridCamDisplay.RowDefinitions[0].Height = one;
                    gridCamDisplay.RowDefinitions[1].Height = zero;
                    gridCamDisplay.ColumnDefinitions[0].Width = one;
                    gridCamDisplay.ColumnDefinitions[1].Width = zero;
                    gridCamDisplay.ColumnDefinitions[2].Width = zero;
                    if (selectedDisp != null)
                    {
                        foreach (CameraDisplayControl disp in camDispList)
                        {
                            disp.Visibility = Visibility.Hidden;
                        }
                        selectedDisp.Visibility = Visibility.Visible;
                    }
                    Grid.SetColumn(selectedDisp??camDisp1, 0);
                    Grid.SetColumnSpan(selectedDisp ?? camDisp1, 1);
                    Grid.SetRow(selectedDisp ?? camDisp1, 0);
                    Grid.SetRowSpan(selectedDisp ?? camDisp1, 1);
                }
                else if (rbDispMulti.IsChecked.Value)
                {
                    // Multi: a 2x2 grid with camDisp1 to camDisp4 in reading order and the third
                    // column collapsed.
                    dispMode = DispMode.Multi;
                    gridCamDisplay.RowDefinitions[0].Height = one;
                    gridCamDisplay.RowDefinitions[1].Height = one;
                    gridCamDisplay.ColumnDefinitions[0].Width = one;
                    gridCamDisplay.ColumnDefinitions[1].Width = one;
                    gridCamDisplay.ColumnDefinitions[2].Width = zero;
                    Grid.SetColumn(camDisp1, 0);
                    Grid.SetColumnSpan(camDisp1, 1);
                    Grid.SetRow(camDisp1, 0);
                    Grid.SetRowSpan(camDisp1, 1);
                    Grid.SetColumn(camDisp2, 1);
                    Grid.SetColumnSpan(camDisp2, 1);
                    Grid.SetRow(camDisp2, 0);
                    Grid.SetRowSpan(camDisp2, 1);
                    Grid.SetColumn(camDisp3, 0);
                    Grid.SetColumnSpan(camDisp3, 1);
                    Grid.SetRow(camDisp3, 1);
                    Grid.SetRowSpan(camDisp3, 1);
                    Grid.SetColumn(camDisp4, 1);
                    Grid.SetColumnSpan(camDisp4, 1);
                    Grid.SetRow(camDisp4, 1);
                    Grid.SetRowSpan(camDisp4, 1);
                }
                else if (rbDispMulti1_3.IsChecked.Value)
                {
                    // Multi1_3: the selected display spans all three top columns and the others
                    // fill the bottom row in list order. With camDisp2 selected, camDisp1 goes to
                    // column 0, camDisp3 to 1 and camDisp4 to 2; with no selection all four span
                    // the top row.
                    dispMode = DispMode.Multi1_3;
                    gridCamDisplay.RowDefinitions[0].Height = four;
                    gridCamDisplay.RowDefinitions[1].Height = one;
                    gridCamDisplay.ColumnDefinitions[0].Width = one;
                    gridCamDisplay.ColumnDefinitions[1].Width = one;
                    gridCamDisplay.ColumnDefinitions[2].Width = one;
                    int cnt = 0;
                    foreach (CameraDisplayControl disp in camDispList)
                    {
                        if (selectedDisp == null || selectedDisp == disp)
                        {
                            Grid.SetColumn(disp, 0);
                            Grid.SetColumnSpan(disp, 3);
                            Grid.SetRow(disp, 0);
                            Grid.SetRowSpan(disp, 1);
                        }
                        else
                        {
                            Grid.SetColumn(disp, cnt++);
                            Grid.SetColumnSpan(disp, 1);
                            Grid.SetRow(disp, 1);
                            Grid.SetRowSpan(disp, 1);
                        }

                    }
                }
            }
        }


        #region フロート表示
        /// <summary>
        /// Switches between the normal window and a borderless, topmost float window that shows
        /// only the video area. When the mode really changes, the outgoing mode's position and size
        /// are stored first, read while isFloatDisp still holds the old mode; then the incoming
        /// mode's saved geometry and column widths are applied.
        /// </summary>
        private void setFloatDispMode(bool isFloat)
        {
            GridLength zero = new GridLength(0, GridUnitType.Star);
            toolBar.Visibility = isFloat ? Visibility.Collapsed : Visibility.Visible;
            dockAppControl.Visibility = isFloat ? Visibility.Collapsed : Visibility.Visible;
            dockCamControl.Visibility = isFloat ? Visibility.Collapsed : Visibility.Visible;
            if (isFloatDisp != isFloat)
            {
                // Maximized state is recorded only when leaving normal mode; the window is then
                // set to Normal so Top, Left, Width and Height read and write restored bounds, not
                // maximized ones.
                if (!isFloatDisp)
                {
                    Properties.Settings.Default.MainWindow_isWindowStateMaximized = WindowState == WindowState.Maximized ? true : false;
                }
                WindowState = WindowState.Normal;
                if (isFloatDisp)
                {
                    Properties.Settings.Default.MainWindow_Float_Top = Top;
                    Properties.Settings.Default.MainWindow_Float_Left = Left;
                    Properties.Settings.Default.MainWindow_Float_Width = Width;
                    Properties.Settings.Default.MainWindow_Float_Height = Height;

                }
                else
                {
                    Properties.Settings.Default.MainWindow_Top = Top;
                    Properties.Settings.Default.MainWindow_Left = Left;
                    Properties.Settings.Default.MainWindow_Width = Width;
                    Properties.Settings.Default.MainWindow_Height = Height;
                    Properties.Settings.Default.MainWindow_ListWidth = gridMain.ColumnDefinitions[0].Width.Value;
                    Properties.Settings.Default.MainWindow_CtrlWidth = gridMain.ColumnDefinitions[4].Width.Value;
                }
            }
            isFloatDisp = isFloat;
            if (isFloatDisp)
            {
                // Float mode allows a window down to 80 by 60.
                MinHeight = 60.0;
                MinWidth = 80.0;
                Top = Properties.Settings.Default.MainWindow_Float_Top;
                Left = Properties.Settings.Default.MainWindow_Float_Left;
                Width = Properties.Settings.Default.MainWindow_Float_Width;
                Height = Properties.Settings.Default.MainWindow_Float_Height;
            }
            else
            {
                MinHeight = Properties.Settings.Default.MainWindow_HeightMin;
                Top = Properties.Settings.Default.MainWindow_Top;
                Left = Properties.Settings.Default.MainWindow_Left;
                Width = Properties.Settings.Default.MainWindow_Width;
                Height = Properties.Settings.Default.MainWindow_Height;
                if (Properties.Settings.Default.MainWindow_isWindowStateMaximized)
                {
                    WindowState = WindowState.Maximized;
                }
            }
            // Columns 0, 1, 3 and 4 collapse to zero in float mode and otherwise get back their
            // saved widths or a fixed width of 4.
            gridMain.ColumnDefinitions[0].MinWidth = isFloat ? 0.0 : Properties.Settings.Default.MainWindow_LeftToolMinWidth;
            gridMain.ColumnDefinitions[0].Width = isFloat ? zero : new GridLength(Properties.Settings.Default.MainWindow_ListWidth);
            gridMain.ColumnDefinitions[1].Width = isFloat ? zero : new GridLength(4);
            gridMain.ColumnDefinitions[3].Width = isFloat ? zero : new GridLength(4);
            gridMain.ColumnDefinitions[4].MinWidth = isFloat ? 0 : Properties.Settings.Default.MainWindow_RightToolMinWidth;
            gridMain.ColumnDefinitions[4].Width = isFloat ? zero : new GridLength(Properties.Settings.Default.MainWindow_CtrlWidth);
            Topmost = isFloat;
            WindowStyle = isFloat ? WindowStyle.None : WindowStyle.SingleBorderWindow;
            // Drag and long-press handlers are attached only in float mode; removing them on the
            // way out keeps them from being attached twice on the next switch.
            if (isFloat)
            {
                MouseMove += Window_MouseMove;
                MouseDown += DockPanel_MouseDown;
            }
            else
            {
                MouseMove -= Window_MouseMove;
                MouseDown -= DockPanel_MouseDown;
            }
        }
        private void Window_MouseMove(object sender, EventArgs e)
        {
            // A move with the left button down is a drag: the pending long press and its MouseUp
            // handler are cancelled so releasing does not toggle float mode, then DragMove moves
            // the borderless window.
            if (Mouse.LeftButton == MouseButtonState.Pressed)
            {
                this.MouseUp -= DockPanel_MouseUp;
                if (timer != null)
                {
                    timer.Stop();
                }
                timer = null;
                DragMove();
            }
        }
        private void DockPanel_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Each press starts a timer of AppConst.LONG_PRESS_TIME_MS; when it elapses it clears
            // itself, so a later release counts as a long press.
            timer = new DispatcherTimer();
            timer.Interval = TimeSpan.FromMilliseconds(AppConst.LONG_PRESS_TIME_MS);
            timer.Tick += (object s, EventArgs args) =>
            {
                timer.Stop();
                timer = null;
            };

            // MouseUp is attached per press and removed again on release or drag.
            MouseUp += DockPanel_MouseUp;
            timer.Start();
        }

        private void DockPanel_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // A release while the timer still runs is a short click and toggles float mode, which
            // means leaving it, since these handlers exist only in float mode; a release after the
            // long-press time does nothing.
            MouseUp -= DockPanel_MouseUp;
            if (timer != null && timer.IsEnabled)
            {
                timer.Stop();
                timer = null;
                setFloatDispMode(!isFloatDisp);
            }
        }
        #endregion

        #region カメラ接続処理
        private void camera_Selected(object sender, MouseButtonEventArgs e)
        {
            // A different display closes the face window, turns off adjust on the old display,
            // marks only the new one selected, lays the grid out again because Single and Multi1_3
            // depend on the selection, and reloads the side controls. Clicking the selected
            // display again only re-marks it.
            if (selectedDisp != (CameraDisplayControl)sender)
            {
                if (fsWindow != null)
                {
                    fsWindow.Close();
                }
                if (selectedDisp != null)
                {
                    selectedDisp.AdjustEnable = false;
                }
                selectedDisp = (CameraDisplayControl)sender;
                camDisp1.IsSelected = false;
                camDisp2.IsSelected = false;
                camDisp3.IsSelected = false;
                camDisp4.IsSelected = false;
                selectedDisp.IsSelected = true;
                DispMode_Checked(null, null);
                selectChangeUiUpdate();
            }
            else
            {
                selectedDisp.IsSelected = true;
            }

        }

        /// <summary>
        /// Copies the selected display's state into the side controls: flip, rotation, view mode,
        /// temperature base, alert settings and record button; adjust mode is turned off each time.
        /// </summary>
        private void selectChangeUiUpdate()
        {
            // 反転
            checkFrip.IsChecked = selectedDisp.CamIsFrip;
            // 回転角
            combRotate.SelectedValue = selectedDisp.CamAngle;
            // 画像表示モード
            if (selectedDisp.CamViewMode == ViewMode.Temp_Digits)
            {
                // Digits view is not kept across a selection change: the display falls back to
                // Temp_Natural before the radio buttons are set.
                selectedDisp.CamViewMode = ViewMode.Temp_Natural;
            }
            if (selectedDisp.CamViewMode == ViewMode.Temp_Edge)
            {
                rbViewMode_Edge.IsChecked = true;
            }
            else if (selectedDisp.CamViewMode == ViewMode.Temp_Digits)
            {
                rbViewMode_Digits.IsChecked = true;
            }
            else if (selectedDisp.CamViewMode == ViewMode.Temp_Natural)
            {
                rbViewMode_Natural.IsChecked = true;
            }
            else if (selectedDisp.CamViewMode == ViewMode.Temp_Only)
            {
                rbViewMode_Temp.IsChecked = true;
            }
            // 温度表示
            tbDigitsTempBase.Text = selectedDisp.CamDigitsTempBase == 0 ? "" : Math.Round((selectedDisp.CamDigitsTempBase / 100.0), 1, MidpointRounding.AwayFromZero).ToString();

            // 調整
            selectedDisp.AdjustEnable = false;
            btAdjust.IsChecked = false;

            // アラートステート
            btAlert.IsChecked = selectedDisp.EnableAlert;
            checkAlertRec.IsChecked = selectedDisp.EnableAlertRec;
            int item;
            // Maps each enum value to its combo index from UiInit; any AlertTime other than the
            // three fixed times goes to index 3, the manual item.
            switch (selectedDisp.FeverAlertTime)
            {
                case AlertTime.AlertTime_5sec:
                    item = 0;
                    break;
                case AlertTime.AlertTime_10sec:
                    item = 1;
                    break;
                case AlertTime.AlertTime_60sec:
                    item = 2;
                    break;
                default:
                    item = 3;
                    break;
            }
            combAlertTime.SelectedIndex = item;
            // Same mapping for the temperature threshold; an unknown value falls back to index 2,
            // the 2.5 degree item.
            switch (selectedDisp.FeverAlertTemp)
            {
                case AlertTemp.AlertTemp_1_5deg:
                    item = 0;
                    break;
                case AlertTemp.AlertTemp_2_0deg:
                    item = 1;
                    break;
                case AlertTemp.AlertTemp_2_5deg:
                    item = 2;
                    break;
                case AlertTemp.AlertTemp_3_0deg:
                    item = 3;
                    break;
                case AlertTemp.AlertTemp_3_5deg:
                    item = 4;
                    break;
                default:
                    item = 2;
                    break;
            }
            combAlertTemp.SelectedIndex = item;

            // 録画情報
            if (selectedDisp.isRec)
            {
                // Icon and label show what the button will do next: stop while recording, start
                // otherwise.
                btRecSelected_img.Source = new BitmapImage(new Uri("image/icon_bt_mov_rec.png", System.UriKind.Relative));
                btRecSelected_label.Content = Properties.Resources.RecStop;
            }
            else
            {
                btRecSelected_img.Source = new BitmapImage(new Uri("image/icon_bt_mov.png", System.UriKind.Relative));
                btRecSelected_label.Content = Properties.Resources.RecStart;
            }
        }
        #endregion

        private void ViewMode_Checked(object sender, RoutedEventArgs e)
        {
            if (selectedDisp != null)
            {
                // Sets the selected display's view mode from whichever radio button fired and
                // shows the temperature base box only in Digits view.
                ViewMode viewmode = ViewMode.Temp_Natural;
                if (sender == rbViewMode_Edge)
                {
                    viewmode = ViewMode.Temp_Edge;
                    ugDigitsTempBase.Visibility = Visibility.Collapsed;
                }
                else if (sender == rbViewMode_Digits)
                {
                    // Digits view is allowed only within AppConst.withinAdjustTime seconds of the
                    // display's last adjust; with no temperature base set it still switches but
                    // explains how to set one.
                    if (selectedDisp.lastAdjustTime != null && (DateTime.Now - selectedDisp.lastAdjustTime)?.TotalSeconds <= AppConst.withinAdjustTime)
                    {
                        viewmode = ViewMode.Temp_Digits;
                        ugDigitsTempBase.Visibility = Visibility.Visible;
                        if (selectedDisp.CamDigitsTempBase <= 0)
                        {
                            MessageBox.Show(Properties.Resources.ExplainTempDispMessage, Properties.Resources.ExplainTempDispTitle, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        }
                    }
                    else
                    {
                        // When refused, the display keeps its current mode and, for Natural or
                        // Temp_Only, that radio button is checked again.
                        MessageBox.Show(Properties.Resources.PromoteAdjustDlgDigitMessage, Properties.Resources.PromoteAdjustDlgTitle, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        viewmode = selectedDisp.CamViewMode;
                        switch (viewmode)
                        {
                            case ViewMode.Temp_Natural:
                                rbViewMode_Natural.IsChecked = true;
                                break;
                            case ViewMode.Temp_Only:
                                rbViewMode_Temp.IsChecked = true;
                                break;
                        }
                    }
                }
                else if (sender == rbViewMode_Natural)
                {
                    viewmode = ViewMode.Temp_Natural;
                    ugDigitsTempBase.Visibility = Visibility.Collapsed;
                }
                else if (sender == rbViewMode_Temp)
                {
                    viewmode = ViewMode.Temp_Only;
                    ugDigitsTempBase.Visibility = Visibility.Collapsed;
                }


                selectedDisp.CamViewMode = viewmode;
            }
        }
        #region アジャスト処理
        #endregion
        #region ウインドウ共有
        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Preview handling sees the key before the focused control: Escape closes, F11 toggles
            // float mode, F12 cycles Single, Multi, Multi1_3 and back to Single.
            switch (e.Key)
            {
                case Key.Escape:
                    Close();
                    break;
                case Key.F11:
                    setFloatDispMode(!isFloatDisp);
                    break;
                case Key.F12:
                    if (rbDispSingle.IsChecked.Value)
                    {
                        rbDispMulti.IsChecked = true;
                    }
                    else if (rbDispMulti.IsChecked.Value)
                    {
                        rbDispMulti1_3.IsChecked = true;
                    }
                    else
                    {
                        rbDispSingle.IsChecked = true;
                    }
                    break;
            }
        }
        #endregion
        #region ボタン・カメラリスト操作
        private void btDispFloat_Click(object sender, RoutedEventArgs e)
        {
            setFloatDispMode(true);
        }

        private void btSearchCam_Click(object sender, RoutedEventArgs e)
        {
            // The dialog gets a copy of the current list and returns cameras to append; a null
            // result adds nothing.
            List<CameraData> cameraList = new List<CameraData>();
            cameraList.AddRange(camList.ToArray());
            var list = SearchCameraWindow.ShowSearchDialog(Window.GetWindow(this), cameraList);
            if (list != null)
            {
                foreach (CameraData cam in list)
                {
                    camList.Add(cam);
                }
            }
        }

        private void btCmdWPS_Click(object sender, RoutedEventArgs e)
        {
            var dlg = new WPSProgressDialog();
            dlg.Owner = Window.GetWindow(this);
            dlg.ShowDialog();
        }

        private void btCmdSSID_Click(object sender, RoutedEventArgs e)
        {
            var dlg = new SsidKeyProgressDialog();
            dlg.Owner = Window.GetWindow(this);
            dlg.ShowDialog();
        }

        private void cameraList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        private void listCameraList_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            CameraData cam;
            // btAddByIP_Click calls this with a CameraData as sender and no event args; a real
            // double-click takes the selected row instead.
            if (sender.GetType().Equals(typeof(CameraData)))
            {
                cam = (CameraData)sender;
            }
            else
            {
                var obj = listCameraList.SelectedItem;
                UIElement selectedItem = (UIElement)listCameraList.ItemContainerGenerator.ContainerFromItem(obj);

                // The double-click must land on the selected row's container; with no row selected
                // or a click on empty list space, nothing happens.
                if (selectedItem == null || selectedItem.InputHitTest(e.GetPosition(selectedItem)) == null)
                {
                    return;
                }
                // The index matches the row because camList is the list's ItemsSource.
                cam = camList[listCameraList.SelectedIndex];
            }

            // A camera already on a display, matched by serial, is only selected.
            foreach (CameraDisplayControl disp in camDispList)
            {
                if (disp.CamSerial != null && disp.CamSerial == cam.Serial)
                {
                    camera_Selected(disp, null);
                    return;
                }
            }
            // Otherwise a display is chosen and started, and its index is stored on the camera for
            // the reload branch in UiInit.
            int targetDisp = CalcTargetDisp(cam);
            if (targetDisp >= 0 && targetDisp < camDispList.Count)
            {
                cam.CamDispCtrlIndex = targetDisp;
                // The last argument is false, where the reload branch in UiInit passes the
                // hasReloaded flag, which is true there.
                camDispList[targetDisp].Start(cam, saveFolderPath, false);

                // フォーカスを変更したいのでNULLを入れて強制的に選択更新
                selectedDisp = null;
                // selectedDisp was nulled just before so camera_Selected treats the target as a
                // new selection and reruns layout and control updates even if it was already
                // selected.
                camera_Selected(camDispList[targetDisp], null);
                listCameraList.Items.Refresh();
            }
        }

        /* ダブルクリック時に選択・空き領域からターゲットとなるDisp選択 */
        private int CalcTargetDisp(CameraData camData)
        {
            // Returns the index of the display to use for camData, or -1 when the user cancels the
            // replacement.
            int targetDisp = -1;
            int Count = 0;
            foreach (CameraDisplayControl disp in camDispList)
            {
                Count += disp.isEnableCam ? 1 : 0;
            }
            // With at least one display running, Single layout is switched to Multi so the new
            // camera shows beside the others.
            if (Count != 0)
            {
                if (rbDispSingle.IsChecked.Value)
                {
                    rbDispMulti.IsChecked = true;
                }
            }
            // The first idle display wins: with displays 0 and 1 running the result is 2.
            for (int i = 0; i < camDispList.Count; i++)
            {
                if (!camDispList[i].isEnableCam)
                {
                    targetDisp = i;
                    break;
                }
            }
            // All four busy: the user may replace the selected display's camera; OK ends it and
            // reuses its index.
            if (targetDisp == -1)
            {
                MessageBoxResult r = MessageBox.Show(string.Format(Properties.Resources.DispExchangeAlert, selectedDisp.CamName, camData.CameraName), Properties.Resources.RemoveCaption, MessageBoxButton.OKCancel, MessageBoxImage.Exclamation);
                switch (r)
                {
                    case MessageBoxResult.OK:
                        selectedDisp.End();
                        listCameraList.Items.Refresh();
                        targetDisp = selectedDispIndex;
                        break;
                    case MessageBoxResult.Cancel:
                        targetDisp = -1;
                        break;
                }
            }
            return targetDisp;
        }

        private int selectedDispIndex
        {
            get
            {
                // Index of the first display marked IsSelected, or -1; camera_Selected leaves only
                // one marked.
                for (int i = 0; i < camDispList.Count; i++)
                {
                    if (camDispList[i].IsSelected)
                    {
                        return i;
                    }
                }
                return -1;    
            }
        }
        #endregion

        #region カメラリスト操作
        // カメラリスト内削除ボタン
        private void ListItem_RegistCamList_RemoveClick(object sender, RoutedEventArgs e)
        {
            // The button sits inside a row, so the row's DataContext is selected first to make
            // SelectedIndex point at the clicked camera.
            listCameraList.SelectedItem = ((FrameworkElement)e.Source).DataContext;
            int sel = listCameraList.SelectedIndex;
            MessageBoxResult result = MessageBox.Show(string.Format(Properties.Resources.RemoveMessage, camList[listCameraList.SelectedIndex].CameraName), Properties.Resources.RemoveCaption, MessageBoxButton.OKCancel, MessageBoxImage.Exclamation);
            if (result != MessageBoxResult.OK)
            {
                return;
            }

            // Only the list entry is removed; a display showing this camera is left running.
            camList.RemoveAt(sel);
        }
        // カメラリスト内設定変更ボタン
        private void ListItem_RegistCamList_ConfigClick(object sender, RoutedEventArgs e)
        {
            listCameraList.SelectedItem = ((FrameworkElement)e.Source).DataContext;
            CamSettingWindow p = new CamSettingWindow(camList[listCameraList.SelectedIndex]);
            p.Owner = Window.GetWindow(this);
            p.ShowDialog();
            // Refreshed after the modal dialog so edits to the camera show in the list.
            listCameraList.Items.Refresh();
        }
        #endregion

        #region ディスプレイ操作部

        private bool getSaveFolder()
        {
            // Uses the Windows Forms folder picker; OK stores the path through the setter, which
            // forwards it to the displays, and returns true, while cancel keeps the old path and
            // returns false, which callers take as a reason to stop.
            System.Windows.Forms.FolderBrowserDialog dlg = new System.Windows.Forms.FolderBrowserDialog();
            dlg.Description = Properties.Resources.SelectMediaFolder;

            if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                saveFolderPath = dlg.SelectedPath;
                return true;
            }
            else
            {
                return false;
            }
        }

        private void toolbt_language_Click(object sender, RoutedEventArgs e)
        {
        }

        // 使い方ボタン
        private void toolbt_help_Click(object sender, RoutedEventArgs e)
        {
        }

        private void combSelectedCamera_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Selects the display whose txCamSerial is the chosen item's Tag; an empty selection
            // does nothing.
            ComboBoxItem comb = (ComboBoxItem)(((ComboBox)sender).SelectedItem);
            if (comb != null)
            {
                foreach (CameraDisplayControl disp in camDispList)
                {
                    if (comb.Tag == disp.txCamSerial)
                    {
                        camera_Selected(disp, null);
                        break;
                    }
                }
            }
        }
        // 切断ボタン
        private void btDisconnect_Click(object sender, RoutedEventArgs e)
        {
            // Only a running selected display can be disconnected, after confirmation; the
            // controls and list are then refreshed to show it idle.
            if (selectedDisp != null && selectedDisp.isEnableCam)
            {
                MessageBoxResult result = MessageBox.Show(string.Format(Properties.Resources.DisconnectMessage, selectedDisp.CamName), Properties.Resources.DisconnectCaption, MessageBoxButton.OKCancel, MessageBoxImage.Exclamation);
                if (result != MessageBoxResult.OK)
                {
                    return;
                }
                selectedDisp.End();
                selectChangeUiUpdate();
                listCameraList.Items.Refresh();
            }
        }



        private void checkFrip_Checked(object sender, RoutedEventArgs e)
        {
            if (selectedDisp != null)
            {
                // Sends the check state straight to the selected display.
                selectedDisp.CamIsFrip = checkFrip.IsChecked.Value;
            }
        }

        private void combRotate_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }

        private void btRotate_Click(object sender, RoutedEventArgs e)
        {
            // Steps the rotation combo one item forward for the clockwise button and back
            // otherwise, wrapping at both ends: with n items, n-1 plus 1 gives 0 and 0 minus 1
            // gives n-1.
            int selIndex = combRotate.SelectedIndex + (sender == btRotateClockwise ? 1 : -1);
            if (selIndex > combRotate.Items.Count - 1)
            {
                selIndex = 0;
            }
            else if (selIndex < 0)
            {
                selIndex = combRotate.Items.Count - 1;
            }
            combRotate.SelectedIndex = selIndex;
            // Setting SelectedIndex alone does not reach the display, since
            // combRotate_SelectionChanged is empty, so the drop-down-closed handler is called to
            // apply the angle.
            combRotate_DropDownClosed(null, null);
        }

        private void btCapSelected_Click(object sender, RoutedEventArgs e)
        {
            if (selectedDisp != null && selectedDisp.isEnableCam)
            {
                // A capture needs a save folder; cancelling the picker cancels the capture.
                if (saveFolderPath == "")
                {
                    if (!getSaveFolder())
                    {
                        return;
                    }
                }
                selectedDisp.Capture();
            }
        }

        private void btRecSelected_Click(object sender, RoutedEventArgs e)
        {
            if (selectedDisp != null && selectedDisp.isEnableCam)
            {
                if (!selectedDisp.isRec)
                {
                    // Starting needs a save folder, stopping does not; the record button is
                    // updated afterwards in every case.
                    if (saveFolderPath == "")
                    {
                        if (!getSaveFolder())
                        {
                            return;
                        }
                    }
                    selectedDisp.RecStart(saveFolderPath);
                }
                else
                {
                    selectedDisp.RecStop();
                }
            }
            selectChangeUiUpdate();
        }

        public bool isLogCtrlWindowOpen()
        {
            // Window.IsActive is true only while that window is the active foreground window, so
            // an open log window without focus gives false.
            return logCtrl != null && logCtrl.IsActive;
        }

        private void btLog_Click(object sender, RoutedEventArgs e)
        {
            // The log window opens only when at least one display is running.
            bool isEnable = false;
            foreach (CameraDisplayControl disp in camDispList)
            {
                if (disp.isEnableCam)
                {
                    isEnable = true;
                    break;
                }
            }
            if (isEnable)
            {
                logCtrl = new LogControlWindow();
                // Starting logging pushes folder, mode and interval to all four displays, running
                // or idle.
                logCtrl.onLoggingStart += delegate (String path, int mode, int interval)
                {
                    foreach (CameraDisplayControl disp in camDispList)
                    {
                        disp.LogFolderPath = path;
                        disp.LogMode = mode;
                        disp.LogInterval = interval;
                    }
                };
                // Stopping clears the folder and sets mode 0; the interval keeps its last value.
                logCtrl.onLoggingStop += delegate ()
                {
                    foreach (CameraDisplayControl disp in camDispList)
                    {
                        disp.LogFolderPath = "";
                        disp.LogMode = 0;
                    }
                };
                // When the window closes, the button is enabled again and each display's
                // temperature label is reset to '00.00' and hidden.
                logCtrl.onLogWinClose += delegate ()
                {
                    btLog.IsEnabled = true;
                    foreach (CameraDisplayControl disp in camDispList)
                    {
                        disp.isLogWindowShow = false;
                        disp.txDispTemp.Content = "00.00";
                        disp.txDispTemp.Visibility = Visibility.Hidden;
                    }
                };
                logCtrl.Show();
                // While the log window is open the button stays disabled and every display shows
                // its temperature label.
                foreach (CameraDisplayControl disp in camDispList)
                {
                    btLog.IsEnabled = false;
                    disp.isLogWindowShow = true;
                    disp.txDispTemp.Visibility = Visibility.Visible;
                }

            }
        }

        private void btFaceDetectSetting_Click(object sender, RoutedEventArgs e)
        {
            bool isEnable = false;
            foreach (CameraDisplayControl disp in camDispList)
            {
                if (disp.isEnableCam)
                {
                    isEnable = true;
                    break;
                }
            }
            if (isEnable)
            {
                // Bound to the selected display when there is one; kept in fsWindow so a selection
                // change can close it.
                fsWindow = selectedDisp != null ? new FaceDetectSettingWindow(selectedDisp) : new FaceDetectSettingWindow();
                fsWindow.Show();
            }
        }

        private void btClear_Click(object sender, RoutedEventArgs e)
        {
            // Ends every running display, then selects camDisp1 so the controls show an idle
            // display.
            foreach (CameraDisplayControl disp in camDispList)
            {
                if (disp != null && disp.isEnableCam)
                {
                    disp.End();
                }
            }
            camera_Selected(camDisp1, null);
            listCameraList.Items.Refresh();
        }

        private void btCapAll_Click(object sender, RoutedEventArgs e)
        {
            // Nothing happens when no display is running or no folder can be had; otherwise every
            // running display captures.
            if (!camDispList.Any(disp => disp.isEnableCam) || (saveFolderPath == "" && !getSaveFolder()))
            {
                return;
            }
            foreach (CameraDisplayControl disp in camDispList.Where(disp => disp.isEnableCam))
            {
                disp.Capture();
            }
        }

        private void btRecAll_Click(object sender, RoutedEventArgs e)
        {
            // Any recording display means stop all; otherwise every running display starts.
            if (camDispList.Any(disp => disp.isRec))
            {
                foreach (CameraDisplayControl disp in camDispList.Where(disp => disp.isRec))
                {
                    disp.RecStop();
                }
            }
            else if (camDispList.Any(disp => disp.isEnableCam) && (saveFolderPath != "" || getSaveFolder()))
            {
                // Starting needs a save folder; getSaveFolder is called only when the path is
                // empty, because the || stops at a non-empty path.
                foreach (CameraDisplayControl disp in camDispList.Where(disp => disp.isEnableCam))
                {
                    disp.RecStart(saveFolderPath);
                }
            }
            // Refreshes the selected display's record button after the bulk change.
            selectChangeUiUpdate();
        }

        private void btAdjust_Checked(object sender, RoutedEventArgs e)
        {
            // Adjust mode turns on only for a running selected display: the step count resets and
            // the up and down buttons are enabled. Otherwise the toggle is forced back off, and
            // the up/down grid follows the final check state.
            if (selectedDisp != null && selectedDisp.isEnableCam)
            {
                selectedDisp.AdjustEnable = true;
                adjust_step = 0;
                btAdjust.IsChecked = true;
                btAdjustUp.IsEnabled = true;
                btAdjustDown.IsEnabled = true;
            }
            else
            {
                selectedDisp.AdjustEnable = false;
                btAdjust.IsChecked = false;
                btAdjustUp.IsEnabled = false;
                btAdjustDown.IsEnabled = false;
            }
            gridAdjustUpDown.Visibility = btAdjust.IsChecked.Value ? Visibility.Visible :Visibility.Collapsed;
        }

        private void btAdjust_Unchecked(object sender, RoutedEventArgs e)
        {
            // Turning adjust off disables the up and down buttons and hides their grid; only a
            // running display is told to leave adjust mode.
            if (selectedDisp != null && selectedDisp.isEnableCam)
            {
                selectedDisp.AdjustEnable = false;
            }
            btAdjust.IsChecked = false;
            btAdjustUp.IsEnabled = false;
            btAdjustDown.IsEnabled = false;
            gridAdjustUpDown.Visibility = btAdjust.IsChecked.Value ? Visibility.Visible : Visibility.Collapsed;
        }

        private void btAdjustUpDown_Click(object sender, RoutedEventArgs e)
        {
            if (selectedDisp != null)
            {
                // Up shifts by -ADJUST_PUSH_STEP and down by +ADJUST_PUSH_STEP; adjust_step
                // changes only when shiftAdjustTemp reports success, so two accepted up presses
                // shift -50 twice and leave adjust_step at 2.
                if (selectedDisp.shiftAdjustTemp(sender.Equals(btAdjustUp) ? (-ADJUST_PUSH_STEP) : ADJUST_PUSH_STEP))
                {
                    adjust_step += sender.Equals(btAdjustUp) ? 1: (-1);
                }
            }
        }
        private void camDisp_OnAdjust(object sender, RoutedEventArgs e)
        {
            // A display reporting an adjust resets the press count and enables the up and down
            // buttons.
            adjust_step = 0;
            btAdjustUp.IsEnabled = true;
            btAdjustDown.IsEnabled = true;
        }
        private void btFFC_Click(object sender, RoutedEventArgs e)
        {
            if (selectedDisp != null && selectedDisp.isEnableCam)
            {
                selectedDisp.ExecuteFFC();
            }
        }

        private void camDisp_ChangeFever(object sender, RoutedEventArgs e)
        {
            // 発熱検知時の処理
            bool isNormal = true;
            // The alarm is window-wide: it is on while any display reports fever, so a change on
            // one display rechecks all four. On starts the looping sound, the relay when enabled
            // and the fever overlay; off stops all three.
            foreach (CameraDisplayControl disp in camDispList)
            {
                if (disp.isFever)
                {
                    isNormal = false;
                }
            }
            if (!isNormal)
            {
                alertSound.PlayLooping();
                if (Settings.Default.UsbRelayEnable)
                {
                    UsbRelayControl(true);
                }
                SetOverlayImage(true);
            }
            else
            {
                alertSound.Stop();
                if (Settings.Default.UsbRelayEnable)
                {
                    UsbRelayControl(false);
                }
                SetOverlayImage(false);
            }
        }

        private void camDisp_ChangeFeverForLog(object sender, RoutedEventArgs e)
        {
            // Reads the saved setting, which the File menu changes together with alertLogEnable,
            // and logs only when the sending display's isFeverForLog is true, using its element
            // Name as the device name.
            if (Settings.Default.AlertLogEnable)
            {
                CameraDisplayControl disp = sender as CameraDisplayControl;
                if (disp != null)
                {
                    if (disp.isFeverForLog)
                    {
                        SaveAlertLog(disp.Name);
                    }
                }
            }
        }

        private void btDigitsTempBase_Click(object sender, RoutedEventArgs e)
        {
            if (selectedDisp != null)
            {
                // Parses the temperature base in degrees and stores it on the display in
                // hundredths. Blank input clears it to 0; a number from 30.0 to 37.0 is rounded to
                // one decimal, half away from zero, then multiplied by 100, so '36.54' becomes
                // 36.5 and then 3650. Anything else shows an error message.
                bool isValid = false;
                string strValue = tbDigitsTempBase.Text;
                double val = -0.01;
                int resValue = -1;
                if (string.IsNullOrWhiteSpace(strValue))
                {
                    isValid = true;
                    val = 00.00;
                    resValue = (int)(val * 100.0);
                }
                else
                {
                    // double.TryParse uses the current culture, so the decimal separator follows
                    // the user's locale.
                    if(double.TryParse(strValue, out val))
                    {
                        if (val >= 30.0 && val <= 37.0)
                        {
                            isValid = true;
                            resValue = (int)(Math.Round(val, 1, MidpointRounding.AwayFromZero) * 100.0);
                        }
                    }
                }
                if (isValid)
                {
                    selectedDisp.CamDigitsTempBase = resValue;
                    
                }
                else
                {
                    MessageBox.Show(Properties.Resources.InvalidValueMessage, Properties.Resources.PromoteAdjustDlgTitle, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }

                // Rewritten from the stored value, so rejected input reverts; 0 shows as an empty
                // box and 3650 as 36.5.
                tbDigitsTempBase.Text = selectedDisp.CamDigitsTempBase == 0 ? "" : Math.Round((selectedDisp.CamDigitsTempBase / 100.0), 1, MidpointRounding.AwayFromZero).ToString();
            }
        }

        private void btFrameRateApply_Click(object sender, RoutedEventArgs e)
        {
            if (selectedDisp != null)
            {
                // The rate is applied only by this button, not when the combo selection changes.
                FrameRate rate = (FrameRate)combFrameRate.SelectedValue;
                selectedDisp.SetFrameRate(rate);
            }
        }

        private void combAlertTemp_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (selectedDisp != null)
            {
                // The key of the selected pair goes straight to the selected display.
                selectedDisp.FeverAlertTemp = (AlertTemp)combAlertTemp.SelectedValue;
            }
        }

        private void combAlertTime_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (selectedDisp != null)
            {
                selectedDisp.FeverAlertTime = (AlertTime)combAlertTime.SelectedValue;
            }
        }

        private void btAlert_ChangeChecked(object sender, RoutedEventArgs e)
        {
            
            // Alerts can be enabled only on a running selected display; otherwise the toggle is
            // forced off. The threshold, time and alert-record controls are shown only while it is
            // on.
            if (selectedDisp != null && selectedDisp.isEnableCam)
            {
                selectedDisp.EnableAlert = btAlert.IsChecked.Value;
            }
            else
            {
                btAlert.IsChecked = false;
            }
            gridAlertTemp.Visibility = btAlert.IsChecked.Value ? Visibility.Visible : Visibility.Collapsed;
            gridAlertTime.Visibility = btAlert.IsChecked.Value ? Visibility.Visible : Visibility.Collapsed;
            checkAlertRec.Visibility = btAlert.IsChecked.Value ? Visibility.Visible : Visibility.Collapsed;
        }

        private void checkAlertRec_Checked(object sender, RoutedEventArgs e)
        {
            if (selectedDisp != null && selectedDisp.isEnableCam)
            {
                selectedDisp.EnableAlertRec = checkAlertRec.IsChecked.Value;
                // Turning alert recording on with no save folder opens the folder picker.
                if (checkAlertRec.IsChecked.Value && saveFolderPath == "")
                {
                    getSaveFolder();
                }
            }
        }
        private void checkAlertRec_Unchecked(object sender, RoutedEventArgs e)
        {
            if (selectedDisp != null && selectedDisp.isEnableCam)
            {
                selectedDisp.EnableAlertRec = checkAlertRec.IsChecked.Value;
            }
        }
        private void Window_StateChanged(object sender, EventArgs e)
        {
            
        }

        private void combRotate_DropDownClosed(object sender, EventArgs e)
        {
            if (selectedDisp != null)
            {
                // Applies the combo's ImageAngle key to the selected display; btRotate_Click calls
                // this too.
                ImageAngle rotate = (ImageAngle)combRotate.SelectedValue;
                selectedDisp.CamAngle = rotate;
            }
        }

        private void btAddByIP_Click(object sender, RoutedEventArgs e)
        {
            // A camera from the IP dialog is started as if double-clicked in the list, passed in
            // as the sender.
            var cam = AddCameraByIpWIndow.ShowDialog(Window.GetWindow(this));
            if (cam != null)
            {
                listCameraList_MouseDoubleClick(cam, null);
            }
        }

        private void menuUsbRelay_Click(object sender, RoutedEventArgs e)
        {
            // Any open relay port is switched off and closed before the settings dialog opens,
            // with errors ignored; a new connection is made later with the connect button.
            if (usbRelayPort.IsOpen)
            {
                try
                {
                    UsbRelayControl(false);
                    usbRelayPort.Close();
                }
                catch (Exception)
                {
                    
                }
            }
            RelaySettingWindow rwin = new RelaySettingWindow(Settings.Default.UsbRelayEnable, Settings.Default.UsbRelayAutConnect, Settings.Default.UsbRelayComName);
            rwin.Owner = Window.GetWindow(this);
            if (rwin.ShowDialog() == true)
            {
                // Only an OK result stores the enable flag, auto-connect flag and port name and
                // updates the status controls.
                Settings.Default.UsbRelayEnable = rwin.OutputEnable;
                Settings.Default.UsbRelayAutConnect = rwin.IsAutoConnect;
                Settings.Default.UsbRelayComName = rwin.ComName;
                updateUsbRelayStatus();
            }
        }

        private void updateUsbRelayStatus()
        {
            // Status text names the configured port; the label, connect button and status label
            // show only while the relay is enabled.
            lbRelayStatus.Content = string.Format(Properties.Resources.UsbRelayStatus, Settings.Default.UsbRelayComName);
            lbRelayStatus.Visibility = Settings.Default.UsbRelayEnable ? Visibility.Visible : Visibility.Collapsed;
            btRelayConnect.Visibility = Settings.Default.UsbRelayEnable ? Visibility.Visible : Visibility.Collapsed;
            lbRelayStatusLabel.Visibility = Settings.Default.UsbRelayEnable ? Visibility.Visible : Visibility.Collapsed;
        }

        private void btRelayConnect_Click(object sender, RoutedEventArgs e)
        {
            // Toggles the connection: an open port is switched off and closed, and the controls
            // show disconnected in red.
            if (usbRelayPort.IsOpen)
            {
                try
                {
                    UsbRelayControl(false);
                    usbRelayPort.Close();
                }
                catch (Exception)
                {

                }
                btRelayConnect.Content = Properties.Resources.Connect;
                lbRelayStatusLabel.Content = Properties.Resources.Disconnect;
                lbRelayStatusLabel.Foreground = new SolidColorBrush(Colors.Red);
            }
            else
            {
                try
                {
                    // Opens a new port on the stored name at 9600 baud; if opening fails, the
                    // exception is swallowed and the controls keep showing disconnected.
                    usbRelayPort = new SerialPort(Settings.Default.UsbRelayComName, 9600);
                    usbRelayPort.Open();
                    btRelayConnect.Content = Properties.Resources.Disconnect;
                    lbRelayStatusLabel.Content = Properties.Resources.Connected;
                    lbRelayStatusLabel.Foreground = new SolidColorBrush(Colors.Green);
                }
                catch (Exception)
                {
                    
                }
            }
        }

        private void UsbRelayControl(bool isOn)
        {
            // Writes a text command ending in a carriage return; with the port closed nothing is
            // sent, so fever alerts go on without a relay.
            if (usbRelayPort.IsOpen)
            {
                if (isOn)
                {
                    usbRelayPort.Write("relay on 0\r");
                }
                else
                {
                    usbRelayPort.Write("relay off 0\r");
                }
            }
        }

        private void SetOverlayImage(bool isFever)
        {
            // Shows the fever or normal image over the view; a missing image file leaves the
            // current overlay in place.
            if (isFever)
            {
                if (File.Exists("image/image_fever.png"))
                {
                    var bitmap = new BitmapImage();
                    bitmap.BeginInit();
                    // OnLoad reads the whole file during EndInit, so the image file is not held
                    // open afterwards.
                    bitmap.CacheOption = BitmapCacheOption.OnLoad;
                    bitmap.UriSource = new Uri("image/image_fever.png", UriKind.Relative);
                    bitmap.EndInit();
                    imgOverlay.Source = bitmap;
                }
            }
            else
            {
                if (File.Exists("image/image_normal.png"))
                {
                    var bitmap = new BitmapImage();
                    bitmap.BeginInit();
                    bitmap.CacheOption = BitmapCacheOption.OnLoad;
                    bitmap.UriSource = new Uri("image/image_normal.png", UriKind.Relative);
                    bitmap.EndInit();
                    imgOverlay.Source = bitmap;
                }
            }
        }
        #endregion
    }
}
