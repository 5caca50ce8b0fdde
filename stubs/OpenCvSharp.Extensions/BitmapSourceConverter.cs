// Stand-in for OpenCvSharp's WPF extensions (OpenCvSharp.Extensions), which the package registry
// here does not serve: only the members that PDCViewer uses.
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace OpenCvSharp.Extensions
{
    public static class BitmapSourceConverter
    {
        /// <summary>
        /// Copies the pixels into a new Mat: Gray8 gives one channel, Bgr24 three, Bgr32 and
        /// Bgra32 four; any other format is converted to Bgra32 first.
        /// </summary>
        public static Mat ToMat(BitmapSource src)
        {
            if (src == null)
            {
                throw new ArgumentNullException("src");
            }
            MatType type;
            if (src.Format == PixelFormats.Gray8)
            {
                type = MatType.CV_8UC1;
            }
            else if (src.Format == PixelFormats.Bgr24)
            {
                type = MatType.CV_8UC3;
            }
            else if (src.Format == PixelFormats.Bgr32 || src.Format == PixelFormats.Bgra32)
            {
                type = MatType.CV_8UC4;
            }
            else
            {
                src = new FormatConvertedBitmap(src, PixelFormats.Bgra32, null, 0);
                type = MatType.CV_8UC4;
            }
            var mat = new Mat(src.PixelHeight, src.PixelWidth, type);
            int stride = (int)mat.Step();
            src.CopyPixels(Int32Rect.Empty, mat.Data, stride * mat.Rows, stride);
            return mat;
        }
    }

    public static class WriteableBitmapConverter
    {
        /// <summary>
        /// Copies an 8-bit Mat of one or three channels into a new Gray8 or Bgr24 bitmap.
        /// </summary>
        public static WriteableBitmap ToWriteableBitmap(Mat src)
        {
            if (src == null)
            {
                throw new ArgumentNullException("src");
            }
            PixelFormat format;
            if (src.Type() == MatType.CV_8UC1)
            {
                format = PixelFormats.Gray8;
            }
            else if (src.Type() == MatType.CV_8UC3)
            {
                format = PixelFormats.Bgr24;
            }
            else
            {
                throw new ArgumentException("Only 8-bit images of 1 or 3 channels are supported.", "src");
            }
            var bitmap = new WriteableBitmap(src.Cols, src.Rows, 96, 96, format, null);
            int stride = (int)src.Step();
            bitmap.WritePixels(new Int32Rect(0, 0, src.Cols, src.Rows), src.Data, stride * src.Rows, stride);
            return bitmap;
        }
    }
}
