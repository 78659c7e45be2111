/*
 * Records pointer input as timestamped DrawData records, shows live previews of straight, double,
 * dashed, wavy, elliptical and rectangular shapes on an InkCanvas, and writes the records to a
 * binary file of fixed 10 ms slots. penDataVersion has to be set before Initialize.
 * DrawDataBufferInitialize and DrawFlagTableCreate have to run before recording and saving: until
 * then drawDataList is null, so nothing is recorded, and lookups fail on the null table. For each
 * pointer event, Drawing rebuilds the preview from downPoint and reports through isAbsorb whether
 * a line snapped to horizontal or vertical. DrawDataGetV2 then stores the point, snapped the same
 * way, with a time taken from the stopwatch plus stackTimer. EraseDrawDataRange trims records and
 * moves stackTimer so later times continue from the cut, and Save or OldSave map each record
 * through drawFlagTable to one command per slot.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;

namespace TB3_Class
{
    /// <summary>
    /// Holds one recording session: the record list, the stopwatch with its carried-over offset,
    /// the preview stroke group and the command table. Nothing is locked, and recCanvas and its
    /// strokes are WPF objects that throw when used from a thread other than the one that created
    /// them.
    /// </summary>
    public class TB_Drawing
    {
        /// <summary>
        /// Null until DrawDataBufferInitialize creates it, and while it is null DrawDataGetV2
        /// records nothing. Only this class replaces the list, but callers can read and change its
        /// contents through the getter.
        /// </summary>
        public List<DrawData> drawDataList
        {
            get; private set;
        }
        /// <summary>
        /// Anchor of the current shape, set on Down or on the first Drawing move with no preview
        /// group. Every shape helper measures from it, and DrawDataGetV2 snaps recorded points
        /// against it when isAbsorb is set.
        /// </summary>
        private Point downPoint;                /* 左クリックを押した座標 */
        /// <summary>
        /// Latest point passed to Drawing; the shape helpers receive it as their end point.
        /// </summary>
        private Point currentPoint;             /* 現在のマウスカーソル位置 */
        /// <summary>
        /// Strokes of the preview currently on the canvas. Drawing removes them from recCanvas and
        /// rebuilds them on each move, so only the latest shape shows. Up clears this group without
        /// removing its strokes from the canvas, which leaves the last preview drawn. It is null
        /// until the first Down or move, and DrawLayerAllClear sets it back to null.
        /// </summary>
        private StrokeCollection drawStrokes;   /* 一時的な描画を行うための値 */
        /// <summary>
        /// Last record built by DrawDataGetV2, replaced by a new struct on each recorded call;
        /// DrawLayerAllClear reuses its tool, colour and position for the clear records.
        /// </summary>
        public DrawData currentDrawData;        /* リアルタイムの描画データ */
        /// <summary>
        /// Set by the straight, double, dashed and wavy helpers when they snap, and reset at the
        /// start of every Drawing call. DrawDataGetV2 reads it, so a recorded point follows the
        /// preview's snap only when Drawing ran for that point first.
        /// </summary>
        private bool isAbsorb;                  /* 直線モード時、他の直線に吸着しているか */
        /// <summary>
        /// Snap threshold in pixels, compared with a strict less-than. Start (100, 100) and end
        /// (300, 115) differ by 15 in Y, so the end becomes (300, 100); a gap of exactly 20 does
        /// not snap. EllipseStroke uses the same value to decide when to draw a circle.
        /// </summary>
        private const int DIFF_PIXCELS = 20;


        /// <summary>
        /// Gesture phase passed to Drawing. The alias members share values with the first four, so
        /// Start and StartPoint run the Down case, Drag runs Drawing and StopPoint runs Up.
        /// </summary>
        public enum DrawState                   /* 定数:描画操作 */
        {
            Down = 0,
            Drawing = 1,
            Up = 2,
            Cancel = 3,
            // 呼び出し側（TB3_System）の名前: 押す = Down, 動かす = Drawing, 離す = Up
            Start = Down,
            StartPoint = Down,
            Drag = Drawing,
            StopPoint = Up,
        }

        /// <summary>
        /// One recorded input sample. Coordinates are truncated to ints when stored, and the
        /// selection indices are kept as given so the saves can look up the command later.
        /// </summary>
        public struct DrawData
        {
            public bool buttonFlag;
            public int x;
            public int y;
            public int shapeTypeSelectIndex;
            public int penSizeSelectIndex;
            public int penColorSelectIndex;
            public byte cursorMode;
            public byte dragAndClickCount;
            public bool allClear;
            public byte captureMode;
            /// <summary>
            /// Milliseconds on the recording timeline, the stopwatch reading plus stackTimer; Save
            /// and OldSave divide it by 10 to pick a slot.
            /// </summary>
            public long elapsedTimeMilli;
        }


        /// <summary>
        /// Initialize reads this to choose the file extension and passes it on to TB_Pen, so it has
        /// to be set before Initialize; changing it afterwards does not change the extension.
        /// </summary>
        byte penDataVersionProperty;            /* 描画データの保存バージョン */
        public byte penDataVersion
        {
            get { return penDataVersionProperty; }
            set { penDataVersionProperty = value; }
        }

        /// <summary>
        /// Command table indexed as [shape 0-12, size 0-2, colour 0-6, cursor mode 0-2, drag and
        /// click count 0-2]. DrawFlagTableCreate builds it, and any cell it does not set stays 0.
        /// DrawFlagSearch throws IndexOutOfRangeException for any index outside these ranges.
        /// </summary>
        private short[, , , ,] drawFlagTable ;  /* 描画データ取得用テーブル */
        byte shapeTypeIndexProperty;            /* 形状インデックス */
        public byte shapeTypeIndex
        {
            get { return shapeTypeIndexProperty; }
            set { shapeTypeIndexProperty = value; }
        }

        byte penSizeIndexProperty;              /* ペンサイズインデックス */
        public byte penSizeIndex
        {
            get { return penSizeIndexProperty; }
            set { penSizeIndexProperty = value; }
        }

        byte penColorIndexProperty;             /* ペン色インデックス（パレット順） */
        public byte penColorIndex
        {
            get { return penColorIndexProperty; }
            set { penColorIndexProperty = value; }
        }

        /// <summary>
        /// Copied into every record and used as the table's last index. A count of 0 selects the
        /// shared row 12 for drawing shapes, counts 1 and 2 select per-shape entries, and a count
        /// of 2 with an eraser selects the clear command. Values above 2 fall outside the table.
        /// </summary>
        public byte dragAndClickCountProperty;  /* カーソルプロパティ値:ドラック＆クリック回数 */
        public byte dragAndClickCount
        {
            get { return dragAndClickCountProperty; }
            set { dragAndClickCountProperty = value; }
        }

        /// <summary>
        /// Copied into every record and used as the cursor mode index of the table, so drawing
        /// shapes accept only 0 to 2.
        /// </summary>
        public byte cursorModeProperty;         /* カーソルプロパティ値:モード（Mouse/Touch/Pen） */
        public byte cursorMode
        {
            get { return cursorModeProperty; }
            set { cursorModeProperty = value; }
        }

        /// <summary>
        /// While this is true, DrawDataGetV2 neither records nor starts the stopwatch; records
        /// already stored are kept.
        /// </summary>
        bool drawAbortProperty;                 /* 描画を中止するかどうか */
        public bool drawAbort 
        {
            get { return drawAbortProperty; }
            set { drawAbortProperty = value; }
        }

        bool isUndoProperty;                    /* アンドゥ操作中かどうか */
        /// <summary>
        /// The setter also disables input on recCanvas while the value is true, so recCanvas has to
        /// be assigned before the first set; Initialize assigns it before setting this to false.
        /// DrawDataGetV2 does not start the stopwatch while this is true.
        /// </summary>
        public bool IsUndo 
        {
            get { return isUndoProperty; }
            set
            {
                isUndoProperty = value;
                recCanvas.IsEnabled = !value;
            }
        }

        /// <summary>
        /// Canvas that shows the previews and takes input. Drawing, the IsUndo setter and
        /// DrawLayerAllClear all dereference it and throw NullReferenceException while it is null.
        /// </summary>
        InkCanvas recCanvasProperty;            /* 描画先のInkCanvas */
        public InkCanvas recCanvas
        {
            get { return recCanvasProperty; }
            set { recCanvasProperty = value; }
        }

        /// <summary>
        /// Appended to the file name by Save and OldSave; Initialize sets it from penDataVersion.
        /// </summary>
        string extensionProperty;               /* 描画データファイルの拡張子 */
        public string extension
        {
            get { return extensionProperty ; }
            set { extensionProperty = value; }
        }

        /// <summary>
        /// Runs only while a stroke is being recorded. The first move event in DrawDataGetV2 starts
        /// it; Save, OldSave and EraseDrawDataRange stop it; EraseDrawDataRange and
        /// DrawDataBufferDispose reset it. It is null until Initialize.
        /// </summary>
        Stopwatch drawDataRecordTimerProperty;  /* 描画データロガーのストップウォッチ */
        public Stopwatch drawDataRecordTimer
        {
            get { return drawDataRecordTimerProperty; }
            set { drawDataRecordTimerProperty = value; }
        }

        /// <summary>
        /// Total timeline length, the stopwatch time plus stackTimer milliseconds: 2 s elapsed with
        /// stackTimer 1500 gives 3.5 s. It throws NullReferenceException before Initialize creates
        /// the stopwatch.
        /// </summary>
        public TimeSpan RecordingTime => drawDataRecordTimer.Elapsed.Add(TimeSpan.FromMilliseconds(stackTimer));
        /// <summary>
        /// Milliseconds kept from before the last stopwatch reset. EraseDrawDataRange sets it to
        /// the cut point, so new records continue the timeline instead of restarting at 0.
        /// Initialize, DrawDataBufferInitialize and DrawDataBufferDispose set it back to 0.
        /// </summary>
        private long stackTimer = 0;

        /// <summary>
        /// Only DrawDataBufferInitialize changes it in this class, resetting it to 0 along with the
        /// other per-session values.
        /// </summary>
        long beforeProgressTimeProperty;        /* 初めて進捗状態を取得したときの時間 */
        public long beforeProgressTime
        {
            get { return beforeProgressTimeProperty; }
            set { beforeProgressTimeProperty = value; }
        }

        /// <summary>
        /// 消しゴムのサイズ
        /// </summary>
        Point EraserSize = new Point(15, 9);

        /// <summary>
        /// 消しゴム２のサイズ
        /// </summary>
        Point Eraserx2Size = new Point(15 * 2 + 1, 9 * 2 + 1);

        /// <summary>
        /// 小さい消しゴムのサイズ
        /// </summary>
        Point EraserSmallSize = new Point(2, 2);

        /// <summary>
        /// 高優先度コマンド	
        /// </summary>
        int[] hpriorityCommands = new []
        {
            -184,		// 黒
            -181,		// 青
            -179,		// 緑
            -185,		// 赤
            -180,		// 水色
            -182,		// ピンク
            -183,		// 黄
            584,	// 黒
            581,	// 青
            579,	// 緑
            585,	// 赤
            580,	// 水色
            582,	// ピンク
            583,	// 黄
            184,	// 黒
            181,	// 青
            179,	// 緑
            185,	// 赤
            180,	// 水色
            182,	// ピンク
            183,	// 黄
            3,	// 図形表示	
        };

        /// <summary>
        /// Commands that IsDrawingCommand treats as non-drawing. They are the eraser entries for
        /// drag and click count 0, every value of row 12 (any drawing shape with count 0), and 0.
        /// Zero is also the value of unset table cells and of the slots Save fills before the first
        /// record.
        /// </summary>
        int[] floatingCommands = new []
        {
            0,
            2200,
            2201,
            2110,
            2111,
            3200,
            3201,
            3202,
            -501,
            -502,
            -503,
            -504,
            -505,
            -506,
            -507,
            -601,
            -602,
            -603,
            -604,
            -605,
            -606,
            -607,
            -701,
            -702,
            -703,
            -704,
            -705,
            -706,
            -707,
        };

        /// <summary>
        /// Created by Initialize; its recDrawLayerDA supplies the colour, size and tip of every
        /// preview stroke.
        /// </summary>
        public TB_Pen tbPen;
        /// <summary>
        /// Shows the error message when a save fails. It is created in the constructor with a fixed
        /// id and released in the finalizer.
        /// </summary>
        TB_Localize tbLocalize;

        public TB_Drawing()
        {
            tbLocalize = new TB_Localize("3004");
        }

        /// <summary>
        /// Runs during garbage collection, so tbLocalize is released at an unpredictable time after
        /// the object is dropped.
        /// </summary>
        ~TB_Drawing()
        {
            tbLocalize.Dispoase();
        }

        /// <summary>
        /// Prepares the instance and has to run before DrawDataGetV2, Drawing, the saves and the
        /// IsUndo setter. It sets the extension, binds the canvas, creates and configures the pen,
        /// and makes a fresh, stopped stopwatch with a zero offset. It leaves the record list as it
        /// is.
        /// </summary>
        public void Initialize(InkCanvas penCanvas)
        {
            /* 拡張子の設定 */
            if (penDataVersionProperty == 2)
            {
                extensionProperty = ".PMD";
            }
            else
            {
                extensionProperty = ".TB3DD";
            }
            /* ペンキャンバスの設定 */
            recCanvas = penCanvas;
            /* ペンクラスの初期化 */
            tbPen = new TB_Pen();
            // Copied before tbPen.Initialize so the pen is initialised with the version already
            // set.
            tbPen.penDataVersion = this.penDataVersionProperty;
            tbPen.Initialize();
            tbPen.PenSizeTableSetting(0, null);       // 0 = 組み込みの表
            tbPen.PenSizeChange(recCanvas, 0, 2);
            tbPen.PenColorPaletteSetting(0, null);    // 0 = 組み込みのパレット
            tbPen.CursorAndPenColorChange(recCanvas, 0, 2, 2, 0, true);

            tbPen.recDrawLayerDA.IgnorePressure = true;	//レコーディングレイヤーの設定をArtverと同じにするため
            // The canvas uses these attributes for strokes the user draws directly, so those
            // strokes also ignore pressure.
            recCanvas.DefaultDrawingAttributes = tbPen.recDrawLayerDA;
            
            /* アンドゥ操作中かどうか */
            IsUndo = false;

            // Cleared together with the new stopwatch below, so RecordingTime starts at zero.
            stackTimer = 0;
            /* 描画データ用のストップウォッチ生成 */
            drawDataRecordTimer = new Stopwatch();
        }

        /// <summary>
        /// Starts a new record buffer: a fresh list and last record, a zero offset, and a cleared
        /// anchor, snap flag and drag and click count. The stopwatch is not touched here. Any time
        /// it already holds is therefore added to the next records unless Initialize or
        /// DrawDataBufferDispose reset it first.
        /// </summary>
        public void DrawDataBufferInitialize()
        {
            /* 描画データバッファの初期化 */
            currentDrawData = new DrawData();
            drawDataList = new List<DrawData>();
            /* ストップウォッチのタイマの初期化 */
            stackTimer = 0;
            beforeProgressTime = 0;
            /* ドラック＆クリック回数の初期化 */
            downPoint = new Point();
            currentPoint = new Point();
            isAbsorb = false;
            // With the count at 0, records stored before the caller sets it again look up row 12
            // for drawing shapes.
            dragAndClickCount = 0;
        }

        /// <summary>
        /// Empties the record list without dropping it, so recording can continue, and puts the
        /// timeline back to zero. The offset is cleared only when the stopwatch exists.
        /// </summary>
        public void DrawDataBufferDispose()
        {
            if(drawDataList != null)
            {
                drawDataList.Clear();
            }
            if(drawDataRecordTimer != null)
            {
                drawDataRecordTimer.Reset();
                // Cleared together with the reset, so RecordingTime reads zero afterwards.
                stackTimer = 0;
            }
        }


        /// <summary>
        /// ストローク毎の描画データを収集するメソッド
        /// </summary>
        /// <param name="flag">座標変換を行うかのフラグ</param>
        /// <param name="buttonFlag">ボタンの状態</param>
        /// <param name="shapeTypeSelectIndex">選択された形状</param>
        /// <param name="penSizeSelectIndex">選択されたペンサイズ</param>
        /// <param name="penColorSelectIndex">選択されたペンカラー</param>
        /// <param name="point">描画位置の座標</param>
        /// <param name="moveEventFlag">MouseMoveイベントかどうか</param>
        /// <param name="allClearCheckFlag">画面クリアが押されているか</param>
        /// <param name="captureModeFlag">スクリーンキャプチャ中かどうか</param>
        public void DrawDataGetV2(bool flag, bool buttonFlag, int shapeTypeSelectIndex, int penSizeSelectIndex, int penColorSelectIndex, Point point, bool moveEventFlag,
        bool allClearCheckFlag, byte captureModeFlag)
        {
            // No record is taken before DrawDataBufferInitialize or while drawAbort is set.
            if (drawDataList != null && !drawAbort)
            {
                // Records only while the stopwatch runs. The move event that starts it is not
                // itself recorded, because the start below comes after this check; recording
                // begins with the following call.
                if (drawDataRecordTimer.IsRunning)
                {
                    currentDrawData = new DrawData();
                    // Snaps the stored point the same way the last preview did, testing Y before X
                    // like the stroke helpers.
                    Point current = isAbsorb ? DiffAbsorb(downPoint, point) : point;

                    // The cast truncates toward zero, so 12.9 is stored as 12.
                    currentDrawData.x = (int)current.X;
                    currentDrawData.y = (int)current.Y;
                    currentDrawData.buttonFlag = buttonFlag;
                    currentDrawData.shapeTypeSelectIndex = shapeTypeSelectIndex;
                    currentDrawData.penSizeSelectIndex = penSizeSelectIndex;
                    currentDrawData.penColorSelectIndex = penColorSelectIndex;
                    // Cursor mode and drag and click count come from this object's current
                    // properties, not from the parameters.
                    currentDrawData.cursorMode = cursorModeProperty;
                    currentDrawData.dragAndClickCount = dragAndClickCountProperty;
                    currentDrawData.allClear = allClearCheckFlag;
                    currentDrawData.captureMode = captureModeFlag;
                    // Timestamp on the whole timeline: 250 ms on the stopwatch after a cut at 4000
                    // gives 4250.
                    currentDrawData.elapsedTimeMilli = drawDataRecordTimer.ElapsedMilliseconds + stackTimer;
                    drawDataList.Add(currentDrawData);
                }

                // Only a move event starts logging, and never during undo. Calls with
                // moveEventFlag false, such as the clear records, never start it.
                if (moveEventFlag && !drawDataRecordTimer.IsRunning && !IsUndo)
                {
                    /* ストローク中の描画データのロギングを開始する */
                    drawDataRecordTimer.Start();
                }
            }
        }

        /// <summary>
        /// Straightens a point against the anchor. Y is tested first, so when both gaps are below
        /// 20 the result is horizontal. Start (100, 100) and end (110, 290) have a Y gap of 190 but
        /// an X gap of 10, so the method returns (100, 290).
        /// </summary>
        private Point DiffAbsorb(Point start, Point end)
        {
            if (Math.Abs(start.Y - end.Y) < DIFF_PIXCELS)
            {
                return new Point(end.X, start.Y);
            }
            if (Math.Abs(start.X - end.X) < DIFF_PIXCELS)
            {
                return new Point(start.X, end.Y);
            }
            return end;
        }



        /// <summary>
        /// Removes records between the first one past start and the first one past end. end 0 removes
        /// every record after start and carries start over through stackTimer; otherwise the last
        /// kept time carries over. Afterwards the stopwatch is reset.
        /// </summary>
        public bool EraseDrawDataRange(long start, long end = 0)
        {
            // Stopwatchを止める
            if (drawDataRecordTimer.IsRunning)
            {
                // The stopwatch stops before anything else, including the early false return, so
                // recording resumes only when the next move event restarts it.
                drawDataRecordTimer.Stop();
            }

            // A start later than a non-zero end is rejected without changing the list or the
            // offset, but the stopwatch stays stopped.
            if (start > end && end != 0) return false;

            // To the end: every record after start goes and the timeline resumes exactly at start,
            // where the caller cuts the sound.
            if (end == 0)
            {
                // Records at 0, 50, 120 and 200 ms with start 100 keep 0 and 50 and set stackTimer
                // to 100. After the reset, the next record is stamped 100 plus the new elapsed
                // time.
                drawDataList.RemoveAll(d => d.elapsedTimeMilli > start);
                stackTimer = start;
                drawDataRecordTimerProperty.Reset();
                return true;
            }

            // Both indices stay 0 when no record is later than start, so the removal below then
            // removes nothing.
            int startIndex = 0;
            int endIndex = 0;

            int indexCount = 0;
            long targetTime = start;

            // Single pass: targetTime is start until the first record past it is found, then end
            // until the first record past end is found.
            foreach (var drawData in drawDataList)
            {
                if (drawData.elapsedTimeMilli > targetTime)
                {
                    if (targetTime == start)
                    {
                        // The first record past start is kept; removal begins after it.
                        startIndex = indexCount;
                        if (end == 0)
                        {
                            endIndex = drawDataList.Count - 1;
                            break;
                        }
                        // Until a record past end is found, removal runs to the last record.
                        endIndex = drawDataList.Count - 1;
                        targetTime = end;
                    }
                    else if (targetTime == end)
                    {
                        // This first record past end is the last one removed.
                        endIndex = indexCount;
                        break;
                    }
                }
                indexCount++;
            }

            // Removes indices startIndex + 1 through endIndex. For times 0, 50, 120, 200 and 300
            // with start 100 and end 190, startIndex is 2 and endIndex is 3, so only 200 is
            // removed and 0, 50, 120 and 300 remain.
            drawDataList.RemoveRange(startIndex + 1, endIndex - startIndex);

            // The timeline continues from the last kept record, 300 in the example above. At least
            // one record has to remain: on an empty list the index is -1 and List throws
            // ArgumentOutOfRangeException.
            stackTimer = drawDataList[drawDataList.Count - 1].elapsedTimeMilli;
            // The reset comes after the offset is taken, so RecordingTime equals stackTimer until
            // recording restarts.
            drawDataRecordTimerProperty.Reset();

            return true;
        }



        /// <summary>
        /// Writes the records as one sample per 10 ms slot. Each record goes to its nearest slot,
        /// collisions are settled by the rules below, and empty slots repeat the previous slot. The
        /// result is written as three Int32 values per slot after an Int32 header. Returns false if
        /// writing a slot fails; errors from File.WriteAllBytes propagate to the caller.
        /// </summary>
        public bool Save(string fileName, double dpiX, double dpiY)
        {
            /* Stopwatchを止める */
            if (drawDataRecordTimer.IsRunning)
            {
                drawDataRecordTimer.Stop();
            }

            // ここからデータをListに格納してからBinaryに書き出す
            long targetWidth = (long)Math.Round((double)(drawDataRecordTimer.ElapsedMilliseconds + stackTimer) / 10);

            //最大の長さがわからないので、Nullableの配列にして格納しておく
            Nullable<Point>[] savePoints = new Point?[targetWidth];
            Nullable<int>[] saveCommands = new Nullable<int>[targetWidth];

            if(drawDataList.Count > 0)
            {
                // Whether the last record placed into an empty slot was a drawing command; it
                // changes only when a record takes an empty slot.
                bool isDrawingInPreviousCommand = false;
                foreach (DrawData drawData in drawDataList)
                {
                    Point point = new Point(drawData.x, drawData.y);
                    int command = 0;

                    if (drawData.allClear)
                    {
                        // A full clear is saved as the fixed clear command whatever the last tool
                        // was; DrawFlagSearch only returns it for the erasers.
                        command = drawFlagTable[11, 0, 0, 0, 2];
                    }
                    else if (drawData.shapeTypeSelectIndex == 8)//消しゴム
                    {
                        // Moves the point up and left by EraserSize, so (100, 50) becomes (85,
                        // 41).
                        point.Offset(-EraserSize.X, -EraserSize.Y);
                        // The capture mode is passed as the cursor mode argument, and
                        // DrawFlagSearch uses the value 3 there to pick the eraser's size 1
                        // entries.
                        command = DrawFlagSearch(drawData.shapeTypeSelectIndex, 0,
                        0, drawData.captureMode, drawData.dragAndClickCount);
                    }
                    else if (drawData.shapeTypeSelectIndex == 9)//消しゴム2
                    {
                        // Eraserx2Size is (31, 19), so (100, 50) becomes (69, 31).
                        point.Offset(-Eraserx2Size.X, -Eraserx2Size.Y);
                        command = DrawFlagSearch(drawData.shapeTypeSelectIndex, 0,
                        0, drawData.captureMode, drawData.dragAndClickCount);
                    }
                    else if (drawData.shapeTypeSelectIndex == 10)//小さい消しゴム
                    {
                        // The shift grows with pen size: 2 pixels for size 0, 4 for size 1 and 8
                        // for any other size.
                        if(drawData.penSizeSelectIndex == 0)
                        {
                            point.Offset(-EraserSmallSize.X, -EraserSmallSize.Y);
                        }
                        else if(drawData.penSizeSelectIndex == 1)
                        {
                            point.Offset(-EraserSmallSize.X * 2, -EraserSmallSize.Y * 2);
                        }
                        else
                        {
                            point.Offset(-EraserSmallSize.X * 4, -EraserSmallSize.Y * 4);
                        }
                        // The pen size selects this eraser's size row; colour and cursor mode are
                        // not used.
                        command = DrawFlagSearch(drawData.shapeTypeSelectIndex, drawData.penSizeSelectIndex,
                        0, 0, drawData.dragAndClickCount);
                    }
                    else
                    {
                        // Drawing shapes use every index, so shape, size, colour and mode must lie
                        // within the table's ranges or DrawFlagSearch throws.
                        command = DrawFlagSearch(drawData.shapeTypeSelectIndex, drawData.penSizeSelectIndex,
                        drawData.penColorSelectIndex, drawData.cursorMode, drawData.dragAndClickCount);
                    }

                    // Picks the nearest slot, clamped to the last one because records near the end
                    // can round past it. With 1234 slots, a record at 12347 ms rounds to 1235 and
                    // is placed in slot 1233.
                    long index = Math.Min((long)Math.Round(drawData.elapsedTimeMilli / 10.0), targetWidth - 1);

                    // An empty slot takes the record outright.
                    if (savePoints[index] == null)
                    {
                        savePoints[index] = point;
                        saveCommands[index] = command;

                        isDrawingInPreviousCommand = IsDrawingCommand(command);
                    }
                    else if (index > 0 && savePoints[index - 1] == null)
                    {
                        savePoints[index - 1] = savePoints[index];
                        saveCommands[index - 1] = saveCommands[index];
                        savePoints[index] = point;
                        saveCommands[index] = command;
                    }
                    else
                    {
                        // Same command as the occupant: the newer point replaces it at slot 0.
                        // Past slot 0, it replaces it only when the previous slot's drawing status
                        // equals that of the last record placed into an empty slot.
                        if (saveCommands[index] == command)
                        {
                            if(index > 0)
                            {
                                if(IsDrawingCommand(saveCommands[index-1].Value) == isDrawingInPreviousCommand)
                                {
                                    savePoints[index] = point;
                                    saveCommands[index] = command;
                                }
                            }
                            else
                            {
                                savePoints[index] = point;
                                saveCommands[index] = command;
                            }
                        }
                        else if(!IsHighPriority(saveCommands[index].Value))
                        {
                            if (IsHighPriority(command))
                            {
                                savePoints[index] = point;
                                saveCommands[index] = command;
                            }else if (IsDrawingCommand(command))
                            {
                                savePoints[index] = point;
                                saveCommands[index] = command;
                            }
                        }
                    }
                }

                // Seed for the fill pass: slots before the first placed record become (0, 0) with
                // command 0.
                Point previousPoint = new Point(0, 0);
                int previousCommand = 0x00000000;

                //nullのまま残ったpointがあったら、直前の値を代入する
                for (int i = 0; i < savePoints.Length; i++)
                {
                    // A filled slot becomes the new value to repeat, and an empty one copies the
                    // last filled slot, so the output holds each position until the next record.
                    if(savePoints[i] != null && saveCommands[i] != null)
                    {
                        previousPoint = savePoints[i].Value;
                        previousCommand = saveCommands[i].Value;
                    }
                    else
                    {
                        savePoints[i] = previousPoint;
                        saveCommands[i] = previousCommand;
                    }
                }
            }
            else
            {
                // Without records every slot is (0, 0) with command 0, which keeps the file length
                // matched to the recording time.
                for (int i = 0; i < targetWidth; i++)
                {
                    savePoints[i] = new Point(0, 0);
                    saveCommands[i] = 0;
                }
            }

            using (var stream = new MemoryStream())
            {

                using (var writer = new BinaryWriter(stream))
                {
                    //境界線なしの場合は以下
                    int byteSize = savePoints.Length * 2 + saveCommands.Length;
                    // The header counts Int32 values, three per slot, not bytes: 1234 slots give
                    // 3702, and the file is 4 + 1234 × 12 = 14812 bytes.
                    writer.Write(byteSize);

                    // Each slot is written as X, Y and command, with the coordinates truncated to
                    // Int32, in the little-endian order BinaryWriter uses.
                    for (int i = 0; i < saveCommands.Length; i++)
                    {
                        try
                        {
                            writer.Write((Int32)savePoints[i].Value.X);
                            writer.Write((Int32)savePoints[i].Value.Y);
                            writer.Write(saveCommands[i].Value);
                        }
                        catch (Exception)
                        {
                            // On failure the error message is shown and no file is written,
                            // because the return leaves before File.WriteAllBytes.
                            tbLocalize.MessageSearch("E", 0);
                            return false;
                        }
                    }
                }
                // Runs after the writer's using block has closed the stream; MemoryStream.ToArray
                // still returns the data once the stream is closed. An existing file with the same
                // name is overwritten.
                File.WriteAllBytes(fileName + extensionProperty, stream.ToArray());
            }

            return true;
        }

        /// <summary>
        /// Older slot writer. The slot count uses truncating division, so 12345 ms gives 1234
        /// slots. Slots are walked in step with the records: a slot reached by the next record
        /// takes that record's values, and the others repeat the last written values. There are no
        /// priority rules here; when consecutive records share a slot, only the last of them is
        /// used.
        /// </summary>
        public bool OldSave(string fileName, double dpiX, double dpiY)
        {
            /* Stopwatchを止める */
            if (drawDataRecordTimer.IsRunning)
            {
                drawDataRecordTimer.Stop();
            }
            /* --------------------------------------------------------------------------- */
            /*  描画データの保存 */
            /* --------------------------------------------------------------------------- */
            /* 描画データが存在する場合の処理 */
            if (drawDataList.Count > 0)
            {
                MemoryStream stream = new MemoryStream();
                using (BinaryWriter writer = new BinaryWriter(stream))
                {
                    try
                    {
                        /* バイト配列のデータサイズ */
                        long dataSize = (drawDataRecordTimer.ElapsedMilliseconds + stackTimer) / 10;

                        // The header counts Int32 values, three per slot, as in Save.
                        writer.Write((Int32)(dataSize * 3));

                        int saveIndex = 0;
                        int maxIndex = drawDataList.Count - 1;
                        int saveX = 0;
                        int saveY = 0;
                        int saveDrawFlag = 0;

                        // The loop below starts at slot 1, so together with this slot the file
                        // holds dataSize slots.
                        writer.Write(saveX);
                        writer.Write(saveY);
                        writer.Write(saveDrawFlag);

                        // OldSave walks slots in step with the record list. nextSlot holds
                        // the slot of the next unread record. Slot 0 is always written as zeros.
                        long nextSlot = (long)Math.Round(drawDataList[saveIndex].elapsedTimeMilli / 10.0);

                        for (int i = 1; i < dataSize; i++)
                        {
                            // A record is consumed once the loop reaches or passes its slot; a
                            // record that rounded to slot 0 is consumed at slot 1. Only one record
                            // or run is consumed per slot, so records whose slots are already
                            // passed are taken one slot at a time.
                            if (i >= nextSlot)
                            {
                                if (saveIndex <= maxIndex)
                                {
                                    if (saveIndex < maxIndex)
                                    {
                                        int skip = 1;

                                        long time = (long)Math.Round(drawDataList[saveIndex + skip].elapsedTimeMilli / 10.0);

                                        // Counts the run of records that round to the same slot,
                                        // and saveIndex then lands on the last of them. Slots 5,
                                        // 5, 5 and 7 starting from saveIndex 0 stop with skip 3,
                                        // so saveIndex becomes 2.
                                        while (time == nextSlot)
                                        {
                                            skip++;
                                            if ((saveIndex + skip) > maxIndex) break;
                                            time = (long)Math.Round(drawDataList[saveIndex + skip].elapsedTimeMilli / 10.0);
                                        }

                                        saveIndex += skip - 1;
                                    }

                                    // The conversion matches Save: the eraser offsets, the clear
                                    // command for allClear records, and the capture mode as cursor
                                    // argument for the two larger erasers.
                                    saveX = drawDataList[saveIndex].x;
                                    saveY = drawDataList[saveIndex].y;

                                    if (drawDataList[saveIndex].allClear)
                                    {
                                        saveDrawFlag = drawFlagTable[11, 0, 0, 0, 2];
                                    }
                                    else if (drawDataList[saveIndex].shapeTypeSelectIndex == 8 || drawDataList[saveIndex].shapeTypeSelectIndex == 9)
                                    {
                                        if(drawDataList[saveIndex].shapeTypeSelectIndex == 8)
                                        {
                                            saveX -= (int)EraserSize.X;
                                            saveY -= (int)EraserSize.Y;
                                        }
                                        else
                                        {
                                            saveX -= (int)Eraserx2Size.X;
                                            saveY -= (int)Eraserx2Size.Y;
                                        }
                                        saveDrawFlag = DrawFlagSearch(drawDataList[saveIndex].shapeTypeSelectIndex, 0, 0, drawDataList[saveIndex].captureMode, 
                                        drawDataList[saveIndex].dragAndClickCount);
                                    }
                                    else if (drawDataList[saveIndex].shapeTypeSelectIndex == 10)
                                    {
                                        if(drawDataList[saveIndex].penSizeSelectIndex == 0)
                                        {
                                            saveX -= (int)EraserSmallSize.X;
                                            saveY -= (int)EraserSmallSize.Y;
                                        }else if(drawDataList[saveIndex].penSizeSelectIndex == 1)
                                        {
                                            saveX -= (int)EraserSmallSize.X * 2;
                                            saveY -= (int)EraserSmallSize.Y * 2;
                                        }
                                        else
                                        {
                                            saveX -= (int)EraserSmallSize.X * 4;
                                            saveY -= (int)EraserSmallSize.Y * 4;
                                        }
                                        saveDrawFlag = DrawFlagSearch(drawDataList[saveIndex].shapeTypeSelectIndex, drawDataList[saveIndex].penSizeSelectIndex, 0, 0,
                                        drawDataList[saveIndex].dragAndClickCount);
                                    }
                                    else
                                    {
                                        saveDrawFlag = DrawFlagSearch(drawDataList[saveIndex].shapeTypeSelectIndex, drawDataList[saveIndex].penSizeSelectIndex,
                                        drawDataList[saveIndex].penColorSelectIndex, drawDataList[saveIndex].cursorMode, drawDataList[saveIndex].dragAndClickCount);
                                    }

                                    saveIndex++;

                                    // After the last record, saveIndex passes maxIndex and
                                    // nextSlot no longer changes, so every remaining slot repeats
                                    // the last record's values.
                                    if (saveIndex <= maxIndex)
                                    {
                                        nextSlot = (long)Math.Round(drawDataList[saveIndex].elapsedTimeMilli / 10.0);
                                    }
                                }
                            }

                            writer.Write(saveX);
                            writer.Write(saveY);
                            writer.Write(saveDrawFlag);
                        }
                    }//try
                    catch (System.Exception ex)
                    {
                        Console.WriteLine(ex);
                        writer.Close();
                        writer.Dispose();
                        stream.Close();
                        stream.Dispose();
                        tbLocalize.MessageSearch("E", 0);
                        return false;
                    }
                }
                /* ファイルを書き出す */
                File.WriteAllBytes(fileName + extensionProperty, stream.ToArray());

                stream.Close();
                stream.Dispose();
            }
            /* 描画データが存在しない場合の処理 */
            else
            {
                // Without records the file holds only zero slots, one per 10 ms with the division
                // truncated.
                MemoryStream stream = new MemoryStream();
                using (BinaryWriter writer = new BinaryWriter(stream))
                {
                    /* バイト配列のデータサイズ */
                    long dataSize = (drawDataRecordTimer.ElapsedMilliseconds + stackTimer) / 10;

                    writer.Write((Int32)(dataSize * 3));

                    for (int i = 0; i < dataSize; i++)
                    {
                        writer.Write(0);
                        writer.Write(0);
                        writer.Write(0);
                    }
                    /* ファイルを書き出す */
                    File.WriteAllBytes(fileName + extensionProperty, stream.ToArray());
                    stream.Close();
                    stream.Dispose();
                }
            }
            return true;
        }

        
        /// <summary>
        /// Updates the live preview for one gesture phase. Down sets the anchor. Drawing removes
        /// the previous preview and draws the selected shape from the anchor to the point. Up keeps
        /// the strokes on the canvas but forgets them, and Cancel removes them.
        /// </summary>
        public void Drawing(DrawState state, byte shapeType, Point point)
        {
            currentPoint = point;
            // Cleared on every call, so DrawDataGetV2 sees only a snap made by this call's shape
            // helper.
            isAbsorb = false;
            switch (state)
            {
                case (DrawState.Down):
                    downPoint = point;
                    if(drawStrokes == null)
                    {
                        drawStrokes = new StrokeCollection();
                    }

                    break;
                case (DrawState.Up):
                    if(drawStrokes != null && drawStrokes.Count > 0)
                    {
                        // Clears only the group, not the canvas: the strokes stay drawn, and the
                        // next move will not remove them.
                        drawStrokes.Clear();
                    }
                    break;
                case (DrawState.Cancel):
                    if (drawStrokes != null && drawStrokes.Count > 0)
                    {
                        // Removes the preview strokes from the canvas before forgetting them.
                        recCanvasProperty.Strokes.Remove(drawStrokes);
                        drawStrokes.Clear();
                    }
                    break;
                case DrawState.Drawing:
                    if(drawStrokes == null)
                    {
                        // A move without a prior Down starts the shape here, so the first preview
                        // has zero length.
                        downPoint = point  ;
                        drawStrokes = new StrokeCollection();
                    }
                    else if(drawStrokes.Count > 0)
                    {
                        // Each move discards the previous preview, so the shape is redrawn from
                        // the anchor rather than stacked.
                        recCanvasProperty.Strokes.Remove(drawStrokes);
                        drawStrokes.Clear();
                    }

                    switch (shapeType)
                    {
                        case (1):
                            // Shape 1 draws a straight line at alpha 76 of 255. The alpha is
                            // written to tbPen.recDrawLayerDA rather than to a clone, so it stays
                            // set after this call.
                            Color c = tbPen.recDrawLayerDA.Color;
                            tbPen.recDrawLayerDA.Color = Color.FromArgb(76, c.R, c.G, c.B);
                            StraightLineStroke(downPoint, currentPoint);
                            break;
                        case (2):
                            StraightLineStroke(downPoint, currentPoint);
                            break;
                        case (3):
                            DoubleLineStroke(downPoint, currentPoint);
                            break;
                        case (4):
                            DashLineStroke(downPoint, currentPoint);
                            break;
                        case (5):
                            WavyLineStroke(downPoint, currentPoint);
                            break;
                        case (6):
                            EllipseStroke(downPoint, currentPoint);
                            break;
                        case (7):
                            RectangleStroke(downPoint, currentPoint);
                            break;
                        default:
                            // Other shape types leave the canvas without a preview, since the
                            // removal above has already run.
                            return;
                    }
                    // The strokes are added to the canvas one by one, and drawStrokes keeps
                    // references to them so the next move can remove them.
                    if(drawStrokes != null && drawStrokes.Count > 0)
                    {
                        recCanvasProperty.Strokes.Add(drawStrokes);
                    }
                    break;
                default:
                    break;
            }

        }

        /// <summary>
        /// Builds a two-point line. Holding Shift turns snapping off. Otherwise a Y gap below 20
        /// makes the line horizontal, or else an X gap below 20 makes it vertical, and either case
        /// sets isAbsorb.
        /// </summary>
        private void StraightLineStroke(Point start, Point end)
        {
            ModifierKeys modifier = Keyboard.Modifiers & ModifierKeys.Shift;
            // A clone, so the tip rotation below does not change the shared pen attributes.
            DrawingAttributes recDrawAttributes = tbPen.recDrawLayerDA.Clone();
            List<StylusPoint> buffStylusPoints = new List<StylusPoint>();
            if (modifier == ModifierKeys.None && Math.Abs(start.Y - end.Y) < DIFF_PIXCELS)
            {
                isAbsorb = true;
                buffStylusPoints.Add(new StylusPoint(start.X, start.Y));
                buffStylusPoints.Add(new StylusPoint(end.X, start.Y));
            }
            else if (modifier == ModifierKeys.None && Math.Abs(start.X - end.X) < DIFF_PIXCELS)
            {
                isAbsorb = true;
                buffStylusPoints.Add(new StylusPoint(start.X, start.Y));
                buffStylusPoints.Add(new StylusPoint(start.X, end.Y));
            }
            else
            {
                buffStylusPoints.Add(new StylusPoint(start.X, start.Y));
                buffStylusPoints.Add(new StylusPoint(end.X, end.Y));

                //スタイラスチップ(四角い筆)に限り、傾ける
                if(recDrawAttributes.StylusTip == StylusTip.Rectangle)
                {
                    // Angle of the line in degrees: start (0, 0) and end (100, 100) give 45, so a
                    // rectangular tip is turned to follow the line.
                    double angle = (Math.Atan2(end.Y - start.Y, end.X - start.X) * 180) / Math.PI;
                    Matrix m = Matrix.Identity;
                    m.Rotate(angle);
                    recDrawAttributes.StylusTipTransform = m;
                }
                
            }
            drawStrokes.Add(new Stroke(new StylusPointCollection(buffStylusPoints), recDrawAttributes));
            buffStylusPoints.Clear();
        }

        /// <summary>
        /// Draws two parallel strokes offset by 2 pixels on either side, 4 apart. Snapped lines
        /// shift along Y or X. Other lines shift by 2 on both axes, with signs chosen by slope so
        /// that the shift crosses a 45-degree line of the same direction.
        /// </summary>
        private void DoubleLineStroke(Point start, Point end)
        {
            ModifierKeys modifier = Keyboard.Modifiers & ModifierKeys.Shift;
            List<StylusPoint> buffStylusPoints = new List<StylusPoint>();
            if (modifier == ModifierKeys.None && Math.Abs(start.Y - end.Y) < DIFF_PIXCELS)
            {
                isAbsorb = true;
                buffStylusPoints.Add(new StylusPoint(start.X, start.Y - 2));
                buffStylusPoints.Add(new StylusPoint(end.X, start.Y - 2));
                drawStrokes.Add(new Stroke(new StylusPointCollection(buffStylusPoints), tbPen.recDrawLayerDA.Clone()));
                buffStylusPoints.Clear();
                buffStylusPoints.Add(new StylusPoint(start.X, start.Y + 2));
                buffStylusPoints.Add(new StylusPoint(end.X, start.Y + 2));
                drawStrokes.Add(new Stroke(new StylusPointCollection(buffStylusPoints), tbPen.recDrawLayerDA.Clone()));
                buffStylusPoints.Clear();
            }
            else if (modifier == ModifierKeys.None && Math.Abs(start.X - end.X) < DIFF_PIXCELS)
            {
                isAbsorb = true;
                buffStylusPoints.Add(new StylusPoint(start.X - 2, start.Y));
                buffStylusPoints.Add(new StylusPoint(start.X - 2, end.Y));
                drawStrokes.Add(new Stroke(new StylusPointCollection(buffStylusPoints), tbPen.recDrawLayerDA.Clone()));
                buffStylusPoints.Clear();
                buffStylusPoints.Add(new StylusPoint(start.X + 2, start.Y));
                buffStylusPoints.Add(new StylusPoint(start.X + 2, end.Y));
                drawStrokes.Add(new Stroke(new StylusPointCollection(buffStylusPoints), tbPen.recDrawLayerDA.Clone()));
                buffStylusPoints.Clear();
            }
            else if ((start.X < end.X && start.Y > end.Y) || (start.X > end.X && start.Y < end.Y))
            {
                buffStylusPoints.Add(new StylusPoint(start.X - 2, start.Y - 2));
                buffStylusPoints.Add(new StylusPoint(end.X - 2, end.Y - 2));
                drawStrokes.Add(new Stroke(new StylusPointCollection(buffStylusPoints), tbPen.recDrawLayerDA.Clone()));
                buffStylusPoints.Clear();
                buffStylusPoints.Add(new StylusPoint(start.X + 2, start.Y + 2));
                buffStylusPoints.Add(new StylusPoint(end.X + 2, end.Y + 2));
                drawStrokes.Add(new Stroke(new StylusPointCollection(buffStylusPoints), tbPen.recDrawLayerDA.Clone()));
                buffStylusPoints.Clear();
            }
            else
            {
                buffStylusPoints.Add(new StylusPoint(start.X - 2, start.Y + 2));
                buffStylusPoints.Add(new StylusPoint(end.X - 2, end.Y + 2));
                drawStrokes.Add(new Stroke(new StylusPointCollection(buffStylusPoints), tbPen.recDrawLayerDA.Clone()));
                buffStylusPoints.Clear();
                buffStylusPoints.Add(new StylusPoint(start.X + 2, start.Y - 2));
                buffStylusPoints.Add(new StylusPoint(end.X + 2, end.Y - 2));
                drawStrokes.Add(new Stroke(new StylusPointCollection(buffStylusPoints), tbPen.recDrawLayerDA.Clone()));
                buffStylusPoints.Clear();
            }
        }

        /// <summary>
        /// Draws a dashed line as separate 5-pixel strokes, each cut short at the far end.
        /// Horizontal dashes start every 9 pixels and vertical ones every 10, so minX 0 and maxX 20
        /// give dashes 0-5, 9-14 and 18-20.
        /// </summary>
        private void DashLineStroke(Point start, Point end)
        {
            ModifierKeys modifier = Keyboard.Modifiers & ModifierKeys.Shift;
            List<StylusPoint> buffStylusPoints = new List<StylusPoint>();
            if (modifier == ModifierKeys.None && Math.Abs(start.Y - end.Y) < DIFF_PIXCELS)
            {
                isAbsorb = true;
                double minX = Math.Min(start.X, end.X);
                double maxX = Math.Max(start.X, end.X);
                for (double x = minX; x < maxX; x += 9)
                {
                    buffStylusPoints.Add(new StylusPoint(x, start.Y));
                    buffStylusPoints.Add(new StylusPoint(Math.Min(x + 5, maxX), start.Y));
                    drawStrokes.Add(new Stroke(new StylusPointCollection(buffStylusPoints), tbPen.recDrawLayerDA.Clone()));
                    buffStylusPoints.Clear();
                }
            }
            else if (modifier == ModifierKeys.None && Math.Abs(start.X - end.X) < DIFF_PIXCELS)
            {
                isAbsorb = true;
                double minY = Math.Min(start.Y, end.Y);
                double maxY = Math.Max(start.Y, end.Y);
                for (double y = minY; y < maxY; y += 10)
                {
                    buffStylusPoints.Add(new StylusPoint(start.X, y));
                    buffStylusPoints.Add(new StylusPoint(start.X, Math.Min(y + 5, maxY)));
                    drawStrokes.Add(new Stroke(new StylusPointCollection(buffStylusPoints), tbPen.recDrawLayerDA.Clone()));
                    buffStylusPoints.Clear();
                }
            }
            else
            {
                // Other lines are built as vertical dashes through the centre of the bounding box,
                // as long as the line itself, then rotated into place. Start (0, 0) and end (30,
                // 40) give a length of 50, x 15 and y from -5 to 45, centred on (15, 20).
                double dRow = Math.Abs(start.X - end.X);
                double dCol = Math.Abs(start.Y - end.Y);
                double distanceLineToLine = Math.Sqrt(Math.Pow(dRow, 2) + Math.Pow(dCol, 2));
                double offsetX = Math.Min(start.X, end.X) + dRow / 2;
                double offsetY = Math.Min(start.Y, end.Y) - (distanceLineToLine - dCol) / 2;
                double offsetYMax = Math.Max(start.Y, end.Y) + (distanceLineToLine - dCol) / 2;
                for (double y = offsetY; y < offsetYMax; y += 10)
                {
                    buffStylusPoints.Add(new StylusPoint(offsetX, y));
                    buffStylusPoints.Add(new StylusPoint(offsetX, Math.Min(y + 5, offsetYMax)));
                    drawStrokes.Add(new Stroke(new StylusPointCollection(buffStylusPoints), tbPen.recDrawLayerDA.Clone()));
                    buffStylusPoints.Clear();
                }

                if (drawStrokes.Count != 0)
                {
                    double angle = 0;
                    // Down-right and up-left lines add the slope angle to 90, and other lines
                    // subtract it. For (0, 0) to (30, 40) the angle is 90 + 53.13 = 143.13
                    // degrees, which turns the vertical dashes onto the line's direction.
                    if ((end.X > start.X && end.Y > start.Y) || (end.X < start.X && end.Y < start.Y))
                    {
                        angle = 90 + Math.Atan2(dCol, dRow) * 180 / Math.PI;
                    }
                    else
                    {
                        angle = 90 - Math.Atan2(dCol, dRow) * 180 / Math.PI;
                    }
                    Matrix m = Matrix.Identity;
                    // Rotates about the box centre, since offsetY + length / 2 equals min Y +
                    // height / 2; the true argument also transforms the stylus tips.
                    m.RotateAt(angle, offsetX, offsetY + distanceLineToLine / 2);
                    drawStrokes.Transform(m, true);
                }
            }

        }

        /// <summary>
        /// Draws a wave of 10-pixel periods, each made of two strokes: one bulging 2 pixels to one
        /// side over 5 pixels, then one bulging 2 pixels to the other side. Snapping and Shift work
        /// as for the straight line, and other lines are built vertically and rotated as in
        /// DashLineStroke.
        /// </summary>
        private void WavyLineStroke(Point start, Point end)
        {
            ModifierKeys modifier = Keyboard.Modifiers & ModifierKeys.Shift;
            List<StylusPoint> buffStylusPoints = new List<StylusPoint>();
            if (modifier == ModifierKeys.None && Math.Abs(start.Y - end.Y) < DIFF_PIXCELS)
            {
                isAbsorb = true;
                double minX = Math.Min(start.X, end.X);
                double maxX = Math.Max(start.X, end.X);
                for (double x = minX; x < maxX; x += 10)
                {
                    buffStylusPoints.Add(new StylusPoint(x, start.Y));
                    double temp = x + 2.5;
                    buffStylusPoints.Add(new StylusPoint(temp, start.Y + 2));
                    // Each break cuts the wave at the far end, leaving the points gathered so far
                    // in the buffer; the check after the loop draws them as a last short stroke.
                    if (temp >= maxX) break;
                    temp += 2.5;
                    buffStylusPoints.Add(new StylusPoint(temp, start.Y));
                    drawStrokes.Add(new Stroke(new StylusPointCollection(buffStylusPoints), tbPen.recDrawLayerDA.Clone()));
                    buffStylusPoints.Clear();
                    if (temp >= maxX) break;
                    buffStylusPoints.Add(new StylusPoint(temp, start.Y));
                    temp += 2.5;
                    buffStylusPoints.Add(new StylusPoint(temp, start.Y - 2));
                    if (temp >= maxX) break;
                    temp += 2.5;
                    buffStylusPoints.Add(new StylusPoint(temp, start.Y));
                    drawStrokes.Add(new Stroke(new StylusPointCollection(buffStylusPoints), tbPen.recDrawLayerDA.Clone()));
                    buffStylusPoints.Clear();
                }
                // Draws the partial half-wave a break leaves behind: with minX 0 and maxX 12, the
                // loop stops in the second period holding points at x 10 and 12.5.
                if (buffStylusPoints.Count > 0)
                {
                    drawStrokes.Add(new Stroke(new StylusPointCollection(buffStylusPoints), tbPen.recDrawLayerDA.Clone()));
                    buffStylusPoints.Clear();
                }
            }
            else if (modifier == ModifierKeys.None && Math.Abs(start.X - end.X) < DIFF_PIXCELS)
            {
                isAbsorb = true;
                double minY = Math.Min(start.Y, end.Y);
                double maxY = Math.Max(start.Y, end.Y);
                for (double y = minY; y < maxY; y += 10)
                {
                    buffStylusPoints.Add(new StylusPoint(start.X, y));
                    double temp = y + 2.5;
                    buffStylusPoints.Add(new StylusPoint(start.X + 2, temp));
                    if (temp >= maxY) break;
                    temp += 2.5;
                    buffStylusPoints.Add(new StylusPoint(start.X, temp));
                    drawStrokes.Add(new Stroke(new StylusPointCollection(buffStylusPoints), tbPen.recDrawLayerDA.Clone()));
                    buffStylusPoints.Clear();
                    if (temp >= maxY) break;
                    buffStylusPoints.Add(new StylusPoint(start.X, temp));
                    temp += 2.5;
                    buffStylusPoints.Add(new StylusPoint(start.X - 2, temp));
                    if (temp >= maxY) break;
                    temp += 2.5;
                    buffStylusPoints.Add(new StylusPoint(start.X, temp));
                    drawStrokes.Add(new Stroke(new StylusPointCollection(buffStylusPoints), tbPen.recDrawLayerDA.Clone()));
                    buffStylusPoints.Clear();
                }
                if (buffStylusPoints.Count > 0)
                {
                    drawStrokes.Add(new Stroke(new StylusPointCollection(buffStylusPoints), tbPen.recDrawLayerDA.Clone()));
                    buffStylusPoints.Clear();
                }
            }
            else
            {
                double dRow = Math.Abs(start.X - end.X);
                double dCol = Math.Abs(start.Y - end.Y);
                double distanceLineToLine = Math.Sqrt(Math.Pow(dRow, 2) + Math.Pow(dCol, 2));
                double offsetX = Math.Min(start.X, end.X) + dRow / 2;
                double offsetY = Math.Min(start.Y, end.Y) - (distanceLineToLine - dCol) / 2;
                double offsetYMax = Math.Max(start.Y, end.Y) + (distanceLineToLine - dCol) / 2;
                for (double y = offsetY; y < offsetYMax; y += 10)
                {
                    buffStylusPoints.Add(new StylusPoint(offsetX, y));
                    double temp = y + 2.5;
                    buffStylusPoints.Add(new StylusPoint(offsetX + 2, temp));
                    if (temp >= offsetYMax) break;
                    temp += 2.5;
                    buffStylusPoints.Add(new StylusPoint(offsetX, temp));
                    drawStrokes.Add(new Stroke(new StylusPointCollection(buffStylusPoints), tbPen.recDrawLayerDA.Clone()));
                    buffStylusPoints.Clear();
                    if (temp >= offsetYMax) break;
                    buffStylusPoints.Add(new StylusPoint(offsetX, temp));
                    temp += 2.5;
                    buffStylusPoints.Add(new StylusPoint(offsetX - 2, temp));
                    if (temp >= offsetYMax) break;
                    temp += 2.5;
                    buffStylusPoints.Add(new StylusPoint(offsetX, temp));
                    drawStrokes.Add(new Stroke(new StylusPointCollection(buffStylusPoints), tbPen.recDrawLayerDA.Clone()));
                    buffStylusPoints.Clear();
                }
                if (buffStylusPoints.Count > 0)
                {
                    drawStrokes.Add(new Stroke(new StylusPointCollection(buffStylusPoints), tbPen.recDrawLayerDA.Clone()));
                    buffStylusPoints.Clear();
                }
                // Same rotation about the box centre as in DashLineStroke.
                if (drawStrokes.Count != 0)
                {
                    double angle = 0;
                    if ((end.X > start.X && end.Y > start.Y) || (end.X < start.X && end.Y < start.Y))
                    {
                        angle = 90 + Math.Atan2(dCol, dRow) * 180 / Math.PI;
                    }
                    else
                    {
                        angle = 90 - Math.Atan2(dCol, dRow) * 180 / Math.PI;
                    }
                    Matrix m = Matrix.Identity;
                    m.RotateAt(angle, offsetX, offsetY + distanceLineToLine / 2);
                    drawStrokes.Transform(m, true);
                }
            }
        }

        /// <summary>
        /// Draws a closed outline of 361 points, one per degree from 0 to 360, centred on the
        /// anchor rather than spanning it. Shift is not checked and isAbsorb is never set, so
        /// recorded points are not snapped for this shape.
        /// </summary>
        private void EllipseStroke(Point start, Point end)
        {
            List<StylusPoint> buffStylusPoints = new List<StylusPoint>();
            // When either gap is under 20 pixels it draws a circle: start (100, 100) and end (160,
            // 110) give radius 60, taken from X because the Y gap is 10.
            if (Math.Abs(start.Y - end.Y) < DIFF_PIXCELS || Math.Abs(start.X - end.X) < DIFF_PIXCELS)
            {
                double dRadius = 0;
                if (Math.Abs(start.Y - end.Y) < DIFF_PIXCELS)
                {
                    dRadius = Math.Abs(start.X - end.X);
                }
                else
                {
                    dRadius = Math.Abs(start.Y - end.Y);
                }
                for (int i = 0; i <= 360; i++)
                {
                    double radian = (double)i * Math.PI / 180;
                    buffStylusPoints.Add(new StylusPoint(start.X + dRadius * Math.Cos(radian), start.Y + dRadius * Math.Sin(radian)));
                }
                drawStrokes.Add(new Stroke(new StylusPointCollection(buffStylusPoints), tbPen.recDrawLayerDA.Clone()));
                buffStylusPoints.Clear();
            }
            else
            {
                // Otherwise the gaps are the semi-axes, so the drag point is a corner of the
                // ellipse's bounding box, which is twice the dragged area.
                double width = Math.Abs(start.X - end.X);
                double height = Math.Abs(start.Y - end.Y);
                for (int i = 0; i <= 360; i++)
                {
                    double radian = (double)i * Math.PI / 180;
                    buffStylusPoints.Add(new StylusPoint(start.X + width * Math.Cos(radian), start.Y + height * Math.Sin(radian)));
                }
                drawStrokes.Add(new Stroke(new StylusPointCollection(buffStylusPoints), tbPen.recDrawLayerDA.Clone()));
                buffStylusPoints.Clear();
            }
        }

        /// <summary>
        /// Closed outline from the anchor to the current point; the fifth point repeats the first
        /// so the stroke closes. There is no snapping.
        /// </summary>
        private void RectangleStroke(Point start, Point end)
        {
            List<StylusPoint> buffStylusPoints = new List<StylusPoint>();
            buffStylusPoints.Add(new StylusPoint(start.X, start.Y));
            buffStylusPoints.Add(new StylusPoint(end.X, start.Y));
            buffStylusPoints.Add(new StylusPoint(end.X, end.Y));
            buffStylusPoints.Add(new StylusPoint(start.X, end.Y));
            buffStylusPoints.Add(new StylusPoint(start.X, start.Y));
            drawStrokes.Add(new Stroke(new StylusPointCollection(buffStylusPoints), tbPen.recDrawLayerDA.Clone()));
            buffStylusPoints.Clear();
        }

        /// <summary>
        /// Clears all strokes and child elements from the canvas. With flag set, it also records a
        /// clear record before the wipe and a normal record after it, both reusing the last
        /// record's tool and position. They are stored only when DrawDataGetV2 would record, which
        /// needs the stopwatch running.
        /// </summary>
        public void DrawLayerAllClear(bool flag)
        {
            if (flag)
            {
                DrawDataGetV2
                    (true, true, currentDrawData.shapeTypeSelectIndex, currentDrawData.penSizeSelectIndex, currentDrawData.penColorSelectIndex,
                    new Point(currentDrawData.x, currentDrawData.y), false, true, currentDrawData.captureMode);
            }
            // Dropped so that the next Drawing move starts a new group, and sets a new anchor if
            // no Down came first.
            drawStrokes = null;
            recCanvasProperty.Strokes.Clear();
            recCanvasProperty.Children.Clear();

            if (flag)
            {
                // Blocks the calling thread for 10 ms, so the second record lands at least one 10
                // ms slot after the clear in Save and the clear keeps its own slot.
                System.Threading.Thread.Sleep(10);
                DrawDataGetV2
                    (true, true, currentDrawData.shapeTypeSelectIndex, currentDrawData.penSizeSelectIndex, currentDrawData.penColorSelectIndex,
                    new Point(currentDrawData.x, currentDrawData.y), false, false, currentDrawData.captureMode);
            }
        }

        /* ペンキャンバス描画用の情報テーブルを作成 */
        public void DrawFlagTableCreate()
        {
            // Allocates [13 shapes, 3 sizes, 7 colours, 3 cursor modes, 3 drag and click counts],
            // and every cell not set below stays 0. This has to run before DrawFlagSearch, Save or
            // OldSave.
            drawFlagTable = new short[13, 3, 7, 3, 3];

            /* 行:カーソルモード、列:ペン色 */
            DrawFlagTableSet(0, 0, 1, new short[,] {
                { -20, -11, -5, -23, -8, -14, -17 },
                { 520, 511, 505, 523, 508, 514, 517 },
                { 20, 11, 5, 23, 8, 14, 17 } });
            // The arguments are shape, size and drag and click count. Shape 0, size 1, cursor mode
            // 2 and colour 2 give 1.
            DrawFlagTableSet(0, 1, 1, new short[,] {
                { -18, -9, -1, -21, -6, -12, -15 },
                { 518, 509, 501, 521, 506, 512, 515 },
                { 18, 9, 1, 21, 6, 12, 15 } });
            DrawFlagTableSet(0, 2, 1, new short[,] {
                { -19, -10, -4, -22, -7, -13, -16 },
                { 519, 510, 504, 522, 507, 513, 516 },
                { 19, 10, 4, 22, 7, 13, 16 } });

            DrawFlagTableSet(1, 0, 1, new short[,] {
                { 967, 958, 952, 970, 955, 961, 964 },
                { -917, -908, -902, -920, -905, -911, -914 },
                { 917, 908, 902, 920, 905, 911, 914 } });
            DrawFlagTableSet(1, 1, 1, new short[,] {
                { 965, 956, 950, 968, 953, 959, 962 },
                { -915, -906, -900, -918, -903, -909, -912 },
                { 915, 906, 900, 918, 903, 909, 912 } });
            DrawFlagTableSet(1, 2, 1, new short[,] {
                { 966, 957, 951, 969, 954, 960, 963 },
                { -916, -907, -901, -919, -904, -910, -913 },
                { 916, 907, 901, 919, 904, 910, 913 } });

            DrawFlagTableSet(2, 0, 1, new short[,] {
                { -165, -138, -132, -168, -135, -141, -162 },
                { 565, 538, 532, 568, 535, 541, 562 },
                { 165, 138, 132, 168, 135, 141, 162 } });
            DrawFlagTableSet(2, 1, 1, new short[,] {
                { -163, -136, -130, -166, -133, -139, -160 },
                { 563, 536, 530, 566, 533, 539, 560 },
                { 163, 136, 130, 166, 133, 139, 160 } });
            DrawFlagTableSet(2, 2, 1, new short[,] {
                { -164, -137, -131, -167, -134, -140, -161 },
                { 564, 537, 531, 567, 534, 540, 561 },
                { 164, 137, 131, 167, 134, 140, 161 } });

            // Shapes 3 to 5 only have size 0 entries, which matches DrawFlagSearch forcing size 0
            // for them when the count is above 0.
            DrawFlagTableSet(3, 0, 1, new short[,] {
                { -173, -148, -146, -177, -147, -149, -172 },
                { 573, 548, 546, 577, 547, 549, 572 },
                { 173, 148, 146, 177, 147, 149, 172 } });
            DrawFlagTableSet(4, 0, 1, new short[,] {
                { -171, -144, -142, -176, -143, -145, -170 },
                { 571, 544, 542, 576, 543, 545, 570 },
                { 171, 144, 142, 176, 143, 145, 170 } });
            DrawFlagTableSet(5, 0, 1, new short[,] {
                { -175, -152, -150, -178, -151, -153, -174 },
                { 575, 552, 550, 578, 551, 553, 574 },
                { 175, 152, 150, 178, 151, 153, 174 } });

            // Shape 6 only has size 1 entries, for counts 1 and 2, which matches DrawFlagSearch.
            // The count 2 values are the ones listed in hpriorityCommands.
            DrawFlagTableSet(6, 1, 1, new short[,] {
                { -684, -681, -679, -685, -680, -682, -683 },
                { -584, -581, -579, -585, -580, -582, -583 },
                { 684, 681, 679, 685, 680, 682, 683 } });
            DrawFlagTableSet(6, 1, 2, new short[,] {
                { -184, -181, -179, -185, -180, -182, -183 },
                { 584, 581, 579, 585, 580, 582, 583 },
                { 184, 181, 179, 185, 180, 182, 183 } });

            DrawFlagTableSet(7, 0, 1, new short[,] {
                { -1027, -1018, -1012, -1030, -1015, -1021, -1024 },
                { 1127, 1118, 1112, 1130, 1115, 1121, 1124 },
                { 1027, 1018, 1012, 1030, 1015, 1021, 1024 } });
            DrawFlagTableSet(7, 1, 1, new short[,] {
                { -1025, -1016, -1010, -1028, -1013, -1019, -1022 },
                { 1125, 1116, 1110, 1128, 1113, 1119, 1122 },
                { 1025, 1016, 1010, 1028, 1013, 1019, 1022 } });
            DrawFlagTableSet(7, 2, 1, new short[,] {
                { -1026, -1017, -1011, -1029, -1014, -1020, -1023 },
                { 1126, 1117, 1111, 1129, 1114, 1120, 1123 },
                { 1026, 1017, 1011, 1029, 1014, 1020, 1023 } });

            /* 消しゴム */
            drawFlagTable[8, 0, 0, 0, 0] = 2200;
            drawFlagTable[8, 0, 0, 0, 1] = 2;
            drawFlagTable[9, 0, 0, 0, 0] = 2201;
            drawFlagTable[9, 0, 0, 0, 1] = 200;
            drawFlagTable[8, 1, 0, 0, 0] = 2110;
            drawFlagTable[8, 1, 0, 0, 1] = 2100;
            drawFlagTable[9, 1, 0, 0, 0] = 2111;
            drawFlagTable[9, 1, 0, 0, 1] = 2101;
            drawFlagTable[10, 0, 0, 0, 0] = 3200;
            drawFlagTable[10, 0, 0, 0, 1] = 3100;
            drawFlagTable[10, 1, 0, 0, 0] = 3201;
            drawFlagTable[10, 1, 0, 0, 1] = 3101;
            drawFlagTable[10, 2, 0, 0, 0] = 3202;
            drawFlagTable[10, 2, 0, 0, 1] = 3102;
            // The clear command, returned for any eraser with count 2 and used directly by the
            // saves for allClear records.
            drawFlagTable[11, 0, 0, 0, 2] = 3;

            // Row 12 serves every drawing shape when the count is 0 and is indexed only by colour
            // and cursor mode.
            DrawFlagTableSet(12, 0, 0, new short[,] {
                { -505, -501, -502, -507, -503, -504, -506 },
                { -705, -701, -702, -707, -703, -704, -706 },
                { -605, -601, -602, -607, -603, -604, -606 } });
        }

        /// <summary>
        /// カーソルモード毎・ペン色毎の描画フラグをテーブルに設定する
        /// </summary>
        /// <param name="shape">形状インデックス</param>
        /// <param name="size">ペンサイズインデックス</param>
        /// <param name="dragAndClick">ドラック＆クリック回数</param>
        /// <param name="flags">[カーソルモード, ペン色] の描画フラグ</param>
        private void DrawFlagTableSet(int shape, int size, int dragAndClick, short[,] flags)
        {
            // Copies a [mode, colour] grid into the table at the given shape, size and count. A
            // grid larger than 3 by 7 throws.
            for (int mode = 0; mode < flags.GetLength(0); mode++)
            {
                for (int color = 0; color < flags.GetLength(1); color++)
                {
                    // The order is swapped: flags[mode, color] is stored at [.., color, mode, ..],
                    // which matches DrawFlagSearch's argument order.
                    drawFlagTable[shape, size, color, mode, dragAndClick] = flags[mode, color];
                }
            }
        }

        /// <summary>
        /// 描画フラグを検索する
        /// </summary>
        /// <param name="shapeTypeSelectIndex"></param>
        /// <param name="penSizeSelectIndex"></param>
        /// <param name="penColorSelectIndex"></param>
        /// <param name="cursorModeFlag"></param>
        /// <param name="dragAndClickCountFlag"></param>
        /// <returns></returns>
        public short DrawFlagSearch(int shapeTypeSelectIndex, int penSizeSelectIndex,
            int penColorSelectIndex, byte cursorModeFlag, byte dragAndClickCountFlag)
        {
            // Size index: shapes 3 to 5 with a non-zero count use 0 and shape 6 uses 1, since the
            // table only fills those sizes for them. All other cases use the pen size.
            int sizeIndex = ((shapeTypeSelectIndex >= 3) && (shapeTypeSelectIndex <= 5) &&
                (dragAndClickCountFlag > 0)) ?
                0 : (((shapeTypeSelectIndex == 6) && (dragAndClickCountFlag > 0)) ? 1 : penSizeSelectIndex);

            // Shape 6, pen size 2, colour 3, cursor mode 2 and count 2 give size 1 and the value
            // 185 from the count 2 grid.
            if (shapeTypeSelectIndex < 8 && dragAndClickCountFlag > 0)
            {
                return drawFlagTable[shapeTypeSelectIndex, sizeIndex, penColorSelectIndex, cursorModeFlag, dragAndClickCountFlag];
            }
            else if (shapeTypeSelectIndex < 8 && dragAndClickCountFlag == 0)
            {
                // A count of 0 ignores shape and size and reads row 12: colour 0 and mode 0 give
                // -505.
                return drawFlagTable[12, 0, penColorSelectIndex, cursorModeFlag, dragAndClickCountFlag];
            }
            else if ((shapeTypeSelectIndex >= 8 && shapeTypeSelectIndex <= 10) && dragAndClickCountFlag == 2)
            {
                // A count of 2 on any eraser returns the clear command 3.
                return drawFlagTable[11, 0, 0, 0, dragAndClickCountFlag];
            }
            else
            {
                switch (shapeTypeSelectIndex)
                {
                    case (8):
                    case (9):
                        // Cursor mode 3 picks the size 1 entries and other values use size 0. The
                        // mode only chooses the size index here, so 3 never indexes the cursor
                        // mode dimension.
                        return cursorModeFlag == 3 ? drawFlagTable[shapeTypeSelectIndex, 1, 0, 0, dragAndClickCountFlag] : drawFlagTable[shapeTypeSelectIndex, 0, 0, 0, dragAndClickCountFlag];
                    case (10):

                        // Pen size 0 to 2 picks the row, and larger values throw.
                        return drawFlagTable[10, sizeIndex, 0, 0, dragAndClickCountFlag];
                    default:
                        // Shapes 11 and above return -1, whatever the count.
                        return -1;
                }
            }
        }


        /// <summary>
        /// True for the colour commands stored for shape 6 with count 2 and for the clear command
        /// 3. Save never replaces a slot holding one of these with a different command.
        /// </summary>
        private bool IsHighPriority(int command)
        {
            return hpriorityCommands.Contains(command);
        }

        /// <summary>
        /// Anything not in floatingCommands counts as drawing, including -1 and the values from
        /// every drawing grid.
        /// </summary>
        private bool IsDrawingCommand(int command)
        {
            return !floatingCommands.Contains(command);
        }
    }
}
