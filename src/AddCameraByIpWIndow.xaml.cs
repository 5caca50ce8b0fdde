using System.Net;
using System.Net.Sockets;
using System.Windows;

namespace PDCViewer
{
    /// <summary>
    /// Asks for the address of a camera that the search does not reach.
    /// </summary>
    public partial class AddCameraByIpWIndow : Window
    {
        private CameraData result;

        public AddCameraByIpWIndow()
        {
            InitializeComponent();
            txIpAddr.Focus();
        }

        /// <summary>
        /// Returns the camera to connect to at the typed address, or null on Cancel.
        /// </summary>
        public static CameraData ShowDialog(Window owner)
        {
            var dlg = new AddCameraByIpWIndow { Owner = owner };
            dlg.ShowDialog();
            return dlg.result;
        }

        private void btOK_Click(object sender, RoutedEventArgs e)
        {
            string text = txIpAddr.Text.Trim();
            IPAddress address;
            // Only four dotted numbers pass; IPAddress.TryParse alone would also take "10.0.0".
            if (text.Split('.').Length != 4 || !IPAddress.TryParse(text, out address) || address.AddressFamily != AddressFamily.InterNetwork)
            {
                MessageBox.Show(this, Properties.Resources.AddByIP_FormatError, Properties.Resources.Error, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }
            result = new CameraData(address.ToString(), AppConst.CAM_BY_IP_NAME) { isIPConnect = true };
            DialogResult = true;
        }
    }
}
