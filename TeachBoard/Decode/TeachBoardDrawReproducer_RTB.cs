/*
 * Replays recorded pen samples over a background image and renders the result into a 96-DPI
 * RenderTargetBitmap. A caller picks a range of samples by index or by milliseconds. Each sample's
 * command is translated through pmdConverter into a packed value. Committed strokes are appended
 * to a DrawingGroup that lives across calls, and the last sample adds a cursor sprite and, during
 * normal play, a preview of a shape still being dragged. The previous sample and the pending shape
 * start are also kept between calls, so ranges must be fed forward in order; a range whose start
 * lies after its end restarts from sample zero. DrawDataInitialize, run by the constructor and by
 * ResettingDrawData, resets all of this state.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

using TeachBoard.Properties;
using TeachBoard.Data;

namespace TeachBoard.Decode {
    /// <summary>
    /// One instance owns one playback: its sample array, background, target bitmap and the stroke
    /// state carried from one range call to the next.
    /// </summary>
    public class TeachBoardDrawReproducer_RTB : DrawResource, IDisposable {

        #region Public Property

        /// <summary>
        /// Samples being replayed; ranges given to DrawingRange index into this array, and pmdCount
        /// is always set together with it.
        /// </summary>
        public PenMoveData[] DrawPmd { get; private set; }
        /// <summary>
        /// Background copied at 96 DPI; the eraser paints patches of it and the full-clear command
        /// paints all of it.
        /// </summary>
        public BitmapSource BackSource { get; private set; }

        #endregion // Public Property

        #region Private Member

        /// <summary>
        /// Pixel size of the background; it sets the size of DrawingBitmap and of the full-clear
        /// rectangle.
        /// </summary>
        private Size backSize;
        /// <summary>
        /// Shared sprite brush over the cursor image; DrawingCursor overwrites its Viewbox on every
        /// call to pick one cell of the sheet.
        /// </summary>
        private ImageBrush cursorBrush;
        /// <summary>
        /// Cached length of DrawPmd, used by every range check and clamp.
        /// </summary>
        private int pmdCount;

        /// <summary>
        /// Committed strokes accumulated across DrawingRange calls; each call appends to it and the
        /// whole group is drawn again, so a later range shows everything drawn before it until
        /// DrawDataInitialize clears the children.
        /// </summary>
        DrawingGroup RetentionDrawing;

        /// <summary>
        /// Last sample handled by DrawingActLines, kept across calls so a freehand segment or a
        /// shape end can join a sample from the previous range.
        /// </summary>
        private ExPenMoveData pmdActPrev;
        /// <summary>
        /// Start sample of a shape whose end is not known yet; DrawingActLines treats a zero low
        /// byte as no pending shape and replaces it with a new ExPenMoveData once the shape is
        /// drawn.
        /// </summary>
        private ExPenMoveData pmdScope;

        #endregion // Private Member

        /// <summary>
        /// Resolution for both the copied background and the target bitmap, so one
        /// device-independent unit equals one pixel in all drawing coordinates.
        /// </summary>
        public static double DPI_DEFAULT = 96.0; // default DPI values
        /// <summary>
        /// DrawDataInitialize replaces this with a new instance, so callers should read the
        /// property again after a reset instead of keeping an old reference.
        /// </summary>
        public RenderTargetBitmap DrawingBitmap { get; private set; }

        /// <summary>
        /// Maps each raw PenMoveData.Command to the packed value that the rest of the class splits
        /// with PI_MASK, PC_MASK, PS_MASK and the low byte. Several raw codes share one packed
        /// value. Lookups use the indexer, so a command missing from this table throws
        /// KeyNotFoundException during replay.
        /// </summary>
        private Dictionary<int, uint> pmdConverter = new Dictionary<int, uint> {
            {0, 0 },
            {3, 0xFF },//全消し
            {2, 0x8010001 },
            {2200, 0x8000000},
            {200, 0x7030001 },
            {2201, 0x7000000 },
            {2100, 0xA010001 },
            {2110, 0xA000000 },
            {2101, 0x9030001 },
            {2111, 0x9000000 },
            {3100, 0xD010001 },
            {3200, 0xD000000 },
            {3101, 0xC020001 },
            {3201, 0xC000000 },
            {3102, 0xB030001 },
            {3202, 0xB000000 },
            {-501,0x2000100 },
            {-9,0x2020102 },
            {-10,0x2030102 },
            {-11,0x2010102 },
            {-601,0x1000100 },
            {9,0x1020102 },
            {10,0x1030102 },
            {11,0x1010102 },
            {181,0x1020109 },
            {681,0x102010a },
            {-701,0x4000100 },
            {509,0x4020102 },
            {510,0x4030102 },
            {511,0x4010102 },
            {-181,0x3020109 },
            {-681,0x302010a},
            {581,0x5020109 },
            {-581,0x502010a},
            {-136,0x6020103 },
            {136,0x6020103 },
            {536,0x6020103 },
            {-137,0x6030103 },
            {137,0x6030103 },
            {537,0x6030103 },
            {-138,0x6010103 },
            {138,0x6010103 },
            {538,0x6010103 },
            {956,0x6020104 },
            {906,0x6020104 },
            {-906,0x6020104 },
            {957,0x6030104 },
            {907,0x6030104 },
            {-907,0x6030104 },
            {958,0x6010104},
            {908,0x6010104},
            {-908,0x6010104 },
            {-144,0x6010105 },
            {144,0x6010105 },
            {544,0x6010105 },
            {-148,0x6010107 },
            {148,0x6010107 },
            {548,0x6010107 },
            {-152,0x6010106 },
            {152,0x6010106 },
            {552,0x6010106 },
            {-1016,0x6020108 },
            {1016,0x6020108 },
            {1116,0x6020108 },
            {-1017,0x6030108 },
            {1017,0x6030108 },
            {1117,0x6030108 },
            {-1018,0x6010108 },
            {1018,0x6010108},
            {1118,0x6010108 },
            {-502,0x2000200 },
            {-1,0x2020202 },
            {-4,0x2030202 },
            {-5,0x2010202 },
            {-602,0x1000200 },
            {1,0x1020202 },
            {4,0x1030202 },
            {5,0x1010202 },
            {179,0x1020209 },
            {679,0x102020a },
            {-702,0x4000200 },
            {501,0x4020202 },
            {504,0x4030202 },
            {505,0x4010202 },
            {-179,0x3020209 },
            {-679,0x302020a},
            {579,0x5020209 },
            {-579,0x502020a},
            {-130,0x6020203 },
            {130,0x6020203 },
            {530,0x6020203 },
            {-131,0x6030203 },
            {131,0x6030203 },
            {531,0x6030203 },
            {-132,0x6010203 },
            {132,0x6010203 },
            {532,0x6010203 },
            {950,0x6020204 },
            {900,0x6020204 },
            {-900,0x6020204 },
            {951,0x6030204 },
            {901,0x6030204 },
            {-901,0x6030204 },
            {952,0x6010204},
            {902,0x6010204},
            {-902,0x6010204 },
            {-142,0x6010205 },
            {142,0x6010205 },
            {542,0x6010205 },
            {-146,0x6010207 },
            {146,0x6010207 },
            {546,0x6010207 },
            {-150,0x6010206 },
            {150,0x6010206 },
            {550,0x6010206 },
            {-1010,0x6020208 },
            {1010,0x6020208 },
            {1110,0x6020208 },
            {-1011,0x6030208 },
            {1011,0x6030208 },
            {1111,0x6030208 },
            {-1012,0x6010208 },
            {1012,0x6010208},
            {1112,0x6010208 },
            {-503,0x2000300 },
            {-6,0x2020302 },
            {-7,0x2030302 },
            {-8,0x2010302 },
            {-603,0x1000300 },
            {6,0x1020302 },
            {7,0x1030302 },
            {8,0x1010302 },
            {180,0x1020309 },
            {680,0x102030a },
            {-703,0x4000300 },
            {506,0x4020302 },
            {507,0x4030302 },
            {508,0x4010302 },
            {-180,0x3020309 },
            {-680,0x302030a},
            {580,0x5020309 },
            {-580,0x502030a},
            {-133,0x6020303 },
            {133,0x6020303 },
            {533,0x6020303 },
            {-134,0x6030303 },
            {134,0x6030303 },
            {534,0x6030303 },
            {-135,0x6010303 },
            {135,0x6010303 },
            {535,0x6010303 },
            {953,0x6020304 },
            {903,0x6020304 },
            {-903,0x6020304 },
            {954,0x6030304 },
            {904,0x6030304 },
            {-904,0x6030304 },
            {955,0x6010304},
            {905,0x6010304},
            {-905,0x6010304 },
            {-143,0x6010305 },
            {143,0x6010305 },
            {543,0x6010305 },
            {-147,0x6010307 },
            {147,0x6010307 },
            {547,0x6010307 },
            {-151,0x6010306 },
            {151,0x6010306 },
            {551,0x6010306 },
            {-1013,0x6020308 },
            {1013,0x6020308 },
            {1113,0x6020308 },
            {-1014,0x6030308 },
            {1014,0x6030308 },
            {1114,0x6030308 },
            {-1015,0x6010308 },
            {1015,0x6010308},
            {1115,0x6010308 },
            {-504,0x2000400 },
            {-12,0x2020402 },
            {-13,0x2030402 },
            {-14,0x2010402 },
            {-604,0x1000400 },
            {12,0x1020402 },
            {13,0x1030402 },
            {14,0x1010402 },
            {182,0x1020409 },
            {682,0x102040a },
            {-704,0x4000400 },
            {512,0x4020402 },
            {513,0x4030402 },
            {514,0x4010402 },
            {-182,0x3020409 },
            {-682,0x302040a},
            {582,0x5020409 },
            {-582,0x502040a},
            {-139,0x6020403 },
            {139,0x6020403 },
            {539,0x6020403 },
            {-140,0x6030403 },
            {140,0x6030403 },
            {540,0x6030403 },
            {-141,0x6010403 },
            {141,0x6010403 },
            {541,0x6010403 },
            {959,0x6020404 },
            {909,0x6020404 },
            {-909,0x6020404 },
            {960,0x6030404 },
            {910,0x6030404 },
            {-910,0x6030404 },
            {961,0x6010404},
            {911,0x6010404},
            {-911,0x6010404 },
            {-145,0x6010405 },
            {145,0x6010405 },
            {545,0x6010405 },
            {-149,0x6010407 },
            {149,0x6010407 },
            {549,0x6010407 },
            {-153,0x6010406 },
            {153,0x6010406 },
            {553,0x6010406 },
            {-1019,0x6020408 },
            {1019,0x6020408 },
            {1119,0x6020408 },
            {-1020,0x6030408 },
            {1020,0x6030408 },
            {1120,0x6030408 },
            {-1021,0x6010408 },
            {1021,0x6010408},
            {1121,0x6010408 },
            {-505,0x2000500 },
            {-18,0x2020502 },
            {-19,0x2030502 },
            {-20,0x2010502 },
            {-605,0x1000500 },
            {18,0x1020502 },
            {19,0x1030502 },
            {20,0x1010502 },
            {184,0x1020509 },
            {684,0x102050a },
            {-705,0x4000500 },
            {518,0x4020502 },
            {519,0x4030502 },
            {520,0x4010502 },
            {-184,0x3020509 },
            {-684,0x302050a},
            {584,0x5020509 },
            {-584,0x502050a},
            {-163,0x6020503 },
            {163,0x6020503 },
            {563,0x6020503 },
            {-164,0x6030503 },
            {164,0x6030503 },
            {564,0x6030503 },
            {-165,0x6010503 },
            {165,0x6010503 },
            {565,0x6010503 },
            {965,0x6020504 },
            {915,0x6020504 },
            {-915,0x6020504 },
            {966,0x6030504 },
            {916,0x6030504 },
            {-916,0x6030504 },
            {967,0x6010504},
            {917,0x6010504},
            {-917,0x6010504 },
            {-171,0x6010505 },
            {171,0x6010505 },
            {571,0x6010505 },
            {-173,0x6010507 },
            {173,0x6010507 },
            {573,0x6010507 },
            {-175,0x6010506 },
            {175,0x6010506 },
            {575,0x6010506 },
            {-1025,0x6020508 },
            {1025,0x6020508 },
            {1125,0x6020508 },
            {-1026,0x6030508 },
            {1026,0x6030508 },
            {1126,0x6030508 },
            {-1027,0x6010508 },
            {1027,0x6010508},
            {1127,0x6010508 },
            {-506,0x2000600 },
            {-15,0x2020602 },
            {-16,0x2030602 },
            {-17,0x2010602 },
            {-606,0x1000600 },
            {15,0x1020602 },
            {16,0x1030602 },
            {17,0x1010602 },
            {183,0x1020609 },
            {683,0x102060a },
            {-706,0x4000600 },
            {515,0x4020602 },
            {516,0x4030602 },
            {517,0x4010602 },
            {-183,0x3020609 },
            {-683,0x302060a},
            {583,0x5020609 },
            {-583,0x502060a},
            {-160,0x6020603 },
            {160,0x6020603 },
            {560,0x6020603 },
            {-161,0x6030603 },
            {161,0x6030603 },
            {561,0x6030603 },
            {-162,0x6010603 },
            {162,0x6010603 },
            {562,0x6010603 },
            {962,0x6020604 },
            {912,0x6020604 },
            {-912,0x6020604 },
            {963,0x6030604 },
            {913,0x6030604 },
            {-913,0x6030604 },
            {964,0x6010604},
            {914,0x6010604},
            {-914,0x6010604 },
            {-170,0x6010605 },
            {170,0x6010605 },
            {570,0x6010605 },
            {-172,0x6010607 },
            {172,0x6010607 },
            {572,0x6010607 },
            {-174,0x6010606 },
            {174,0x6010606 },
            {574,0x6010606 },
            {-1022,0x6020608 },
            {1022,0x6020608 },
            {1122,0x6020608 },
            {-1023,0x6030608 },
            {1023,0x6030608 },
            {1123,0x6030608 },
            {-1024,0x6010608 },
            {1024,0x6010608},
            {1124,0x6010608 },
            {-507,0x2000700 },
            {-21,0x2020702 },
            {-22,0x2030702 },
            {-23,0x2010702 },
            {-607,0x1000700 },
            {21,0x1020702 },
            {22,0x1030702 },
            {23,0x1010702 },
            {185,0x1020709 },
            {685,0x102070a },
            {-707,0x4000700 },
            {521,0x4020702 },
            {522,0x4030702 },
            {523,0x4010702 },
            {-185,0x3020709 },
            {-685,0x302070a},
            {585,0x5020709 },
            {-585,0x502070a},
            {-166,0x6020703 },
            {166,0x6020703 },
            {566,0x6020703 },
            {-167,0x6030703 },
            {167,0x6030703 },
            {567,0x6030703 },
            {-168,0x6010703 },
            {168,0x6010703 },
            {568,0x6010703 },
            {968,0x6020704 },
            {918,0x6020704 },
            {-918,0x6020704 },
            {969,0x6030704 },
            {919,0x6030704 },
            {-919,0x6030704 },
            {970,0x6010704},
            {920,0x6010704},
            {-920,0x6010704 },
            {-176,0x6010705 },
            {176,0x6010705 },
            {576,0x6010705 },
            {-177,0x6010707 },
            {177,0x6010707 },
            {577,0x6010707 },
            {-178,0x6010706 },
            {178,0x6010706 },
            {578,0x6010706 },
            {-1028,0x6020708 },
            {1028,0x6020708 },
            {1128,0x6020708 },
            {-1029,0x6030708 },
            {1029,0x6030708 },
            {1129,0x6030708 },
            {-1030,0x6010708 },
            {1030,0x6010708},
            {1130,0x6010708 },
        };

        /// <summary>
        /// A null pmd or bksource throws at its first use below. backSize must be set before
        /// DrawDataInitialize, because that call sizes DrawingBitmap from it.
        /// </summary>
        public TeachBoardDrawReproducer_RTB(PenMoveData[] pmd, BitmapSource bksource) {
            // 描画パラメータを設定.
            DrawPmd = pmd;
            BackSource = ImageAdjustDPI(bksource);
            // The pixel size comes from the original image; ImageAdjustDPI keeps the pixel
            // dimensions, so it also matches BackSource.
            backSize = new Size(bksource.PixelWidth, bksource.PixelHeight);
            pmdCount = pmd.Length;
            // The resource image is written to PNG in memory so that WPF can decode it.
            using (MemoryStream cursorMs = new MemoryStream()) {
                Resources.CursorImage.Save(cursorMs, ImageFormat.Png);
                // Save leaves the stream position at the end, so it must be rewound before
                // decoding.
                cursorMs.Position = 0;
                // Wrapping the frame in a WriteableBitmap copies its pixels, so the brush still
                // works after the stream is disposed at the end of the using block.
                cursorBrush = new ImageBrush(new WriteableBitmap(BitmapFrame.Create(cursorMs)));
            }
            // Absolute units let DrawingCursor give Viewbox rectangles in the sheet's own units
            // instead of 0 to 1 fractions.
            cursorBrush.ViewboxUnits = BrushMappingMode.Absolute;

            DrawDataInitialize();
        }

        /// <summary>
        /// Swaps in new samples and a new background but keeps the cursor brush; DrawDataInitialize
        /// then drops all strokes and pending state.
        /// </summary>
        public void ResettingDrawData(PenMoveData[] pmd, BitmapSource bksource) {
            // 描画パラメータを更新.
            DrawPmd = pmd;
            BackSource = ImageAdjustDPI(bksource);
            backSize = new Size(bksource.PixelWidth, bksource.PixelHeight);
            pmdCount = pmd.Length;

            DrawDataInitialize();
        }


        /// <summary>
        /// Copies the pixels into a new BitmapSource of the same size and format at 96 DPI, so its
        /// device-independent size equals its pixel size, which the absolute Viewbox in
        /// DrawingErase relies on.
        /// </summary>
        private BitmapSource ImageAdjustDPI(BitmapSource img) {
            //32bitカラーの取得
            int width = img.PixelWidth;
            int height = img.PixelHeight;                // 縦解像度
            int stride = width * img.Format.BitsPerPixel;// 1ピクセルあたり32bit(RGBα)　※フォーマットに依存
            var pixels = new byte[stride * height];      // バッファ確保
            img.CopyPixels(pixels, stride, 0);           // バッファに画像データ取得

            //解像度調整
            return BitmapSource.Create(
                width, height,                  // サイズ(解像度)
                DPI_DEFAULT, DPI_DEFAULT,       // DPI(HDPI/VDPI)
                img.Format,
                null,                           // パレット
                pixels,                         // 32bit(RGBα)カラーの元画像
                stride                          // 1ピクセルあたり32bit
                );
        }

        /// <summary>
        /// Creates a fresh, transparent Pbgra32 target at the background's pixel size and reuses
        /// the same RetentionDrawing with its children cleared. The background only appears where
        /// an eraser or full-clear command paints it.
        /// </summary>
        public void DrawDataInitialize() {
            DrawingBitmap = new RenderTargetBitmap((int)backSize.Width, (int)backSize.Height,
                        DPI_DEFAULT, DPI_DEFAULT, PixelFormats.Pbgra32);

            if (RetentionDrawing == null) {
                RetentionDrawing = new DrawingGroup();
            } else {
                RetentionDrawing.Children.Clear();
            }

            // Resetting both markers means no freehand segment or shape can join samples from
            // before the reset.
            pmdActPrev = new ExPenMoveData();
            pmdScope = new ExPenMoveData();
        }

        /// <summary>
        /// 全体を描画する
        /// </summary>
        public RenderTargetBitmap Drawing() {
            // The end index is exclusive, so with pmdCount 5 the range {0, 4} replays samples 0 to
            // 3, and with pmdCount 1 the range {0, 0} draws nothing. Seeking is true, so no shape
            // preview is added. DrawingBitmap is returned even when nothing was drawn.
            int[] range = { 0, pmdCount - 1 };
            DrawingRange(range, true);
            return DrawingBitmap;
        }

        public DrawingVisual DrawingRangeMilli(int[] millis, bool seeking = false) {
            // Times become sample indices by integer division by 10, e.g. {1234, 2000} gives {123,
            // 200}; an index at or past pmdCount is clamped to pmdCount - 1.
            int[] range = { millis[0] / 10, millis[1] / 10 };
            if (!(range[0] < pmdCount)) range[0] = pmdCount - 1;
            if (!(range[1] < pmdCount)) range[1] = pmdCount - 1;
            return DrawingRange(range, seeking);
        }
        /// <summary>
        /// 指定範囲を描画する
        /// range[0] = 始点
        /// range[1] = 終点　配列長を含まない
        /// </summary>
        public DrawingVisual DrawingRange(int[] range, bool seeking = false) {
            // Returns null and leaves the bitmap untouched when either bound is at or past
            // pmdCount or when both bounds are equal.
            if (!(range[0] < pmdCount && range[1] < pmdCount) || (range[0] == range[1]))
                return null;
            // A start after the end counts as a rewind: all state is reset, the caller's array
            // gets start 0, and samples from 0 up to the end are replayed with seeking on, e.g.
            // {300, 120} replays samples 0 to 119.
            if (range[0] > range[1]) {
                // シーク中に巻き戻しが発生したとき用
                DrawDataInitialize();
                range[0] = 0;
                seeking = true;
            }

            // Skip and Take copy range[1] - range[0] samples starting at range[0]; the sample at
            // range[1] is not included.
            PenMoveData[] streamData
                = (from pmdata in DrawPmd.Skip(range[0]) select pmdata)
                    .Take(range[1] - range[0]).ToArray();
            // DrawReproducer reads the last element of the list, so it must get at least one
            // sample.
            if (streamData.Length == 0) return null;

            // DrawReproducer looks up each sample's Command in pmdConverter, so an unmapped
            // command throws KeyNotFoundException from here.
            return DrawReproducer(streamData, seeking);
        }

        /// <summary>
        /// 描画レプロ本体
        /// </summary>
        private DrawingVisual DrawReproducer(PenMoveData[] drawData, bool seeking) {

            //*** 共通処理 ***
            //描画データクラスのコマンド->配置クラス描画種別に変換
            List<ExPenMoveData> exdraws =
                (from data in drawData
                 select new ExPenMoveData(data.X, data.Y, pmdConverter[data.Command])).ToList();


            //要素に描画イレーサカーソルがあるかチェック
            DrawingGroup dgActCursor
                = DrawingCursor(exdraws[exdraws.Count - 1]);
            //確定成分の描画
            DrawingGroup dgActLine = DrawingActLines(exdraws);
            //直線等始点的な仮確定成分の描画
            DrawingGroup dgProvLine = null;
            // The preview is skipped while seeking and when pmdScope equals
            // default(ExPenMoveData), so jumps and full redraws show only committed strokes and
            // the cursor.
            if (!seeking && !pmdScope.Equals(default(ExPenMoveData)))
                dgProvLine = DrawingProvLines(exdraws[exdraws.Count - 1]);

            DrawingVisual drawingVisual;
            // When no group came back, nothing changed, so null is returned and DrawingBitmap
            // keeps its last image.
            if (dgActCursor == null && dgActLine == null && dgProvLine == null) {
                return null;
            } else {

                // The bitmap is cleared and the whole accumulated group is drawn again on each
                // call, so the picture is rebuilt from RetentionDrawing rather than layered over
                // the old pixels.
                DrawingBitmap.Clear();
                drawingVisual = new DrawingVisual();
                using (DrawingContext drawingContext = drawingVisual.RenderOpen()) {

                    // When dgActLine is set it is RetentionDrawing itself, so both branches draw
                    // the same accumulated strokes; the else covers calls that only moved the
                    // cursor or the preview. This drawing order puts the preview above the strokes
                    // and the cursor on top.
                    if (dgActLine != null) {
                        drawingContext.DrawDrawing(dgActLine);
                    } else if (RetentionDrawing != null && RetentionDrawing.Children.Count > 0) {
                        drawingContext.DrawDrawing(RetentionDrawing);
                    }
                    //確定しそうな成分を描く
                    if (dgProvLine != null)
                        drawingContext.DrawDrawing(dgProvLine);
                    //カーソルを描く
                    if (dgActCursor != null)
                        drawingContext.DrawDrawing(dgActCursor);
                }
                // Composes the visual onto the bitmap that was just cleared.
                DrawingBitmap.Render(drawingVisual);
                // Forces a full garbage collection after every render.
                GC.Collect();

                return drawingVisual;
            }
        }

        /*** 描画メソッド 2017/06/21 ***/
        /// <summary>
        /// カーソルを描画する
        /// 描画範囲属性が描画対象なら
        /// DrawingGroupを返す
        /// </summary>
        protected internal DrawingGroup DrawingCursor(ExPenMoveData exdraw) {

            // Pen tools get a 32x32 cell of the cursor sheet: the tool sets the column and
            // GetCripPoint's color offset sets the row, e.g. PI_CHALK with PC_RED uses the cell at
            // (64, 0). Eraser tools get fixed cells. The cell is drawn with its top-left corner at
            // the sample's window point. A tool not listed leaves exrect empty, so the group has
            // no children and null is returned. DrawReproducer calls this only for the last sample
            // of a range.
            DrawingGroup dg = new DrawingGroup();
            using (var drawingContext = dg.Open()) {

                Rect exrect = Rect.Empty;
                switch (exdraw.Command & PI_MASK) {
                    case PI_CURSOR:
                        exrect = new Rect(32, GetCripPoint(exdraw.Command), 32, 32);
                        break;
                    case PI_MAGIC:
                        exrect = new Rect(0, GetCripPoint(exdraw.Command), 32, 32);
                        break;
                    case PI_RINGMAGIC:
                        exrect = new Rect(96, GetCripPoint(exdraw.Command), 32, 32);
                        break;
                    case PI_CHALK:
                        exrect = new Rect(64, GetCripPoint(exdraw.Command), 32, 32);
                        break;
                    case PI_RINGCHALK:
                        exrect = new Rect(128, GetCripPoint(exdraw.Command), 32, 32);
                        break;
                    case PI_RULER:
                        exrect = new Rect(160, GetCripPoint(exdraw.Command), 32, 32);
                        break;
                    case PI_ERASER_M:
                        exrect = new Rect(0, 224, 62, 36);
                        break;
                    case PI_ERASER_S:
                        exrect = new Rect(124, 224, 31, 19);
                        break;
                    case PI_RAFEL_M:
                        exrect = new Rect(62, 224, 62, 38);
                        break;
                    case PI_RAFEL_S:
                        exrect = new Rect(155, 224, 31, 19);
                        break;
                    case PI_MINIERASER_L:
                        exrect = new Rect(124, 243, 16, 16);
                        break;
                    case PI_MINIERASER_M:
                        exrect = new Rect(140, 243, 8, 8);
                        break;
                    case PI_MINIERASER_S:
                        exrect = new Rect(148, 243, 4, 4);
                        break;
                }

                if (exrect != Rect.Empty) {
                    // Changing the shared brush's Viewbox changes every drawing that still uses
                    // this brush; DrawReproducer renders the returned group before the next call
                    // changes it again.
                    cursorBrush.Viewbox = exrect;

                    // イレーサーカーソルを描画.
                    drawingContext.DrawRectangle(
                        cursorBrush, null,
                        new Rect(exdraw.GetWinPoint(), exrect.Size)
                        );
                }
            }
            if (dg.Children.Count > 0)
                return dg;
            return null;
        }

        /// <summary>
        /// エリア成分を描く
        /// </summary>
        protected internal DrawingGroup DrawingActLines(List<ExPenMoveData> exdraws) {
            // Walks the samples in order and appends committed strokes to RetentionDrawing, using
            // each command's low byte as the drawing kind. Kind 1 erases, kind 2 joins the
            // previous sample, shape kinds record a start in pmdScope, and 0xFF paints the whole
            // background over everything already in the group. Returns RetentionDrawing only when
            // this call added children, otherwise null.
            int oldCount = RetentionDrawing.Children.Count;
            using (var drawingContext = RetentionDrawing.Append()) {
                foreach (ExPenMoveData exdraw in exdraws) {
                    switch (exdraw.Command & 0xFF) {
                        case 1: // イレーサー
                            DrawingErase(drawingContext, exdraw);
                            break;
                        case 2:  //始点に続けて終点までフリーハンド線を引きます。
                            // Only consecutive kind-2 samples are joined; the first kind-2 sample
                            // after any other kind only sets the start of the next segment, and
                            // pmdActPrev may come from the previous call.
                            if ((pmdActPrev.Command & 0xFF) == 2) //直前で始点を指定している
                                DrawingFree(drawingContext, pmdActPrev, exdraw);
                            break;
                        case 3:
                        case 4: //直線またはハイライターで始点を指定する
                        case 5:
                        case 6:
                        case 7:
                        case 8:
                        case 10:
                            // A start is taken only when none is pending. A different shape kind
                            // that arrives while one is pending does not start its own shape on
                            // that sample, because the pending shape is finished and cleared just
                            // below.
                            if ((pmdScope.Command & 0xFF) == 0) // 2点目に描画スコープ機能が無いとき(else)は、保留する
                                pmdScope = exdraw;
                            break;
                        case 0xFF:// すべてを削除します。
                            // Paints the background over the full area inside the appended
                            // drawing, which covers every earlier stroke when the group is drawn
                            // in order.
                            drawingContext.DrawImage(BackSource,
                                                        new Rect(0, 0, backSize.Width, backSize.Height));
                            break;
                        case 9:
                        default:
                            break;
                    }
                    // 始点終点指定成分を描画.
                    if ((pmdScope.Command & 0xFF) != 0
                        && !((exdraw.Command & 0xFF) == (pmdScope.Command & 0xFF))) {
                        //始点指定部品を判定する
                        switch (pmdScope.Command & 0xFF) {
                            case 3: // 直線
                                DrawingStraight(drawingContext, pmdScope, pmdActPrev);
                                break;
                            case 4: // ハイライター
                                DrawingHighlight(drawingContext, pmdScope, pmdActPrev);
                                break;
                            case 5: // 点線
                                DrawingDotted(drawingContext, pmdScope, pmdActPrev);
                                break;
                            case 6: // 波線
                                DrawingWavy(drawingContext, pmdScope, pmdActPrev);
                                break;
                            case 7: // 二重線
                                DrawingDouble(drawingContext, pmdScope, pmdActPrev);
                                break;
                            case 8: // 四角形
                                DrawingRectangle(drawingContext, pmdScope, pmdActPrev);
                                break;
                            case 10: // 楕円
                                DrawingCircle(drawingContext, pmdScope, pmdActPrev);
                                break;
                        }
                        // A pending shape is finished on the first sample whose kind differs from
                        // the start's, and runs from the start to pmdActPrev, the last sample of
                        // the same kind. E.g. kinds 3,3,3,0 draw a straight line from the first
                        // sample to the third, and 3,3,4,4 draw a line from the first to the
                        // second and start the kind-4 shape only at the fourth sample. A shape
                        // still pending at the end of the samples carries over to the next call.
                        pmdScope = new ExPenMoveData();
                    }
                    // Updated after the shape check, so a shape being finished still sees the
                    // sample before the current one.
                    pmdActPrev = exdraw;
                }
            }
            if (RetentionDrawing.Children.Count > oldCount)
                return RetentionDrawing;
            return null;
        }
        /// <summary>
        /// 始点指定成分を描く
        /// </summary>
        protected internal DrawingGroup DrawingProvLines(ExPenMoveData exdraw) {
            // Builds a throwaway group that previews the pending shape from pmdScope to the given
            // last sample. The shape is chosen by that sample's kind rather than the start's kind,
            // and a last sample of any other kind gives no preview and null. The group is never
            // added to RetentionDrawing, so it disappears on the next render.
            DrawingGroup dg = new DrawingGroup();
            using (var drawingContext = dg.Open()) {
                switch (exdraw.Command & 0xFF) {
                    case 3: // 直線
                        DrawingStraight(drawingContext, pmdScope, exdraw);
                        break;
                    case 4: // ハイライター
                        DrawingHighlight(drawingContext, pmdScope, exdraw);
                        break;
                    case 5: // 点線
                        DrawingDotted(drawingContext, pmdScope, exdraw);
                        break;
                    case 6: // 波線
                        DrawingWavy(drawingContext, pmdScope, exdraw);
                        break;
                    case 7: // 二重線
                        DrawingDouble(drawingContext, pmdScope, exdraw);
                        break;
                    case 8: // 四角形
                        DrawingRectangle(drawingContext, pmdScope, exdraw);
                        break;
                    case 10: // 楕円
                        DrawingCircle(drawingContext, pmdScope, exdraw);
                        break;
                }

            }
            if (dg.Children.Count > 0)
                return dg;
            else
                return null;
        }

        //*** ペン情報取得メソッド ***
        //カーソル位置座標取得メソッド
        private int GetCripPoint(uint dwtype) {
            // Returns the sheet row offset for the color bits in steps of 32; an unknown color
            // falls back to the black row 64, so the initial -1 is never returned.
            int cripPoint = -1;
            switch (dwtype & PC_MASK) {
                case PC_BLACK:
                    cripPoint = 64;
                    break;
                case PC_RED:
                    cripPoint = 0;
                    break;
                case PC_BLUE:
                    cripPoint = 32;
                    break;
                case PC_GREEN:
                    cripPoint = 96;
                    break;
                case PC_WHITE:
                    cripPoint = 160;
                    break;
                case PC_YELLOW:
                    cripPoint = 128;
                    break;
                case PC_PINK:
                    cripPoint = 192;
                    break;
                default:
                    cripPoint = 64;
                    break;
            }
            return cripPoint;
        }

        //イレーサ範囲取得メソッド
        private Size GetEraserSize(uint type) {
            // Gives the size of the background patch that DrawingErase restores for each eraser
            // tool.
            Size madSize;
            switch (type & PI_MASK) {
                case PI_ERASER_M:
                    madSize = new Size(62, 38);
                    break;
                case PI_ERASER_S:
                    madSize = new Size(31, 19);
                    break;
                case PI_RAFEL_M:
                    madSize = new Size(62, 38);
                    break;
                case PI_RAFEL_S:
                    madSize = new Size(31, 19);
                    break;
                case PI_MINIERASER_L:
                    madSize = new Size(16, 16);
                    break;
                case PI_MINIERASER_M:
                    madSize = new Size(8, 8);
                    break;
                case PI_MINIERASER_S:
                    madSize = new Size(4, 4);
                    break;


                default: //Type指定が存在しない場合何も描画しない
                    madSize = Size.Empty;
                    break;
            }
            return madSize;
        }
        //ペン色取得メソッド
        private Color GetBrusheColor(uint type) {
            // Maps the color bits to a WPF color; PC_PINK is built from explicit ARGB values.
            Color madColor;
            switch (type & PC_MASK) {
                case PC_BLACK:
                    madColor = Colors.Black;
                    break;
                case PC_RED:
                    madColor = Colors.Red;
                    break;
                case PC_BLUE:
                    madColor = Colors.Blue;
                    break;
                case PC_GREEN:
                    madColor = Colors.Green;
                    break;
                case PC_WHITE:
                    madColor = Colors.White;
                    break;
                case PC_YELLOW:
                    madColor = Colors.Yellow;
                    break;
                case PC_PINK:
                    madColor = Color.FromArgb(255, 255, 29, 255);
                    break;
                default: //ペン色指定が存在しない場合黒色を指定
                    madColor = Colors.Black;
                    break;
            }
            return madColor;
        }

        //ペン太さ取得メソッド
        private int GetPenThickness(uint type) {
            // Maps the size bits to a stroke width of 2, 4 or 8 units, and unknown sizes get the
            // normal 4. Callers scale it: the highlighter multiplies it by 6 and the ellipse
            // halves it.
            int thickness;
            switch (type & PS_MASK) {
                case PS_SMALL:
                    thickness = 2;
                    break;
                case PS_NORMAL:
                    thickness = 4;
                    break;
                case PS_LARGE:
                    thickness = 8;
                    break;
                default:
                    thickness = 4;
                    break;
            }
            return thickness;
        }

        //*** ペン作画メソッド ***
        //PenMoveData:ペン種別がイレーサ時描画メソッド
        private void DrawingErase(DrawingContext dc, ExPenMoveData expmd) {
            // 背景画像を指定座標のカーソルサイズ分表示
            var bkImgBrush = new ImageBrush(BackSource);
            // Viewbox and Viewport are the same absolute rectangle, so the brush shows the
            // background one-to-one at its own position. The erased area goes back to the
            // background pixels rather than becoming transparent.
            bkImgBrush.ViewboxUnits = BrushMappingMode.Absolute;
            bkImgBrush.ViewportUnits = BrushMappingMode.Absolute;
            Rect vr;
            Rect p;
            p = vr = new Rect(expmd.GetWinPoint(), GetEraserSize(expmd.Command));
            bkImgBrush.Viewbox = vr;
            bkImgBrush.Viewport = p;
            Rect rect = new Rect(expmd.GetWinPoint(), p.Size);

            dc.DrawRectangle(bkImgBrush, null, rect);
        }
        //PenMoveData:ペン種別がフリーハンド時描画メソッド
        private void DrawingFree(DrawingContext dc, ExPenMoveData expmdStart, ExPenMoveData expmdEnd) {
            // Color and width come from the end sample; round caps let consecutive short segments
            // meet without visible notches at their joints.
            var pen = new Pen(new SolidColorBrush(GetBrusheColor(expmdEnd.Command)), GetPenThickness(expmdEnd.Command));
            pen.StartLineCap = PenLineCap.Round;
            pen.EndLineCap = PenLineCap.Round;

            dc.DrawLine(pen, expmdStart.GetWinPoint(), expmdEnd.GetWinPoint());
        }
        //PenMoveData:ペン種別が直線時描画メソッド
        private void DrawingStraight(DrawingContext dc, ExPenMoveData expmdStart, ExPenMoveData expmdEnd) {
            // Same pen as freehand, but the ends are the shape start and the last sample of the
            // stroke.
            var pen = new Pen(new SolidColorBrush(GetBrusheColor(expmdEnd.Command)), GetPenThickness(expmdEnd.Command));
            pen.StartLineCap = PenLineCap.Round;
            pen.EndLineCap = PenLineCap.Round;

            dc.DrawLine(pen, expmdStart.GetWinPoint(), expmdEnd.GetWinPoint());
        }
        //PenMoveData:ペン種別がハイライタ時描画メソッド
        private void DrawingHighlight(DrawingContext dc, ExPenMoveData expmdStart, ExPenMoveData expmdEnd) {
            // The color is drawn at 30% opacity and six times the width, e.g. normal size 4 gives
            // a 24-unit band; square caps extend the band half a width past each end.
            var pen = new Pen(new SolidColorBrush() { Color = GetBrusheColor(expmdEnd.Command), Opacity = 0.3 }, GetPenThickness(expmdEnd.Command) * 6);
            pen.StartLineCap = PenLineCap.Square;
            pen.EndLineCap = PenLineCap.Square;

            dc.DrawLine(pen, expmdStart.GetWinPoint(), expmdEnd.GetWinPoint());
        }
        //PenMoveData:ペン種別が点線時描画メソッド
        private void DrawingDotted(DrawingContext dc, ExPenMoveData expmdStart, ExPenMoveData expmdEnd) {
            // Dashed, with no cap style set.
            var pen = new Pen(new SolidColorBrush(GetBrusheColor(expmdEnd.Command)), GetPenThickness(expmdEnd.Command));
            pen.DashStyle = DashStyles.Dash;
            dc.DrawLine(pen, expmdStart.GetWinPoint(), expmdEnd.GetWinPoint());
        }
        //PenMoveData:ペン種別が波線時描画メソッド
        private void DrawingWavy(DrawingContext dc, ExPenMoveData expmdStart, ExPenMoveData expmdEnd) {
            // Builds the wave from repeated cubic Bézier segments, each 10 units long with control
            // points 5 units to either side of the axis. A horizontal, vertical or rotated layout
            // is chosen from the offset between start and end.
            var pen = new Pen(new SolidColorBrush(GetBrusheColor(expmdEnd.Command)), GetPenThickness(expmdEnd.Command));
            pen.StartLineCap = PenLineCap.Round;
            pen.EndLineCap = PenLineCap.Round;
            //波線背景作画クラス
            PathGeometry pathg = new PathGeometry();
            List<BezierSegment> lstPth = new List<BezierSegment>();
            //始点終点のY座標差が20[pix]以内であれば
            if (Math.Abs(expmdStart.Y - expmdEnd.Y) < 20) {
                //描画領域分ループし、ベジェ曲線リストを作成
                double rx = Math.Abs(expmdStart.X - expmdEnd.X);//X描画領域
                // The horizontal wave runs from the smaller X at the start's Y and ignores the
                // end's Y; e.g. a 35-unit span loops at 0, 10, 20 and 30 and draws four segments
                // covering 40 units.
                double sx = Math.Min(expmdStart.X, expmdEnd.X);//X始点
                for (int cnt = 0; cnt < rx; cnt += 10) {
                    BezierSegment bz =
                        new BezierSegment(
                            new Point(sx + cnt + 2.5, expmdStart.Y + 5),
                            new Point(sx + cnt + 7.5, expmdStart.Y - 5),
                            new Point(sx + cnt + 10.0, expmdStart.Y), true);
                    lstPth.Add(bz);
                }

                // Equal X gives a zero span and no segments, so nothing is drawn.
                if (lstPth.Count == 0) return;
                //作成したベジェ曲線リストから線の始点を作成する
                PathFigure pf =
                    new PathFigure(new Point(sx, expmdStart.Y), lstPth.ToArray(), false);
                pathg.Figures.Add(pf);
            }//始点終点のX座標差が20[pix]以内であれば
            else if (Math.Abs(expmdStart.X - expmdEnd.X) < 20) {
                //描画領域分ループし、ベジェ曲線リストを作成
                double ry = Math.Abs(expmdStart.Y - expmdEnd.Y);//Y描画領域
                // The vertical case mirrors the horizontal one and runs down from the smaller Y at
                // the start's X.
                double sy = Math.Min(expmdStart.Y, expmdEnd.Y);//Y始点
                for (int cnt = 0; cnt < ry; cnt += 10) {
                    BezierSegment bz =
                        new BezierSegment(
                            new Point(expmdStart.X + 5, sy + cnt + 2.5),
                            new Point(expmdStart.X - 5, sy + cnt + 7.5),
                            new Point(expmdStart.X, sy + cnt + 10.0), true);
                    lstPth.Add(bz);
                }

                if (lstPth.Count == 0) return;
                //作成したベジェ曲線リストから線の始点を作成する
                PathFigure pf =
                    new PathFigure(new Point(expmdStart.X, sy), lstPth.ToArray(), false);
                pathg.Figures.Add(pf);
            }//始点終点のX座標Y座標共に20[pix]以上であれば
            else {
                //始点終点のX座標差Y座標差と距離を求める
                int difX = Math.Abs(expmdStart.X - expmdEnd.X);
                int difY = Math.Abs(expmdStart.Y - expmdEnd.Y);
                // Straight-line distance between the points, rounded through float; the diagonal
                // wave is laid out vertically at this length and then rotated.
                double diffxy = (float)Math.Sqrt(Math.Pow(difX, 2.0) + Math.Pow(difY, 2.0));

                //描画位置初期化
                double px = Math.Min(expmdStart.X, expmdEnd.X) + difX / 2;
                // px is the horizontal middle of the box, from an integer halving of difX. py is
                // shifted so that the wave's middle, py + diffxy / 2, lies on the box's vertical
                // middle; e.g. difX 30 and difY 40 give diffxy 50 and put py five units above the
                // smaller Y.
                double py = Math.Min(expmdStart.Y, expmdEnd.Y) - (diffxy - difY) / 2.0;
                //描画領域分ループし、ベジェ曲線リストを作成
                for (int cnt = 0; cnt < diffxy; cnt += 10) {
                    BezierSegment bz =
                        new BezierSegment(
                            new Point(px + 5.0, py + cnt + 2.5),
                            new Point(px - 5.0, py + cnt + 7.5),
                            new Point(px, py + cnt + 10.0), true);
                    lstPth.Add(bz);
                }

                if (lstPth.Count == 0) return;
                //作成したベジェ曲線リストから線の始点を作成する
                PathFigure pf =
                    new PathFigure(new Point(px, py), lstPth.ToArray(), false);
                pathg.Figures.Add(pf);

                //水平方向を基準に、線の向きを計算
                double angle = 0.0;
                // The wave rotates about its middle. With difX equal to difY the arctangent is 45
                // degrees, which gives 135 when start and end differ in the same direction on both
                // axes and 45 otherwise.
                if ((expmdEnd.X > expmdStart.X && expmdEnd.Y > expmdStart.Y) || (expmdEnd.X < expmdStart.X && expmdEnd.Y < expmdStart.Y))
                    angle = 90 + (Math.Atan2(difY, difX) * (180.0 / Math.PI));
                else
                    angle = 90 - (Math.Atan2(difY, difX) * (180.0 / Math.PI));

                //作成した波線を線の向きに回転する
                pathg.Transform = new RotateTransform(angle, px, py + diffxy / 2.0);
            }

            // Strokes the path with no fill; the rotation held in pathg.Transform is applied here.
            dc.DrawGeometry(null, pen, pathg);

        }
        //PenMoveData:ペン種別が二重線時描画メソッド
        private void DrawingDouble(DrawingContext dc, ExPenMoveData expmdStart, ExPenMoveData expmdEnd) {
            //ペンの取得
            var pen = new Pen(new SolidColorBrush(GetBrusheColor(expmdEnd.Command)), GetPenThickness(expmdEnd.Command));
            //始点終点のY座標差が20[pix]以内であれば
            if (Math.Abs(expmdStart.Y - expmdEnd.Y) < 20) {
                dc.DrawLine(pen,
                    new Point(expmdStart.X, expmdStart.Y - 2),
                    new Point(expmdEnd.X, expmdStart.Y - 2));

                dc.DrawLine(pen,
                    new Point(expmdStart.X, expmdStart.Y + 2),
                    new Point(expmdEnd.X, expmdStart.Y + 2));
            }//始点終点のX座標差が20[pix]以内であれば
            else if (Math.Abs(expmdStart.X - expmdEnd.X) < 20) {
                dc.DrawLine(pen,
                    new Point(expmdStart.X - 2, expmdStart.Y),
                    new Point(expmdStart.X - 2, expmdEnd.Y));

                dc.DrawLine(pen, new Point(expmdStart.X + 2, expmdStart.Y),
                    new Point(expmdStart.X + 2, expmdEnd.Y));
            }//始点終点のX座標Y座標共に20[pix]以上であれば
            else if ((expmdStart.X < expmdEnd.X && expmdStart.Y < expmdEnd.Y) || (expmdStart.X > expmdEnd.X && expmdStart.Y > expmdEnd.Y)) {
                // For a diagonal that goes the same direction on both axes, the two copies are
                // shifted by (-2, +2) and (+2, -2), which places them on either side of that
                // diagonal.
                dc.DrawLine(pen,
                    new Point(expmdStart.X - 2, expmdStart.Y + 2),
                    new Point(expmdEnd.X - 2, expmdEnd.Y + 2));

                dc.DrawLine(pen, new Point(expmdStart.X + 2, expmdStart.Y - 2),
                   new Point(expmdEnd.X + 2, expmdEnd.Y - 2));
            } else {
                // For the other diagonal the shifts are (-2, -2) and (+2, +2).
                dc.DrawLine(pen,
                    new Point(expmdStart.X - 2, expmdStart.Y - 2),
                    new Point(expmdEnd.X - 2, expmdEnd.Y - 2));

                dc.DrawLine(pen, new Point(expmdStart.X + 2, expmdStart.Y + 2),
                   new Point(expmdEnd.X + 2, expmdEnd.Y + 2));
            }
        }
        //PenMoveData:ペン種別が四角形時描画メソッド
        private void DrawingRectangle(DrawingContext dc, ExPenMoveData expmdStart, ExPenMoveData expmdEnd) {
            var pen = new Pen(new SolidColorBrush(GetBrusheColor(expmdEnd.Command)), GetPenThickness(expmdEnd.Command));
            // A Rect built from two points normalizes its corners, so the outline is the same in
            // whichever direction the rectangle was dragged.
            dc.DrawRectangle(null, pen, new Rect(expmdStart.GetWinPoint(), expmdEnd.GetWinPoint()));
        }
        //PenMoveData:ペン種別が楕円時描画メソッド
        private void DrawingCircle(DrawingContext dc, ExPenMoveData expmdStart, ExPenMoveData expmdEnd) {
            // The width is halved with integer division, e.g. 4 becomes 2 and 2 becomes 1. In
            // every case below the start sample is the center.
            var pen = new Pen(new SolidColorBrush(GetBrusheColor(expmdEnd.Command)), GetPenThickness(expmdEnd.Command) / 2);
            //始点終点のY座標差が20[pix]以内であれば
            if (Math.Abs(expmdStart.Y - expmdEnd.Y) < 20) {
                // A near-horizontal drag draws a circle whose radius is the X distance; e.g. start
                // (100, 100) and end (150, 110) give radius 50.
                double r = Math.Abs(expmdStart.X - expmdEnd.X);
                dc.DrawEllipse(null, pen, expmdStart.GetWinPoint(), r, r);
            }//始点終点のX座標差が20[pix]以内であれば
            else if (Math.Abs(expmdStart.X - expmdEnd.X) < 20) {
                // A near-vertical drag uses the Y distance as the radius.
                double r = Math.Abs(expmdStart.Y - expmdEnd.Y);
                dc.DrawEllipse(null, pen, expmdStart.GetWinPoint(), r, r);
            }//始点終点のX座標Y座標共に20[pix]以上であれば
            else {
                // Otherwise the radii are the X and Y distances around the start, so the ellipse
                // spans twice the dragged box in each direction.
                dc.DrawEllipse(null, pen, expmdStart.GetWinPoint(), Math.Abs(expmdStart.X - expmdEnd.X), Math.Abs(expmdStart.Y - expmdEnd.Y));
            }
        }

        // リソースを解放する
        private void Dispose(bool disposing) {
            if (!disposed) {
                disposed = true;
            }
        }

        /// <summary>
        /// Runs Dispose(true), then tells the runtime to skip finalization for this instance.
        /// </summary>
        public void Dispose() {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private bool disposed = false;
    }
}
