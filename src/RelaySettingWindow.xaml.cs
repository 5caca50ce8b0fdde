/*
 * Edits relay settings in a dialog: the constructor stores the caller's output-enable flag,
 * auto-connect flag and port name in public fields, Window_Loaded copies them into the controls
 * and fills the port list from the serial ports present now, and OK writes the controls back. The
 * caller reads the fields after the dialog closes.
 */
using System;
using System.IO.Ports;
using System.Windows;

namespace PDCViewer
{
    public partial class RelaySettingWindow : Window
    {
        public Boolean OutputEnable = false;
        public Boolean IsAutoConnect = false;
        public string ComName = "";

        public RelaySettingWindow(Boolean outputEnable, Boolean autoConnect, string comName)
        {
            this.InitializeComponent();
            OutputEnable = outputEnable;
            IsAutoConnect = autoConnect;
            ComName = comName;
        }

        /// <summary>
        /// The fields are updated only on OK, so Cancel leaves the values passed in untouched.
        /// </summary>
        private void btOK_Click(object sender, RoutedEventArgs e)
        {
            // IsChecked is a nullable bool, so an indeterminate (null) state is saved as false.
            OutputEnable = checkEnableRelay.IsChecked == true ? true : false;
            IsAutoConnect = checkAutoConnect.IsChecked == true ? true : false;
            // Takes the shown text, so with no port selected the saved name becomes empty.
            ComName = cmbComPort.Text;
            DialogResult = true;
            this.Close();
        }

        private void btCancel_Click(object sender, RoutedEventArgs e)
        {
            // Closes without setting DialogResult, so ShowDialog returns false.
            this.Close();
        }

        private void btConnect_Click(object sender, RoutedEventArgs e)
        {
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            checkEnableRelay.IsChecked = OutputEnable;
            checkAutoConnect.IsChecked = IsAutoConnect;

            string[] ports = SerialPort.GetPortNames();
            cmbComPort.ItemsSource = ports;

            // A saved port is selected only if it is still present in the current port list.
            if (ComName != "")
            {
                for (int iIndex = 0; iIndex < ports.Length; iIndex++)
                {
                    if (ports[iIndex] == ComName)
                        cmbComPort.SelectedIndex = iIndex;
                }
            }
        }
    }
}
