/*
 * Replays recorded pen data onto a WPF StrokeCollection while moving a pen cursor image, one index
 * range per call. Each PenMoveData command is mapped through pmdConverter to an ExPenMoveData
 * whose low byte chooses the action: erase, freehand point, shape start, circle end or page clear.
 * The range entry points slice DrawPmd and pass the slice to DrawStrokeReproducer, which moves the
 * cursor, commits ink through DrawingActLines and shows an unfinished shape through
 * DrawingProvLines. State kept between calls lets consecutive ranges continue the same drawing.
 * SetDrawData must run first, and a backward range restarts from entry 0.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using TeachBoard.Data;
using TeachBoard.Properties;

namespace TeachBoard.Decode
{
    /// <summary>
    /// インク描画を再生するクラスです。
    /// </summary>
    public class TeachBoardDrawReproducer : DrawResource, IDisposable
    {
        /// <summary>
        /// インク描画再生の際に参照する描画データ配列です。
        /// </summary>
        public PenMoveData[] DrawPmd { get; private set; }
        /// <summary>
        /// インク描画データ配列の要素数です。
        /// </summary>
        public int PmdCount
        {
            // Set only by SetDrawData from the array length. The range methods reject or clamp any
            // index at or past it, so it is the exclusive upper bound for indexes into DrawPmd.
            get;
            private set;
        }
        /// <summary>
        /// インク描画再生先のキャンパスサイズです。
        /// </summary>
        public Size CanvasSize
        {
            // Stored by SetDrawData from its size argument.
            get;
            private set;
        }
        /// <summary>
        /// キャンパス上の筆記位置です。
        /// </summary>
        public Point Location
        {
            // Reset to the origin by SetDrawData. Afterwards DrawStrokeReproducer sets it to the
            // window point of the last entry of the batch it just replayed, so it follows the pen
            // position.
            get;
            private set;
        }
        /// <summary>
        /// DPIのデフォルト値です。
        /// </summary>
        public static readonly float DPI_DEFAULT = 96F;
        /// <summary>
        /// 円描画で半径を判定するための閾値です。
        /// </summary>
        public static readonly int PX_ROUND = 20;
        /// <summary>
        /// 線描画で補間を行う間隔の閾値です。
        /// </summary>
        public static readonly int PX_FILLGAP = 40;
        /// <summary>
        /// コマンドから変換したインク描画コマンドです。
        /// </summary>
        private Dictionary<int, uint> pmdConverter = new Dictionary<int, uint>()
        {
            { 0, 0u },
            { 3, 255u },
            { 2, 134283265u },
            { 2200, 134217728u },
            { 200, 117637121u },
            { 2201, 117440512u },
            { 2100, 167837697u },
            { 2110, 167772160u },
            { 2101, 151191553u },
            { 2111, 150994944u },
            { 3100, 218169345u },
            { 3200, 218103808u },
            { 3101, 201457665u },
            { 3201, 201326592u },
            { 3102, 184745985u },
            { 3202, 184549376u },
            { -501, 33554688u },
            { -9, 33685762u },
            { -10, 33751298u },
            { -11, 33620226u },
            { -601, 16777472u },
            { 9, 16908546u },
            { 10, 16974082u },
            { 11, 16843010u },
            { 181, 16908553u },
            { 681, 16908554u },
            { -701, 67109120u },
            { 509, 67240194u },
            { 510, 67305730u },
            { 511, 67174658u },
            { -181, 50462985u },
            { -681, 50462986u },
            { 581, 84017417u },
            { -581, 84017418u },
            { -136, 100794627u },
            { 136, 100794627u },
            { 536, 100794627u },
            { -137, 100860163u },
            { 137, 100860163u },
            { 537, 100860163u },
            { -138, 100729091u },
            { 138, 100729091u },
            { 538, 100729091u },
            { 956, 100794628u },
            { 906, 100794628u },
            { -906, 100794628u },
            { 957, 100860164u },
            { 907, 100860164u },
            { -907, 100860164u },
            { 958, 100729092u },
            { 908, 100729092u },
            { -908, 100729092u },
            { -144, 100729093u },
            { 144, 100729093u },
            { 544, 100729093u },
            { -148, 100729095u },
            { 148, 100729095u },
            { 548, 100729095u },
            { -152, 100729094u },
            { 152, 100729094u },
            { 552, 100729094u },
            { -1016, 100794632u },
            { 1016, 100794632u },
            { 1116, 100794632u },
            { -1017, 100860168u },
            { 1017, 100860168u },
            { 1117, 100860168u },
            { -1018, 100729096u },
            { 1018, 100729096u },
            { 1118, 100729096u },
            { -502, 33554944u },
            { -1, 33686018u },
            { -4, 33751554u },
            { -5, 33620482u },
            { -602, 16777728u },
            { 1, 16908802u },
            { 4, 16974338u },
            { 5, 16843266u },
            { 179, 16908809u },
            { 679, 16908810u },
            { -702, 67109376u },
            { 501, 67240450u },
            { 504, 67305986u },
            { 505, 67174914u },
            { -179, 50463241u },
            { -679, 50463242u },
            { 579, 84017673u },
            { -579, 84017674u },
            { -130, 100794883u },
            { 130, 100794883u },
            { 530, 100794883u },
            { -131, 100860419u },
            { 131, 100860419u },
            { 531, 100860419u },
            { -132, 100729347u },
            { 132, 100729347u },
            { 532, 100729347u },
            { 950, 100794884u },
            { 900, 100794884u },
            { -900, 100794884u },
            { 951, 100860420u },
            { 901, 100860420u },
            { -901, 100860420u },
            { 952, 100729348u },
            { 902, 100729348u },
            { -902, 100729348u },
            { -142, 100729349u },
            { 142, 100729349u },
            { 542, 100729349u },
            { -146, 100729351u },
            { 146, 100729351u },
            { 546, 100729351u },
            { -150, 100729350u },
            { 150, 100729350u },
            { 550, 100729350u },
            { -1010, 100794888u },
            { 1010, 100794888u },
            { 1110, 100794888u },
            { -1011, 100860424u },
            { 1011, 100860424u },
            { 1111, 100860424u },
            { -1012, 100729352u },
            { 1012, 100729352u },
            { 1112, 100729352u },
            { -503, 33555200u },
            { -6, 33686274u },
            { -7, 33751810u },
            { -8, 33620738u },
            { -603, 16777984u },
            { 6, 16909058u },
            { 7, 16974594u },
            { 8, 16843522u },
            { 180, 16909065u },
            { 680, 16909066u },
            { -703, 67109632u },
            { 506, 67240706u },
            { 507, 67306242u },
            { 508, 67175170u },
            { -180, 50463497u },
            { -680, 50463498u },
            { 580, 84017929u },
            { -580, 84017930u },
            { -133, 100795139u },
            { 133, 100795139u },
            { 533, 100795139u },
            { -134, 100860675u },
            { 134, 100860675u },
            { 534, 100860675u },
            { -135, 100729603u },
            { 135, 100729603u },
            { 535, 100729603u },
            { 953, 100795140u },
            { 903, 100795140u },
            { -903, 100795140u },
            { 954, 100860676u },
            { 904, 100860676u },
            { -904, 100860676u },
            { 955, 100729604u },
            { 905, 100729604u },
            { -905, 100729604u },
            { -143, 100729605u },
            { 143, 100729605u },
            { 543, 100729605u },
            { -147, 100729607u },
            { 147, 100729607u },
            { 547, 100729607u },
            { -151, 100729606u },
            { 151, 100729606u },
            { 551, 100729606u },
            { -1013, 100795144u },
            { 1013, 100795144u },
            { 1113, 100795144u },
            { -1014, 100860680u },
            { 1014, 100860680u },
            { 1114, 100860680u },
            { -1015, 100729608u },
            { 1015, 100729608u },
            { 1115, 100729608u },
            { -504, 33555456u },
            { -12, 33686530u },
            { -13, 33752066u },
            { -14, 33620994u },
            { -604, 16778240u },
            { 12, 16909314u },
            { 13, 16974850u },
            { 14, 16843778u },
            { 182, 16909321u },
            { 682, 16909322u },
            { -704, 67109888u },
            { 512, 67240962u },
            { 513, 67306498u },
            { 514, 67175426u },
            { -182, 50463753u },
            { -682, 50463754u },
            { 582, 84018185u },
            { -582, 84018186u },
            { -139, 100795395u },
            { 139, 100795395u },
            { 539, 100795395u },
            { -140, 100860931u },
            { 140, 100860931u },
            { 540, 100860931u },
            { -141, 100729859u },
            { 141, 100729859u },
            { 541, 100729859u },
            { 959, 100795396u },
            { 909, 100795396u },
            { -909, 100795396u },
            { 960, 100860932u },
            { 910, 100860932u },
            { -910, 100860932u },
            { 961, 100729860u },
            { 911, 100729860u },
            { -911, 100729860u },
            { -145, 100729861u },
            { 145, 100729861u },
            { 545, 100729861u },
            { -149, 100729863u },
            { 149, 100729863u },
            { 549, 100729863u },
            { -153, 100729862u },
            { 153, 100729862u },
            { 553, 100729862u },
            { -1019, 100795400u },
            { 1019, 100795400u },
            { 1119, 100795400u },
            { -1020, 100860936u },
            { 1020, 100860936u },
            { 1120, 100860936u },
            { -1021, 100729864u },
            { 1021, 100729864u },
            { 1121, 100729864u },
            { -505, 33555712u },
            { -18, 33686786u },
            { -19, 33752322u },
            { -20, 33621250u },
            { -605, 16778496u },
            { 18, 16909570u },
            { 19, 16975106u },
            { 20, 16844034u },
            { 184, 16909577u },
            { 684, 16909578u },
            { -705, 67110144u },
            { 518, 67241218u },
            { 519, 67306754u },
            { 520, 67175682u },
            { -184, 50464009u },
            { -684, 50464010u },
            { 584, 84018441u },
            { -584, 84018442u },
            { -163, 100795651u },
            { 163, 100795651u },
            { 563, 100795651u },
            { -164, 100861187u },
            { 164, 100861187u },
            { 564, 100861187u },
            { -165, 100730115u },
            { 165, 100730115u },
            { 565, 100730115u },
            { 965, 100795652u },
            { 915, 100795652u },
            { -915, 100795652u },
            { 966, 100861188u },
            { 916, 100861188u },
            { -916, 100861188u },
            { 967, 100730116u },
            { 917, 100730116u },
            { -917, 100730116u },
            { -171, 100730117u },
            { 171, 100730117u },
            { 571, 100730117u },
            { -173, 100730119u },
            { 173, 100730119u },
            { 573, 100730119u },
            { -175, 100730118u },
            { 175, 100730118u },
            { 575, 100730118u },
            { -1025, 100795656u },
            { 1025, 100795656u },
            { 1125, 100795656u },
            { -1026, 100861192u },
            { 1026, 100861192u },
            { 1126, 100861192u },
            { -1027, 100730120u },
            { 1027, 100730120u },
            { 1127, 100730120u },
            { -506, 33555968u },
            { -15, 33687042u },
            { -16, 33752578u },
            { -17, 33621506u },
            { -606, 16778752u },
            { 15, 16909826u },
            { 16, 16975362u },
            { 17, 16844290u },
            { 183, 16909833u },
            { 683, 16909834u },
            { -706, 67110400u },
            { 515, 67241474u },
            { 516, 67307010u },
            { 517, 67175938u },
            { -183, 50464265u },
            { -683, 50464266u },
            { 583, 84018697u },
            { -583, 84018698u },
            { -160, 100795907u },
            { 160, 100795907u },
            { 560, 100795907u },
            { -161, 100861443u },
            { 161, 100861443u },
            { 561, 100861443u },
            { -162, 100730371u },
            { 162, 100730371u },
            { 562, 100730371u },
            { 962, 100795908u },
            { 912, 100795908u },
            { -912, 100795908u },
            { 963, 100861444u },
            { 913, 100861444u },
            { -913, 100861444u },
            { 964, 100730372u },
            { 914, 100730372u },
            { -914, 100730372u },
            { -170, 100730373u },
            { 170, 100730373u },
            { 570, 100730373u },
            { -172, 100730375u },
            { 172, 100730375u },
            { 572, 100730375u },
            { -174, 100730374u },
            { 174, 100730374u },
            { 574, 100730374u },
            { -1022, 100795912u },
            { 1022, 100795912u },
            { 1122, 100795912u },
            { -1023, 100861448u },
            { 1023, 100861448u },
            { 1123, 100861448u },
            { -1024, 100730376u },
            { 1024, 100730376u },
            { 1124, 100730376u },
            { -507, 33556224u },
            { -21, 33687298u },
            { -22, 33752834u },
            { -23, 33621762u },
            { -607, 16779008u },
            { 21, 16910082u },
            { 22, 16975618u },
            { 23, 16844546u },
            { 185, 16910089u },
            { 685, 16910090u },
            { -707, 67110656u },
            { 521, 67241730u },
            { 522, 67307266u },
            { 523, 67176194u },
            { -185, 50464521u },
            { -685, 50464522u },
            { 585, 84018953u },
            { -585, 84018954u },
            { -166, 100796163u },
            { 166, 100796163u },
            { 566, 100796163u },
            { -167, 100861699u },
            { 167, 100861699u },
            { 567, 100861699u },
            { -168, 100730627u },
            { 168, 100730627u },
            { 568, 100730627u },
            { 968, 100796164u },
            { 918, 100796164u },
            { -918, 100796164u },
            { 969, 100861700u },
            { 919, 100861700u },
            { -919, 100861700u },
            { 970, 100730628u },
            { 920, 100730628u },
            { -920, 100730628u },
            { -176, 100730629u },
            { 176, 100730629u },
            { 576, 100730629u },
            { -177, 100730631u },
            { 177, 100730631u },
            { 577, 100730631u },
            { -178, 100730630u },
            { 178, 100730630u },
            { 578, 100730630u },
            { -1028, 100796168u },
            { 1028, 100796168u },
            { 1128, 100796168u },
            { -1029, 100861704u },
            { 1029, 100861704u },
            { 1129, 100861704u },
            { -1030, 100730632u },
            { 1030, 100730632u },
            { 1130, 100730632u },
        };

        /// <summary>
        /// 描画データ再生処理のコンストラクタです。
        /// </summary>
        public TeachBoardDrawReproducer()
        {
            using (MemoryStream ms = new MemoryStream())
            {
                // The System.Drawing bitmap is passed to WPF through a PNG stream, read back from
                // its start. The WriteableBitmap is built while the stream is still open.
                Resources.CursorImage.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                ms.Position = 0;
                // cursorsBitmap is the image atlas from which GetClipRect cuts each cursor. Both
                // DrawingCursor overloads crop it on demand, so it is built here before any batch
                // can be drawn.
                cursorsBitmap = new WriteableBitmap(BitmapFrame.Create(ms));
            }
        }
        /// <summary>
        /// 描画データ再生処理のコンストラクタです。
        /// </summary>
        /// <param name="pmd">
        /// インク描画データとして参照するPenMoveData。
        /// </param>
        /// <param name="size">
        /// インク描画再生先のサイズ。
        /// </param>
        public TeachBoardDrawReproducer(PenMoveData[] pmd, Size size) : this()
        {
            // Delegates to SetDrawData, which also resets the replay state, so an instance built
            // this way can draw immediately.
            SetDrawData(pmd, size);
        }
        /// <summary>
        /// 描画データ再生処理にインク描画データを書き込みます。
        /// </summary>
        /// <param name="pmd">
        /// インク描画データとして参照するPenMoveData。
        /// </param>
        /// <param name="size">
        /// インク描画再生先のサイズ。
        /// </param>
        public void SetDrawData(PenMoveData[] pmd, Size size)
        {
            // The array reference is kept as passed. pmd must not be null, because its Length is
            // read on the next line.
            DrawPmd = pmd;
            PmdCount = pmd.Length;
            CanvasSize = size;
            Location = new Point();
            // Location starts at (0,0) until the first batch sets it. The reset below forgets the
            // previous entry, the open scope and any pending points, but strokes already in a
            // target StrokeCollection stay there.
            DrawDataInitialize();
        }
        /// <summary>
        /// 描画データ再生処理のデータを初期化します。
        /// <para>描画データなどは削除されないので、注意が必要です。</para>
        /// </summary>
        public void DrawDataInitialize()
        {
            // A fresh, empty collection means the next preview removal finds nothing to remove, so
            // strokes drawn before the reset cannot be taken off the target.
            lastStrokes = new StrokeCollection();
            // A fresh point list makes the next freehand entry start a new Stroke instead of
            // extending the old one.
            lastStylusPoints = new StylusPointCollection();
            // The code treats a default ExPenMoveData as "none": no previous cursor, no previous
            // entry, no preview and no open scope. So after this reset the first entry of the next
            // batch is never skipped as a repeat.
            pmdPenPrev = new ExPenMoveData();
            pmdActPrev = new ExPenMoveData();
            pmdProvPrev = new ExPenMoveData();
            pmdScope = new ExPenMoveData();
            pmdFreeList = new List<ExPenMoveData>();
        }
        /// <summary>
        /// 再生先の座標とのギャップを埋めるため、DPIを補正します。
        /// </summary>
        /// <param name="img">
        /// DPIの補正を行いたいBitmapSource。
        /// </param>
        /// <returns>
        /// DPIを補正したBitmapSource。
        /// </returns>
        private BitmapSource ImageAdjustDPI(BitmapSource img)
        {
            // Copies the pixels into a byte buffer and rebuilds the image with the same size and
            // format and no palette. Only the DPI changes, to DPI_DEFAULT.
            int width = img.PixelWidth;
            int height = img.PixelHeight;
            int stride = width * img.Format.BitsPerPixel;
            var pixels = new byte[stride * height];
            img.CopyPixels(pixels, stride, 0);
            // At 96 DPI one pixel equals one device-independent unit, so the result measures
            // PixelWidth by PixelHeight units when placed on a canvas.
            return BitmapSource.Create(width, height, DPI_DEFAULT, DPI_DEFAULT, img.Format, null, pixels, stride);
        }
        /// <summary>
        /// インクの描画を再生します。
        /// </summary>
        /// <param name="drawstrokes">
        /// 描画先のStrokeCollection。
        /// </param>
        /// <param name="currect">
        /// ぺんカーソル表示先のRectangle。
        /// </param>
        public void Drawing(StrokeCollection drawstrokes, Rectangle currect)
        {
            // The range {0, PmdCount-1} replays entries 0 to PmdCount-2 and uses the last entry
            // only as look-ahead for gap filling. With one entry the range is {0,0}, and with none
            // it is {0,-1}. DrawingRange returns without drawing in both cases.
            int[] range = { 0, PmdCount - 1 };
            DrawingRange(drawstrokes, currect, range);
        }
        /// <summary>
        /// インクの描画を再生します。
        /// </summary>
        /// <param name="drawstrokes">
        /// 描画先のStrokeCollection。
        /// </param>
        /// <param name="curbrush">
        /// ぺんカーソル表示先のImageBrush。
        /// </param>
        public void Drawing(StrokeCollection drawstrokes, ImageBrush curbrush)
        {
            // Same range as the Rectangle overload; only the cursor target differs.
            int[] range = { 0, PmdCount - 1 };
            DrawingRange(drawstrokes, curbrush, range);
        }
        /// <summary>
        /// ms単位でインクの描画を再生します。
        /// </summary>
        /// <param name="drawstrokes">
        /// 描画先のStrokeCollection。
        /// </param>
        /// <param name="currect">
        /// ぺんカーソル表示先のRectangle。
        /// </param>
        /// <param name="millis">
        /// 描画再生時間。
        /// </param>
        /// <param name="isprogress">
        /// 再生が進行中かの判定。
        /// </param>
        public void DrawingRangeMilli(StrokeCollection drawstrokes, Rectangle currect, int[] millis, bool isprogress = true)
        {
            // Each entry covers 10 ms, so milliseconds become indexes by integer division: millis
            // {1234, 2507} gives range {123, 250}. Either index past the end is clamped to
            // PmdCount-1, so with PmdCount 200 the range becomes {123, 199}.
            int[] range = new int[] { millis[0] / 10, millis[1] / 10 };
            // Clamping can make both ends equal, for example when both are past the end.
            // DrawingRange then draws nothing.
            if (!(range[0] < PmdCount))
                range[0] = PmdCount - 1;
            if (!(range[1] < PmdCount))
                range[1] = PmdCount - 1;
            DrawingRange(drawstrokes, currect, range, isprogress);
        }
        /// <summary>
        /// ms単位でインクの描画を再生します。
        /// </summary>
        /// <param name="drawstrokes">
        /// 描画先のStrokeCollection。
        /// </param>
        /// <param name="curbrush">
        /// ぺんカーソル表示先のImageBrush。
        /// </param>
        /// <param name="millis">
        /// 描画再生時間。
        /// </param>
        /// <param name="isprogress">
        /// 再生が進行中かの判定。
        /// </param>
        public void DrawingRangeMilli(StrokeCollection drawstrokes, ImageBrush curbrush, int[] millis, bool isprogress = true)
        {
            // Same conversion and clamping as the Rectangle overload above.
            int[] range = new int[] { millis[0] / 10, millis[1] / 10 };
            if (!(range[0] < PmdCount))
                range[0] = PmdCount - 1;
            if (!(range[1] < PmdCount))
                range[1] = PmdCount - 1;
            DrawingRange(drawstrokes, curbrush, range, isprogress);
        }
        /// <summary>
        /// インクの描画を再生します。
        /// </summary>
        /// <param name="drawstrokes">
        /// 描画先のStrokeCollection。
        /// </param>
        /// <param name="currect">
        /// ぺんカーソル表示先のRectangle。
        /// </param>
        /// <param name="range">
        /// 描画再生範囲。
        /// </param>
        /// <param name="isprogress">
        /// 再生が進行中かの判定。
        /// </param>
        public void DrawingRange(StrokeCollection drawstrokes, Rectangle currect, int[] range, bool isprogress = true)
        {
            // 範囲不適合
            if (range[0] >= PmdCount || range[1] >= PmdCount || range[0] == range[1])
                return;
            // 逆の場合は初めからコマ送りを再開。
            if (range[0] > range[1])
            {
                // A backward range replays from scratch. The state trackers are reset, the cursor
                // is made transparent and unpinned from the canvas, and all ink is cleared. Then
                // entries 0 to range[1] are drawn again.
                DrawDataInitialize();
                currect.Fill = new SolidColorBrush(Colors.Transparent);
                currect.ClearValue(Canvas.LeftProperty);
                currect.ClearValue(Canvas.TopProperty);
                drawstrokes.Clear();
                // range is the caller's array, so the caller sees range[0] set to 0 after a
                // restart.
                range[0] = 0;
                // A restart always ends with a preview of any shape still open, whatever the
                // caller passed.
                isprogress = true;
            }

            // Takes entries range[0] up to but not including range[1]: {10, 15} replays entries 10
            // to 14. Entry range[1] is converted only as look-ahead, so a following call that
            // starts at 15 draws it.
            PenMoveData[] drawData = DrawPmd.Skip(range[0]).Take(range[1] - range[0]).ToArray();
            PenMoveData nextData = DrawPmd[range[1]];
            // Empty only after a restart with range[1] of 0, as in {5, 0}. The ink is cleared and
            // nothing is replayed.
            if (drawData.Length != 0)
                DrawStrokeReproducer(drawstrokes, currect, drawData, nextData, isprogress);
        }
        /// <summary>
        /// インクの描画を再生します。
        /// </summary>
        /// <param name="drawstrokes">
        /// 描画先のStrokeCollection。
        /// </param>
        /// <param name="curbrush">
        /// ぺんカーソル表示先のImageBrush。
        /// </param>
        /// <param name="range">
        /// 描画再生範囲。
        /// </param>
        /// <param name="isprogress">
        /// 再生が進行中かの判定。
        /// </param>
        public void DrawingRange(StrokeCollection drawstrokes, ImageBrush curbrush, int[] range, bool isprogress = true)
        {
            // 範囲不適合
            if (range[0] >= PmdCount || range[1] >= PmdCount || range[0] == range[1])
                return;
            // 逆の場合は初めからコマ送りを再開。
            if (range[0] > range[1])
            {
                // Same restart as the Rectangle overload, except that clearing the brush image is
                // what hides the cursor.
                DrawDataInitialize();
                curbrush.ImageSource = null;
                drawstrokes.Clear();
                range[0] = 0;
                isprogress = true;
            }

            // Same half-open slice and look-ahead as the Rectangle overload.
            PenMoveData[] drawData = DrawPmd.Skip(range[0]).Take(range[1] - range[0]).ToArray();
            PenMoveData nextData = DrawPmd[range[1]];
            if (drawData.Length != 0)
                DrawStrokeReproducer(drawstrokes, curbrush, drawData, nextData, isprogress);
        }
        /// <summary>
        /// インク描画を再生する内部処理です。
        /// </summary>
        /// <param name="drawstrokes">
        /// 描画先のStrokeCollection。
        /// </param>
        /// <param name="currect">
        /// カーソル表示先のRectangle。
        /// </param>
        /// <param name="drawData">
        /// 描画再生範囲。
        /// </param>
        /// <param name="nextData">
        /// 次描画予定のコマンド。
        /// </param>
        /// <param name="isprogress">
        /// 再生中であるか。
        /// </param>
        private void DrawStrokeReproducer(StrokeCollection drawstrokes, Rectangle currect, PenMoveData[] drawData, PenMoveData nextData, bool isprogress)
        {
            // lastPmd starts at the last entry processed by the previous batch. A command code
            // missing from pmdConverter at the start of this batch therefore repeats that entry
            // instead of becoming empty.
            ExPenMoveData lastPmd = pmdActPrev;
            // ToList runs the conversion in order, so each unknown code takes the nearest earlier
            // known entry. exNext is converted last and continues the same chain.
            List<ExPenMoveData> exDrawData = drawData.Select(data => PMDConverter(data, ref lastPmd)).ToList();
            ExPenMoveData exNext = PMDConverter(nextData, ref lastPmd);
            // exDrawData is not empty here, because both DrawingRange overloads skip an empty
            // slice.
            var exPen = exDrawData[exDrawData.Count - 1];
            Location = exPen.GetWinPoint();
            // A null Rectangle skips the cursor, but the ink is still replayed.
            if (currect != null)
                DrawingCursor(currect, exDrawData[exDrawData.Count - 1]);
            bool isscope;
            // isscope reports whether at least one shape scope was closed during this batch.
            DrawingActLines(drawstrokes, exDrawData, exNext, out isscope);
            // DrawingActLines has already released each committed shape from lastStrokes.
            // Resetting pmdProvPrev makes the next preview draw even if it lands on the same
            // entry.
            if (isscope)
            {
                pmdProvPrev = new ExPenMoveData();
            }
            // The preview runs only when isprogress is set and a shape scope is still open after
            // the batch. It stretches the shape from the scope start to the batch's last entry.
            if (isprogress && !pmdScope.Equals(new ExPenMoveData()))
                DrawingProvLines(drawstrokes, exDrawData[exDrawData.Count - 1]);
        }
        /// <summary>
        /// インク描画を再生する内部処理です。
        /// </summary>
        /// <param name="drawstrokes">
        /// 描画先のStrokeCollection。
        /// </param>
        /// <param name="curbrush">
        /// カーソル表示先のImageBrush。
        /// </param>
        /// <param name="drawData">
        /// 描画再生範囲。
        /// </param>
        /// <param name="nextData">
        /// 次描画予定のコマンド。
        /// </param>
        /// <param name="isprogress">
        /// 再生中であるか。
        /// </param>
        private void DrawStrokeReproducer(StrokeCollection drawstrokes, ImageBrush curbrush, PenMoveData[] drawData, PenMoveData nextData, bool isprogress)
        {
            // Same steps as the Rectangle overload, with the cursor drawn into an ImageBrush
            // instead.
            ExPenMoveData lastPmd = pmdActPrev;
            List<ExPenMoveData> exDrawData = drawData.Select(data => PMDConverter(data, ref lastPmd)).ToList();
            ExPenMoveData exNext = PMDConverter(nextData, ref lastPmd);
            var exPen = exDrawData[exDrawData.Count - 1];
            Location = exPen.GetWinPoint();
            if (curbrush != null)
                DrawingCursor(curbrush, exDrawData[exDrawData.Count - 1]);
            bool isscope;
            DrawingActLines(drawstrokes, exDrawData, exNext, out isscope);
            // Same reset as in the Rectangle overload, so the equality check in DrawingProvLines
            // does not skip the next preview.
            if (isscope)
            {
                pmdProvPrev = new ExPenMoveData();
            }
            if (isprogress && !pmdScope.Equals(new ExPenMoveData()))
                DrawingProvLines(drawstrokes, exDrawData[exDrawData.Count - 1]);
        }
        /// <summary>
        /// PenMoveDataの機能拡張データに変換します。
        /// </summary>
        /// <param name="pmd">
        /// 機能拡張データに変換するPenMoveData。
        /// </param>
        /// <param name="lastexpmd">
        /// Act描画の判定に使用する変数。
        /// </param>
        /// <returns>
        /// 機能拡張されたPenMoveData。
        /// </returns>
        private ExPenMoveData PMDConverter(PenMoveData pmd, ref ExPenMoveData lastexpmd)
        {
            // A known code yields a new entry with the same X and Y and the mapped command, and it
            // also becomes lastexpmd. Several codes share one mapped value, so they replay the
            // same way. An unknown code returns lastexpmd itself, a copy of the previous entry, so
            // DrawingActLines skips it as a repeat of pmdActPrev.
            if (pmdConverter.ContainsKey(pmd.Command))
                return lastexpmd = new ExPenMoveData(pmd.X, pmd.Y, pmdConverter[pmd.Command]);
            return lastexpmd;
        }
        /// <summary>
        /// 描画ペンカーソルを再生するメソッドの内部処理です。
        /// </summary>
        /// <param name="currect">
        /// 描画先のRectangle。
        /// </param>
        /// <param name="exdraw">
        /// カーソルの再生内容。
        /// </param>
        /// <returns>
        /// 処理が成功した場合はTrue、失敗した場合はFalseを返します。
        /// </returns>
        protected internal bool DrawingCursor(Rectangle currect, ExPenMoveData exdraw)
        {
            // カーソル情報が変わらなければ何もしない
            if (pmdPenPrev.Equals(exdraw))
                return false;
            // ペンカーソルの形を変更
            Int32Rect rc = GetClipRect(exdraw.Command);
            // An empty clip means the command has no cursor image. The current image is then kept
            // and only the position is updated.
            if (!rc.IsEmpty)
            {
                Int32Rect rcprev = GetClipRect(pmdPenPrev.Command);
                // The image is rebuilt only when none is set yet or the clip differs from the
                // previous cursor's clip, for example after a color change moves it to another
                // row. A move alone keeps the same brush.
                if (currect.Fill == null || !rcprev.Equals(rc))
                {
                    CroppedBitmap cb = new CroppedBitmap(cursorsBitmap, rc);
                    // The Rectangle takes the size of the cropped region: 32 by 32 for pen types,
                    // and for example 62 by 36 for PI_ERASER_M.
                    currect.Width = cb.Width;
                    currect.Height = cb.Height;
                    currect.Fill = new ImageBrush(cb);
                }
            }
            Point loc = exdraw.GetWinPoint();
            Point locprev = pmdPenPrev.GetWinPoint();
            // The cursor's top-left corner is placed at the entry's window point. Canvas.Left and
            // Top are written only when that point changes.
            if (!loc.Equals(locprev))
            {
                currect.SetValue(Canvas.LeftProperty, loc.X);
                currect.SetValue(Canvas.TopProperty, loc.Y);
            }
            // pmdPenPrev is shared by both DrawingCursor overloads and is reset by
            // DrawDataInitialize. After a reset the next entry is compared against an empty one.
            pmdPenPrev = exdraw;
            return true;
        }
        /// <summary>
        /// 描画ペンカーソルを再生するメソッドの内部処理です。
        /// </summary>
        /// <param name="curbrush">
        /// 描画先のImageBrush。
        /// </param>
        /// <param name="exdraw">
        /// カーソルの再生内容。
        /// </param>
        /// <returns>
        /// 処理が成功した場合はTrue、失敗した場合はFalseを返します。
        /// </returns>
        protected internal bool DrawingCursor(ImageBrush curbrush, ExPenMoveData exdraw)
        {
            // カーソル情報が変わらなければ何もしない
            if (pmdPenPrev.Equals(exdraw))
                return false;
            // ペンカーソルの形を変更
            Int32Rect rc = GetClipRect(exdraw.Command);
            if (!rc.IsEmpty)
            {
                Int32Rect rcprev = GetClipRect(pmdPenPrev.Command);
                // Only the image changes here. This overload sets no position; Location carries
                // the pen position instead.
                if (curbrush.ImageSource == null || !rcprev.Equals(rc))
                    curbrush.ImageSource = new CroppedBitmap(cursorsBitmap, rc);
            }
            pmdPenPrev = exdraw;
            return true;
        }
        /// <summary>
        /// 時刻単位で処理される線描画を再生するメソッドの内部処理です。
        /// </summary>
        /// <param name="drawstrokes">
        /// 描画先のStrokeCollection。
        /// </param>
        /// <param name="exdraws">
        /// 線の再生内容。
        /// </param>
        /// <param name="exnext">
        /// 次の再生内容。
        /// </param>
        /// <param name="isscope">
        /// 再生内容にスコープ領域が存在するか。
        /// </param>
        /// <returns>
        /// 処理が成功した場合はTrue、失敗した場合はFalseを返します。
        /// </returns>
        protected internal bool DrawingActLines(StrokeCollection drawstrokes, List<ExPenMoveData> exdraws, ExPenMoveData exnext, out bool isscope)
        {
            // isDraw becomes true only for an erase or a committed shape. Freehand points and
            // newly opened scopes leave it false.
            bool isDraw = false;    // 描画成功判定
            isscope = false;        // スコープ存在判定
            // pmdActPrev is updated at the end of each pass, so inside the loop it holds the entry
            // before pmd. For the first entry of a batch it is the last entry of the previous
            // batch.
            for (int i = 0; i < exdraws.Count; i++)
            {
                // Any entry that is not a freehand point ends the stroke in progress by swapping
                // in a fresh lastStylusPoints. The stroke already added to drawstrokes keeps its
                // points, and the next freehand point starts a new Stroke.
                ExPenMoveData pmd = exdraws[i];
                // 描画データを一時保存した状態で描画が切り替わった場合、一時データを消去
                if ((pmd.Command & 0xFF) != 2 && lastStylusPoints.Count > 0)
                    lastStylusPoints = new StylusPointCollection();
                // CommandをPropertyのみに分岐
                switch (pmd.Command & 0xFF)
                {
                    // 消しゴムの場合、消去を行う
                    case 1:
                        // A repeat of the previous entry is not erased again. Otherwise the eraser
                        // rectangle at this entry's position removes ink.
                        if (!(pmdActPrev).Equals(pmd))
                        {
                            DrawingErase(drawstrokes, pmd);
                            isDraw = true;
                        }
                        break;
                    // 線描画の場合、一時描画データへの追加を行う
                    case 2:
                        // A repeat of the previous entry adds no point. This keeps duplicated
                        // unknown-code entries from stacking points.
                        if (!(pmdActPrev).Equals(pmd))
                        {
                            // 1つ前のPenが線描画で、一定以上離れていた場合、フィルを行う
                            if ((pmdActPrev.Command & 0xFF) == 2 &&
                                (Math.Abs(pmdActPrev.X - pmd.X) > PX_FILLGAP || Math.Abs(pmdActPrev.Y - pmd.Y) > PX_FILLGAP))
                            {
                                // Gap filling starts when the previous entry was also a freehand
                                // point and either axis moved more than PX_FILLGAP (40). From
                                // (100,100) to (150,110), dx is 50, so a spline through the
                                // previous, current and next points is used. The next point comes
                                // from this batch, or from the look-ahead exnext at its end.
                                ExPenMoveData next = (i + 1 < exdraws.Count) ? exdraws[i + 1] : exnext;
                                DrawingFree(drawstrokes, pmd, pmdActPrev, next);
                            }
                            else
                                DrawingFree(drawstrokes, pmd);
                        }
                        break;
                    // スコープ領域を保持する図形のコマンド時
                    case 3:
                    case 4:
                    case 5:
                    case 6:
                    case 7:
                    case 8:
                    case 10:
                        // Only the first shape entry opens a scope. Later entries keep the
                        // original start, so pmdScope holds the point where the shape began and
                        // the command that sets its color and width.
                        if ((pmdScope.Command & 0xFF) == 0)
                            pmdScope = pmd;
                        break;
                    // 描画終了後などページをクリアする場合
                    case 0xFF:
                        // Clearing removes all ink on the target, committed shapes included. The
                        // replay trackers, such as an open scope, are kept.
                        drawstrokes.Clear();
                        break;
                    // Kind 9 does nothing by itself. It matters only as the entry that closes a
                    // circle scope in the check below.
                    case 9:
                        break;
                }
                // 最後に判定して、スコープ領域に存在する場合の処理
                if ((pmdScope.Command & 0xFF) != 0 &&
                    !((pmd.Command & 0xFF) == (pmdScope.Command & 0xFF)))
                {
                    // 一時的なスコープ設定をしている場合は、スコープを解除する
                    if (lastStrokes.Count > 0)
                    {
                        // The preview drawn from the scope start is taken off before the final
                        // shape is drawn, so the target does not end up with both.
                        drawstrokes.Remove(lastStrokes);
                        lastStrokes.Clear();
                    }
                    // The shape ends at pmdActPrev, the last entry before the one that changed
                    // kind. With entries 3,3,3,2 and the scope opened by the first 3, a straight
                    // line runs from the first to the third entry when the 2 arrives. The 2 has
                    // already added its freehand point by then.
                    switch (pmdScope.Command & 0xFF)
                    {
                        case 3:
                            DrawingStraight(drawstrokes, pmdScope, pmdActPrev);
                            isDraw = true;
                            break;
                        case 4:
                            DrawingHighlight(drawstrokes, pmdScope, pmdActPrev);
                            isDraw = true;
                            break;
                        case 5:
                            DrawingDotted(drawstrokes, pmdScope, pmdActPrev);
                            isDraw = true;
                            break;
                        case 6:
                            DrawingWavy(drawstrokes, pmdScope, pmdActPrev);
                            isDraw = true;
                            break;
                        case 7:
                            DrawingDouble(drawstrokes, pmdScope, pmdActPrev);
                            isDraw = true;
                            break;
                        case 8:
                            DrawingRectangle(drawstrokes, pmdScope, pmdActPrev);
                            isDraw = true;
                            break;
                        case 10:
                            // A circle is drawn only when the closing entry's kind is 9, and it
                            // ends at that entry rather than at pmdActPrev. Any other kind closes
                            // the circle scope without drawing it.
                            if ((pmd.Command & 0xFF) == 9)
                            {
                                DrawingCircle(drawstrokes, pmdScope, pmd);
                                isDraw = true;
                            }
                            break;
                    }
                    // スコープの初期化
                    pmdScope = new ExPenMoveData();
                    // The committed shape stays in drawstrokes but leaves lastStrokes, so a later
                    // shape closed in the same batch does not remove it as a preview.
                    lastStrokes.Clear();
                    isscope = true;
                }
                // 最後に、Actを保存して終了
                pmdActPrev = pmd;
            }
            // Reports only whether an erase or a shape commit happened; DrawStrokeReproducer
            // ignores it.
            return isDraw;
        }
        /// <summary>
        /// 時刻単位で処理される線描画を再生するメソッドの内部処理です。
        /// </summary>
        /// <param name="drawstrokes">
        /// 描画先のStrokeCollection。
        /// </param>
        /// <param name="exdraw">
        /// 再生内容。
        /// </param>
        /// <returns>
        /// 処理が成功した場合はTrue、失敗した場合はFalseを返します。
        /// </returns>
        protected internal bool DrawingProvLines(StrokeCollection drawstrokes, ExPenMoveData exdraw)
        {
            // 前回と同じ内容であれば何もしない
            if (pmdProvPrev.Equals(exdraw))
                return false;
            // 以前のStrokeを削除する(Revisionがエラーを起こすため)
            if (lastStrokes.Count > 0)
            {
                drawstrokes.Remove(lastStrokes);
                lastStrokes.Clear();
            }
            // 描画を開始する
            bool isDraw = false;
            // The preview dispatches on the kind of exdraw, the batch's last entry, and stretches
            // from pmdScope to it. A kind-10 entry draws its circle here without waiting for a
            // kind 9. Any other kind draws nothing, but the old preview has still been removed.
            switch (exdraw.Command & 0xFF)
            {
                case 3:
                    DrawingStraight(drawstrokes, pmdScope, exdraw);
                    isDraw = true;
                    break;
                case 4:
                    DrawingHighlight(drawstrokes, pmdScope, exdraw);
                    isDraw = true;
                    break;
                case 5:
                    DrawingDotted(drawstrokes, pmdScope, exdraw);
                    isDraw = true;
                    break;
                case 6:
                    DrawingWavy(drawstrokes, pmdScope, exdraw);
                    isDraw = true;
                    break;
                case 7:
                    DrawingDouble(drawstrokes, pmdScope, exdraw);
                    isDraw = true;
                    break;
                case 8:
                    DrawingRectangle(drawstrokes, pmdScope, exdraw);
                    isDraw = true;
                    break;
                case 10:
                    DrawingCircle(drawstrokes, pmdScope, exdraw);
                    isDraw = true;
                    break;
            }
            // Stored even when nothing was drawn, so the same last entry in the next batch is
            // skipped at once.
            pmdProvPrev = exdraw;
            return isDraw;
        }
        /// <summary>
        /// 描画ペンカーソルのCripをコマンド情報から求めるメソッドの内部処理です。
        /// </summary>
        /// <param name="command">
        /// インク描画コマンド。
        /// </param>
        /// <returns>
        /// Bitmapの座標。
        /// </returns>
        private Int32Rect GetClipRect(UInt32 command)
        {
            // A command whose PI_MASK bits match none of the cases returns Int32Rect.Empty.
            // DrawingCursor reads that as "keep the current image".
            Int32Rect rc = Int32Rect.Empty;
            switch (command & PI_MASK)
            {
                // Pen-like types share a grid of 32 by 32 cells in cursorsBitmap. The column comes
                // from the type and the row from the color, so PI_CHALK with PC_BLUE gives (64,
                // 32, 32, 32).
                case PI_CURSOR:
                    rc = new Int32Rect(32, GetCripPoint(command), 32, 32);
                    break;
                case PI_MAGIC:
                    rc = new Int32Rect(0, GetCripPoint(command), 32, 32);
                    break;
                case PI_RINGMAGIC:
                    rc = new Int32Rect(96, GetCripPoint(command), 32, 32);
                    break;
                case PI_CHALK:
                    rc = new Int32Rect(64, GetCripPoint(command), 32, 32);
                    break;
                case PI_RINGCHALK:
                    rc = new Int32Rect(128, GetCripPoint(command), 32, 32);
                    break;
                case PI_RULER:
                    rc = new Int32Rect(160, GetCripPoint(command), 32, 32);
                    break;
                // Each eraser has a single image in the strip that starts at y 224, so its color
                // bits are ignored.
                case PI_ERASER_M:
                    rc = new Int32Rect(0, 224, 62, 36);
                    break;
                case PI_ERASER_S:
                    rc = new Int32Rect(124, 224, 31, 19);
                    break;
                case PI_RAFEL_M:
                    rc = new Int32Rect(62, 224, 62, 38);
                    break;
                case PI_RAFEL_S:
                    rc = new Int32Rect(155, 224, 31, 19);
                    break;
                case PI_MINIERASER_L:
                    rc = new Int32Rect(124, 243, 16, 16);
                    break;
                case PI_MINIERASER_M:
                    rc = new Int32Rect(140, 243, 8, 8);
                    break;
                case PI_MINIERASER_S:
                    rc = new Int32Rect(148, 243, 4, 4);
                    break;
            }
            return rc;
        }
        /// <summary>
        /// 描画ペンカーソルのCripをコマンド情報から求めるメソッドの内部処理です。
        /// </summary>
        /// <param name="command">
        /// インク描画コマンド。
        /// </param>
        /// <returns>
        /// Bitmapの座標。
        /// </returns>
        private int GetCripPoint(UInt32 command)
        {
            int rc = -1;
            // Rows are 32 pixels apart, from red at 0 to pink at 192. A color that matches no case
            // uses the black row at 64, the same fallback that GetBrusheColor uses.
            switch (command & PC_MASK)
            {
                case PC_BLACK:
                    rc = 64;
                    break;
                case PC_RED:
                    rc = 0;
                    break;
                case PC_BLUE:
                    rc = 32;
                    break;
                case PC_GREEN:
                    rc = 96;
                    break;
                case PC_WHITE:
                    rc = 160;
                    break;
                case PC_YELLOW:
                    rc = 128;
                    break;
                case PC_PINK:
                    rc = 192;
                    break;
                default:
                    rc = 64;
                    break;
            }
            return rc;
        }
        /// <summary>
        /// 熱消しゴムのサイズを取得するメソッドの内部処理です。
        /// </summary>
        /// <param name="type">
        /// 熱消しゴムタイプ。
        /// </param>
        /// <returns>
        /// 熱消しゴムのサイズ。
        /// </returns>
        private Size GetEraserSize(UInt32 type)
        {
            Size rcs;
            // Only eraser types have a size here; every pen type falls to the default.
            switch (type & PI_MASK)
            {
                case PI_ERASER_M:
                    rcs = new Size(62, 38);
                    break;
                case PI_ERASER_S:
                    rcs = new Size(31, 19);
                    break;
                case PI_RAFEL_M:
                    rcs = new Size(62, 38);
                    break;
                case PI_RAFEL_S:
                    rcs = new Size(31, 19);
                    break;
                case PI_MINIERASER_L:
                    rcs = new Size(16, 16);
                    break;
                case PI_MINIERASER_M:
                    rcs = new Size(8, 8);
                    break;
                case PI_MINIERASER_S:
                    rcs = new Size(4, 4);
                    break;
                default:
                    // Size.Empty makes the Rect built in DrawingErase empty as well.
                    rcs = Size.Empty;
                    break;
            }
            return rcs;
        }
        /// <summary>
        /// 描画線の色を取得するメソッドの内部処理です。
        /// </summary>
        /// <param name="type">
        /// 線描画タイプ。
        /// </param>
        /// <returns>
        /// 線描画の色。
        /// </returns>
        private Color GetBrusheColor(UInt32 type)
        {
            Color col;
            // Reads the same PC_MASK bits as GetCripPoint, so the cursor row and the ink color
            // come from the same field of the command.
            switch (type & PC_MASK)
            {
                case PC_BLACK:
                    col = Colors.Black;
                    break;
                case PC_RED:
                    col = Colors.Red;
                    break;
                case PC_BLUE:
                    col = Colors.Blue;
                    break;
                case PC_GREEN:
                    col = Colors.Green;
                    break;
                case PC_WHITE:
                    col = Colors.White;
                    break;
                case PC_YELLOW:
                    col = Colors.Yellow;
                    break;
                case PC_PINK:
                    // Pink is built from explicit, fully opaque ARGB values.
                    col = Color.FromArgb(255, 255, 29, 255);
                    break;
                default:
                    col = Colors.Black;
                    break;
            }
            return col;
        }
        /// <summary>
        /// 描画線の太さを取得するメソッドの内部処理です。
        /// </summary>
        /// <param name="type">
        /// 線描画タイプ。
        /// </param>
        /// <returns>
        /// 線描画の太さ。
        /// </returns>
        private int GetPenThickness(UInt32 type)
        {
            int size;
            // Widths are in device-independent units: small 2, normal 4, large 8. Unmatched size
            // bits fall back to 4. Highlight and circle drawing scale this value further.
            switch (type & PS_MASK)
            {
                case PS_SMALL:
                    size = 2;
                    break;
                case PS_NORMAL:
                    size = 4;
                    break;
                case PS_LARGE:
                    size = 8;
                    break;
                default:
                    size = 4;
                    break;
            }
            return size;
        }
        /// <summary>
        /// 熱消しゴム再生の内部処理です。
        /// </summary>
        /// <param name="strokes">
        /// 描画先のStrokeCollection。
        /// </param>
        /// <param name="expmd">
        /// 熱消しゴムの再生コマンド。
        /// </param>
        private void DrawingErase(StrokeCollection strokes, ExPenMoveData expmd)
        {
            // The rectangle's top-left corner is the entry's window point, where the Rectangle
            // overload of DrawingCursor also places the eraser image. StrokeCollection.Erase
            // removes the ink inside it and splits strokes that cross its border.
            Rect rc = new Rect(expmd.GetWinPoint(), GetEraserSize(expmd.Command));
            strokes.Erase(rc);
        }
        /// <summary>
        /// 線描画の内部処理です。
        /// </summary>
        /// <param name="strokes">
        /// 描画先のStrokeCollection。
        /// </param>
        /// <param name="expmd">
        /// 線描画先の再生コマンド。
        /// </param>
        private void DrawingFree(StrokeCollection strokes, ExPenMoveData expmd)
        {
            Point loc = expmd.GetWinPoint();
            // The first point of a stroke fixes its color and width from this entry's command.
            // Later points only append, so a color change takes effect only after a non-freehand
            // entry restarts lastStylusPoints.
            if (lastStylusPoints.Count == 0)
            {
                DrawingAttributes atte = new DrawingAttributes();
                atte.IgnorePressure = true;
                atte.StylusTip = StylusTip.Ellipse;
                atte.Color = GetBrusheColor(expmd.Command);
                atte.Width = GetPenThickness(expmd.Command);
                atte.Height = atte.Width;
                lastStylusPoints.Add(new StylusPoint(loc.X, loc.Y));
                // The Stroke is built on lastStylusPoints and added at once, so it is visible from
                // its first point. Later points are appended to that same collection.
                strokes.Add(new Stroke(lastStylusPoints, atte));
            }
            else if (lastStylusPoints.Count > 0)
                lastStylusPoints.Add(new StylusPoint(loc.X, loc.Y));
        }
        /// <summary>
        /// 線描画の内部処理(フィル描画)です。
        /// <para>1つ前の線描画と離れている場合のみに使用されます。</para>
        /// </summary>
        /// <param name="strokes">
        /// 線描画先のStrokeCollection。
        /// </param>
        /// <param name="expmd">
        /// 線描画先の再生コマンド。
        /// </param>
        /// <param name="prev">
        /// １つ前の再生コマンド。
        /// </param>
        /// <param name="next">
        /// 次の再生コマンド。
        /// </param>
        private void DrawingFree(StrokeCollection strokes, ExPenMoveData expmd, ExPenMoveData prev, ExPenMoveData next)
        {
            // 通常Fill
            PointCollection points = new PointCollection();
            // Previous, current and next points go through CardinalSpline.ConvertCardinalSpline
            // with tension 0.5. Items 1 to 3 of the result are appended to the stroke in progress
            // in place of the bare current point.
            points.Add(prev.GetWinPoint());
            points.Add(expmd.GetWinPoint());
            points.Add(next.GetWinPoint());
            points = CardinalSpline.ConvertCardinalSpline(points, 0.5, false);
            lastStylusPoints.Add(new StylusPoint(points[1].X, points[1].Y));
            lastStylusPoints.Add(new StylusPoint(points[2].X, points[2].Y));
            lastStylusPoints.Add(new StylusPoint(points[3].X, points[3].Y));
        }
        /// <summary>
        /// 直線描画の内部処理です。
        /// </summary>
        /// <param name="strokes">
        /// 描画先のStrokeCollection。
        /// </param>
        /// <param name="stexpmd">
        /// 開始地点の再生コマンド。
        /// </param>
        /// <param name="edexpmd">
        /// 終了地点の再生コマンド。
        /// </param>
        private void DrawingStraight(StrokeCollection strokes, ExPenMoveData stexpmd, ExPenMoveData edexpmd)
        {
            // CommandからSizePtを識別
            StylusPointCollection points = new StylusPointCollection();
            // The attributes come from the start entry, so the color and width chosen when the
            // shape began still apply if the end entry's command differs. The other shape methods
            // below follow the same rule.
            DrawingAttributes atte = new DrawingAttributes();
            atte.IgnorePressure = true;
            atte.StylusTip = StylusTip.Ellipse;
            atte.Color = GetBrusheColor(stexpmd.Command);
            atte.Width = GetPenThickness(stexpmd.Command);
            atte.Height = atte.Width;
            Point stlog = stexpmd.GetWinPoint();
            Point edlog = edexpmd.GetWinPoint();
            points.Add(new StylusPoint(stlog.X, stlog.Y));
            points.Add(new StylusPoint(edlog.X, edlog.Y));
            // The new stroke goes into lastStrokes and then into the target, so a later preview or
            // commit can remove the shape as one group.
            lastStrokes.Add(new Stroke(points, atte));
            if (lastStrokes.Count > 0)
                strokes.Add(lastStrokes);
        }
        /// <summary>
        /// 蛍光線描画の内部処理です。
        /// </summary>
        /// <param name="strokes">
        /// 描画先のStrokeCollection。
        /// </param>
        /// <param name="stexpmd">
        /// 開始地点の再生コマンド。
        /// </param>
        /// <param name="edexpmd">
        /// 終了地点の再生コマンド。
        /// </param>
        private void DrawingHighlight(StrokeCollection strokes, ExPenMoveData stexpmd, ExPenMoveData edexpmd)
        {
            // CommandからSizePtを識別
            StylusPointCollection points = new StylusPointCollection();
            DrawingAttributes atte = new DrawingAttributes();
            atte.IgnorePressure = true;
            // The tip is a rectangle six times the pen width, with alpha 0x50 (80 of 255), giving
            // a broad see-through band. A normal pen (4) makes it 24 by 24.
            atte.StylusTip = StylusTip.Rectangle;
            Color col = GetBrusheColor(stexpmd.Command);
            atte.Color = Color.FromArgb(0x50, col.R, col.G, col.B);
            atte.Width = GetPenThickness(stexpmd.Command) * 6;
            atte.Height = atte.Width;
            Point stlog = stexpmd.GetWinPoint();
            Point edlog = edexpmd.GetWinPoint();
            points.Add(new StylusPoint(stlog.X, stlog.Y));
            points.Add(new StylusPoint(edlog.X, edlog.Y));
            // The tip is turned to the line's angle only when both coordinates differ. From (0,0)
            // to (100,100) Atan2 gives 45 degrees. Horizontal and vertical lines keep the square
            // tip unturned.
            if (stlog.X != edlog.X && stlog.Y != edlog.Y)
            {
                double rdeg = Math.Atan2(edlog.Y - stlog.Y, edlog.X - stlog.X) * 180 / Math.PI;
                Matrix mmat = Matrix.Identity;
                mmat.Rotate(rdeg);
                atte.StylusTipTransform = mmat;
            }
            lastStrokes.Add(new Stroke(points, atte));
            if (lastStrokes.Count > 0)
                strokes.Add(lastStrokes);
        }
        /// <summary>
        /// 点火線描画の内部処理です。
        /// </summary>
        /// <param name="strokes">
        /// 描画先のStrokeCollection。
        /// </param>
        /// <param name="stexpmd">
        /// 開始地点の再生コマンド。
        /// </param>
        /// <param name="edexpmd">
        /// 終了地点の再生コマンド。
        /// </param>
        private void DrawingDotted(StrokeCollection strokes, ExPenMoveData stexpmd, ExPenMoveData edexpmd)
        {
            // CommandからSizePtを識別
            StylusPointCollection points = new StylusPointCollection();
            DrawingAttributes atte = new DrawingAttributes();
            atte.IgnorePressure = true;
            atte.StylusTip = StylusTip.Ellipse;
            atte.Color = GetBrusheColor(stexpmd.Command);
            atte.Width = GetPenThickness(stexpmd.Command);
            atte.Height = atte.Width;
            Point stlog = stexpmd.GetWinPoint();
            Point edlog = edexpmd.GetWinPoint();
            // Horizontal and vertical lines get one two-point stroke per 10 units, each 5 long and
            // cut at the end. X from 0 to 23 yields dashes 0-5, 10-15 and 20-23.
            if (stlog.Y == edlog.Y)
            {
                double st = Math.Min(stlog.X, edlog.X);
                double ed = Math.Max(stlog.X, edlog.X);
                for (double i = st; i < ed; i += 10)
                {
                    points.Add(new StylusPoint(i, stlog.Y));
                    points.Add(new StylusPoint(Math.Min(i + 5, ed), stlog.Y));
                    lastStrokes.Add(new Stroke(points, atte));
                    points = new StylusPointCollection();
                }
            }
            else if (stlog.X == edlog.X)
            {
                double st = Math.Min(stlog.Y, edlog.Y);
                double ed = Math.Max(stlog.Y, edlog.Y);
                for (double i = st; i < ed; i += 10)
                {
                    points.Add(new StylusPoint(stlog.X, i));
                    points.Add(new StylusPoint(stlog.X, Math.Min(i + 5, ed)));
                    lastStrokes.Add(new Stroke(points, atte));
                    points = new StylusPointCollection();
                }
            }
            else
            {
                // A diagonal is first laid out as a vertical dashed line at the middle X, as long
                // as the real line (hypo) and centred on the middle Y, and is then rotated into
                // place. For (0,0) to (30,40): hypo is 50, st is 15 and os is 5, so Y runs from -5
                // to 45 around the centre (15, 20).
                double xsize = Math.Abs(stlog.X - edlog.X);
                double ysize = Math.Abs(stlog.Y - edlog.Y);
                double hypo = Math.Sqrt(Math.Pow(xsize, 2d) + Math.Pow(ysize, 2d));
                double st = Math.Min(stlog.X, edlog.X) + xsize / 2;
                double os = (hypo - ysize) / 2;
                double stedst = Math.Min(stlog.Y, edlog.Y) - os;
                double stededs = Math.Max(stlog.Y, edlog.Y) + os;
                for (double i = stedst; i < stededs; i += 10)
                {
                    points.Add(new StylusPoint(st, i));
                    points.Add(new StylusPoint(st, Math.Min(i + 5, stededs)));
                    lastStrokes.Add(new Stroke(points, atte));
                    points = new StylusPointCollection();
                }
                if (lastStrokes.Count == 0)
                    return;
                double mrot = 0d;
                // When both coordinates grow or both shrink, the angle is 90 plus the slope angle:
                // 90 + 53.13 = 143.13 degrees for (30,40). Otherwise it is 90 minus the slope
                // angle. The pivot is the shared midpoint of both lines, so the dashes stay
                // centred on the segment.
                mrot = ((edlog.X > stlog.X && edlog.Y > stlog.Y) ||
                    (edlog.X < stlog.X && edlog.Y < stlog.Y)) ?
                    90d + Math.Atan2(ysize, xsize) * 180 / Math.PI :
                    90d - Math.Atan2(ysize, xsize) * 180 / Math.PI;
                Matrix mmat = Matrix.Identity;
                mmat.RotateAt(mrot, st, stedst + (hypo / 2));
                // Passing true applies the rotation to the stylus tip as well.
                lastStrokes.Transform(mmat, true);
            }
            if (lastStrokes.Count > 0)
                strokes.Add(lastStrokes);
        }
        /// <summary>
        /// 波線描画の内部処理です。
        /// </summary>
        /// <param name="strokes">
        /// 描画先のStrokeCollection。
        /// </param>
        /// <param name="stexpmd">
        /// 開始地点の再生コマンド。
        /// </param>
        /// <param name="edexpmd">
        /// 終了地点の再生コマンド。
        /// </param>
        private void DrawingWavy(StrokeCollection strokes, ExPenMoveData stexpmd, ExPenMoveData edexpmd)
        {
            // CommandからSizePtを識別
            StylusPointCollection points = new StylusPointCollection();
            DrawingAttributes atte = new DrawingAttributes();
            atte.IgnorePressure = true;
            atte.StylusTip = StylusTip.Ellipse;
            atte.Color = GetBrusheColor(stexpmd.Command);
            atte.Width = GetPenThickness(stexpmd.Command);
            atte.Height = atte.Width;
            Point stlog = stexpmd.GetWinPoint();
            Point edlog = edexpmd.GetWinPoint();
            // Y軸に変化なしである場合の横線
            if (stlog.Y == edlog.Y)
            {
                // Each 10-unit period becomes two three-point strokes, one bump offset by +2
                // across the line and one by -2, in steps of 2.5. The end check after each step
                // can leave a partial stroke, and the last point may pass ed by up to 2.5. From X
                // 0 to 6 the strokes are (0, 2.5, 5) and (5, 7.5).
                double st = Math.Min(stlog.X, edlog.X);
                double ed = Math.Max(stlog.X, edlog.X);
                for (double i = st; i < ed; i += 10)
                {
                    points.Add(new StylusPoint(i, stlog.Y));
                    double m = i + 2.5;
                    points.Add(new StylusPoint(m, stlog.Y + 2));
                    if (m >= ed)
                        break;
                    m += 2.5;
                    points.Add(new StylusPoint(m, stlog.Y));
                    lastStrokes.Add(new Stroke(points, atte));
                    points = new StylusPointCollection();
                    if (m >= ed)
                        break;
                    points.Add(new StylusPoint(m, stlog.Y));
                    m += 2.5;
                    points.Add(new StylusPoint(m, stlog.Y - 2));
                    if (m >= ed)
                        break;
                    m += 2.5;
                    points.Add(new StylusPoint(m, stlog.Y));
                    lastStrokes.Add(new Stroke(points, atte));
                    points = new StylusPointCollection();
                }
                // Points left over by a break form a final, shorter stroke, so the wave reaches
                // the end.
                if (points.Count > 0)
                {
                    lastStrokes.Add(new Stroke(points, atte));
                    points = new StylusPointCollection();
                }
            }
            // X軸に変化なしである場合の縦線
            else if (stlog.X == edlog.X)
            {
                // The same wave pattern, with X and Y swapped for a vertical line.
                double st = Math.Min(stlog.Y, edlog.Y);
                double ed = Math.Max(stlog.Y, edlog.Y);
                for (double i = st; i < ed; i += 10)
                {
                    points.Add(new StylusPoint(stlog.X, i));
                    double m = i + 2.5;
                    points.Add(new StylusPoint(stlog.X + 2, m));
                    if (m >= ed)
                        break;
                    m += 2.5;
                    points.Add(new StylusPoint(stlog.X, m));
                    lastStrokes.Add(new Stroke(points, atte));
                    points = new StylusPointCollection();
                    if (m >= ed)
                        break;
                    points.Add(new StylusPoint(stlog.X, m));
                    m += 2.5;
                    points.Add(new StylusPoint(stlog.X - 2, m));
                    if (m >= ed)
                        break;
                    m += 2.5;
                    points.Add(new StylusPoint(stlog.X, m));
                    lastStrokes.Add(new Stroke(points, atte));
                    points = new StylusPointCollection();
                }
                if (points.Count > 0)
                {
                    lastStrokes.Add(new Stroke(points, atte));
                    points = new StylusPointCollection();
                }
            }
            // 斜め線の場合
            else
            {
                // As in DrawingDotted, the wave is built vertically at the middle X with the real
                // line's length. It is then rotated about the segment's midpoint using the same
                // angle rule.
                double xsize = Math.Abs(stlog.X - edlog.X);
                double ysize = Math.Abs(stlog.Y - edlog.Y);
                double hypo = Math.Sqrt(Math.Pow(xsize, 2d) + Math.Pow(ysize, 2d));
                double st = Math.Min(stlog.X, edlog.X) + xsize / 2;
                double os = (hypo - ysize) / 2;
                double stedst = Math.Min(stlog.Y, edlog.Y) - os;
                double stededs = Math.Max(stlog.Y, edlog.Y) + os;
                for (double i = stedst; i < stededs; i += 10)
                {
                    points.Add(new StylusPoint(st, i));
                    double m = i + 2.5;
                    points.Add(new StylusPoint(st + 2, m));
                    if (m >= stededs)
                        break;
                    m += 2.5;
                    points.Add(new StylusPoint(st, m));
                    lastStrokes.Add(new Stroke(points, atte));
                    points = new StylusPointCollection();
                    if (m >= stededs)
                        break;
                    points.Add(new StylusPoint(st, m));
                    m += 2.5;
                    points.Add(new StylusPoint(st - 2, m));
                    if (m >= stededs)
                        break;
                    m += 2.5;
                    points.Add(new StylusPoint(st, m));
                    lastStrokes.Add(new Stroke(points, atte));
                    points = new StylusPointCollection();
                }
                if (points.Count > 0)
                {
                    lastStrokes.Add(new Stroke(points, atte));
                    points = new StylusPointCollection();
                }
                if (lastStrokes.Count == 0)
                    return;
                double mrot = 0d;
                mrot = ((edlog.X > stlog.X && edlog.Y > stlog.Y) ||
                    (edlog.X < stlog.X && edlog.Y < stlog.Y)) ?
                    90d + Math.Atan2(ysize, xsize) * 180 / Math.PI :
                    90d - Math.Atan2(ysize, xsize) * 180 / Math.PI;
                Matrix mmat = Matrix.Identity;
                mmat.RotateAt(mrot, st, stedst + (hypo / 2));
                lastStrokes.Transform(mmat, true);
            }
            if (lastStrokes.Count > 0)
                strokes.Add(lastStrokes);
        }
        /// <summary>
        /// 二重線線描画の内部処理です。
        /// </summary>
        /// <param name="strokes">
        /// 描画先のStrokeCollection。
        /// </param>
        /// <param name="stexpmd">
        /// 開始地点の再生コマンド。
        /// </param>
        /// <param name="edexpmd">
        /// 終了地点の再生コマンド。
        /// </param>
        private void DrawingDouble(StrokeCollection strokes, ExPenMoveData stexpmd, ExPenMoveData edexpmd)
        {
            // CommandからSizePtを識別
            StylusPointCollection points = new StylusPointCollection();
            DrawingAttributes atte = new DrawingAttributes();
            atte.IgnorePressure = true;
            atte.StylusTip = StylusTip.Ellipse;
            atte.Color = GetBrusheColor(stexpmd.Command);
            atte.Width = GetPenThickness(stexpmd.Command);
            atte.Height = atte.Width;
            Point stlog = stexpmd.GetWinPoint();
            Point edlog = edexpmd.GetWinPoint();
            // Two parallel strokes, each offset 2 units from the real line, 4 units apart.
            // Horizontal lines shift in Y and vertical lines shift in X.
            if (stlog.Y == edlog.Y)
            {
                points.Add(new StylusPoint(stlog.X, stlog.Y - 2));
                points.Add(new StylusPoint(edlog.X, stlog.Y - 2));
                lastStrokes.Add(new Stroke(points, atte));
                points = new StylusPointCollection();
                points.Add(new StylusPoint(stlog.X, stlog.Y + 2));
                points.Add(new StylusPoint(edlog.X, stlog.Y + 2));
            }
            else if (stlog.X == edlog.X)
            {
                points.Add(new StylusPoint(stlog.X - 2, stlog.Y));
                points.Add(new StylusPoint(stlog.X - 2, edlog.Y));
                lastStrokes.Add(new Stroke(points, atte));
                points = new StylusPointCollection();
                points.Add(new StylusPoint(stlog.X + 2, stlog.Y));
                points.Add(new StylusPoint(stlog.X + 2, edlog.Y));
            }
            else if ((stlog.X < edlog.X && stlog.Y > edlog.Y) ||
                (stlog.X > edlog.X && stlog.Y < edlog.Y))
            {
                // Where X and Y change in opposite directions (up-right or down-left), the lines
                // shift by (-2,-2) and (+2,+2). The other diagonals shift by (-2,+2) and (+2,-2).
                // On a 45-degree line each offset is at right angles, so the pair is about 5.7
                // units apart there.
                points.Add(new StylusPoint(stlog.X - 2, stlog.Y - 2));
                points.Add(new StylusPoint(edlog.X - 2, edlog.Y - 2));
                lastStrokes.Add(new Stroke(points, atte));
                points = new StylusPointCollection();
                points.Add(new StylusPoint(stlog.X + 2, stlog.Y + 2));
                points.Add(new StylusPoint(edlog.X + 2, edlog.Y + 2));
            }
            else
            {
                points.Add(new StylusPoint(stlog.X - 2, stlog.Y + 2));
                points.Add(new StylusPoint(edlog.X - 2, edlog.Y + 2));
                lastStrokes.Add(new Stroke(points, atte));
                points = new StylusPointCollection();
                points.Add(new StylusPoint(stlog.X + 2, stlog.Y - 2));
                points.Add(new StylusPoint(edlog.X + 2, edlog.Y - 2));
            }
            // The second line of each case is added here, after the branch.
            lastStrokes.Add(new Stroke(points, atte));
            if (lastStrokes.Count > 0)
                strokes.Add(lastStrokes);
        }
        /// <summary>
        /// 正方形線線描画の内部処理です。
        /// </summary>
        /// <param name="strokes">
        /// 描画先のStrokeCollection。
        /// </param>
        /// <param name="stexpmd">
        /// 開始地点の再生コマンド。
        /// </param>
        /// <param name="edexpmd">
        /// 終了地点の再生コマンド。
        /// </param>
        private void DrawingRectangle(StrokeCollection strokes, ExPenMoveData stexpmd, ExPenMoveData edexpmd)
        {
            // CommandからSizePtを識別
            StylusPointCollection points = new StylusPointCollection();
            DrawingAttributes atte = new DrawingAttributes();
            atte.IgnorePressure = true;
            atte.StylusTip = StylusTip.Ellipse;
            atte.Color = GetBrusheColor(stexpmd.Command);
            atte.Width = GetPenThickness(stexpmd.Command);
            atte.Height = atte.Width;
            Point stlog = stexpmd.GetWinPoint();
            Point edlog = edexpmd.GetWinPoint();
            // Five points trace the outline with start and end as opposite corners, the fifth
            // repeating the first to close it. The sides are always axis-aligned.
            points.Add(new StylusPoint(stlog.X, stlog.Y));
            points.Add(new StylusPoint(edlog.X, stlog.Y));
            points.Add(new StylusPoint(edlog.X, edlog.Y));
            points.Add(new StylusPoint(stlog.X, edlog.Y));
            points.Add(new StylusPoint(stlog.X, stlog.Y));
            lastStrokes.Add(new Stroke(points, atte));
            if (lastStrokes.Count > 0)
                strokes.Add(lastStrokes);
        }
        /// <summary>
        /// 円線描画の内部処理です。
        /// </summary>
        /// <param name="strokes">
        /// 描画先のStrokeCollection。
        /// </param>
        /// <param name="stexpmd">
        /// 開始地点の再生コマンド。
        /// </param>
        /// <param name="edexpmd">
        /// 終了地点の再生コマンド。
        /// </param>
        private void DrawingCircle(StrokeCollection strokes, ExPenMoveData stexpmd, ExPenMoveData edexpmd)
        {
            // CommandからSizePtを識別
            StylusPointCollection points = new StylusPointCollection();
            DrawingAttributes atte = new DrawingAttributes();
            atte.IgnorePressure = true;
            atte.StylusTip = StylusTip.Ellipse;
            atte.Color = GetBrusheColor(stexpmd.Command);
            // Half the pen width, by integer division: 2, 4 and 8 become 1, 2 and 4.
            atte.Width = GetPenThickness(stexpmd.Command) / 2;
            atte.Height = atte.Width;
            Point stlog = stexpmd.GetWinPoint();
            Point edlog = edexpmd.GetWinPoint();
            // The start entry is the centre. When either axis changed by less than PX_ROUND (20),
            // a circle is drawn with the other axis's distance as radius: centre (100,100) and end
            // (150,110) give radius 50. Otherwise the ellipse radii are the X and Y distances: end
            // (150,140) gives 50 by 40.
            if (Math.Abs(stlog.Y - edlog.Y) < PX_ROUND ||
                Math.Abs(stlog.X - edlog.X) < PX_ROUND)
            {
                double dis = 0;
                // When both distances are under 20, the Y test wins and the radius is the X
                // distance.
                dis = Math.Abs(stlog.Y - edlog.Y) < PX_ROUND ?
                    Math.Abs(stlog.X - edlog.X) : Math.Abs(stlog.Y - edlog.Y);
                // 361 points at one-degree steps, 0 through 360 inclusive, so the last point
                // repeats the first and closes the outline.
                for (int i = 0; i <= 360; i += 1)
                {
                    double rot = i * Math.PI / 180;
                    points.Add(new StylusPoint(stlog.X + (dis * Math.Cos(rot)), stlog.Y + (dis * Math.Sin(rot))));
                }
            }
            else
            {
                double xsize = Math.Abs(stlog.X - edlog.X);
                double ysize = Math.Abs(stlog.Y - edlog.Y);
                for (int i = 0; i <= 360; i += 1)
                {
                    double rot = i * Math.PI / 180;
                    points.Add(new StylusPoint(stlog.X + (xsize * Math.Cos(rot)), stlog.Y + (ysize * Math.Sin(rot))));
                }
            }
            lastStrokes.Add(new Stroke(points, atte));
            if (lastStrokes.Count > 0)
                strokes.Add(lastStrokes);
        }
        // 重複する呼び出しを検出するには
        private bool disposed = false;
        /// <summary>
        /// lastStrokes holds the strokes of the current preview or the shape just drawn.
        /// lastStylusPoints holds the points of the freehand stroke being extended.
        /// DrawDataInitialize rebuilds both.
        /// </summary>
        private StrokeCollection lastStrokes;
        private StylusPointCollection lastStylusPoints;
        /// <summary>
        /// pmdPenPrev is the last cursor entry, pmdActPrev the last entry that DrawingActLines
        /// processed (carried across batches), and pmdProvPrev the last entry previewed. Each is
        /// compared with Equals to skip repeated work.
        /// </summary>
        private ExPenMoveData pmdPenPrev, pmdActPrev, pmdProvPrev;
        /// <summary>
        /// pmdScope is the start entry of an open shape; a default value means no shape is open.
        /// </summary>
        private ExPenMoveData pmdScope;
        private List<ExPenMoveData> pmdFreeList;
        private BitmapSource cursorsBitmap;

        /// <summary>
        /// 保持しているリソースを解放します。</summary>
        /// <param name="disposing">
        /// マネージリソース:true,否:false。
        /// </param>
        private void Dispose(bool disposing)
        {
            // The disposed flag makes a second Dispose do nothing.
            if (!disposed)
            {
                if (disposing)
                {
                    // Drops the references to the pen data, the point lists and the cursor image
                    // so they can be collected.
                    DrawPmd = null;
                    lastStrokes = null;
                    lastStylusPoints = null;
                    cursorsBitmap = null;
                }
                disposed = true;
            }
        }
        public void Dispose()
        {
            // このコードを変更しないでください。クリーンアップ コードを上の Dispose(bool disposing) に記述します。
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
