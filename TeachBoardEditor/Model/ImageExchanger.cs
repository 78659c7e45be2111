/*
 * Converts images between GDI+ bitmaps, icons, WPF bitmap sources and in-memory streams. Each
 * public path ends in one of two stream loaders: GetBitmap(MemoryStream), which loads an image at
 * its full size, or GetResizeBitmap(MemoryStream, ...), which decodes it shrunk into a box. File
 * paths are read fully into memory, and GDI+ bitmaps or WPF sources are first encoded into a
 * MemoryStream. BitmapMerge stacks layers into one rendered bitmap, and the icon helpers wrap
 * native icon handles as WPF image sources.
 */
using System;
using System.Linq;

using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Media;

using System.Windows.Media.Imaging;
using TeachBoardEditor.Properties;
using System.Windows.Interop;
using System.Windows;

namespace TeachBoardEditor.Model
{
    /// <summary>
    /// 画像(Bitmap, BitmapImage, Drawing, Icon等)のやりとりを行います
    /// </summary>
    static class ImageExchanger
    {
        internal static BitmapImage GetBitmap(Bitmap bmp, ImageFormat format)
        {
            // The stream is disposed when the method returns, which works only because the loader
            // below fully decodes the image before returning.
            using (var stream = new MemoryStream())
            {
                bmp.Save(stream, format);
                // Save leaves the stream position at the end, and the called overload rewinds it.
                return GetBitmap(stream);
            }
        }

        internal static BitmapImage GetBitmap(string path)
        {
            return GetBitmap(new MemoryStream(File.ReadAllBytes(path)));
        }

        internal static BitmapImage GetBitmap(MemoryStream stream)
        {
            // Rewinding lets streams just written by a caller be read from the start.
            stream.Position = 0;

            var result = new BitmapImage();
            result.BeginInit();
            // OnLoad decodes everything during EndInit, so the stream may be closed or disposed
            // afterwards.
            result.CacheOption = BitmapCacheOption.OnLoad;
            result.StreamSource = stream;
            result.EndInit();

            return result;
        }

        internal static BitmapImage GetResizeBitmap(string path, int width, int height)
        {
            return GetResizeBitmap(new MemoryStream(File.ReadAllBytes(path)), width, height);
        }

        internal static BitmapImage GetResizeBitmap(BitmapSource source, int width, int height)
        {
            using (var stream = new MemoryStream())
            {
                // The source is re-encoded as PNG so that the stream overload can decode it again
                // at a smaller size.
                var encoder = new PngBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(source));
                encoder.Save(stream);

                return GetResizeBitmap(stream, width, height);
            }
        }

        internal static BitmapImage GetResizeBitmap(MemoryStream stream, int width, int height)
        {
            var bitmap = new WriteableBitmap(BitmapFrame.Create(stream));

            // A 1000x500 image into 300x300 gives Max(3.33, 1.67) = 3.33, so the result fits the
            // box.
            double zoom = Math.Max((double)bitmap.PixelWidth / width, (double)bitmap.PixelHeight / height);
            // Clamping to 1 prevents enlargement: a 200x100 image in a 300x300 box gives 0.67,
            // which becomes 1, so it stays 200x100.
            if (zoom < 1)
            {
                zoom = 1;
            }

            var destRect = new Rect(0, 0, bitmap.PixelWidth / zoom, bitmap.PixelHeight / zoom);

            // BitmapFrame.Create has already read the stream, so it must be rewound before
            // BitmapImage reads it again.
            stream.Position = 0;

            var result = new BitmapImage();
            result.BeginInit();
            result.CacheOption = BitmapCacheOption.OnLoad;
            result.StreamSource = stream;
            // Setting both decode sizes fixes the output to exactly these pixels; truncating them
            // keeps the aspect ratio only approximately.
            result.DecodePixelWidth = (int)destRect.Width;
            result.DecodePixelHeight = (int)destRect.Height;
            result.EndInit();
            // Freezing makes the image read-only, so it can be used from threads other than the
            // one that created it.
            result.Freeze();

            return result;
        }

        internal static BitmapSource BitmapMerge(int pixcelWidth, int pixcelHeight, double dpi, params BitmapSource[] layers)
        {
            RenderTargetBitmap rtb = new RenderTargetBitmap(pixcelWidth, pixcelHeight, dpi, dpi, PixelFormats.Pbgra32);

            // Width and Height are in device-independent units at the given dpi, so the rectangle
            // covers the whole target.
            Rect rect = new Rect(0, 0, rtb.Width, rtb.Height);

            DrawingVisual drawingVisual = new DrawingVisual();

            using (DrawingContext drawingContext = drawingVisual.RenderOpen())
            {
                foreach (BitmapSource item in layers)
                {
                    // Every layer is stretched to the full rectangle, and later layers are painted
                    // over earlier ones.
                    drawingContext.DrawImage(item, rect);
                }
            }

            rtb.Render(drawingVisual);

            return rtb;
        }

        internal static ImageSource GetResourceIcon(string type)
        {
            System.Drawing.Icon iconObj = null;
            // Only "Office" maps to an icon; any other value returns null.
            if (type == "Office")
            {
                iconObj = Resources.Office;
            }

            if (iconObj == null) 
            {
                return null;
            }

            return Imaging.CreateBitmapSourceFromHIcon(
                iconObj.Handle,
                Int32Rect.Empty,
                System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
        }

        internal static ImageSource ConvertIcon(Icon icon)
        {
           return Imaging.CreateBitmapSourceFromHIcon(
                icon.Handle,
                Int32Rect.Empty,
                System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
        }
    }
}
