/*
 * Keeps a layer's pixels in a GDI+ bitmap and mirrors changed regions into a WPF bitmap. Each
 * drawing method builds a pen and a rectangle around its stroke, then passes both to Draw, which
 * paints with antialiasing and reports the rectangle to Changed. ClearRectWritePixels bypasses
 * Graphics and writes pixel rows directly, but reports its area through Changed the same way.
 * Changed grows the shared dirty rectangle, and UpdateBitmap empties it only when it copies on the
 * WPF bitmap's thread.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using TeachBoard.Decode;
using Color = System.Drawing.Color;
using Pen = System.Drawing.Pen;
using Matrix = System.Drawing.Drawing2D.Matrix;
using PixelFormat = System.Drawing.Imaging.PixelFormat;

namespace TeachBoard.Common.Drawing
{
    /// <summary>
    /// 描画データを再現するレイヤー用ビットマップ
    /// </summary>
    /// <remarks>
    /// The pixels live in a GDI+ Format32bppPArgb bitmap (the same layout as WPF Pbgra32) and are
    /// drawn with GDI+. The WPF bitmap is made by the DrawingBitmap getter, and no field has a WPF
    /// type, so the drawing itself also runs where WPF is absent and on any thread. Once the getter
    /// has made the WPF bitmap, every change is copied into it when drawn on its thread, so a
    /// bound Image shows the drawing as it grows; otherwise the next get copies the changes.
    /// </remarks>
    public class DrawableBitmap : IDisposable
    {
        private int width;
        private int height;
        private double dpi;
        private bool opaque;
        private Bitmap bitmap;
        /// <summary>
        /// Stays null until DrawingBitmap is first read; Changed uses that null to skip copying,
        /// and Dispose sets it back to null.
        /// </summary>
        private object drawingBitmap; // WriteableBitmap
        /// <summary>
        /// Union of the regions changed since the last copy, possibly reaching outside the bitmap
        /// (strokes near an edge), so UpdateBitmap clips it; Empty means nothing is pending.
        /// </summary>
        private Rectangle dirty;
        private bool disposed;

        /// <summary>
        /// 描画用ビットマップを作成します。
        /// </summary>
        /// <param name="width">幅(px)</param>
        /// <param name="height">高さ(px)</param>
        /// <param name="dpi">解像度</param>
        /// <param name="opaque">true: 白地, false: 透明(重ねるレイヤー)</param>
        public DrawableBitmap(int width, int height, double dpi, bool opaque)
        {
            this.width = width;
            this.height = height;
            this.dpi = dpi;
            this.opaque = opaque;
            bitmap = new Bitmap(width, height, PixelFormat.Format32bppPArgb);
            // Keeps the GDI+ resolution equal to the dpi later given to the WriteableBitmap.
            bitmap.SetResolution((float)dpi, (float)dpi);
            // Fills the new bitmap and marks the whole area dirty; drawingBitmap is still null, so
            // nothing is copied yet.
            Clear();
        }

        /// <summary>
        /// 描画結果 (WPF用)
        /// </summary>
        public ImageSource DrawingBitmap
        {
            get
            {
                if (drawingBitmap == null)
                {
                    drawingBitmap = new WriteableBitmap(width, height, dpi, dpi, PixelFormats.Pbgra32, null);
                    // A new WriteableBitmap starts blank, so the pending region is replaced by the
                    // full area and the copy below fills every pixel.
                    dirty = new Rectangle(0, 0, width, height);
                }
                // On a thread other than the WriteableBitmap's, this copies nothing and keeps the
                // dirty area for a later call.
                UpdateBitmap();
                return (WriteableBitmap)drawingBitmap;
            }
        }

        /// <summary>
        /// 全体を消去します。
        /// </summary>
        public void Clear()
        {
            using (Graphics g = Graphics.FromImage(bitmap))
            {
                g.Clear(opaque ? Color.White : Color.Transparent);
            }
            Changed(new Rectangle(0, 0, width, height));
        }

        /// <summary>
        /// 指定範囲を消去します。
        /// </summary>
        public void ClearRect(Rectangle rect)
        {
            ClearRectWritePixels(rect);
        }

        /// <summary>
        /// 指定範囲の画素を直接消去します。範囲はビットマップ内に切り詰めます。
        /// </summary>
        public void ClearRectWritePixels(Rectangle rect)
        {
            // Clamps the area to the bitmap, e.g. (-5, 10, 20×20) in a 100×100 bitmap becomes (0,
            // 10, 15×20); an area wholly outside leaves zero size and returns.
            rect.Intersect(new Rectangle(0, 0, width, height));
            if (rect.Width <= 0 || rect.Height <= 0)
            {
                return;
            }

            // Writing raw values replaces pixels instead of blending, so a transparent layer is
            // truly erased; White's ARGB has full alpha, so its premultiplied form is unchanged,
            // and 0 is transparent black.
            int value = opaque ? Color.White.ToArgb() : 0;
            int[] row = Enumerable.Repeat(value, rect.Width).ToArray();
            BitmapData data = bitmap.LockBits(rect, ImageLockMode.WriteOnly, PixelFormat.Format32bppPArgb);
            for (int y = 0; y < rect.Height; y++)
            {
                // LockBits locked only rect, so Scan0 is its top-left pixel and each further row
                // starts Stride bytes later.
                Marshal.Copy(row, 0, data.Scan0 + y * data.Stride, rect.Width);
            }
            bitmap.UnlockBits(data);
            Changed(rect);
        }

        /// <summary>
        /// 画像の一部を等倍で描画します。
        /// </summary>
        public void DrawImage(Point point, Bitmap image, Rectangle src)
        {
            // Copies at 1:1, so the destination equals src's size and is also the exact dirty
            // area, with no inflation.
            var dst = new Rectangle(point, src.Size);
            Draw(g => g.DrawImage(image, dst, src, GraphicsUnit.Pixel), dst);
        }

        /// <summary>
        /// 前の範囲を消去して画像の一部を描画します。
        /// </summary>
        public void RedrawImage(Point point, Rectangle prev, Bitmap image, Rectangle src)
        {
            ClearRect(prev);
            DrawImage(point, image, src);
        }

        /// <summary>
        /// フリーハンド(1区間)
        /// </summary>
        public void DrawFree(PointF start, PointF end, Color color, int width)
        {
            DrawStraight(start, end, color, width);
        }

        /// <summary>
        /// フリーハンド(カーディナルスプライン曲線)
        /// </summary>
        public void DrawFreeCurve(PointF[] points, Color color, int width)
        {
            // Bounds uses the Bezier control points, which always enclose the curves they define.
            var beziers = CardinalSpline.ConvertCardinalSpline(points.ToList(), 0.5F, false).ToArray();
            using (Pen pen = RoundPen(color, width))
            {
                Draw(g => g.DrawBeziers(pen, beziers), Bounds(beziers, width));
            }
        }

        /// <summary>
        /// 直線
        /// </summary>
        public void DrawStraight(PointF start, PointF end, Color color, int width)
        {
            using (Pen pen = RoundPen(color, width))
            {
                Draw(g => g.DrawLine(pen, start, end), Bounds(new[] { start, end }, width));
            }
        }

        /// <summary>
        /// ハイライト (幅は呼び出し側で6倍済み)
        /// </summary>
        public void DrawHighlight(PointF start, PointF end, Color color, int width)
        {
            // Alpha 0x50 (80 of 255) lets the marked content show through; square caps extend each
            // end by half the width.
            using (Pen pen = new Pen(Color.FromArgb(0x50, color), width))
            {
                pen.StartCap = LineCap.Square;
                pen.EndCap = LineCap.Square;
                Draw(g => g.DrawLine(pen, start, end), Bounds(new[] { start, end }, width));
            }
        }

        /// <summary>
        /// 点線 (10pxごとに5pxの線)
        /// </summary>
        public void DrawDotted(PointF start, PointF end, Color color, int width)
        {
            using (Pen pen = new Pen(color, width))
            {
                // DashPattern is in multiples of the pen width, so dividing by width gives 5 px
                // dashes and gaps at any width, e.g. width 2: 2.5 × 2 = 5 px.
                pen.DashPattern = new float[] { 5F / width, 5F / width };
                Draw(g => g.DrawLine(pen, start, end), Bounds(new[] { start, end }, width));
            }
        }

        /// <summary>
        /// 波線 (10pxごとに1つの波)
        /// </summary>
        public void DrawWavy(PointF start, PointF end, Color color, int width)
        {
            var path = new GraphicsPath();
            float dx = Math.Abs(start.X - end.X);
            float dy = Math.Abs(start.Y - end.Y);
            // A line less than 20 px tall is drawn as a horizontal wave at the start's Y, whatever
            // dx is; likewise a line less than 20 px wide becomes vertical.
            if (dy < 20)
            {
                // 横: 始点のY上を小さいXから
                float sx = Math.Min(start.X, end.X);
                for (int cnt = 0; cnt < dx; cnt += 10)
                {
                    // Each 10 px segment is an S curve swinging 5 px each side; waves continue
                    // while cnt < dx, so the last may pass the end, e.g. dx 25 gives waves at 0,
                    // 10 and 20, reaching 30.
                    path.AddBezier(sx + cnt, start.Y, sx + cnt + 2.5F, start.Y + 5, sx + cnt + 7.5F, start.Y - 5, sx + cnt + 10, start.Y);
                }
            }
            else if (dx < 20)
            {
                // 縦: 始点のX上を小さいYから
                float sy = Math.Min(start.Y, end.Y);
                for (int cnt = 0; cnt < dy; cnt += 10)
                {
                    path.AddBezier(start.X, sy + cnt, start.X + 5, sy + cnt + 2.5F, start.X - 5, sy + cnt + 7.5F, start.X, sy + cnt + 10);
                }
            }
            else
            {
                // 線分の長さの縦の波を中点に置き、線の向きに回転
                float len = (float)Math.Sqrt(dx * dx + dy * dy);
                // Centers a vertical wave of length len on the segment's midpoint, e.g. dx 30, dy
                // 40: len 50, py = minY − 5, so the wave spans minY − 5 to minY + 45, centered on
                // minY + 20.
                float px = Math.Min(start.X, end.X) + dx / 2;
                float py = Math.Min(start.Y, end.Y) - (len - dy) / 2;
                for (int cnt = 0; cnt < len; cnt += 10)
                {
                    path.AddBezier(px, py + cnt, px + 5, py + cnt + 2.5F, px - 5, py + cnt + 7.5F, px, py + cnt + 10);
                }

                // slope lies in 0 to 90 degrees since dx and dy are absolute; rotating the
                // vertical wave by 90 + slope aligns it with a down-right or up-left line, and 90
                // − slope with the other diagonal, e.g. dx = dy gives 45 and rotation 135 or 45.
                double slope = Math.Atan2(dy, dx) * (180.0 / Math.PI);
                bool same = (end.X > start.X && end.Y > start.Y) || (end.X < start.X && end.Y < start.Y);
                var matrix = new Matrix();
                matrix.RotateAt((float)(same ? 90 + slope : 90 - slope), new PointF(px, py + len / 2));
                path.Transform(matrix);
            }

            using (path)
            using (Pen pen = RoundPen(color, width))
            {
                // The path is empty when the wave length is zero (e.g. dx 0 in the horizontal
                // case), so nothing is drawn or marked.
                if (path.PointCount > 0)
                {
                    Draw(g => g.DrawPath(pen, path), Bounds(path.GetBounds(), width + 5));
                }
            }
        }

        /// <summary>
        /// 二重線 (2px離した2本の線)
        /// </summary>
        public void DrawDouble(PointF start, PointF end, Color color, int width)
        {
            PointF a1, a2, b1, b2;
            // The pair is offset 2 px to each side; near-horizontal and near-vertical lines are
            // flattened to the start's Y or X, and diagonal offsets are chosen across the line's
            // direction so the two lines do not coincide.
            if (Math.Abs(start.Y - end.Y) < 20)
            {
                a1 = new PointF(start.X, start.Y - 2); a2 = new PointF(end.X, start.Y - 2);
                b1 = new PointF(start.X, start.Y + 2); b2 = new PointF(end.X, start.Y + 2);
            }
            else if (Math.Abs(start.X - end.X) < 20)
            {
                a1 = new PointF(start.X - 2, start.Y); a2 = new PointF(start.X - 2, end.Y);
                b1 = new PointF(start.X + 2, start.Y); b2 = new PointF(start.X + 2, end.Y);
            }
            else if ((start.X < end.X && start.Y < end.Y) || (start.X > end.X && start.Y > end.Y))
            {
                a1 = new PointF(start.X - 2, start.Y + 2); a2 = new PointF(end.X - 2, end.Y + 2);
                b1 = new PointF(start.X + 2, start.Y - 2); b2 = new PointF(end.X + 2, end.Y - 2);
            }
            else
            {
                a1 = new PointF(start.X - 2, start.Y - 2); a2 = new PointF(end.X - 2, end.Y - 2);
                b1 = new PointF(start.X + 2, start.Y + 2); b2 = new PointF(end.X + 2, end.Y + 2);
            }

            using (Pen pen = new Pen(color, width))
            {
                Draw(g => { g.DrawLine(pen, a1, a2); g.DrawLine(pen, b1, b2); }, Bounds(new[] { a1, a2, b1, b2 }, width));
            }
        }

        /// <summary>
        /// 四角形
        /// </summary>
        public void DrawRectangle(PointF start, PointF end, Color color, int width)
        {
            // Normalizes to top-left and size so the shape works when dragged toward any corner.
            float x = Math.Min(start.X, end.X);
            float y = Math.Min(start.Y, end.Y);
            float w = Math.Abs(start.X - end.X);
            float h = Math.Abs(start.Y - end.Y);
            using (Pen pen = new Pen(color, width))
            {
                Draw(g => g.DrawRectangle(pen, x, y, w, h), Bounds(new[] { start, end }, width));
            }
        }

        /// <summary>
        /// 円・楕円 (中心は始点, 幅は呼び出し側で半分済み)
        /// </summary>
        public void DrawCircle(PointF start, PointF end, Color color, int width)
        {
            float rx = Math.Abs(start.X - end.X);
            float ry = Math.Abs(start.Y - end.Y);
            // If one radius is under 20 the shape becomes a circle using the other, e.g. center
            // (100,100) to (150,110): ry 10 becomes 50; when both are small, ry takes rx.
            if (ry < 20)
            {
                ry = rx;
            }
            else if (rx < 20)
            {
                rx = ry;
            }

            using (Pen pen = new Pen(color, width))
            {
                Draw(g => g.DrawEllipse(pen, start.X - rx, start.Y - ry, rx * 2, ry * 2),
                    Bounds(new[] { new PointF(start.X - rx, start.Y - ry), new PointF(start.X + rx, start.Y + ry) }, width));
            }
        }

        /// <summary>
        /// Round caps and joins let successive freehand segments meet without gaps or notches.
        /// </summary>
        private static Pen RoundPen(Color color, int width)
        {
            Pen pen = new Pen(color, width);
            pen.StartCap = LineCap.Round;
            pen.EndCap = LineCap.Round;
            pen.LineJoin = LineJoin.Round;
            return pen;
        }

        //線の幅とアンチエイリアスを含む変更範囲
        private static Rectangle Bounds(PointF[] points, int width)
        {
            // Min and Max throw on an empty array, so every caller passes at least one point.
            var box = RectangleF.FromLTRB(points.Min(p => p.X), points.Min(p => p.Y), points.Max(p => p.X), points.Max(p => p.Y));
            return Bounds(box, width);
        }

        private static Rectangle Bounds(RectangleF box, int width)
        {
            // Floor and ceiling take in partly covered pixels, then the width plus 4 px covers
            // stroke, caps and antialiasing, e.g. (10.5,20)–(30,20.2) with width 3 becomes
            // (3,13)–(37,28).
            var rect = Rectangle.FromLTRB((int)Math.Floor(box.Left), (int)Math.Floor(box.Top), (int)Math.Ceiling(box.Right), (int)Math.Ceiling(box.Bottom));
            rect.Inflate(width + 4, width + 4);
            return rect;
        }

        //GDI+で描画し、変更範囲を記録
        private void Draw(Action<Graphics> action, Rectangle bounds)
        {
            // Disposing the Graphics before Changed ensures its drawing is in the bitmap when the
            // pixels are copied.
            using (Graphics g = Graphics.FromImage(bitmap))
            {
                g.SmoothingMode = SmoothingMode.AntiAlias;
                action(g);
            }
            Changed(bounds);
        }

        private void Changed(Rectangle rect)
        {
            // A single rectangle is kept, so two distant strokes before one copy mark the whole
            // span between them.
            dirty = dirty.IsEmpty ? rect : Rectangle.Union(dirty, rect);
            // Before the getter has created the WPF bitmap, changes only accumulate in dirty.
            if (drawingBitmap != null)
            {
                UpdateBitmap();
            }
        }

        //変更範囲をWPFのビットマップに写す (作成したスレッドからのみ)
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateBitmap()
        {
            // NoInlining keeps the WPF types in this method, so callers like Changed can be
            // compiled and run where WPF assemblies are absent.
            var wb = (WriteableBitmap)drawingBitmap;
            if (!wb.CheckAccess())
            {
                return;
            }

            Rectangle rect = dirty;
            rect.Intersect(new Rectangle(0, 0, width, height));
            // Cleared before copying; the copy reads the whole clipped area at once.
            dirty = Rectangle.Empty;
            if (rect.Width > 0 && rect.Height > 0)
            {
                BitmapData data = bitmap.LockBits(rect, ImageLockMode.ReadOnly, PixelFormat.Format32bppPArgb);
                // The buffer holds Stride × Height bytes from the locked area, and the stride is
                // passed so WPF reads each row at the same spacing as GDI+.
                wb.WritePixels(new System.Windows.Int32Rect(rect.X, rect.Y, rect.Width, rect.Height), data.Scan0, data.Stride * rect.Height, data.Stride);
                bitmap.UnlockBits(data);
            }
        }

        /// <summary>
        /// リソースを解放します。
        /// </summary>
        public void Dispose()
        {
            // A second call does nothing; the WriteableBitmap is only released, as it has no
            // Dispose.
            if (!disposed)
            {
                bitmap.Dispose();
                drawingBitmap = null;
                disposed = true;
            }
        }
    }//DrawableBitmap

}//Common.Drawing
