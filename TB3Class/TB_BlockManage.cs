/*
 * Manages one working block. It builds a background image into SS.BMP and shows it beneath layered
 * bitmaps, records sound and pen data, and replays the drawing in step with the sound. It also
 * saves the block as image, drawing and MP3 files and keeps folder and pen settings in the
 * registry. The constructor loads settings before it creates the recorder, so the recorder starts
 * in the loaded block folder. ScreenCapture has to run before DrawDataLoad, playback or erasing
 * can work, because it creates the bitmaps they need. During playback a 10 ms dispatcher timer
 * reads the sound position and draws up to it, while seeks and Pause redraw through DrawTo;
 * drawnMilli is the position they all share.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using TB3_Image;
using TeachBoard.Common.Drawing;
using TeachBoard.Common.Sound;
using TeachBoard.Decode;

/**
 * @file      TB_BlockManage.cs
 * @brief     ブロック（背景・描画・音声）の収録・再生・保存と設定の管理
 *
 * 作業中のブロックは blockDataStorePath の SS.BMP（背景）、DD.PMD（描画）、VD.WAV（音声）。
 * 画面は背景と確定線のレイヤー、仮線のレイヤー、カーソルのレイヤーの三枚で、再生時は
 * TeachBoardDrawReproducer_DWB が音声の位置まで描画する。
 */
namespace TB3_Class
{
    public class TB_BlockManage
    {
        #region 定数宣言
        private const string REGISTRY_KEY = "TeachBoard";           // HKCU\Software\TeachBoard
        private const string SYSTEM_FOLDER_NAME = "TeachBoard";     // <Documents>\TeachBoard\
        private const string BLOCK_FOLDER_NAME = "Block";
        private const string CONTENTS_FOLDER_NAME = "Contents";
        /// <summary>
        /// The name ends with a separator because file paths are built by plain string
        /// concatenation.
        /// </summary>
        private const string WORK_FOLDER_NAME = "Temp\\";           // <exe dir>\Temp\ (TB_Base.TemporaryDataDelete と同じ)
        /// <summary>
        /// Added to base names that are passed without an extension, such as blockDataStorePath +
        /// "DD".
        /// </summary>
        private const string DRAW_EXTENSION = ".PMD";               // penDataVersion 2
        private const string BLOCK_SOUND_EXTENSION = ".MP3";
        private const int MP3_BITRATE = 64;                         // kbps
        private const double DPI_DEFAULT = 96.0;
        private const int DRAW_UPDATE_MILLIS = 10;                  // 描画更新タイマーの間隔
        /// <summary>
        /// Each loaded drawing record counts as 10 ms, which gives the drawing length and the seek
        /// slider's range.
        /// </summary>
        private const int DRAW_MILLIS_PER_DATA = 10;                // 描画データ1件の時間
        /// <summary>
        /// These are the working files that TemporaryDataDelete removes from the block folder. They
        /// include the backups BlockDataEvacuate makes with the suffixes 1, 2, 3 and C.
        /// </summary>
        private static readonly string[] WORK_FILE_NAMES = {
            "SS.BMP",
            "DD.PMD", "DD1.PMD", "DD2.PMD", "DD3.PMD", "DDC.PMD",
            "VD.WAV", "VD1.WAV", "VD2.WAV", "VD3.WAV", "VDC.WAV" };
        #endregion

        #region 構造体宣言
        public struct productionBarViewLayoutStruct
        {
            public bool horizontalViewLayout;   // true: 左側（左右反転）, false: 右側
            public bool columnViewLayout;       // true: 4列, false: 1列
        }
        #endregion

        #region 部品
        public TB_Image tbImage;
        public TB_Drawing tbDrawing;
        public TB_BlockEdit tbBlockEdit;
        public TB_SoundRec tbSoundRec;
        public TB_SoundPlay tbSoundPlay;
        private TB_Setting tbSetting;
        private TB_Localize tbLocalize;
        #endregion

        #region 設定・状態
        public productionBarViewLayoutStruct productionBarViewLayout { get; set; }
        public bool productionBarCursorViewVisibleStatus;
        /// <summary>
        /// Set by SettingDataLoad, which always ends it with a separator so that file names can be
        /// appended directly.
        /// </summary>
        public string blockDataStorePath;           // ブロックの格納先（作業中のブロックも置く）。"\"で終わる
        public string workDataStorePath;            // 作業フォルダー。"\"で終わる
        public string contentsDataStorePath;        // コンテンツの格納先
        public string importContentsDataName;       // 取り込んだコンテンツのファイル名
        /// <summary>
        /// Padded to two digits in presentation save names, so 3 becomes "_03".
        /// </summary>
        public int blockDataIndex;                  // プレゼンテーションモードのブロック番号（1から）
        public byte captureMode;                    // 0: なし, 1: 画面, 2: ホワイトボード, 3: ブラックボード, 5: 画像
        public bool recordingBusy;                  // Rec(true) から Stop() まで
        public int countDownTime;                   // 録画開始までのカウントダウン（秒）
        /// <summary>
        /// TimeTextDraw lowers it by one each time it draws the remaining time.
        /// </summary>
        public int remainingRecordingTime = -1;     // 残り録画時間（秒）。負なら表示しない
        public double dpiX;
        public double dpiY;
        public double screenWidth;                  // 画面サイズ（WPF単位）
        public double screenHeight;
        public int screenOriginalWidth;             // 保存する画像の画面サイズ（描画データと同じWPF単位）
        public int screenOriginalHeight;
        public int shapeTypeIndexBackup = -1;       // 消しゴム切替前の形状リストのインデックス
        public bool LineEraserMode;                 // 線消去モード
        public bool guideModeSkip;
        public bool freeLineAndSpaceKey;
        public byte inputDevice;                    // 0: マウス・ペン, 2: タッチ操作
        #endregion

        #region 描画レイヤー・再生
        // WPF types are kept in object fields so that the class also loads where WPF is absent.
        private object seekSliderProperty;          // Slider
        private object playTimeLabelProperty;       // Label
        private object lineDrawLayerProperty;       // DrawingImage: background + committed lines
        private object backgroundDrawing;           // ImageDrawing of the capture
        private object cursorDrawLayerProperty;     // DrawingImage: cursor + time text
        private object timeTextGroup;               // DrawingGroup of the time text
        private object guideGroup;                  // DrawingGroup of the guide lines
        private int guideModeProperty;
        private object drawUpdateTimer;             // DispatcherTimer
        private DrawableBitmap lineBitmap;
        private DrawableBitmap interimBitmap;
        private DrawableBitmap cursorBitmap;
        private TeachBoardDrawReproducer_DWB drawReproducer;
        /// <summary>
        /// The next DrawTo continues from this position. It is reset to 0 when the layers are
        /// rebuilt or the drawing is redrawn from the start.
        /// </summary>
        private int drawnMilli;                     // 描画済みの位置（ms）
        private int drawLengthMilli;                // 読み込んだ描画データの長さ（ms）
        private string playSoundFileName;
        /// <summary>
        /// Set around changes this class makes to the slider, so that SeekSlider_ValueChanged
        /// ignores them.
        /// </summary>
        private bool seekUpdating;                  // シークバーをこちらで動かしている間
        private Stopwatch recordingStopwatch;
        /// <summary>
        /// Added to the stopwatch so that recordingTime can start from a value other than zero.
        /// </summary>
        private int recordingTimeBase;
        #endregion

        public Label playTimeLabel
        {
            get { return (Label)playTimeLabelProperty; }
            set { playTimeLabelProperty = value; }
        }

        public Slider seekSlider
        {
            get { return (Slider)seekSliderProperty; }
            // The old slider is unhooked before the new one is hooked, so replacing the slider
            // never leaves two handlers redrawing.
            set
            {
                // A seek by the user redraws the drawing up to the new position.
                if (seekSliderProperty != null)
                {
                    ((Slider)seekSliderProperty).ValueChanged -= SeekSlider_ValueChanged;
                }
                seekSliderProperty = value;
                if (value != null)
                {
                    value.ValueChanged += SeekSlider_ValueChanged;
                }
            }
        }

        /// <summary>
        /// ガイド。0: なし, 1: 補助線（横線）, 2: 方眼 16:9。背景の上、線の下に描く
        /// </summary>
        public int guideMode
        {
            get { return guideModeProperty; }
            set
            {
                guideModeProperty = value;
                // Before the first capture there is no guide group, so the mode is only stored
                // here and LayerCreate draws it later.
                GuideDraw();
            }
        }

        public ImageSource LineDrawLayer
        {
            // Each LayerCreate makes a new DrawingImage, so bound controls must read this property
            // again after a new capture.
            get { return (ImageSource)lineDrawLayerProperty; }
        }

        public ImageSource InterimDrawLayer
        {
            // Null until a capture has created the bitmaps.
            get { return interimBitmap == null ? null : interimBitmap.DrawingBitmap; }
        }

        public ImageSource CursorDrawLayer
        {
            get { return (ImageSource)cursorDrawLayerProperty; }
        }

        /// <summary>
        /// 録画時間（ms）。設定するとそこから数え直す
        /// </summary>
        public int recordingTime
        {
            // Example: with a base of 5000 and 2300 ms elapsed, this returns 7300.
            get { return recordingTimeBase + (int)recordingStopwatch.ElapsedMilliseconds; }
            set
            {
                // Restart keeps a running clock counting from zero on top of the new base. Reset
                // leaves a stopped clock at zero, so the value reads exactly as it was set.
                recordingTimeBase = value;
                if (recordingStopwatch.IsRunning)
                {
                    recordingStopwatch.Restart();
                }
                else
                {
                    recordingStopwatch.Reset();
                }
            }
        }

        /// <summary>
        /// コンストラクタ。音声の録音があるので UI スレッドで作る
        /// </summary>
        /// <param name="penCanvas">描画先のInkCanvas</param>
        public TB_BlockManage(InkCanvas penCanvas)
        {
            // This class's messages come from language section 3002.
            tbLocalize = new TB_Localize("3002");
            tbSetting = new TB_Setting(REGISTRY_KEY);
            recordingStopwatch = new Stopwatch();

            workDataStorePath = AppDomain.CurrentDomain.BaseDirectory + WORK_FOLDER_NAME;
            // CreateDirectory does nothing if the folder already exists.
            Directory.CreateDirectory(workDataStorePath);

            tbImage = new TB_Image();
            // The version picks the .PMD extension and must be set before Initialize.
            tbDrawing = new TB_Drawing();
            tbDrawing.penDataVersion = 2;
            tbDrawing.Initialize(penCanvas);
            tbDrawing.DrawFlagTableCreate();
            tbDrawing.DrawDataBufferInitialize();
            tbBlockEdit = new TB_BlockEdit();

            // At this point the recorder does not exist yet, so SettingDataLoad skips the
            // recorder's path. The recorder is instead built with the block folder that was just
            // loaded.
            SettingDataLoad();

            tbSoundRec = new TB_SoundRec(blockDataStorePath);
            tbSoundPlay = new TB_SoundPlay();
            // When the sound ends on its own, the handler draws the rest of the drawing.
            tbSoundPlay.PlaybackEnded += SoundPlay_PlaybackEnded;

            // The bitmaps and the saved image are laid out in WPF units at 96 dpi, the
            // coordinates the pen is recorded in, so strokes and image match at any scaling.
            System.Drawing.Rectangle bounds = System.Windows.Forms.Screen.PrimaryScreen.Bounds;
            screenWidth = SystemParameters.PrimaryScreenWidth;
            screenHeight = SystemParameters.PrimaryScreenHeight;
            // Rounded so that the saved image and the bitmaps have whole-unit sizes matching the
            // WPF screen size.
            screenOriginalWidth = (int)Math.Round(screenWidth);
            screenOriginalHeight = (int)Math.Round(screenHeight);
            // The ratio of physical pixels to WPF units, times 96. Example: 1920 pixels over 1280
            // units gives 96 × 1.5 = 144 dpi.
            dpiX = DPI_DEFAULT * bounds.Width / screenWidth;
            dpiY = DPI_DEFAULT * bounds.Height / screenHeight;

            DispatcherTimer timer = new DispatcherTimer();
            timer.Interval = TimeSpan.FromMilliseconds(DRAW_UPDATE_MILLIS);
            timer.Tick += DrawUpdateTimer_Tick;
            // The timer is created stopped. Play and Resume start it, and a tick with no player
            // stops it.
            drawUpdateTimer = timer;
        }

        #region キャプチャ・レイヤー
        /// <summary>
        /// 背景を作り、SS.BMP に保存してレイヤーに表示する
        /// </summary>
        /// <param name="kind">1: 画面キャプチャ, 2: ホワイトボード, 3: ブラックボード, 5: SS.BMP の画像</param>
        /// <param name="background">2, 3, 5 の地の色</param>
        /// <param name="newCapture">true: レイヤーを作り直す, false: 描画を残して背景だけ替える</param>
        /// <param name="mouseKeep">マウスポジションkeep（キャプチャはマウスを動かさないので常に保たれる）</param>
        public bool ScreenCapture(int kind, Color background, bool newCapture, bool mouseKeep)
        {
            // Kind 5 reads this file and then overwrites it, so the source image must already be
            // here before the call.
            string fileName = blockDataStorePath + "SS.BMP";
            try
            {
                using (System.Drawing.Bitmap capture = new System.Drawing.Bitmap(screenOriginalWidth, screenOriginalHeight,
                    System.Drawing.Imaging.PixelFormat.Format24bppRgb))
                {
                    using (System.Drawing.Graphics graphics = System.Drawing.Graphics.FromImage(capture))
                    {
                        // Every kind other than 1 starts from the background colour; for kind 5
                        // the colour fills whatever the image does not cover.
                        if (kind == 1)
                        {
                            // A plain screen copy leaves out layered windows, so this overlay is
                            // not in the picture. The screen's pixels are scaled to WPF units.
                            System.Drawing.Rectangle bounds = System.Windows.Forms.Screen.PrimaryScreen.Bounds;
                            using (System.Drawing.Bitmap screen = new System.Drawing.Bitmap(bounds.Width, bounds.Height))
                            {
                                using (System.Drawing.Graphics screenGraphics = System.Drawing.Graphics.FromImage(screen))
                                {
                                    // CopyFromScreen copies physical pixels, and DrawImage then
                                    // scales them to the WPF-unit size, for example 1920 × 1080
                                    // into 1280 × 720 at 150% scaling.
                                    screenGraphics.CopyFromScreen(bounds.X, bounds.Y, 0, 0, screen.Size);
                                }
                                graphics.DrawImage(screen, 0, 0, capture.Width, capture.Height);
                            }
                        }
                        else
                        {
                            graphics.Clear(System.Drawing.Color.FromArgb(background.A, background.R, background.G, background.B));
                        }
                        if (kind == 5)
                        {
                            // The image is drawn pixel for pixel from the top left, where the pen
                            // coordinates start.
                            using (System.Drawing.Image image = System.Drawing.Image.FromStream(new MemoryStream(File.ReadAllBytes(fileName))))
                            {
                                graphics.DrawImage(image, 0, 0, image.Width, image.Height);
                            }
                        }
                    }
                    // Whatever the kind, this writes a 24-bit BMP of screenOriginalWidth ×
                    // screenOriginalHeight.
                    capture.Save(fileName, System.Drawing.Imaging.ImageFormat.Bmp);
                }

                BitmapImage backgroundImage = new BitmapImage();
                backgroundImage.BeginInit();
                // OnLoad reads the whole stream during EndInit, and Freeze makes the image
                // read-only, so the layer no longer depends on the file or the stream.
                backgroundImage.CacheOption = BitmapCacheOption.OnLoad;
                backgroundImage.StreamSource = new MemoryStream(File.ReadAllBytes(fileName));
                backgroundImage.EndInit();
                backgroundImage.Freeze();

                // This branch also runs when no layers exist yet, so the first capture always
                // builds them, even when newCapture is false.
                if (newCapture || lineBitmap == null)
                {
                    // Rebuilding disposes the reproducer and the bitmaps, which drops any drawn
                    // lines and any loaded drawing data.
                    LayerCreate(backgroundImage);
                }
                else
                {
                    ((ImageDrawing)backgroundDrawing).ImageSource = backgroundImage;
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                return false;
            }
            // Set only on success, so a failed capture keeps the previous mode.
            captureMode = (byte)kind;
            return true;
        }

        /// <summary>
        /// 画面サイズの三枚のレイヤーを作る。読み込んだ描画データは捨てる
        /// </summary>
        private void LayerCreate(ImageSource backgroundImage)
        {
            // Uses the same rounding as screenOriginalWidth, so the layers and the saved image
            // have the same size.
            int width = (int)Math.Round(screenWidth);
            int height = (int)Math.Round(screenHeight);
            LayerDispose();

            lineBitmap = new DrawableBitmap(width, height, DPI_DEFAULT, false);
            interimBitmap = new DrawableBitmap(width, height, DPI_DEFAULT, false);
            cursorBitmap = new DrawableBitmap(width, height, DPI_DEFAULT, false);

            Rect rect = new Rect(0, 0, width, height);
            ImageDrawing background = new ImageDrawing(backgroundImage, rect);
            DrawingGroup guide = new DrawingGroup();
            DrawingGroup lineGroup = new DrawingGroup();
            // The order of the children is the drawing order: the background at the bottom, then
            // the guide, then the line bitmap on top.
            lineGroup.Children.Add(background);
            lineGroup.Children.Add(guide);
            lineGroup.Children.Add(new ImageDrawing(lineBitmap.DrawingBitmap, rect));
            backgroundDrawing = background;
            guideGroup = guide;
            GuideDraw();
            // A new DrawingImage is made each time, and LineDrawLayer returns this object.
            lineDrawLayerProperty = new DrawingImage(lineGroup);

            DrawingGroup textGroup = new DrawingGroup();
            DrawingGroup cursorGroup = new DrawingGroup();
            cursorGroup.Children.Add(new ImageDrawing(cursorBitmap.DrawingBitmap, rect));
            // The text is added after the cursor bitmap, so the countdown and the time text draw
            // above the cursor.
            cursorGroup.Children.Add(textGroup);
            timeTextGroup = textGroup;
            cursorDrawLayerProperty = new DrawingImage(cursorGroup);
        }

        private void LayerDispose()
        {
            // The timer is stopped first, so no tick can draw into a bitmap while it is being
            // disposed.
            DrawUpdateTimerStop();
            if (drawReproducer != null)
            {
                drawReproducer.Dispose();
                drawReproducer = null;
            }
            // The three bitmaps are always created and disposed together, so checking lineBitmap
            // covers all of them.
            if (lineBitmap != null)
            {
                lineBitmap.Dispose();
                interimBitmap.Dispose();
                cursorBitmap.Dispose();
                lineBitmap = null;
                interimBitmap = null;
                cursorBitmap = null;
            }
            drawnMilli = 0;
            drawLengthMilli = 0;
        }

        /// <summary>
        /// ガイドを描き直す。補助線は 9 段の横線、方眼は 16 x 9 のます目
        /// </summary>
        private void GuideDraw()
        {
            if (guideGroup == null) return;
            DrawingGroup group = (DrawingGroup)guideGroup;
            group.Children.Clear();
            // Any mode other than 1 or 2 leaves the group empty, which hides the guide.
            if (guideModeProperty != 1 && guideModeProperty != 2) return;

            GeometryGroup lines = new GeometryGroup();
            // The lines are at i/9 of the height for i = 1 to 8; a height of 1080 gives lines at
            // 120, 240 and so on up to 960.
            for (int i = 1; i < 9; i++)
            {
                double y = screenHeight * i / 9;
                lines.Children.Add(new LineGeometry(new Point(0, y), new Point(screenWidth, y)));
            }
            // Only mode 2 adds the 15 vertical lines at i/16 of the width, which makes 16 × 9
            // cells.
            for (int i = 1; guideModeProperty == 2 && i < 16; i++)
            {
                double x = screenWidth * i / 16;
                lines.Children.Add(new LineGeometry(new Point(x, 0), new Point(x, screenHeight)));
            }
            // All lines are drawn as one geometry with a half-transparent gray pen of width 1.
            group.Children.Add(new GeometryDrawing(null, new Pen(new SolidColorBrush(Color.FromArgb(128, 128, 128, 128)), 1), lines));
        }

        /// <summary>
        /// グラフィックバッファ初期化（新しいキャプチャの前）
        /// </summary>
        public void RecBufferInitialize()
        {
            // The draw buffer and its clock are cleared along with the lines, so the next
            // recording starts at zero on an empty screen.
            tbDrawing.DrawDataBufferInitialize();
            tbDrawing.drawDataRecordTimer.Reset();
            tbDrawing.DrawLayerAllClear(false);
            LineAllErase();
        }

        /// <summary>
        /// キャプチャを閉じる
        /// </summary>
        public void ScreenClear()
        {
            LineAllErase();
            TimeTextClear();
            // Setting the property clears the guide group through GuideDraw.
            guideMode = 0;
            tbDrawing.DrawLayerAllClear(false);
            // The background image stays in the layer; only the mode goes back to none.
            captureMode = 0;
        }

        /// <summary>
        /// 確定線を全て消す（背景は残す）
        /// </summary>
        public void LineAllErase()
        {
            // All three bitmaps are created together, so this one check covers them.
            if (lineBitmap == null) return;
            lineBitmap.Clear();
            interimBitmap.Clear();
            cursorBitmap.Clear();
        }

        public void CursorLayerClear()
        {
            if (cursorBitmap != null) cursorBitmap.Clear();
        }

        /// <summary>
        /// 再生用のレイヤーと手書きの切り替え。再生の仮線とカーソルを消して、手書きの線だけを見せる
        /// </summary>
        public void DrawLayerModeChange()
        {
            if (interimBitmap == null) return;
            interimBitmap.Clear();
            cursorBitmap.Clear();
        }

        /// <summary>
        /// 消しゴム（形状 8, 9, 10）で確定線を消す。大きさと位置は保存される描画データと同じ
        /// </summary>
        public void SetEraseState(Point point)
        {
            // Erasing works only in line-eraser mode and only after a capture has built the
            // layers.
            if (!LineEraserMode || lineBitmap == null) return;
            int x = (int)point.X;
            int y = (int)point.Y;
            System.Drawing.Rectangle rect;
            switch (tbDrawing.shapeTypeIndex)
            {
                case 8:
                    // Shape 8 erases a 31 × 19 box with the point near its centre; at (100, 50) it
                    // covers x 85 to 115 and y 41 to 59.
                    rect = new System.Drawing.Rectangle(x - 15, y - 9, 31, 19);
                    break;
                case 9:
                    // Shape 9 erases a box about twice as large, 62 × 38.
                    rect = new System.Drawing.Rectangle(x - 31, y - 19, 62, 38);
                    break;
                case 10:
                    // Sizes 0, 1, 2 erase 4, 8 and 16 pixel squares.
                    int half = 2 << Math.Min((int)tbDrawing.penSizeIndex, 2);
                    // Sizes above 2 are capped at 16. Example: size 1 at (100, 50) gives half = 4
                    // and the square (96, 46, 8, 8).
                    rect = new System.Drawing.Rectangle(x - half, y - half, half * 2, half * 2);
                    break;
                default:
                    // Any other shape erases nothing.
                    return;
            }
            // Only the committed line bitmap is cleared, so the background and guide beneath it
            // show through.
            lineBitmap.ClearRectWritePixels(rect);
        }
        #endregion

        #region 時間表示
        /// <summary>
        /// 時間を画面に描く。0: カウントダウン（描いて1秒減らす）, 1: 残り録画時間（描いて1秒減らす）
        /// </summary>
        public void TimeTextDraw(int kind)
        {
            // Nothing is drawn before the first capture has built the text group.
            if (timeTextGroup == null) return;
            string text;
            double size;
            double top;
            if (kind == 0)
            {
                text = countDownTime.ToString();
                // The countdown is a quarter of the screen height and centred vertically; a height
                // of 1080 gives text 270 units high starting at 405.
                size = screenHeight / 4;
                top = (screenHeight - size) / 2;
                countDownTime--;
            }
            else
            {
                // Seconds are converted to ms. Example: 125 gives "00:02:05", and a negative value
                // shows as "00:00:00".
                text = GetTimetoSting(remainingRecordingTime * 1000.0);
                size = screenHeight / 20;
                // The remaining time is a twentieth of the screen height, with half its size as
                // the top margin.
                top = size / 2;
                remainingRecordingTime--;
            }
            // The pixels-per-dip value comes from dpiX, so the text is shaped for the actual
            // scaling. BuildGeometry then centres it horizontally using the measured width.
            FormattedText formatted = new FormattedText(text, CultureInfo.CurrentCulture, FlowDirection.LeftToRight,
                new Typeface("Segoe UI"), size, Brushes.White, dpiX / DPI_DEFAULT);
            Geometry geometry = formatted.BuildGeometry(new Point((screenWidth - formatted.Width) / 2, top));
            DrawingGroup group = (DrawingGroup)timeTextGroup;
            // The group is cleared first, so each call shows exactly one time text.
            group.Children.Clear();
            // A white fill with a 2-unit black outline stands out on both light and dark
            // backgrounds.
            group.Children.Add(new GeometryDrawing(Brushes.White, new Pen(Brushes.Black, 2), geometry));
        }

        private void TimeTextClear()
        {
            if (timeTextGroup == null) return;
            ((DrawingGroup)timeTextGroup).Children.Clear();
        }

        public string GetRecordingTime()
        {
            return GetTimetoSting(recordingTime);
        }

        /// <summary>
        /// ms を "00:00:00"（時:分:秒）にする
        /// </summary>
        public string GetTimetoSting(double milli)
        {
            // Negative values are clamped to zero. Example: 3723000 ms gives "01:02:03".
            return TimeSpan.FromMilliseconds(Math.Max(0, milli)).ToString(@"hh\:mm\:ss");
        }
        #endregion

        #region 録画
        /// <summary>
        /// 待機中はマイクをモニターだけしてレベルメーターを動かす
        /// </summary>
        public void StanbyMode(bool on)
        {
            // Ignored while recording, so that monitoring cannot switch the running recorder on or
            // off.
            if (recordingBusy) return;
            if (on)
            {
                // false only monitors the microphone; Rec(true) also writes the sound file.
                tbSoundRec.Rec(false);
            }
            else
            {
                tbSoundRec.Stop();
            }
        }

        /// <summary>
        /// 録画。start なし: 準備（描画データと時間を初期化）, true: 音声（VD.WAV）と描画の記録を始める
        /// </summary>
        public bool Rec(bool start = false)
        {
            if (!start)
            {
                // Preparing leaves the clocks stopped at zero; only Rec(true) starts them.
                tbDrawing.DrawDataBufferInitialize();
                tbDrawing.drawDataRecordTimer.Reset();
                recordingStopwatch.Reset();
                recordingTimeBase = 0;
                return true;
            }
            // If the sound cannot start, nothing else starts and recordingBusy stays false.
            if (!tbSoundRec.Rec(true))
            {
                return false;
            }
            // The draw log runs on the same clock as the sound from here on.
            tbDrawing.drawDataRecordTimer.Start();
            recordingStopwatch.Start();
            recordingBusy = true;
            // Removes the last countdown number once recording begins.
            TimeTextClear();
            return true;
        }

        /// <summary>
        /// 録画または再生を止める。録画なら描画データを DD.PMD に保存する。ガイドも止める
        /// </summary>
        public void Stop()
        {
            DrawUpdateTimerStop();
            // Setting the property clears the guide through GuideDraw.
            guideMode = 0;
            if (recordingBusy)
            {
                tbSoundRec.Stop();
                // The stopwatch is stopped, not reset, so recordingTime keeps the final length
                // until the next Rec().
                recordingStopwatch.Stop();
                // Pause sets this flag, so it is cleared before saving; otherwise a stop while
                // paused would leave it set.
                tbDrawing.drawAbort = false;
                // Saved by base name; the constructor's data version gives the .PMD extension.
                tbDrawing.Save(blockDataStorePath + "DD", dpiX, dpiY);
                recordingBusy = false;
                TimeTextClear();
            }
            // Playback is stopped only while a player exists.
            if (tbSoundPlay.wavePlayer != null)
            {
                tbSoundPlay.Stop();
            }
        }

        public void Pause()
        {
            if (recordingBusy)
            {
                // Monitoring only: the sound file stays open, and the draw log's clock stops and is
                // not restarted by pointer moves until Resume.
                tbSoundRec.Rec(false);
                tbDrawing.drawAbort = true;
                tbDrawing.drawDataRecordTimer.Stop();
                recordingStopwatch.Stop();
            }
            else if (tbSoundPlay.wavePlayer != null)
            {
                tbSoundPlay.Pause();
                DrawUpdateTimerStop();
                // Brings the drawing exactly to the paused sound position, which the last 10 ms
                // tick may not have reached.
                int position = tbSoundPlay.PositionMilli;
                DrawTo(position);
                PlayTimeShow(position);
            }
        }

        public void Resume()
        {
            if (recordingBusy)
            {
                // Switches the recorder from monitoring back to writing, and restarts both clocks.
                tbSoundRec.Rec(true);
                tbDrawing.drawAbort = false;
                tbDrawing.drawDataRecordTimer.Start();
                recordingStopwatch.Start();
            }
            else if (tbSoundPlay.IsPaused)
            {
                // After a seek while paused the sound starts again where the drawing now is.
                if (drawnMilli != tbSoundPlay.PositionMilli)
                {
                    if (!tbSoundPlay.Play(playSoundFileName, drawnMilli)) return;
                }
                else
                {
                    tbSoundPlay.Resume();
                }
                ((DispatcherTimer)drawUpdateTimer).Start();
            }
        }
        #endregion

        #region 再生
        /// <summary>
        /// 作業中のブロックを startMilli から再生する（描画は音声の位置に合わせる）
        /// </summary>
        /// <param name="startMilli">開始位置（ms）</param>
        /// <param name="blockImport">ブロック取込の音声（VD.WAV でなければ VD.wave）</param>
        public bool Play(int startMilli, bool blockImport = false)
        {
            string soundFileName = blockDataStorePath + "VD.WAV";
            // The fallback name is used only for imported blocks whose VD.WAV does not exist.
            if (blockImport && !File.Exists(soundFileName) && File.Exists(blockDataStorePath + "VD.wave"))
            {
                soundFileName = blockDataStorePath + "VD.wave";
            }
            // Loading needs the layers, so Play fails before any capture has been made.
            if (!DrawDataLoad(blockDataStorePath + "DD"))
            {
                return false;
            }
            // The drawing is brought to startMilli before the sound starts, so the first tick
            // continues from there.
            DrawDataPlay(startMilli, false);
            // If the sound fails, the drawing stays at startMilli and the timer is not started.
            if (!tbSoundPlay.Play(soundFileName, startMilli))
            {
                return false;
            }
            // Kept so that Resume can restart the same file after a seek.
            playSoundFileName = soundFileName;
            PlayTimeShow(startMilli);
            ((DispatcherTimer)drawUpdateTimer).Start();
            return true;
        }

        public void DrawUpdateTimerStop()
        {
            if (drawUpdateTimer != null)
            {
                ((DispatcherTimer)drawUpdateTimer).Stop();
            }
        }

        /// <summary>
        /// 読み込んだ描画データを始めから untilMilli まで描き直す（音声なし）。上描画も描き直しも同じ結果
        /// </summary>
        public void DrawDataPlay(int untilMilli, bool overDraw)
        {
            if (drawReproducer == null) return;
            // The reproducer is reset and all three bitmaps are cleared, so drawing from 0 gives
            // the same picture whatever was drawn before.
            drawReproducer.DrawDataInitialize();
            lineBitmap.Clear();
            interimBitmap.Clear();
            cursorBitmap.Clear();
            drawnMilli = 0;
            DrawTo(untilMilli);
        }

        /// <summary>
        /// 描画データ（拡張子なし）を読み込み、最後まで描いてシークバーを合わせる
        /// </summary>
        public bool LoadDraw(string fileName)
        {
            if (!DrawDataLoad(fileName))
            {
                return false;
            }
            // Draws to the end so that the whole drawing shows; 3000 records end at 30000 ms,
            // which shows as "00:00:30".
            DrawDataPlay(drawLengthMilli, false);
            PlayTimeShow(drawLengthMilli);
            return true;
        }

        private bool DrawDataLoad(string fileName)
        {
            // Without bitmaps from a capture, nothing is loaded.
            if (lineBitmap == null) return false;
            try
            {
                TeachBoard.Data.PenMoveData[] drawData = TeachBoardFileReader.GetDrawingResource(fileName + DRAW_EXTENSION);
                System.Drawing.Size size = new System.Drawing.Size((int)Math.Round(screenWidth), (int)Math.Round(screenHeight));
                // One reproducer is reused for later loads. LayerDispose drops it when the layers
                // are rebuilt, so the next load makes a new one at the current size.
                if (drawReproducer == null)
                {
                    drawReproducer = new TeachBoardDrawReproducer_DWB(drawData, size);
                }
                else
                {
                    drawReproducer.ResettingDrawData(drawData, size);
                }
                // Example: 3000 records × 10 ms = 30000 ms, which becomes the drawing's end and
                // the slider's maximum.
                drawLengthMilli = drawData.Length * DRAW_MILLIS_PER_DATA;
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                return false;
            }
            if (seekSlider != null)
            {
                // Lowering Maximum can move Value and raise ValueChanged; this flag stops that
                // change from redrawing.
                seekUpdating = true;
                seekSlider.Minimum = 0;
                seekSlider.Maximum = drawLengthMilli;
                seekUpdating = false;
            }
            return true;
        }

        /// <summary>
        /// 描画済みの位置から milli まで描く。戻る時は始めから描き直す
        /// </summary>
        private void DrawTo(int milli)
        {
            if (drawReproducer == null) return;
            // Draws the range from the last drawn position to milli, passing all three bitmaps to
            // the reproducer.
            drawReproducer.DrawingRangeMilli(lineBitmap, cursorBitmap, interimBitmap, new int[] { drawnMilli, milli }, true);
            // Stored so that the next call continues from here and Resume can compare it with the
            // sound position.
            drawnMilli = milli;
        }

        private void PlayTimeShow(int milli)
        {
            if (seekSlider != null)
            {
                seekUpdating = true;
                // The slider is clamped to its maximum because the sound can run past the
                // drawing's length. The label below shows the unclamped time.
                seekSlider.Value = Math.Min(milli, seekSlider.Maximum);
                seekUpdating = false;
            }
            if (playTimeLabel != null)
            {
                playTimeLabel.Content = GetTimetoSting(milli);
            }
        }

        private void DrawUpdateTimer_Tick(object sender, EventArgs e)
        {
            // Playback was stopped elsewhere, so the timer stops itself.
            if (tbSoundPlay.wavePlayer == null)
            {
                DrawUpdateTimerStop();
                return;
            }
            // The drawing follows the sound position, so late ticks still draw up to the right
            // place.
            int position = tbSoundPlay.PositionMilli;
            DrawTo(position);
            PlayTimeShow(position);
        }

        private void SoundPlay_PlaybackEnded(object sender, EventArgs e)
        {
            // The end of the sound draws the rest of the drawing.
            DrawUpdateTimerStop();
            // Drawing to the full length rather than the sound position means every record gets
            // drawn.
            DrawTo(drawLengthMilli);
            PlayTimeShow(drawLengthMilli);
        }

        private void SeekSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Only a seek by the user while nothing plays redraws; playback moves the bar itself.
            if (seekUpdating || (tbSoundPlay.wavePlayer != null && !tbSoundPlay.IsPaused)) return;
            // The drawing follows the user's seek, and drawnMilli takes the new value that Resume
            // later compares.
            DrawTo((int)e.NewValue);
            if (playTimeLabel != null)
            {
                playTimeLabel.Content = GetTimetoSting(e.NewValue);
            }
        }
        #endregion

        #region ブロックファイル
        /// <summary>
        /// 作業中のブロック（SS.BMP, DD.PMD, VD.WAV）を、同じ名前の .JPG, .PMD, .MP3 として保存する
        /// </summary>
        /// <param name="presentation">true: コンテンツ名_ブロック番号で保存</param>
        /// <param name="name">名前（なければ通し番号）</param>
        public bool BlockDataSave(bool presentation, string name = null)
        {
            string imageFileName = blockDataStorePath + "SS.BMP";
            string drawFileName = blockDataStorePath + "DD" + DRAW_EXTENSION;
            string soundFileName = blockDataStorePath + "VD.WAV";
            // All three working files must exist; otherwise nothing is written and the method
            // returns false.
            if (!File.Exists(imageFileName) || !File.Exists(drawFileName) || !File.Exists(soundFileName))
            {
                return false;
            }
            try
            {
                if (presentation)
                {
                    // Example: an imported file named Lesson1 with any extension, and block 3,
                    // give "Lesson1_03". Any name that was passed in is ignored.
                    name = Path.GetFileNameWithoutExtension(importContentsDataName) + "_" + blockDataIndex.ToString("D2");
                }
                else if (string.IsNullOrEmpty(name))
                {
                    // A passed name is used as given; only a null or empty one gets a sequential
                    // number.
                    name = BlockSequentialNameGet();
                }
                string saveFileName = blockDataStorePath + name;

                // The sound is converted before anything is written, so a conversion error leaves
                // no new files.
                byte[] sound = FormatConverter.WavetoMp3(File.ReadAllBytes(soundFileName), MP3_BITRATE);
                // The image is saved under the base name with no extension.
                if (!tbImage.Save(imageFileName, saveFileName, ImageSaveFormat.JPEG))
                {
                    return false;
                }
                // Any existing file with the same name is overwritten.
                File.Copy(drawFileName, saveFileName + DRAW_EXTENSION, true);
                File.WriteAllBytes(saveFileName + BLOCK_SOUND_EXTENSION, sound);
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                return false;
            }
            return true;
        }

        /// <summary>
        /// 次の通し番号の名前（使われていない番号まで進める）
        /// </summary>
        private string BlockSequentialNameGet()
        {
            // Starts from the stored number, treating a negative value as 0.
            int number = 0;
            tbSetting.BlockDataSequentialNumberLoad(false, ref number);
            number = Math.Max(number, 0);
            string name;
            // Skips every number that already has a file with that base name. Example: stored 7
            // with "0008.JPG" present gives "0009". Numbers above 9999 just get longer.
            do
            {
                number++;
                name = number.ToString("D4");
            } while (Directory.GetFiles(blockDataStorePath, name + ".*").Length > 0);
            // The number is stored before any file uses it, so the next call starts after it.
            tbSetting.BlockSequentialNumberSave(false, number);
            return name;
        }

        /// <summary>
        /// DD.PMD と VD.WAV を DD{suffix}.PMD と VD{suffix}.WAV に退避する
        /// </summary>
        public bool BlockDataEvacuate(string suffix)
        {
            try
            {
                // Overwrites any older backup with the same suffix; suffix "1" writes DD1.PMD and
                // VD1.WAV.
                File.Copy(blockDataStorePath + "DD" + DRAW_EXTENSION, blockDataStorePath + "DD" + suffix + DRAW_EXTENSION, true);
                File.Copy(blockDataStorePath + "VD.WAV", blockDataStorePath + "VD" + suffix + ".WAV", true);
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                return false;
            }
            return true;
        }

        /// <summary>
        /// 退避した DD{suffix}.PMD と VD{suffix}.WAV を戻して消す
        /// </summary>
        public bool BlockDataReverted(string suffix)
        {
            try
            {
                // The backups are deleted only after both copies succeed, so a failed copy keeps
                // them.
                File.Copy(blockDataStorePath + "DD" + suffix + DRAW_EXTENSION, blockDataStorePath + "DD" + DRAW_EXTENSION, true);
                File.Copy(blockDataStorePath + "VD" + suffix + ".WAV", blockDataStorePath + "VD.WAV", true);
                File.Delete(blockDataStorePath + "DD" + suffix + DRAW_EXTENSION);
                File.Delete(blockDataStorePath + "VD" + suffix + ".WAV");
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                return false;
            }
            return true;
        }

        /// <summary>
        /// 作業中のブロックのファイルと作業フォルダーの中身を消す
        /// </summary>
        /// <param name="flag">失敗した時にメッセージを出すか</param>
        public bool TemporaryDataDelete(bool flag)
        {
            bool result = true;
            // Each file is tried on its own, so one failure does not stop the rest. File.Delete
            // does not treat a file that does not exist as an error.
            foreach (string name in WORK_FILE_NAMES)
            {
                try
                {
                    File.Delete(blockDataStorePath + name);
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                    result = false;
                }
            }
            try
            {
                if (Directory.Exists(workDataStorePath))
                {
                    // Only files are removed, at every depth; the subfolders stay.
                    foreach (string fileName in Directory.GetFiles(workDataStorePath, "*", SearchOption.AllDirectories))
                    {
                        File.Delete(fileName);
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                result = false;
            }
            if (!result && flag)
            {
                // Shows error 0 from this class's language section, once, however many deletes
                // failed.
                tbLocalize.MessageSearch("E", 0, null, false);
            }
            return result;
        }
        #endregion

        #region 設定
        /// <summary>
        /// 格納先、生産性バーの配置、カーソル表示、ペンをレジストリに保存する
        /// </summary>
        public bool SettingDataSave()
        {
            // Stops at the first failure, so the settings after it are not written.
            if (!tbSetting.StorePathNameSave(true, blockDataStorePath, contentsDataStorePath)) return false;
            if (!tbSetting.ProductionBarViewLayoutSave(true, productionBarViewLayout.horizontalViewLayout, productionBarViewLayout.columnViewLayout)) return false;
            if (!tbSetting.ProductionBarCursorVisibleStatusSave(true, productionBarCursorViewVisibleStatus)) return false;
            if (tbDrawing != null && !PenSettingSave()) return false;
            return true;
        }

        /// <summary>
        /// レジストリから設定を読み込む。ない値は既定値（格納先は &lt;ドキュメント&gt;\TeachBoard\Block\ と Contents\）
        /// </summary>
        /// <returns>すべて読めたら true</returns>
        public bool SettingDataLoad()
        {
            bool result = true;
            string blockPath = null;
            string contentsPath = null;
            // A failed read still falls back to the default folders; only the result reports the
            // failure.
            if (!tbSetting.StorePathNameLoad(false, ref blockPath, ref contentsPath)) result = false;
            // Both paths end in a separator after this step; "C:\Work" becomes "C:\Work\".
            blockDataStorePath = StorePathGet(blockPath, BLOCK_FOLDER_NAME);
            contentsDataStorePath = StorePathGet(contentsPath, CONTENTS_FOLDER_NAME);
            try
            {
                Directory.CreateDirectory(blockDataStorePath);
                Directory.CreateDirectory(contentsDataStorePath);
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                result = false;
            }

            bool horizontalViewLayout = false;
            bool columnViewLayout = false;
            // A failed read leaves both flags false, which means the right side and one column.
            if (!tbSetting.ProductionBarViewLayoutLoad(false, ref horizontalViewLayout, ref columnViewLayout)) result = false;
            productionBarViewLayoutStruct layout = new productionBarViewLayoutStruct();
            layout.horizontalViewLayout = horizontalViewLayout;
            layout.columnViewLayout = columnViewLayout;
            // The struct is filled and then assigned as a whole, because the property returns a
            // copy whose fields cannot be set in place.
            productionBarViewLayout = layout;

            // A missing value reads as visible.
            bool visible = true;
            if (!tbSetting.ProductionBarCursorVisibleStatusLoad(false, ref visible)) result = false;
            productionBarCursorViewVisibleStatus = visible;

            // During construction tbDrawing already exists at this point, but tbSoundRec does not
            // yet.
            if (tbDrawing != null && !PenSettingLoad()) result = false;
            // The voice is written where the blocks are, also after the folder changed.
            if (tbSoundRec != null) VoiceDataStorePathSet();
            return result;
        }

        /// <summary>
        /// レジストリの設定を全て消し、既定値に戻す
        /// </summary>
        public bool SettingAllClear()
        {
            bool result = tbSetting.TbRegistryAllDelete();
            // Reloading after the delete puts every field back to its default.
            SettingDataLoad();
            // The result reports only whether the delete worked.
            return result;
        }

        // Separate methods, so that the settings also load where the pen and the recorder cannot.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void VoiceDataStorePathSet()
        {
            tbSoundRec.VoiceDataStorePath = blockDataStorePath;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool PenSettingSave()
        {
            return tbSetting.PenSettingSave(true, tbDrawing.shapeTypeIndex, tbDrawing.penSizeIndex, tbDrawing.penColorIndex);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool PenSettingLoad()
        {
            // -1 stands for a value the registry does not hold.
            int shape = -1;
            int size = -1;
            int color = -1;
            if (!tbSetting.PenSettingLoad(false, ref shape, ref size, ref color)) return false;
            // A missing value reads as -1 and keeps the current one.
            if (shape >= 0) tbDrawing.shapeTypeIndex = (byte)shape;
            if (size >= 0) tbDrawing.penSizeIndex = (byte)size;
            if (color >= 0) tbDrawing.penColorIndex = (byte)color;
            return true;
        }

        /// <summary>
        /// 格納先のフォルダー（"\"で終わる）。なければ &lt;ドキュメント&gt;\TeachBoard\{folderName}\
        /// </summary>
        private static string StorePathGet(string path, string folderName)
        {
            if (string.IsNullOrEmpty(path))
            {
                path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), SYSTEM_FOLDER_NAME, folderName);
            }
            // Either separator counts as an ending, since paths are later joined by string
            // concatenation.
            if (!path.EndsWith("\\") && !path.EndsWith("/"))
            {
                path += Path.DirectorySeparatorChar;
            }
            return path;
        }
        #endregion
    }
}
