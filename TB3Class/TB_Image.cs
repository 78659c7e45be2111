/*
 * Loads a raster image with System.Drawing, keeps it in a private Bitmap, and writes rotated,
 * resized or unchanged copies of it to disk. Load, called directly or through Save, has to succeed
 * first. Until then ImageRotation, ImageResize and ImageReset return false. Rotation and resizing
 * work on a fresh copy, so the stored image is never altered in place. Every write goes through
 * ImageWrite, which turns errors into a false result. Load2 is separate: it returns a WPF
 * BitmapImage and leaves the stored image alone.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Media.Imaging;

namespace TB3_Image
{
    /**
     * 画像の読み込み・変換・回転・拡大縮小に関するライブラリ
     */
    public class TB_Image
    {
        /// <summary>
        /// 最後に読み込んだ（または変換した）画像。回転・拡大縮小・元に戻すはいつもこの画像から作る
        /// </summary>
        private Bitmap originalImage;

        /// <summary>
        /// UI用の画像（System\Data\*.TB3_IMG）を読み込む
        /// </summary>
        /// <param name="fileName">画像ファイル</param>
        public BitmapImage Load2(string fileName)
        {
            // OnLoad reads the whole file at once, so the file is not kept open, and the frozen
            // image can be shared.
            BitmapImage image = new BitmapImage();
            // Unlike Load, there is no try block here, so a missing or unreadable file throws to
            // the caller instead of returning false.
            using (FileStream stream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                image.BeginInit();
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.StreamSource = stream;
                image.EndInit();
            }
            image.Freeze();
            return image;
        }

        /// <summary>
        /// 画像を読み込み、元画像として記憶する
        /// </summary>
        /// <param name="fileName">画像ファイル</param>
        public bool Load(string fileName)
        {
            try
            {
                // Copied into a new Bitmap, so the file is not locked while the image is kept.
                using (FileStream stream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read))
                using (Image image = Image.FromStream(stream))
                {
                    Bitmap bitmap = new Bitmap(image);
                    // The old bitmap is released only after the new one has been built. If the
                    // file cannot be read, the exception comes before this line and the previous
                    // image stays usable.
                    if (originalImage != null) originalImage.Dispose();
                    originalImage = bitmap;
                }
            }
            catch (Exception e)
            {
                // Any failure is logged to the console and reported as false.
                Console.WriteLine(e);
                return false;
            }
            return true;
        }

        /// <summary>
        /// 画像を指定形式に変換して保存し、元画像として記憶する
        /// </summary>
        /// <param name="fileName">変換元の画像ファイル（JPEG/PNG/BMP）</param>
        /// <param name="saveFileName">保存先（拡張子なし）</param>
        /// <param name="format">保存形式</param>
        public bool Save(string fileName, string saveFileName, ImageSaveFormat format)
        {
            // Loading first makes the converted source the stored image, so later rotate or resize
            // calls start from it; if the load fails nothing is written.
            if (!Load(fileName)) return false;
            // The extension is appended to the name: "out" with PNG is saved as "out.PNG".
            return ImageWrite(originalImage, saveFileName + FormatExtension(format), format);
        }

        /// <summary>
        /// 元画像を回転して保存する
        /// </summary>
        /// <param name="rotate">元画像からの回転</param>
        /// <param name="fileName">保存先（BMP）</param>
        public bool ImageRotation(RotateFlipType rotate, string fileName)
        {
            if (originalImage == null) return false;
            // The copy keeps rotations from adding up: calling this twice with Rotate90FlipNone
            // gives 90 degrees each time, not 180.
            using (Bitmap bitmap = new Bitmap(originalImage))
            {
                bitmap.RotateFlip(rotate);
                return ImageWrite(bitmap, fileName, ImageSaveFormat.BMP);
            }
        }

        /// <summary>
        /// 元画像を回転し、縦横比を保って指定サイズに収まるよう拡大縮小して保存する
        /// </summary>
        /// <param name="fileName">保存先（BMP）</param>
        /// <param name="width">収める幅</param>
        /// <param name="height">収める高さ</param>
        /// <param name="rotate">元画像からの回転</param>
        public bool ImageResize(string fileName, int width, int height, RotateFlipType rotate)
        {
            if (originalImage == null) return false;
            using (Bitmap rotated = new Bitmap(originalImage))
            {
                // Rotating before measuring lets the fit use the turned sides: 4000x3000 turned 90
                // degrees is 3000x4000, and fitted into 1920x1080 the scale is min(0.64, 0.27) =
                // 0.27, giving 810x1080.
                rotated.RotateFlip(rotate);
                // The smaller ratio fits both sides: 4000x3000 into 1920x1080 gives 1440x1080.
                double scale = Math.Min((double)width / rotated.Width, (double)height / rotated.Height);
                // The scale can also exceed 1, so small images are enlarged. Max(1) keeps a side
                // from rounding to 0: 4000x10 into 100x100 scales by 0.025, so the height 0.25
                // becomes 1.
                int newWidth = Math.Max(1, (int)Math.Round(rotated.Width * scale));
                int newHeight = Math.Max(1, (int)Math.Round(rotated.Height * scale));
                using (Bitmap resized = new Bitmap(newWidth, newHeight))
                {
                    using (Graphics graphics = Graphics.FromImage(resized))
                    {
                        graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                        // The whole rotated image is drawn into the full target rectangle, so no
                        // border or crop is left.
                        graphics.DrawImage(rotated, 0, 0, newWidth, newHeight);
                    }
                    // Saving happens inside both using blocks, so the rotated and resized bitmaps
                    // are disposed only after the file is written.
                    return ImageWrite(resized, fileName, ImageSaveFormat.BMP);
                }
            }
        }

        /// <summary>
        /// 元画像をそのまま保存する
        /// </summary>
        /// <param name="fileName">保存先（BMP）</param>
        public bool ImageReset(string fileName)
        {
            if (originalImage == null) return false;
            return ImageWrite(originalImage, fileName, ImageSaveFormat.BMP);
        }

        /// <summary>
        /// Anything other than JPEG or PNG, BMP included, gets ".BMP".
        /// </summary>
        private static string FormatExtension(ImageSaveFormat format)
        {
            switch (format)
            {
                case ImageSaveFormat.JPEG:
                    return ".JPG";
                case ImageSaveFormat.PNG:
                    return ".PNG";
                default:
                    return ".BMP";
            }
        }

        private static bool ImageWrite(Image image, string fileName, ImageSaveFormat format)
        {
            try
            {
                // The same three-way mapping as FormatExtension, so the encoder always matches the
                // extension that Save appends.
                ImageFormat imageFormat = format == ImageSaveFormat.JPEG ? ImageFormat.Jpeg :
                    (format == ImageSaveFormat.PNG ? ImageFormat.Png : ImageFormat.Bmp);
                image.Save(fileName, imageFormat);
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                return false;
            }
            return true;
        }
    }

    // 画像の保存形式
    public enum ImageSaveFormat
    {
        BMP,
        JPEG,
        PNG,
    }
}
