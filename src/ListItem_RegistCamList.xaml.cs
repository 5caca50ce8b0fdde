/*
 * Code-behind for a row in the registered-camera list, refreshed whenever its DataContext becomes
 * a CameraData. It shows name and serial, colours an indicator from notExistCount, and enables the
 * Config and Remove buttons only when CamDispCtrlIndex is -1. Button clicks are not handled here;
 * they are re-raised as the bubbling routed events RemoveClick and ConfigClick, so an ancestor
 * such as the hosting list can attach one handler and serve every row.
 */
using System.IO.Ports;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using OpenCvSharp;
using OpenCvSharp.Extensions;
using System.Windows.Threading;

using System.Windows.Media.Media3D;

using System.Windows.Markup;
using System.Device.Location;
using Xceed.Wpf.Toolkit;
using System.Windows.Media.TextFormatting;

namespace PDCViewer
{
    /// <summary>
    /// ListItem_RegistCamList.xaml の相互作用ロジック
    /// </summary>
    public partial class ListItem_RegistCamList : UserControl
    {
        /// <summary>
        /// Registered once per type with Bubble routing, so the event travels from the row up
        /// through its ancestors until one marks it handled.
        /// </summary>
        public static readonly RoutedEvent RemoveClickEvent = EventManager.RegisterRoutedEvent("RemoveClick",RoutingStrategy.Bubble,typeof(RoutedEventHandler), typeof(ListItem_RegistCamList));
        public static readonly RoutedEvent ConfigClickEvent = EventManager.RegisterRoutedEvent("ConfigClick", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ListItem_RegistCamList));


        public ListItem_RegistCamList() { InitializeComponent(); }

        private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // A row that leaves its list gets a placeholder DataContext, which is skipped.
            CameraData data = this.DataContext as CameraData;
            if (data == null)
            {
                return;
            }

            txCamName.Content = data.CameraName;                //  CameraName
            txCamID.Content = data.Serial;                      //  Serial
            // Any count above zero gives green and zero or below gives dark gray; for example
            // notExistCount 3 is green, 0 is dark gray.
            indiEnable.Fill = (data.notExistCount > 0) ? new SolidColorBrush(Colors.Green) : new SolidColorBrush(Colors.DarkGray);

            // Only -1 enables the buttons; any other index, such as 0, disables both Config and
            // Remove.
            btConfig.IsEnabled = (data.CamDispCtrlIndex == -1);   //  表示しているものは、Configさせない
            btRemove.IsEnabled = (data.CamDispCtrlIndex == -1);   //  表示しているものは、Removeさせない
        }

        /// <summary>
        /// Lets the owner hide or show the indicator independently of the bound data.
        /// </summary>
        public void UserControl_indiEnable_Visible(Visibility visibility)
        {
            indiEnable.Visibility = visibility;
        }

        #region RemoveClickイベント

        /// <summary>
        /// CLR wrapper so XAML and code can attach handlers with normal += syntax; handlers go into
        /// the routed-event store.
        /// </summary>
        public event RoutedEventHandler RemoveClick
        {
            add { AddHandler(ListItem_RegistCamList.RemoveClickEvent, value); }
            remove { RemoveHandler(ListItem_RegistCamList.RemoveClickEvent, value); }
        }
        void RaiseRemoveEvent()
        {
            // RaiseEvent sets the args' Source to this row, which is how a handler up the tree
            // tells which camera was clicked.
            RoutedEventArgs newEventArgs = new RoutedEventArgs(ListItem_RegistCamList.RemoveClickEvent);
            RaiseEvent(newEventArgs);
        }
        void btRemove_Click(object sender, RoutedEventArgs e)
        {
            RaiseRemoveEvent();
        }
        #endregion
        #region ConfigClickイベント

        public event RoutedEventHandler ConfigClick
        {
            add { AddHandler(ListItem_RegistCamList.ConfigClickEvent, value); }
            remove { RemoveHandler(ListItem_RegistCamList.ConfigClickEvent, value); }
        }
        void RaiseConfigEvent()
        {
            RoutedEventArgs newEventArgs = new RoutedEventArgs(ListItem_RegistCamList.ConfigClickEvent);
            RaiseEvent(newEventArgs);
        }
        void btConfig_Click(object sender, RoutedEventArgs e)
        {
            RaiseConfigEvent();
        }
        #endregion
    }
}
