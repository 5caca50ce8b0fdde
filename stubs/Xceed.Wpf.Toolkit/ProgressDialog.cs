// Stand-in for the Extended WPF Toolkit package (Xceed.Wpf.Toolkit), which the package registry
// here does not serve: only the members that PDCViewer uses.
using System.Windows;
using System.Windows.Controls;

namespace Xceed.Wpf.Toolkit
{
    /// <summary>
    /// A small window with an indeterminate progress bar under its title and a button that closes
    /// it.
    /// </summary>
    public class ProgressDialog : Window
    {
        public ProgressDialog()
        {
            Width = 300;
            SizeToContent = SizeToContent.Height;
            ResizeMode = ResizeMode.NoResize;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;

            var title = new TextBlock { Margin = new Thickness(0, 0, 0, 8) };
            title.SetBinding(TextBlock.TextProperty, new System.Windows.Data.Binding("Title") { Source = this });
            var close = new Button { Content = "Close", Width = 75, IsCancel = true, HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(0, 8, 0, 0) };
            close.Click += (s, e) => Close();

            var panel = new StackPanel { Margin = new Thickness(10) };
            panel.Children.Add(title);
            panel.Children.Add(new ProgressBar { IsIndeterminate = true, Height = 16 });
            panel.Children.Add(close);
            Content = panel;
        }
    }
}
