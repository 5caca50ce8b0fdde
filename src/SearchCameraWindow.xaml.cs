/*
 * Runs a camera search and lets the user pick unregistered cameras from the results. The
 * constructor starts a search with a five-second timeout and binds the list of found cameras as
 * the DataContext. Each discovery callback adds a new serial once and marks it when the serial
 * appears in the caller's list. The timeout callback stops the search and re-enables Rescan. The
 * selection handler drops marked entries and controls OK, and OK turns the remaining selection
 * into the list that ShowSearchDialog returns after the modal window closes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;

namespace PDCViewer
{
    public partial class SearchCameraWindow : Window
    {
        /// <summary>
        /// The same limit is passed to the first search and to every rescan.
        /// </summary>
        private const int TIMEOUT_MS = 5000;
        private PDCam_SearchCam searchCam;

        [DllImport("user32")]
        private static extern int GetWindowLong(IntPtr hWnd, int nIndex);
        [DllImport("user32.dll")]
        private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);
        /// <summary>
        /// Index -16 selects the window style, and 0x20000 and 0x10000 are the Win32 minimize-box
        /// and maximize-box bits, so clearing them takes those buttons off the title bar.
        /// </summary>
        private const int GWL_STYLE = -16;
        private const int WS_MINIMIZE = 0x20000;
        private const int WS_MAXIMIZE = 0x10000;
        /// <summary>
        /// This clears the minimize and maximize style bits once the window handle exists.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            IntPtr hWnd = new System.Windows.Interop.WindowInteropHelper(this).Handle;
            int oldStyle = GetWindowLong(hWnd, GWL_STYLE);
            // Only these two bits are cleared, and every other style bit is written back
            // unchanged.
            int newStyle = oldStyle & ~WS_MINIMIZE; // ~WS_MINIMIZEは反対のビット立てたものを作ると言う意味
            newStyle = newStyle & ~WS_MAXIMIZE; // ~WS_MAXIMIZEは反対のビット立てたものを作ると言う意味
            SetWindowLong(hWnd, GWL_STYLE, newStyle);
        }

        /// <summary>
        /// These are the cameras the caller already has, and only their serials are compared.
        /// </summary>
        private List<CameraData> registedList = new List<CameraData>();
        /// <summary>
        /// The dialog's list is bound to this collection through the DataContext, and it holds one
        /// entry per serial.
        /// </summary>
        private ObservableCollection<PDCam_SearchCam.DiscoverCamStatus> existCamList = new ObservableCollection<PDCam_SearchCam.DiscoverCamStatus>();
        /// <summary>
        /// This list is filled only by OK, so Cancel or the title-bar close returns it empty.
        /// </summary>
        private List<CameraData> resultList = new List<CameraData>();
        public SearchCameraWindow(List<CameraData> camList)
        {
            InitializeComponent();

            // With a null list the empty default stays, so no discovered camera is marked as
            // registered.
            if (camList != null) registedList = camList;

            searchCam = PDCam_SearchCam.GetInstance();
            searchCam.StartSearchCam(TIMEOUT_MS, SearchCam_onDiscover, SearchCam_onTimeout);

            this.DataContext = existCamList;
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // The search is stopped with the same handler that was given at start, whichever way
            // the window closes.
            searchCam.StopSearchCam(SearchCam_onDiscover);
        }

        private void SearchCam_onTimeout()
        {
            searchCam.StopSearchCam(SearchCam_onDiscover);
            // The timeout arrives through a callback, so the controls are changed on the UI
            // thread.
            Dispatcher.Invoke(
                () =>
                {
                    lbSsearchMsg.Content = Properties.Resources.SearchComplete;
                    progress.IsIndeterminate = false;
                    btReScan.IsEnabled = true;
                }
            );
        }

        /// <summary>
        /// Discovery callbacks arrive on a worker thread, so the list is updated on the UI thread.
        /// A serial already in the list is not added again, and matching a registered serial marks
        /// the entry as Registed.
        /// </summary>
        private void SearchCam_onDiscover(PDCam_SearchCam.DiscoverCamStatus camStatus)
        {
            this.Dispatcher.Invoke(
                delegate
                {
                    bool isNew = true;
                    foreach (var exist in existCamList)
                    {
                        if (exist.Serial == camStatus.Serial)
                        {
                            isNew = false;
                            break;
                        }
                    }
                    // The mark is set on the incoming status even when its serial is a duplicate,
                    // but only a new entry is added to the list.
                    foreach (var item in registedList)
                    {
                        if (camStatus.Serial == item.Serial)
                        {
                            camStatus.addrMode = PDCam_SearchCam.DiscoverCamStatus.AddrMode.Registed;
                            break;
                        }
                    }
                    if (isNew == true)
                    {
                        existCamList.Add(camStatus);
                        // The list is redrawn so the new entry and its registered mark show.
                        listCamItems.Items.Refresh();
                    }
                }
            );
        }

        /// <summary>
        /// This returns only the cameras picked with OK. It is empty when the dialog is cancelled.
        /// </summary>
        static public List<CameraData> ShowSearchDialog(Window window, List<CameraData> camList)
        {
            SearchCameraWindow searchCamDlg = new SearchCameraWindow(camList) { Owner = window };
            searchCamDlg.ShowDialog();
            return searchCamDlg.resultList;
        }

        private void btCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void btOK_Click(object sender, RoutedEventArgs e)
        {
            foreach (var item in listCamItems.SelectedItems)
            {
                var camStatus = (PDCam_SearchCam.DiscoverCamStatus)item;
                // Each selected entry becomes a CameraData built from its serial and host name.
                resultList.Add(new CameraData(camStatus.Serial, camStatus.HostName));
            }
            this.Close();
        }

        private void btReScan_Click(object sender, RoutedEventArgs e)
        {
            progress.IsIndeterminate = true;
            lbSsearchMsg.Content = Properties.Resources.SearchingForCam;
            btReScan.IsEnabled = false;
            // Stopping first keeps the search count and event handlers balanced before the new
            // search starts.
            searchCam.StopSearchCam(SearchCam_onDiscover);
            searchCam.StartSearchCam(TIMEOUT_MS, SearchCam_onDiscover, SearchCam_onTimeout);
        }

        /// <summary>
        /// Registered cameras cannot stay selected. The loop runs in reverse so removals do not
        /// shift the indexes still to be checked.
        /// </summary>
        private void listCamItems_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            for (int iIndex = listCamItems.SelectedItems.Count - 1; iIndex >= 0; iIndex--)
            {
                var camStatus = (PDCam_SearchCam.DiscoverCamStatus)listCamItems.SelectedItems[iIndex];
                if (camStatus.addrMode == PDCam_SearchCam.DiscoverCamStatus.AddrMode.Registed)
                {
                    listCamItems.SelectedItems.Remove(camStatus);
                }
            }
            // OK stays enabled only while at least one unregistered camera is selected. For
            // example, selecting only one registered camera leaves a count of 0, so OK is
            // disabled.
            btOK.IsEnabled = (listCamItems.SelectedItems.Count > 0) ? true : false;
        }
    }
}
