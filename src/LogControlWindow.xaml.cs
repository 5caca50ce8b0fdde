/*
 * Starts and stops one of two logging modes to a chosen folder and reports this through events,
 * leaving the actual logging to subscribers. Each logging button toggles its own mode: starting
 * checks that the folder exists, raises onLoggingStart with the folder, mode 1 or 2 and
 * LogInterval, then disables the other button and the interval panel; stopping reverses this and
 * raises onLoggingStop. A minute count typed in tbTimer arms a one-second WinForms timer that
 * counts down, shows the remaining time as hh:mm:ss, and at zero calls the active button's click
 * handler to stop. Closing raises onLogWinClose and, while logging, asks for confirmation before
 * stopping.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.IO;
using System.Windows.Forms;

namespace PDCViewer
{
	/// <summary>
	/// LogControlWindow
	/// </summary>
	public partial class LogControlWindow : Window
	{
        /// <summary>
        /// logMode is 1 or 2 depending on which button started logging; logInterval is in
        /// milliseconds.
        /// </summary>
        public delegate void LoggingStart(string folderPath, int logMode, int logInterval);
        public event LoggingStart onLoggingStart;

        public delegate void LoggingStop();
        public event LoggingStop onLoggingStop;

        public delegate void LogWinClose();
        public event LogWinClose onLogWinClose;

        /// <summary>
        /// One flag per mode; at most one is set, because starting a mode disables the other mode's
        /// button.
        /// </summary>
        private bool logActive1;
        private bool logActive2;

        private System.Windows.Forms.Timer stopTimer;
        /// <summary>
        /// Remaining seconds of the automatic stop countdown; 0 means no automatic stop.
        /// </summary>
        private long stopTimerSec;
        private const string LBTIMER_LOGGING = ", stop.";
        private const string LBTIMER_STARTING = "min., stop.";

		/// <Initialize>
		public int            LogInterval   = 2000;

        public LogControlWindow()
		{
			this.InitializeComponent();

			// Insert code required on object creation below this point.
            stopTimer = new System.Windows.Forms.Timer();
            stopTimer.Tick += stopTimer_Tick;
            // One tick per second, matching the one-second decrement in stopTimer_Tick.
            stopTimer.Interval = 1000;
        }
		/// </Initialize>

		/// <Event:Window_Closing>
		private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
            // Raised before the confirmation, so it fires even if the user then cancels the close.
            if (onLogWinClose != null)
            {
                this.onLogWinClose();
            }

            if (logActive1 || logActive2)
			{
				switch(System.Windows.MessageBox.Show(
					PDCViewer.Properties.Resources.LogCtrlWindow_ClosingAlert,
					PDCViewer.Properties.Resources.DisconnectCaption,
					MessageBoxButton.OKCancel,
					MessageBoxImage.Warning))
				{
					case MessageBoxResult.OK:
                        if (onLoggingStop != null)
                        {
                            onLoggingStop();
                        }

                        break;
					case MessageBoxResult.Cancel:
						e.Cancel = true;
						break;
				}
                // The timer is disposed only when the window closes while logging and the close is
                // not cancelled.
                if (!e.Cancel)
                {
                    this.stopTimer.Enabled = false;
                    this.stopTimer.Dispose();
                }
            }
        }
		/// </Event:Window_Closing>

		/// <Event:btBrowse_Click>
		private void btBrowse_Click(object sender, RoutedEventArgs e)
		{
			System.Windows.Forms.FolderBrowserDialog dialog = new System.Windows.Forms.FolderBrowserDialog();
			dialog.Description = PDCViewer.Properties.Resources.SelectLogFolder;
			if(dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
			{
				this.txFolderPath.Text = dialog.SelectedPath;
			}
		}
		/// </Event:btBrowse_Click>

		/// <Event:btLogout_Click>
		private void btLogout1_Click(object sender, RoutedEventArgs e)
		{
			if(this.logActive1 == false)
			{
				if(System.IO.Directory.Exists(this.txFolderPath.Text) == true)
				{
                    if (onLoggingStart != null)
                    {
                        onLoggingStart(this.txFolderPath.Text, 1, this.LogInterval);
                    }

                    this.btLogout1.Content = PDCViewer.Properties.Resources.LogCtrlWindow_LoggingMode1Stop;
					this.txMessage.Text = PDCViewer.Properties.Resources.LogCtrlWindw_LoggingMode1Activate;
					this.logActive1 = true;
					this.btLogout2.IsEnabled = false;
					this.dPanelInt.IsEnabled = false;
					// A non-numeric entry leaves timerMin at 0, which disables the countdown; for
					// example "5" gives 300 seconds and a negative entry is clamped to 0.
					int timerMin;
					int.TryParse(this.tbTimer.Text, out timerMin);
					this.stopTimerSec = 60 * timerMin;
                    if (stopTimerSec <= 0)
                    {
                        stopTimerSec = 0;
                    }
                    else
                    {
                        // Replaces the minute entry with the hh:mm:ss countdown before the timer
                        // starts.
                        viewTime_Logging();
                        this.stopTimer.Enabled = true;
                    }
				}
				else
				{
					System.Windows.MessageBox.Show( PDCViewer.Properties.Resources.SelectLogFolder,
													PDCViewer.Properties.Resources.FolderNotExist);
				}
			}
			else
			{
				// Stop path, also taken when the countdown reaches zero; restores the default
				// minute value in tbTimer.
				this.btLogout1.Content = PDCViewer.Properties.Resources.LogCtrlWindow_LoggingMode1Start;
				this.txMessage.Text = PDCViewer.Properties.Resources.LogCtrlWindw_LoggingDisactive;
				this.logActive1 = false;
				this.btLogout2.IsEnabled = true;
				this.dPanelInt.IsEnabled = true;
                this.stopTimer.Enabled = false;
                viewTime_Starting();

                if(this.onLoggingStop!=null)
                {
                    this.onLoggingStop();
                }
            }
        }

		/// </Event:btLogout_Click>

		/// <Event:btLogout2_Click>
		private void btLogout2_Click(object sender, RoutedEventArgs e)
		{
			if(this.logActive2 == false)
			{
				if(System.IO.Directory.Exists(this.txFolderPath.Text))
				{
                    if (this.onLoggingStart != null)
                    {
                        this.onLoggingStart(this.txFolderPath.Text, 2, this.LogInterval);
                    }

                    this.btLogout2.Content = PDCViewer.Properties.Resources.LogCtrlWindow_LoggingMode2Stop;
					this.txMessage.Text = PDCViewer.Properties.Resources.LogCtrlWindw_LoggingMode2Activate;
					this.logActive2 = true;
					this.btLogout1.IsEnabled = false;
					this.dPanelInt.IsEnabled = false;
					int timerMin;
					int.TryParse(this.tbTimer.Text, out timerMin);
					this.stopTimerSec = 60 * timerMin;
					if(this.stopTimerSec <= 0)
					{
						this.stopTimerSec = 0;
					}
					else
					{
						// Unlike mode 1, the hh:mm:ss display is not written here and first
						// appears on the first tick.
						this.stopTimer.Enabled = true;
					}
				}
				else
				{
					System.Windows.MessageBox.Show( PDCViewer.Properties.Resources.SelectLogFolder,
													PDCViewer.Properties.Resources.FolderNotExist);
				}
			}
			else
			{
				this.btLogout2.Content = PDCViewer.Properties.Resources.LogCtrlWindow_LoggingMode2Start;
				this.txMessage.Text = PDCViewer.Properties.Resources.LogCtrlWindw_LoggingDisactive;
				this.logActive2 = false;
				this.btLogout1.IsEnabled = true;
				this.dPanelInt.IsEnabled = true;
				this.stopTimer.Enabled = false;
				viewTime_Starting();

                if (this.onLoggingStop != null)
                {
                    this.onLoggingStop();
                }
			}
		}
		/// </Event:btLogout2>

		/// <Event:int1Sec_Checked>
		private void int1Sec_Checked(object sender, RoutedEventArgs e)
		{
			this.LogInterval = 1000;
		}
		/// </Event:int1Sec_Checked>

		/// <Event:int2Sec_Checked>
		private void int2Sec_Checked(object sender, RoutedEventArgs e)
		{
			this.LogInterval = 2000;
		}
		/// </Event:int2Sec_Checked>

		/// <FuncA:viewTime_Logging()>
		private void viewTime_Logging()
		{
			// Each digit is extracted separately; for example 3725 seconds gives 0,1 for hours,
			// 0,2 for minutes and 0,5 for seconds, showing "01:02:05". Hours wrap beyond 99.
			this.tbTimer.Text = 	(this.stopTimerSec / 36000 % 10).ToString()
								+ (this.stopTimerSec / 3600 % 10).ToString()
								+ ":"
								+ (this.stopTimerSec / 600 % 6).ToString()
								+ (this.stopTimerSec / 60 % 10).ToString()
								+ ":"
								+ (this.stopTimerSec / 10 % 6).ToString()
								+ (this.stopTimerSec % 10).ToString();
			this.lbTimer.Content = LBTIMER_LOGGING;
		}
		/// </FuncA:viewTime_Logging()>

		/// <FuncA:viewTime_Starting()>
		private void viewTime_Starting()
		{
			// Puts the default minute count back so the next start parses it as minutes.
			this.tbTimer.Text = AppConst.LOG_TIMER_DEFAULT.ToString();
			this.lbTimer.Content = LBTIMER_STARTING;
		}
		/// </FuncA:viewTime_Starting()>

		/// <FuncA:stopTimer_Tick>		
		private void stopTimer_Tick(object sender, EventArgs e)
		{
            // Decrements before redrawing, so the display shows the seconds left after this tick.
            this.stopTimerSec--;
            this.Dispatcher.Invoke((Action)(() =>
            {
                viewTime_Logging();
            }));
            // The timer is disabled first; the click handler is then called with null arguments,
            // and because the active flag is still true it takes its stop branch.
            if (this.stopTimerSec <= 0)
            {
                this.stopTimer.Enabled = false;
                if(this.logActive1 == true)
                {
                    this.btLogout1_Click(null, null);
                }
                if(this.logActive2 == true)
                {
                    this.btLogout2_Click(null, null);
                }
            }
        }
		/// </FuncA:stopTimer_Tick>
	}
}
