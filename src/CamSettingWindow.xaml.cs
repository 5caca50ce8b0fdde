/*
 * Lets the user view and change one camera's settings: its name, CloudPi uid and password, Wi-Fi
 * SSID and key or WPS, and a reboot. The constructor fills the controls from camData and starts a
 * network search that repeats on each timeout. When a result's Serial matches camData.Serial, the
 * search stops and a PDCam_CameraControl is opened on that IpAddr. On Connected the window asks
 * for name, CloudPi setting and SSID. Each apply button shows the progress bar, disables the
 * control grid and asks for the value again; the reply handler, run through Dispatcher.Invoke,
 * hides the progress bar and enables the grid again.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Runtime.InteropServices;
using System.Windows.Interop;

namespace PDCViewer
{
    /// <summary>
    /// CamSettingWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class CamSettingWindow : Window
    {
        /// <summary>
        /// Passed to StartSearchCam on the first search and on every restart, so each search round
        /// lasts 5000 ms.
        /// </summary>
        private const int SEARCH_TIMEOUT_MS = 5000;

        private const int RECV_TIMEOUT_MS = 5000;

        private CameraData camData;

        private PDCam_SearchCam searchCam;
        /// <summary>
        /// Set once the matching camera is found; from then on SearchCam_onTimeout no longer
        /// restarts the search.
        /// </summary>
        private bool isSearchCompleted = false;

        /// <summary>
        /// Stays null until the camera is discovered, which is why Window_Unloaded checks it before
        /// calling Stop.
        /// </summary>
        private PDCam_CameraControl camCtrl;

        /// <summary>
        /// Set in Window_Unloaded; it stops further search restarts and suppresses the disconnect
        /// message while the window shuts down.
        /// </summary>
        private bool isClosing = false;

        [DllImport("user32.dll")]
        private static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll")]
        private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        /// <summary>
        /// GWL_STYLE selects the window style word for GetWindowLong and SetWindowLong; the two
        /// flags below are the bits cleared from it.
        /// </summary>
        private const int GWL_STYLE = -16;
        private const int WS_MINIMIZE = 0x20000;
        private const int WS_MAXIMIZE = 0x10000;

        /// <summary>
        /// Runs once the window has its Win32 handle; in the constructor WindowInteropHelper.Handle
        /// would still be zero. The style is read, two bits are cleared and it is written back, so
        /// every other style bit is kept.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);

            var hwnd = new WindowInteropHelper(this).Handle;
            var value = GetWindowLong(hwnd, GWL_STYLE);
            value &= (~WS_MINIMIZE);    // ウィンドウの最小化ボタンを無効にする。
            value &= (~WS_MAXIMIZE);    // ウィンドウの最大化ボタンを無効にする。
            SetWindowLong(hwnd, GWL_STYLE, value);
        }

        /// <summary>
        /// initUI runs before SearchCam so the fields show the stored values while the camera is
        /// still being looked for.
        /// </summary>
        public CamSettingWindow(CameraData camData)
        {
            InitializeComponent();
            Topmost = true;
            this.camData = camData;
            initUI();
            SearchCam();
        }


        /// <summary>
        /// The UID box, password box and CloudPi apply button are enabled only when CloudPiEnable
        /// is true; later the checkbox handler toggles the two boxes but not the apply button.
        /// </summary>
        private void initUI()
        {
            this.CamSetting_txName.Text = this.camData.CameraName;
            this.CamSetting_checkEnableCPi.IsChecked = this.camData.CloudPiEnable;
            this.CamSetting_txUID.IsEnabled = this.camData.CloudPiEnable;
            this.CamSetting_txUID.Text = this.camData.CloudPiUid;
            this.CamSetting_txPass.IsEnabled = this.camData.CloudPiEnable;
            this.CamSetting_txPass.Text = this.camData.CloudPiPass;
            this.CamSetting_btApply_CPi.IsEnabled = this.camData.CloudPiEnable;
        }


        private void SearchCam()
        {
            searchCam = PDCam_SearchCam.GetInstance();
            searchCam.StartSearchCam(SEARCH_TIMEOUT_MS, new PDCam_SearchCam.OnDiscover(SearchCam_onDiscover), new PDCam_SearchCam.OnTimeout(SearchCam_onTimeout));
        }

        /// <summary>
        /// Keeps searching in 5000 ms rounds with no limit until the camera is found or the window
        /// is closing. Each round stops the old search with the discover callback before a fresh
        /// instance is started.
        /// </summary>
        private void SearchCam_onTimeout()
        {
            if (!isSearchCompleted && !isClosing)
            {
                if (searchCam != null)
                {
                    searchCam.StopSearchCam(new PDCam_SearchCam.OnDiscover(SearchCam_onDiscover));
                    searchCam = null;
                }
                searchCam = PDCam_SearchCam.GetInstance();
                searchCam.StartSearchCam(SEARCH_TIMEOUT_MS, new PDCam_SearchCam.OnDiscover(SearchCam_onDiscover), new PDCam_SearchCam.OnTimeout(SearchCam_onTimeout));
            }
        }

        /// <summary>
        /// Results whose Serial differs are ignored and the search goes on.
        /// </summary>
        private void SearchCam_onDiscover(PDCam_SearchCam.DiscoverCamStatus camStatus)
        {
            // カメラ検索完了

            if (camStatus.Serial == this.camData.Serial)
            {
                // The flag is set before the search is stopped, so a timeout callback that comes
                // afterwards does not start a new round.
                isSearchCompleted = true;
                searchCam.StopSearchCam(new PDCam_SearchCam.OnDiscover(SearchCam_onDiscover));
                searchCam = null;
                camCtrl = new PDCam_CameraControl(camStatus.IpAddr);
                // All five handlers are attached before Start, so they are already in place when
                // the connection begins.
                camCtrl.onConnectStateChanged += CamCtrl_onConnectStateChanged;
                camCtrl.onRecvCameraName += CamCtrl_onRecvCameraName;
                camCtrl.onRecvCloudPiSetting += CamCtrl_onRecvCloudPiSetting;
                camCtrl.onRecvCurrentSSID += CamCtrl_onRecvCurrentSSID;
                camCtrl.onWifiScanResult += CamCtrl_onWifiScanResult;
                camCtrl.Start();
            }
        }

        /// <summary>
        /// Binds the scanned access points to the list and hides the progress bar, but leaves the
        /// grid disabled until an entry is picked or the list is closed with its "x" header.
        /// </summary>
        private void CamCtrl_onWifiScanResult(List<PDCam_CameraControl.AccessPoint> APs)
        {
            this.Dispatcher.Invoke(() =>
            {
                this.CamConfig_wifiList.DataContext = APs;
                this.CamConfig_wifiList.Visibility = Visibility.Visible;
                this.CamSetting_progress.Visibility = Visibility.Hidden;
            });
        }

        private void CamCtrl_onRecvCurrentSSID(string ssid)
        {
            this.Dispatcher.Invoke(() =>
            {
                this.CamSetting_txSSID.Text = ssid;
                this.CamSetting_progress.Visibility = Visibility.Hidden;
                this.CamSetting_gridControl.IsEnabled = true;
            });
        }

        /// <summary>
        /// An empty uid is shown as CloudPi disabled, and any other uid as enabled. The value is
        /// also stored in camData.
        /// </summary>
        private void CamCtrl_onRecvCloudPiSetting(string uid)
        {
            this.Dispatcher.Invoke(() =>
            {
                this.CamSetting_txUID.Text = uid;
                camData.CloudPiUid = uid;
                this.CamSetting_checkEnableCPi.IsChecked = (uid != "") ? true : false;
                this.CamSetting_progress.Visibility = Visibility.Hidden;
                this.CamSetting_gridControl.IsEnabled = true;
            });
        }

        /// <summary>
        /// The name is written to camData on the calling thread. Only the control updates go
        /// through the dispatcher.
        /// </summary>
        private void CamCtrl_onRecvCameraName(string camName)
        {
            camData.CameraName = camName;
            this.Dispatcher.Invoke(() =>
            {
                this.CamSetting_txName.Text = camName;
                this.CamSetting_progress.Visibility = Visibility.Hidden;
                this.CamSetting_gridControl.IsEnabled = true;
            });
        }

        /// <summary>
        /// Connected sends three requests. Each reply hides the progress bar and enables the grid,
        /// so the first reply to arrive unlocks the controls. A failed connection always shows an
        /// error and closes the window. A disconnect does so only while isClosing is false.
        /// </summary>
        private void CamCtrl_onConnectStateChanged(PDCam_CameraControl.ConnectState connectState)
        {
            switch (connectState)
            {
                case PDCam_CameraControl.ConnectState.Connected:
                    camCtrl.GetCamName();
                    camCtrl.GetCPiSetting();
                    camCtrl.GetSSID();
                    break;

                case PDCam_CameraControl.ConnectState.ConnectionFailed:
                    this.Dispatcher.Invoke(() =>
                    {
                        MessageBox.Show(Properties.Resources.CamConfig_ConnectError, Properties.Resources.Error, MessageBoxButton.OK);
                        Close();
                    });
                    break;

                case PDCam_CameraControl.ConnectState.Disconnected:
                    if (!isClosing)
                    {
                        this.Dispatcher.Invoke(() =>
                        {
                            MessageBox.Show(Properties.Resources.CamConfig_Disconnect, Properties.Resources.Error, MessageBoxButton.OK);
                            Close();
                        });
                    }
                    break;
            }
        }

        /// <summary>
        /// The new name is sent and then read back. CamCtrl_onRecvCameraName shows the camera's
        /// reply and enables the grid again.
        /// </summary>
        private void CamSetting_btApply_Name_Click(object sender, RoutedEventArgs e)
        {
            string camName = this.CamSetting_txName.Text;
            camCtrl.SetCamName(camName);
            this.CamSetting_progress.Visibility = Visibility.Visible;
            this.CamSetting_gridControl.IsEnabled = false;
            camCtrl.GetCamName();
        }

        /// <summary>
        /// The grid stays disabled after the scan result arrives. Picking an access point or
        /// clicking the "x" header enables it again.
        /// </summary>
        private void CamSetting_btSearchWifi_Click(object sender, RoutedEventArgs e)
        {
            this.CamSetting_progress.Visibility = Visibility.Visible;
            this.CamSetting_gridControl.IsEnabled = false;
            camCtrl.GetAccessPoits();
        }

        /// <summary>
        /// Checks run in this order: empty SSID, whitespace in SSID or key, then key length from 8
        /// to 63 inclusive. For example, a 7-character key is rejected and a 63-character key is
        /// accepted. Once the user confirms, the settings are sent and the window closes at once,
        /// without waiting for any reply.
        /// </summary>
        private void CamSetting_btApply_SsidKey_Click(object sender, RoutedEventArgs e)
        {
            string ssid = this.CamSetting_txSSID.Text;
            string key = this.CamSetting_txKey.Text;

            if(ssid == "")
            {
                MessageBox.Show(Properties.Resources.CamConfig_SSIDErrorMessage, Properties.Resources.CamConfig_TypeError, MessageBoxButton.OK);
                return;
            }

            // 空白文字がないか調べる
            bool containsBlank = System.Text.RegularExpressions.Regex.IsMatch(ssid, @"\s");
            // \s matches spaces, tabs and line breaks, so any one of them in the key is rejected
            // just as in the SSID.
            containsBlank = containsBlank || System.Text.RegularExpressions.Regex.IsMatch(key, @"\s");

            if(containsBlank)
            {
                MessageBox.Show(Properties.Resources.CamConfig_SSIDKeyErrorMessage2, Properties.Resources.CamConfig_TypeError, MessageBoxButton.OK);
                return;
            }

            if (key.Length < 8 || key.Length > 63)
            {
                MessageBox.Show(Properties.Resources.CamConfig_SSIDKeyErrorMessage, Properties.Resources.CamConfig_TypeError, MessageBoxButton.OK);
                return;
            }

            MessageBoxResult ret = MessageBox.Show(Properties.Resources.CamConfig_SetWifiSetting, Properties.Resources.CamConfig_SetWifi_SSID, MessageBoxButton.OKCancel, MessageBoxImage.Asterisk);
            if(ret != MessageBoxResult.OK)
            {
                return;
            }

            camCtrl.SetWifiConfig(ssid, key);
            Close();
        }

        /// <summary>
        /// The window closes right after StartWPS, with no reply awaited.
        /// </summary>
        private void CamSetting_btWpsStart_Click(object sender, RoutedEventArgs e)
        {
            MessageBoxResult ret = MessageBox.Show(Properties.Resources.CamConfig_SetWifiSetting, Properties.Resources.CamConfig_SetWifi_WPS, MessageBoxButton.OKCancel, MessageBoxImage.Asterisk);
            if (ret != MessageBoxResult.OK)
            {
                return;
            }
            camCtrl.StartWPS();
            Close();
        }

        /// <summary>
        /// Enables or disables the UID and password boxes to match the checkbox.
        /// </summary>
        private void CamSetting_checkEnableCPi_Checked(object sender, RoutedEventArgs e)
        {
            this.CamSetting_txUID.IsEnabled = this.CamSetting_checkEnableCPi.IsChecked.Value;
            this.CamSetting_txPass.IsEnabled = this.CamSetting_checkEnableCPi.IsChecked.Value;
        }

        /// <summary>
        /// When enabling, the uid must be exactly 20 characters long; the password is not checked.
        /// Either path then reads the setting back, and CamCtrl_onRecvCloudPiSetting refreshes the
        /// checkbox and unlocks the grid.
        /// </summary>
        private void CamSetting_btCPiApply_Click(object sender, RoutedEventArgs e)
        {
            if(this.CamSetting_checkEnableCPi.IsChecked.Value)
            {
                string uid = this.CamSetting_txUID.Text;
                if(uid.Length != 20)
                {
                    MessageBox.Show(Properties.Resources.CamConfig_UIDErrorMessage, Properties.Resources.CamConfig_TypeError, MessageBoxButton.OK);
                    return;
                }
                string pass = this.CamSetting_txPass.Text;
                camCtrl.SetCPiSetting(uid, pass);
            }
            else
            {
                camCtrl.DisableCloudPi();
            }
            this.CamSetting_progress.Visibility = Visibility.Visible;
            this.CamSetting_gridControl.IsEnabled = false;
            camCtrl.GetCPiSetting();
        }

        /// <summary>
        /// The reboot runs only after the user confirms, and the window then closes.
        /// </summary>
        private void CamSetting_btReboot_Click(object sender, RoutedEventArgs e)
        {
            MessageBoxResult ret = MessageBox.Show(Properties.Resources.CamConfig_RebootMessage, Properties.Resources.CamConfig_RebootCaption, MessageBoxButton.OKCancel, MessageBoxImage.Asterisk);
            if (ret != MessageBoxResult.OK)
            {
                return;
            }
            camCtrl.Reboot();
            Close();
        }

        /// <summary>
        /// The search is stopped first. isClosing is set before camCtrl.Stop, so a Disconnected
        /// state reported during shutdown shows no error box and makes no second Close call.
        /// </summary>
        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            if (searchCam != null)
            {
                searchCam.StopSearchCam(new PDCam_SearchCam.OnDiscover(SearchCam_onDiscover));
                searchCam = null;
            }

            isClosing = true;
            if (camCtrl != null)
            {
                camCtrl.Stop();
            }
        }

        /// <summary>
        /// Copies the clicked access point's SSID into the SSID box, hides the list and enables the
        /// grid. The key box is left for the user to fill in. Clicks on anything that is not a
        /// ListViewItem bound to an AccessPoint are ignored.
        /// </summary>
        private void CamConfig_wifiList_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ListViewItem item = sender as ListViewItem;
            if (item != null)
            {
                PDCam_CameraControl.AccessPoint ap = item.DataContext as PDCam_CameraControl.AccessPoint;
                if(ap != null)
                {
                    this.CamSetting_txSSID.Text = ap.SSID;
                    this.CamConfig_wifiList.Visibility = Visibility.Hidden;
                    this.CamSetting_gridControl.IsEnabled = true;
                }
            }
        }

        private void CamConfig_wifiList_Click(object sender, RoutedEventArgs e)
        {
            // ButtonBase.Click bubbles up from the column headers, and also from the scroll bar's
            // buttons, which are no header. Clicking the padding header to the right of the
            // columns gives a header whose Column is null.
            GridViewColumnHeader header = e.OriginalSource as GridViewColumnHeader;

            if(header == null || header.Column == null)
            {
                return;
            }

            // The column whose header text is "x" closes the list without picking an entry and
            // enables the grid again.
            if ((string)header.Column.Header == "x")
            {
                this.CamConfig_wifiList.Visibility = Visibility.Hidden;
                this.CamSetting_gridControl.IsEnabled = true;
            }
        }
    }
}
