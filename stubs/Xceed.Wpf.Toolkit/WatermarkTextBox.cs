// Stand-in for the Extended WPF Toolkit package (Xceed.Wpf.Toolkit), which the package registry
// here does not serve: only the members that PDCViewer uses.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;

[assembly: XmlnsDefinition("http://schemas.xceed.com/wpf/xaml/toolkit", "Xceed.Wpf.Toolkit")]

namespace Xceed.Wpf.Toolkit
{
    /// <summary>
    /// A TextBox that shows its Watermark greyed inside the box while the box is empty.
    /// </summary>
    public class WatermarkTextBox : TextBox
    {
        public static readonly DependencyProperty WatermarkProperty = DependencyProperty.Register(
            "Watermark", typeof(object), typeof(WatermarkTextBox),
            new PropertyMetadata(null, (d, e) => ((WatermarkTextBox)d).UpdateWatermark()));

        private Brush ownBackground;
        private Brush watermarkBrush;

        public object Watermark
        {
            get { return GetValue(WatermarkProperty); }
            set { SetValue(WatermarkProperty, value); }
        }

        public WatermarkTextBox()
        {
            Loaded += (s, e) => UpdateWatermark();
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            UpdateWatermark();
        }

        private void UpdateWatermark()
        {
            // Shown even while the empty box has focus; the toolkit hides it on focus unless
            // KeepWatermarkOnGotFocus is set.
            bool show = string.IsNullOrEmpty(Text) && Watermark != null;
            if (show)
            {
                if (watermarkBrush == null || Background != watermarkBrush)
                {
                    ownBackground = Background;
                }
                var hint = new TextBlock
                {
                    Text = Watermark.ToString(),
                    Foreground = Brushes.Gray,
                    Background = ownBackground ?? Brushes.White,
                    Margin = new Thickness(3, 0, 0, 0),
                };
                watermarkBrush = new VisualBrush(hint) { Stretch = Stretch.None, AlignmentX = AlignmentX.Left, AlignmentY = AlignmentY.Center };
                // Background then reads this brush; the toolkit draws its watermark in its
                // template.
                Background = watermarkBrush;
            }
            else if (watermarkBrush != null && Background == watermarkBrush)
            {
                Background = ownBackground;
                watermarkBrush = null;
            }
        }
    }
}
