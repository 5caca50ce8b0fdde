/*
 * Code-behind for a list row that shows one discovered camera, filled in only when the row's
 * DataContext becomes a PDCam_SearchCam.DiscoverCamStatus. It copies the IP address, host name and
 * serial into labels, then picks an address-mode icon from the entry's addrMode, and for an
 * already registered camera disables the row.
 */
using System;
using System.IO.Ports;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

using OpenCvSharp;
using OpenCvSharp.Extensions;
using System.Windows.Threading;

using System.Windows.Media.Media3D;

using System.Windows.Markup;
using System.Device.Location;
using Xceed.Wpf.Toolkit;

namespace PDCViewer
{
    /// <summary>
    /// ListItem_DiscoverCam.xaml の相互作用ロジック
    /// </summary>
    public partial class ListItem_DiscoverCam : UserControl
    {
        public ListItem_DiscoverCam()
        {
            InitializeComponent();
        }

        private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // A row that leaves its list gets a placeholder DataContext, which is skipped.
            PDCam_SearchCam.DiscoverCamStatus data = this.DataContext as PDCam_SearchCam.DiscoverCamStatus;
            if (data == null)
            {
                return;
            }

            lbIpAddr.Content = data.IpAddr;                             //  IPAddress
            lbCamName.Content = data.HostName;                          //  CameraName
            lbCamID.Content = data.Serial;                              //  Serial

            // Only these five modes set an icon; any other addrMode value leaves imgAddrMode
            // showing whatever source it already had.
            switch (data.addrMode)
            {
                case PDCam_SearchCam.DiscoverCamStatus.AddrMode.Registed:   //  登録済み
                    imgAddrMode.Source = new BitmapImage(new Uri(@"../image/icon_registed.png", UriKind.Relative));
                    // In WPF, disabling the UserControl also disables every element inside it, so
                    // a registered camera's row takes no mouse or keyboard input.
                    this.IsEnabled = false;
                    break;
                case PDCam_SearchCam.DiscoverCamStatus.AddrMode.EtherNet:   //  固定IP
                    imgAddrMode.Source = new BitmapImage(new Uri(@"../image/icon_ether.png", UriKind.Relative));
                    break;
                case PDCam_SearchCam.DiscoverCamStatus.AddrMode.USB:        //  USB
                    imgAddrMode.Source = new BitmapImage(new Uri(@"../image/icon_usb.png", UriKind.Relative));
                    break;
                case PDCam_SearchCam.DiscoverCamStatus.AddrMode.Wifi:       //  Wifi
                    imgAddrMode.Source = new BitmapImage(new Uri(@"../image/icon_wifi.png", UriKind.Relative));
                    break;
                case PDCam_SearchCam.DiscoverCamStatus.AddrMode.PC:
                    imgAddrMode.Source = new BitmapImage(new Uri(@"../image/icon_pc.png", UriKind.Relative));
                    break;
            }
        }
    }
}
