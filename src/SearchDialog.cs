/*
 * Declares the WPS and SSID/Key dialogs that MainWindow opens modally; each one only sets a fixed
 * window title on ProgressDialog.
 */
using System.Windows;
using Xceed.Wpf.Toolkit;
using PDCViewer.Properties;

namespace PDCViewer
{
    public class WPSProgressDialog : ProgressDialog
    {
        public WPSProgressDialog()
        {
            this.Title = "WPS";
        }
    }

    public class SsidKeyProgressDialog : ProgressDialog
    {
        public SsidKeyProgressDialog()
        {
            this.Title = "SSID/Key";
        }
    }
}
