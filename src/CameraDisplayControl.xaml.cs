/*
 * Drives one camera slot from Start to End. Start either connects straight to a typed address or
 * runs repeated broadcast search rounds until the stored serial answers. Each connection is a
 * PDCam_CameraControl started on a worker task, and its callbacks count only while it is still the
 * one held in camCtrl. Each frame callback converts the raw thermal values, updates the averaging
 * in monitorInfo, applies a pending adjust and the fever rule, composes the picture, feeds
 * capture, video and log, then passes the bitmap to the UI thread. The sync lock guards the state
 * these threads share.
 */
using System;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using OpenCvSharp;
using OpenCvSharp.Extensions;

namespace PDCViewer
{
    /// <summary>
    /// One of the four camera slots: finds and connects the camera, shows its frames, and keeps
    /// the adjust, the fever alarm, captures, recordings and the temperature log for it.
    /// </summary>
    public partial class CameraDisplayControl : UserControl
    {
        public enum AlertType { NONE, TOO_LOW_HIGH, PLUS_MINUS1, PLUS_MINUS2 }

        /// <summary>
        /// Bubbling events raised only through Raise, so handlers run on the UI thread. OnAdjust
        /// follows a new adjust base taken from a frame, ChangeFever follows each flip of isFever,
        /// and ChangeFeverForLog follows each flip of isFeverForLog.
        /// </summary>
        public static readonly RoutedEvent OnAdjustEvent = EventManager.RegisterRoutedEvent("OnAdjust", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(CameraDisplayControl));
        public static readonly RoutedEvent ChangeFeverEvent = EventManager.RegisterRoutedEvent("ChangeFever", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(CameraDisplayControl));
        public static readonly RoutedEvent ChangeFeverForLogEvent = EventManager.RegisterRoutedEvent("ChangeFeverForLog", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(CameraDisplayControl));

        public event RoutedEventHandler OnAdjust
        {
            add { AddHandler(OnAdjustEvent, value); }
            remove { RemoveHandler(OnAdjustEvent, value); }
        }
        public event RoutedEventHandler ChangeFever
        {
            add { AddHandler(ChangeFeverEvent, value); }
            remove { RemoveHandler(ChangeFeverEvent, value); }
        }
        public event RoutedEventHandler ChangeFeverForLog
        {
            add { AddHandler(ChangeFeverForLogEvent, value); }
            remove { RemoveHandler(ChangeFeverForLogEvent, value); }
        }

        /// <summary>
        /// Replaced by the caller's entry in Start and by a new empty CameraData in End; the
        /// settings properties below read and write its fields directly.
        /// </summary>
        private CameraData camData = new CameraData();
        /// <summary>
        /// Holds the averaged samples and the adjust base; a base equal to -AppConst.ABSOL_ZERO
        /// means no base is set, and every base check in this class tests for that value.
        /// </summary>
        private BaseMonitorInfo monitorInfo = new BaseMonitorInfo();
        private PDCam_SearchCam searchCam;
        private PDCam_CameraControl camCtrl;
        /// <summary>
        /// The long timeout is used when Start is called with isReload, and it stays in force for
        /// every later search round of that camera.
        /// </summary>
        private int searchTimeout = AppConst.DEFAULT_SEARCH_TIMEOUT_MS;
        /// <summary>
        /// Raised by End and by each StartSearch, so a timeout callback carrying an older round
        /// number is ignored.
        /// </summary>
        private int searchRound = 0;
        private bool isSearching = false;

        /// <summary>
        /// Guards camCtrl, the search state, the fever and adjust flags, lastFrame and videoWriter,
        /// which the UI, search and frame threads all touch.
        /// </summary>
        private readonly object sync = new object();
        private string saveFolderPath = "";
        private string colorMode = AppConst.DEFAULT_COLOR_MODE;
        private FrameRate frameRate = FrameRate.High;
        /// <summary>
        /// The latest composed frame, kept for Capture; it is disposed when the next frame replaces
        /// it and in End.
        /// </summary>
        private Mat lastFrame;
        private VideoWriter videoWriter;
        private string recFolderPath;
        /// <summary>
        /// Set only when the fever alarm started the recording, so ClearFever stops that recording
        /// but leaves one started by the user running.
        /// </summary>
        private bool isAlarmRec = false;
        private bool isAdjustPending = false;
        private bool adjustEnable = false;
        private bool isSelected = false;
        /// <summary>
        /// Time of the last frame at or above the fever threshold; the alert hold time is counted
        /// from here.
        /// </summary>
        private DateTime lastFeverTime = DateTime.MinValue;
        private DateTime lastLogTime = DateTime.MinValue;

        public bool isEnableCam { get; private set; }
        public bool isRec { get; private set; }
        public bool isFever { get; private set; }
        public bool isFeverForLog { get; private set; }
        public DateTime? lastAdjustTime;
        /// <summary>
        /// LogMode 0 writes nothing, any other value writes the time and estimate, and 2 adds the
        /// hottest pixel, FPA_Temp and Housing_Temp; LogInterval is the least gap between lines in
        /// milliseconds.
        /// </summary>
        public string LogFolderPath = "";
        public int LogMode = 0;
        public int LogInterval = 0;
        public bool isLogWindowShow = false;

        public CameraDisplayControl()
        {
            InitializeComponent();
            // The receive thread is a foreground thread, so a running camera is ended when the
            // application shuts down, after MainWindow has saved the camera list.
            Dispatcher.ShutdownStarted += (sender, e) =>
            {
                if (isEnableCam)
                {
                    End();
                }
            };
        }

        #region 表示設定 (CameraData に保存)
        /// <summary>
        /// After End replaces camData, these properties address the empty CameraData until the next
        /// Start.
        /// </summary>
        public bool CamIsFrip
        {
            get { return camData.isReverse; }
            set { camData.isReverse = value; }
        }
        public ImageAngle CamAngle
        {
            get { return camData.angle; }
            set { camData.angle = value; }
        }
        public ViewMode CamViewMode
        {
            get { return camData.viewMode; }
            set { camData.viewMode = value; }
        }
        public int CamDigitsTempBase
        {
            get { return camData.digitsTempBase; }
            set { camData.digitsTempBase = value; }
        }
        public bool EnableAlertRec
        {
            get { return camData.enableAlertRec; }
            set { camData.enableAlertRec = value; }
        }
        /// <summary>
        /// The enum's numeric value is the margin UpdateFever adds to the base, in the same
        /// hundredths as the estimate.
        /// </summary>
        public AlertTemp FeverAlertTemp
        {
            get { return (AlertTemp)camData.alertDiffTemp; }
            set { camData.alertDiffTemp = (int)value; }
        }
        /// <summary>
        /// The enum's numeric value is the hold time in seconds after the last fever frame;
        /// Immediate and Manual are handled apart in UpdateFever.
        /// </summary>
        public AlertTime FeverAlertTime
        {
            get { return (AlertTime)camData.alertTime; }
            set { camData.alertTime = (int)value; }
        }
        public CascadeFile CamCascadeFile
        {
            get { return camData.cascadeFile; }
            set { camData.cascadeFile = value; }
        }
        public CascadeFileFr CamCascadeFileFr
        {
            get { return camData.cascadeFileFr; }
            set { camData.cascadeFileFr = value; }
        }
        public string CamName
        {
            get { return camData.CameraName; }
        }
        /// <summary>
        /// The shown camera's serial (its address for a camera added by IP), null while no camera
        /// runs.
        /// </summary>
        public string CamSerial
        {
            get { return isEnableCam ? camData.Serial : null; }
        }

        /// <summary>
        /// Switching the alert off always clears a running alarm.
        /// </summary>
        public bool EnableAlert
        {
            get { return camData.enableAlert; }
            set
            {
                lock (sync)
                {
                    camData.enableAlert = value;
                    if (!value)
                    {
                        ClearFever();
                    }
                }
            }
        }

        /// <summary>
        /// Each time this turns true, the next usable frame's estimate becomes the adjust base.
        /// </summary>
        public bool AdjustEnable
        {
            get { return adjustEnable; }
            set
            {
                lock (sync)
                {
                    // Going false to true sets a pending adjust, true to true keeps whatever is
                    // pending, and any set to false drops it, so a frame that has not yet taken
                    // the base keeps its claim.
                    isAdjustPending = value && (isAdjustPending || !adjustEnable);
                    adjustEnable = value;
                }
            }
        }

        /// <summary>
        /// Moves the adjust base by shift while the accumulated shift stays within the calibration
        /// limits; false without adjust or without a base.
        /// </summary>
        public bool shiftAdjustTemp(int shift)
        {
            lock (sync)
            {
                // The limits apply to the total shift since the last adjust, not to the base.
                // Example: base 3650, delta 0, shift +10 gives delta 10 and base 3660; a second
                // +10 makes delta 20 and base 3670. monitoringTemp is base plus shift because the
                // base already holds the earlier shifts.
                int baseTemp = monitorInfo.getBaseTempValue();
                int delta = camData.monitoringDelta + shift;
                if (!adjustEnable || baseTemp == -AppConst.ABSOL_ZERO
                    || delta < AppConst.limitCalibrationBottom || delta > AppConst.limitCalibrationTop)
                {
                    return false;
                }
                camData.monitoringDelta = delta;
                camData.monitoringTemp = baseTemp + shift;
                monitorInfo.setBaseTempValue(camData.monitoringTemp);
                return true;
            }
        }

        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                isSelected = value;
                frame.BorderBrush = value ? Brushes.Orange : Brushes.Transparent;
            }
        }
        #endregion

        #region 接続
        /// <summary>
        /// A running camera is ended first, so the slot never holds two connections; an IP camera
        /// keeps its address in Serial and skips the search.
        /// </summary>
        public void Start(CameraData cam, string saveFolder, bool isReload)
        {
            if (isEnableCam)
            {
                End();
            }
            camData = cam;
            monitorInfo = new BaseMonitorInfo();
            SetFolderPath(saveFolder);
            searchTimeout = isReload ? AppConst.LONG_SEARCH_TIMEOUT_MS : AppConst.DEFAULT_SEARCH_TIMEOUT_MS;
            isEnableCam = true;
            txCamSerial.Content = cam.CameraName;
            ShowMessage(Properties.Resources.CdcMsg_Connecting);
            if (cam.isIPConnect)
            {
                Connect(cam.Serial);
            }
            else
            {
                StartSearch();
            }
        }

        public void End()
        {
            PDCam_CameraControl ctrl;
            // The first block invalidates the search round and takes the connection out of
            // camCtrl, so frame and state callbacks still in flight see a different control and
            // drop out.
            lock (sync)
            {
                isEnableCam = false;
                searchRound++;
                if (isSearching)
                {
                    isSearching = false;
                    searchCam.StopSearchCam(SearchCam_onDiscover);
                }
                ctrl = camCtrl;
                camCtrl = null;
                isAlarmRec = false;
                // isAlarmRec is already false, so ClearFever only raises the change events here,
                // and RecStop below closes any open video file.
                ClearFever();
                adjustEnable = false;
                isAdjustPending = false;
            }
            RecStop();
            if (ctrl != null)
            {
                // Stop joins the receive thread, which hands frames over with BeginInvoke, so it
                // runs off the UI thread.
                Task.Run(() => StopControl(ctrl, true));
            }
            // The slot index is reset on the entry being released before camData is replaced by an
            // empty one.
            camData.CamDispCtrlIndex = -1;
            camData = new CameraData();
            monitorInfo = new BaseMonitorInfo();
            imgCamera.Source = null;
            txCamSerial.Content = "";
            ShowMessage("");
            // Done under the lock because the frame handler swaps lastFrame under the same lock.
            lock (sync)
            {
                if (lastFrame != null)
                {
                    lastFrame.Dispose();
                    lastFrame = null;
                }
            }
        }

        private void StartSearch()
        {
            int round;
            lock (sync)
            {
                if (!isEnableCam || isSearching)
                {
                    return;
                }
                // The round number is captured so the timeout callback can tell whether it still
                // belongs to the current search.
                round = ++searchRound;
                isSearching = true;
                searchCam = PDCam_SearchCam.GetInstance();
            }
            // StartSearchCam waits a second after each broadcast, so the lock is not held here.
            searchCam.StartSearchCam(searchTimeout, SearchCam_onDiscover, () => SearchCam_onTimeout(round));
        }

        private void SearchCam_onDiscover(PDCam_SearchCam.DiscoverCamStatus camStatus)
        {
            lock (sync)
            {
                // Replies from other cameras are ignored, and the isSearching test makes a second
                // reply after the stop do nothing, so one search leads to at most one Connect.
                if (!isSearching || camStatus.Serial != camData.Serial)
                {
                    return;
                }
                isSearching = false;
                searchCam.StopSearchCam(SearchCam_onDiscover);
            }
            Connect(camStatus.IpAddr);
        }

        /// <summary>
        /// A round that missed the camera is followed by another, until it is found or End is
        /// called.
        /// </summary>
        private void SearchCam_onTimeout(int round)
        {
            lock (sync)
            {
                // Example: End raises searchRound from 3 to 4, so the timeout of round 3 arrives
                // with 3 and returns.
                if (!isSearching || round != searchRound)
                {
                    return;
                }
                isSearching = false;
                searchCam.StopSearchCam(SearchCam_onDiscover);
            }
            // Another round starts at once with the same timeout; StartSearch itself returns if
            // End has run meanwhile.
            ShowMessage(Properties.Resources.CdcMsg_NoConnected);
            StartSearch();
        }

        private void Connect(string ipAddr)
        {
            var ctrl = new PDCam_CameraControl(ipAddr);
            // Each handler carries its own ctrl, so every callback can be checked against camCtrl
            // and a replaced connection's late callbacks are dropped.
            ctrl.onConnectStateChanged += state => CamCtrl_onConnectStateChanged(ctrl, state);
            ctrl.onUpdateImage += (colorImg, thermalData, camStatus) => CamCtrl_onUpdateImage(ctrl, colorImg, thermalData, camStatus);
            ctrl.onRecvCameraName += name => CamCtrl_onRecvCameraName(ctrl, name);
            lock (sync)
            {
                // If End ran while the search thread was on its way here, the new control is
                // neither kept nor started.
                if (!isEnableCam)
                {
                    return;
                }
                camCtrl = ctrl;
            }
            // Start connects synchronously, so it runs off the UI and search threads.
            Task.Run(() => ctrl.Start());
        }

        private void CamCtrl_onConnectStateChanged(PDCam_CameraControl ctrl, PDCam_CameraControl.ConnectState state)
        {
            if (state == PDCam_CameraControl.ConnectState.Connected)
            {
                if (ctrl != camCtrl)
                {
                    // End came while this connection was being made.
                    StopControl(ctrl, true);
                    return;
                }
                // Images are enabled only once the connection is up. The name is asked for only
                // while the slot shows the by-IP placeholder name, and a saved adjust base is
                // restored into the new monitorInfo.
                ctrl.SetImageEnable(true);
                if (camData.CameraName == AppConst.CAM_BY_IP_NAME)
                {
                    ctrl.GetCamName();
                }
                if (camData.monitoringTemp != -AppConst.ABSOL_ZERO)
                {
                    monitorInfo.setBaseTempValue(camData.monitoringTemp);
                }
                return;
            }

            // ConnectionFailed or Disconnected: drop this connection and look for the camera again.
            lock (sync)
            {
                // Only the connection still held in camCtrl is handled; camCtrl is cleared under
                // the lock so one failure is handled once.
                if (ctrl != camCtrl)
                {
                    return;
                }
                camCtrl = null;
            }
            // No disconnect is sent because the connection is already lost; Stop runs on a worker
            // task.
            Task.Run(() => StopControl(ctrl, false));
            ShowMessage(Properties.Resources.CdcMsg_NoConnected);
            if (camData.isIPConnect)
            {
                string ipAddr = camData.Serial;
                // An IP camera is retried after DEFAULT_SEARCH_TIMEOUT_MS, but only if the slot
                // still shows the same address and no other connection has been made in the
                // meantime.
                Task.Delay(AppConst.DEFAULT_SEARCH_TIMEOUT_MS).ContinueWith(t =>
                {
                    if (isEnableCam && camCtrl == null && camData.Serial == ipAddr)
                    {
                        Connect(ipAddr);
                    }
                });
            }
            else
            {
                StartSearch();
            }
        }

        /// <summary>
        /// With sayGoodbye, images are switched off and a disconnect is sent first; any failure
        /// there is swallowed so Stop still runs and the receive thread ends.
        /// </summary>
        private static void StopControl(PDCam_CameraControl ctrl, bool sayGoodbye)
        {
            try
            {
                if (sayGoodbye)
                {
                    ctrl.SetImageEnable(false);
                    ctrl.Dissconnect();
                }
            }
            catch (Exception)
            {
                // the connection is already gone
            }
            ctrl.Stop();
        }

        private void CamCtrl_onRecvCameraName(PDCam_CameraControl ctrl, string camName)
        {
            if (ctrl != camCtrl)
            {
                return;
            }
            // The name is stored in camData at once, while the label changes on the UI thread and
            // only if this is still the current connection.
            camData.CameraName = camName;
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (ctrl == camCtrl)
                {
                    txCamSerial.Content = camName;
                }
            }));
        }
        #endregion

        #region フレーム処理
        private void CamCtrl_onUpdateImage(PDCam_CameraControl ctrl, BitmapSource colorImg, char[] thermalData, CameraStatusData camStatus)
        {
            // Frames from a control other than camCtrl are dropped before any work is done, and
            // checked again under the lock and on the UI thread.
            if (ctrl != camCtrl)
            {
                return;
            }
            int width = camStatus.thermalWidth;
            int height = camStatus.thermalHeight;
            int[] temps = new int[width * height];
            int hottest = int.MinValue;
            int coldest = int.MaxValue;
            for (int i = 0; i < temps.Length; i++)
            {
                // Raw values are offsets from ABSOL_ZERO, so a raw value of ABSOL_ZERO + 3650
                // becomes 3650, shown as 36.50; a raw 0 gives the same value as the no-base
                // marker.
                temps[i] = thermalData[i] - AppConst.ABSOL_ZERO;
                hottest = Math.Max(hottest, temps[i]);
                coldest = Math.Min(coldest, temps[i]);
            }

            string message = "";
            int estimate;
            lock (sync)
            {
                if (ctrl != camCtrl)
                {
                    return;
                }
                monitorInfo.mULepton = camStatus.ULepton;
                // No sample is taken while the camera warms up. During FFC the history is cleared
                // so averaging starts again after it; only a normal frame adds its hottest pixel
                // as a sample.
                if (camStatus.WarmingUpFlg)
                {
                    message = Properties.Resources.CdcMsg_WarmingUp;
                }
                else if (camStatus.FFCState == 1)
                {
                    message = Properties.Resources.CdcMsg_CautionFFC;
                    monitorInfo.clearInfo();
                }
                else
                {
                    monitorInfo.setPrevVal(hottest);
                }
                // The estimate comes from the sample average through estimateCenter with this
                // frame's status, and is -ABSOL_ZERO while getPrevNum is 0.
                estimate = monitorInfo.getPrevNum() > 0 ? monitorInfo.estimateCenter((int)monitorInfo.getAve(), camStatus) : -AppConst.ABSOL_ZERO;
                // The adjust and the fever rule run only on frames without a warning; a pending
                // adjust makes this estimate the base, sets the shift total to 0 and raises
                // OnAdjust.
                if (message == "")
                {
                    if (isAdjustPending)
                    {
                        isAdjustPending = false;
                        monitorInfo.setBaseTempValue(estimate);
                        camData.monitoringTemp = estimate;
                        camData.monitoringDelta = 0;
                        lastAdjustTime = DateTime.Now;
                        Raise(OnAdjustEvent);
                    }
                    message = UpdateFever(estimate);
                }
            }

            // Composing runs outside the lock; the bitmap is frozen so the UI thread may use it.
            Mat composed = ComposeFrame(colorImg, temps, width, height, coldest, hottest, estimate, camStatus);
            WriteableBitmap bitmap = WriteableBitmapConverter.ToWriteableBitmap(composed);
            bitmap.Freeze();
            // The new frame replaces lastFrame and goes to the video under one lock, so Capture
            // and RecStop never meet a half-swapped frame or writer.
            lock (sync)
            {
                if (lastFrame != null)
                {
                    lastFrame.Dispose();
                }
                lastFrame = composed;
                WriteVideo(composed);
            }
            WriteLog(estimate, hottest, camStatus);

            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (ctrl != camCtrl)
                {
                    return;
                }
                imgCamera.Source = bitmap;
                txMessage.Content = message;
                if (isLogWindowShow)
                {
                    // The estimate in hundredths shown with two decimals, so 3650 shows as
                    // "36.50".
                    txDispTemp.Content = (estimate / 100.0).ToString("00.00", CultureInfo.InvariantCulture);
                }
            }));
        }

        /// <summary>
        /// Follows the fever rule on a usable frame; returns the message for the frame.
        /// </summary>
        private string UpdateFever(int estimate)
        {
            // Called under sync. With the alert off, nothing changes and no message is shown; with
            // no base, the NotSet message is shown and the flags keep their values.
            if (!camData.enableAlert)
            {
                return "";
            }
            int baseTemp = monitorInfo.getBaseTempValue();
            if (baseTemp == -AppConst.ABSOL_ZERO)
            {
                return Properties.Resources.CdcMsg_NotSet;
            }
            // Example: base 3650 and an alert temp of value 100 give a threshold of 3750; an
            // estimate of 3750 is a fever and 3749 is not.
            bool fever = estimate >= baseTemp + (int)FeverAlertTemp;
            // isFeverForLog follows each frame, while isFever latches and is let go only by the
            // hold rule below.
            if (fever != isFeverForLog)
            {
                isFeverForLog = fever;
                Raise(ChangeFeverForLogEvent);
            }
            if (fever)
            {
                lastFeverTime = DateTime.Now;
                if (!isFever)
                {
                    isFever = true;
                    Raise(ChangeFeverEvent);
                    // An alarm recording starts only if alert recording is on, a save folder is
                    // set and no recording is already running.
                    if (camData.enableAlertRec && saveFolderPath != "" && !isRec)
                    {
                        isAlarmRec = true;
                        RecStart(saveFolderPath);
                    }
                }
            }
            else if (isFever)
            {
                // Immediate clears on the first frame below the threshold. Manual is never cleared
                // here, only by ClearFever when the alert is turned off or End runs. Otherwise,
                // with a hold of 5 seconds and the last fever at 10:00:00, a frame at 10:00:04
                // keeps the alarm and one at 10:00:05 clears it.
                AlertTime alertTime = FeverAlertTime;
                if (alertTime == AlertTime.AlertTime_Immediate
                    || (alertTime != AlertTime.AlertTime_Manual && (DateTime.Now - lastFeverTime).TotalSeconds >= (int)alertTime))
                {
                    ClearFever();
                }
            }
            return "";
        }

        private void ClearFever()
        {
            // Each event is raised only for a flag that was set, so calling this with no alarm
            // raises nothing.
            if (isFeverForLog)
            {
                isFeverForLog = false;
                Raise(ChangeFeverForLogEvent);
            }
            if (isFever)
            {
                isFever = false;
                Raise(ChangeFeverEvent);
                if (isAlarmRec)
                {
                    RecStop();
                }
            }
        }

        private void Raise(RoutedEvent routedEvent)
        {
            // On the UI thread the event is raised at once; from other threads it is queued, so
            // handlers may run after the state has moved on.
            if (Dispatcher.CheckAccess())
            {
                RaiseEvent(new RoutedEventArgs(routedEvent));
            }
            else
            {
                Dispatcher.BeginInvoke(new Action(() => RaiseEvent(new RoutedEventArgs(routedEvent))));
            }
        }

        /// <summary>
        /// Thermal colour layer, the visible image and the view mode, then flip and rotation.
        /// </summary>
        private Mat ComposeFrame(BitmapSource colorImg, int[] temps, int width, int height, int coldest, int hottest, int estimate, CameraStatusData camStatus)
        {
            int[] range = camData.ThermalRange;
            byte[] scaled = new byte[temps.Length];
            byte[] warm = new byte[temps.Length];
            for (int i = 0; i < temps.Length; i++)
            {
                double level;
                // In normal mode range[0] to range[1] maps to 0 to 127 and range[1] to range[2] to
                // 128 to 255. Example with range 3000, 3500, 4000: 3250 gives 63.5 and byte 63,
                // and 3750 gives 191.5 and byte 191. Otherwise coldest to hottest stretches over 0
                // to 255. Math.Max(1, ...) avoids dividing by zero when the two ends are equal.
                if (colorMode == "normal")
                {
                    level = temps[i] <= range[1]
                        ? 127.0 * (temps[i] - range[0]) / Math.Max(1, range[1] - range[0])
                        : 128.0 + 127.0 * (temps[i] - range[1]) / Math.Max(1, range[2] - range[1]);
                }
                else
                {
                    level = 255.0 * (temps[i] - coldest) / Math.Max(1, hottest - coldest);
                }
                // Values are clamped to 0 to 255 before the cast, which drops the fraction.
                scaled[i] = (byte)Math.Max(0, Math.Min(255, level));
                // The warm mask marks pixels at or above range[0]; Temp_Natural blends the thermal
                // colours only there.
                warm[i] = (byte)(temps[i] >= range[0] ? 255 : 0);
            }

            Mat thermal = new Mat();
            using (var gray = new Mat(height, width, MatType.CV_8UC1))
            {
                // The new Mat is continuous, so the width * height bytes fill it row by row.
                Marshal.Copy(scaled, 0, gray.Data, scaled.Length);
                Cv2.ApplyColorMap(gray, thermal, ColormapTypes.Jet);
            }

            Mat result = thermal;
            if (colorImg != null)
            {
                using (Mat source = BitmapSourceConverter.ToMat(colorImg))
                using (Mat mask = new Mat(height, width, MatType.CV_8UC1))
                {
                    // The visible image is brought to three-channel BGR to match the colour-mapped
                    // layer for AddWeighted and CopyTo.
                    Mat visible = new Mat();
                    if (source.Channels() == 4)
                    {
                        Cv2.CvtColor(source, visible, ColorConversionCodes.BGRA2BGR);
                    }
                    else if (source.Channels() == 1)
                    {
                        Cv2.CvtColor(source, visible, ColorConversionCodes.GRAY2BGR);
                    }
                    else
                    {
                        source.CopyTo(visible);
                    }
                    Marshal.Copy(warm, 0, mask.Data, warm.Length);

                    // The thermal layer is fitted over the visible image by the camera's parallax.
                    var size = visible.Size();
                    var center = new Point2f(size.Width / 2f, size.Height / 2f);
                    // The matrix rotates by Roll degrees and scales by Scale about the image
                    // centre, and the shifts are added to its offset column; with Roll 0, Scale 1
                    // and ShiftHor 5 the layer moves 5 pixels right.
                    using (Mat affine = Cv2.GetRotationMatrix2D(center, camStatus.Roll, camStatus.Scale))
                    using (Mat layer = new Mat())
                    using (Mat layerMask = new Mat())
                    {
                        affine.Set<double>(0, 2, affine.At<double>(0, 2) + camStatus.ShiftHor);
                        affine.Set<double>(1, 2, affine.At<double>(1, 2) + camStatus.ShiftVer);
                        Cv2.Resize(thermal, layer, size);
                        Cv2.WarpAffine(layer, layer, affine, size);
                        // Nearest-neighbour keeps the mask at 0 or 255 after resizing and warping.
                        Cv2.Resize(mask, layerMask, size, 0, 0, InterpolationFlags.Nearest);
                        Cv2.WarpAffine(layerMask, layerMask, affine, size, InterpolationFlags.Nearest);

                        switch (camData.viewMode)
                        {
                            // Natural blends half and half only where the mask is set; Edge draws
                            // white Canny edges of the visible image over the thermal layer;
                            // Digits writes the temperature on the visible image; other modes show
                            // the thermal layer alone.
                            case ViewMode.Temp_Natural:
                                using (Mat blended = new Mat())
                                {
                                    Cv2.AddWeighted(visible, 0.5, layer, 0.5, 0, blended);
                                    blended.CopyTo(visible, layerMask);
                                }
                                result = visible;
                                break;
                            case ViewMode.Temp_Edge:
                                using (Mat edgeGray = new Mat())
                                using (Mat edges = new Mat())
                                {
                                    Cv2.CvtColor(visible, edgeGray, ColorConversionCodes.BGR2GRAY);
                                    Cv2.Canny(edgeGray, edges, 50, 150);
                                    result = layer.Clone();
                                    result.SetTo(Scalar.White, edges);
                                }
                                visible.Dispose();
                                break;
                            case ViewMode.Temp_Digits:
                                int baseTemp = monitorInfo.getBaseTempValue();
                                // With a digits base and an adjust base both set, the reading is
                                // moved by the digits base. Example: digits base 3650, adjust base
                                // 3600 and estimate 3700 give 3750, drawn as "37.5"; otherwise the
                                // estimate itself is drawn.
                                int shown = (camData.digitsTempBase > 0 && baseTemp != -AppConst.ABSOL_ZERO)
                                    ? camData.digitsTempBase + (estimate - baseTemp)
                                    : estimate;
                                Cv2.PutText(visible, (shown / 100.0).ToString("0.0", CultureInfo.InvariantCulture), new OpenCvSharp.Point(10, 40),
                                    HersheyFonts.HersheySimplex, 1.2, Scalar.White, 2);
                                result = visible;
                                break;
                            default:
                                result = layer.Clone();
                                visible.Dispose();
                                break;
                        }
                    }
                }
                // Every branch above leaves result as visible or a clone, so the thermal Mat is no
                // longer needed; without a visible image result is thermal itself.
                thermal.Dispose();
            }

            if (camData.isReverse)
            {
                // Mirrors left to right before rotating; 90 and 270 swap width and height, which
                // WriteVideo must then resize.
                Cv2.Flip(result, result, FlipMode.Y);
            }
            switch (camData.angle)
            {
                case ImageAngle.Angle90:
                    Cv2.Rotate(result, result, RotateFlags.Rotate90Clockwise);
                    break;
                case ImageAngle.Angle180:
                    Cv2.Rotate(result, result, RotateFlags.Rotate180);
                    break;
                case ImageAngle.Angle270:
                    Cv2.Rotate(result, result, RotateFlags.Rotate90Counterclockwise);
                    break;
            }
            return result;
        }
        #endregion

        #region 保存
        public void SetFolderPath(string path)
        {
            // Null becomes "", which stops alarm recording from starting; Capture with "" writes
            // to the working folder.
            saveFolderPath = path ?? "";
        }

        public void setColorMode(string mode)
        {
            // Any value other than "normal" falls back to DEFAULT_COLOR_MODE.
            colorMode = mode == "normal" ? "normal" : AppConst.DEFAULT_COLOR_MODE;
        }

        public void SetFrameRate(FrameRate rate)
        {
            frameRate = rate;
            // camCtrl is read once, so an End that clears it in between cannot lead to a call on
            // null; the rate is also kept for the video fps.
            var ctrl = camCtrl;
            if (ctrl != null)
            {
                ctrl.SetFrameRate(rate);
            }
        }

        public void ExecuteFFC()
        {
            var ctrl = camCtrl;
            if (ctrl != null)
            {
                ctrl.ExecuteFFC();
            }
        }

        public void Capture()
        {
            // Held under the lock so the frame handler cannot dispose lastFrame during the write;
            // nothing is saved before the first frame. The file name is the serial plus a
            // millisecond time stamp.
            lock (sync)
            {
                if (lastFrame != null)
                {
                    Cv2.ImWrite(Path.Combine(saveFolderPath, camData.Serial + "_" + DateTime.Now.ToString("yyyyMMdd_HHmmss_fff") + ".png"), lastFrame);
                }
            }
        }

        /// <summary>
        /// The video file opens with the next frame's size, at the frame rate last set.
        /// </summary>
        public void RecStart(string folder)
        {
            lock (sync)
            {
                // Only flags are set here; WriteVideo opens the file on the next frame.
                recFolderPath = folder;
                isRec = true;
            }
        }

        public void RecStop()
        {
            lock (sync)
            {
                isRec = false;
                isAlarmRec = false;
                if (videoWriter != null)
                {
                    videoWriter.Dispose();
                    videoWriter = null;
                }
            }
        }

        /// <summary>
        /// Called under sync from the frame handler. The first frame fixes the file's size and fps,
        /// 9, 4 or 1 for High, Mid and other rates; a later frame of another size, such as after a
        /// 90 degree turn, is resized to it.
        /// </summary>
        private void WriteVideo(Mat composed)
        {
            if (!isRec)
            {
                return;
            }
            if (videoWriter == null)
            {
                double fps = frameRate == FrameRate.High ? 9 : frameRate == FrameRate.Mid ? 4 : 1;
                string path = Path.Combine(recFolderPath, camData.Serial + "_" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".avi");
                videoWriter = new VideoWriter(path, FourCC.MJPG, fps, composed.Size());
            }
            if (composed.Size() == videoWriter.FrameSize)
            {
                videoWriter.Write(composed);
            }
            else
            {
                using (var resized = composed.Resize(videoWriter.FrameSize))
                {
                    videoWriter.Write(resized);
                }
            }
        }

        private void WriteLog(int estimate, int hottest, CameraStatusData camStatus)
        {
            // The public settings are read once so a change mid-call cannot mix two settings in
            // one line.
            string folder = LogFolderPath;
            int mode = LogMode;
            DateTime now = DateTime.Now;
            // Example with LogInterval 1000 and the last line at 10:00:00.200: a frame at
            // 10:00:01.100 is skipped and one at 10:00:01.250 is logged.
            if (mode == 0 || string.IsNullOrEmpty(folder) || (now - lastLogTime).TotalMilliseconds < LogInterval)
            {
                return;
            }
            lastLogTime = now;
            string line = now.ToString("yyyy/MM/dd HH:mm:ss.fff", CultureInfo.InvariantCulture) + "," + (estimate / 100.0).ToString("0.00", CultureInfo.InvariantCulture);
            if (mode == 2)
            {
                line += "," + (hottest / 100.0).ToString("0.00", CultureInfo.InvariantCulture) + "," + camStatus.FPA_Temp + "," + camStatus.Housing_Temp;
            }
            // Each camera and mode has its own file, named from the serial and mode, such as
            // serial_log2.csv.
            File.AppendAllText(Path.Combine(folder, camData.Serial + "_log" + mode + ".csv"), line + Environment.NewLine);
        }
        #endregion

        private void ShowMessage(string message)
        {
            // Queued to the UI thread, so search, connection and End paths may call it from any
            // thread.
            Dispatcher.BeginInvoke(new Action(() => txMessage.Content = message));
        }
    }
}
