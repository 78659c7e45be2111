/*
 * Keeps one pen's settings and turns tool, size, colour and display-mode choices into WPF ink
 * settings and cursors. After construction, a caller runs Initialize to create the shared
 * DrawingAttributes and sets penDataVersion if needed. It then fills the width table, palette and
 * cursor arrays through PenSizeTableSetting, PenColorPaletteSetting and CursorImageLoad, which use
 * built-in values, files or embedded resources. CursorAndPenColorChange is the per-selection entry
 * point. For eraser shapes 8 to 10 it calls PenSizeChange to set the canvas eraser, for pen shapes
 * it calls PenColorChange, and in both cases it returns the cursor to show. The load and save
 * methods report the failures they catch through the TB_Localize instance and return false.
 */
using System;
using System.Windows.Ink;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.IO;
using System.Reflection;

namespace TB3_Class
{
    /// <summary>
    /// Holds one pen's settings: a version byte that picks which width table and cursor set apply,
    /// a 17-entry width table, a 7-entry colour palette, the drawing attributes of the draw layer,
    /// and the cursor sets for each tool, colour and display mode.
    /// </summary>
    public class TB_Pen
    {
        // Pen Data Version
        private byte penDataVersionProperty = 0x00;

        // Pen Size
        private byte[] widthProperty = new byte[17];

        // ----- Pen Color RGB -----
        private Color[] colorProperty = new Color[7];

        private double pressureProperty = 0.5;

        // Draw Layer Drawing Attribute
        private DrawingAttributes recDrawLayerDrawingAttributes;

        /// <summary>
        /// Held here so callers can keep a second attribute set. This class never reads or writes
        /// it except through the accessor.
        /// </summary>
        private DrawingAttributes backupDrawLayerDrawingAttributes;

        // Smooting
        private bool smoothLineProperty;

        // Cursor Change
        public Cursor[] magicCursor = new Cursor[8];

        /// <summary>
        /// Shape 0 cursors for display mode 1. Like the other colour cursor arrays, slots 0 to 6
        /// follow the palette order White, Black, Red, Pink, Blue, Green, Yellow, as the resource
        /// names show. CursorImageLoad never fills slot 7, so it stays null.
        /// </summary>
        public Cursor[] chalkCursor = new Cursor[8];

        /// <summary>
        /// Shape 0 cursors for every display mode other than 0 and 1.
        /// </summary>
        public Cursor[] arrowCursor = new Cursor[8];

        /// <summary>
        /// Shape 6 cursors for display mode 0 and for every mode other than 0 and 1. Mode 1 uses
        /// chalkCursorCircle instead.
        /// </summary>
        public Cursor[] magicCursorCircle = new Cursor[8];

        /// <summary>
        /// Shape 6 cursors, used only when the display mode is 1.
        /// </summary>
        public Cursor[] chalkCursorCircle = new Cursor[8];

        /// <summary>
        /// The general pen cursor. It is returned for shapes other than 0, 1 and 6. It also serves
        /// shape 1 when the version is 0x02, or when the display mode is neither 0 nor 1.
        /// </summary>
        public Cursor[] drawCursor = new Cursor[8];

        /// <summary>
        /// Filled only when the version is not 0x02. CursorAndPenColorChange reads it only in that
        /// same case.
        /// </summary>
        public Cursor[] markerCursor = new Cursor[8];

        /// <summary>
        /// Slot 0 goes with shape 8 and slot 1 with shape 9. These are used in display modes 0 and
        /// 2, while bbCursor serves every other mode.
        /// </summary>
        public Cursor[] eraserCursor = new Cursor[2];

        /// <summary>
        /// The eraser cursors for display modes other than 0 and 2. Slot 0 goes with shape 8 and
        /// slot 1 with shape 9, matching the layout of eraserCursor.
        /// </summary>
        public Cursor[] bbCursor = new Cursor[2];

        /// <summary>
        /// Indexed by the small-eraser size index 0 to 2.
        /// </summary>
        public Cursor[] miniEraserCursor = new Cursor[3];

        // 160321 添加支持多语言支持
        private TB_Localize tbLocalize;

        // -------------------- Accessor --------------------

        // Pen Data Version
        public byte penDataVersion
        {
            get { return this.penDataVersionProperty; }
            // Changing the version later reloads nothing. The width table and cursors keep what
            // the earlier version loaded, while PenSizeChange and CursorAndPenColorChange read the
            // new value on their next call, so the version should be set before the tables and
            // cursors are loaded.
            set { this.penDataVersionProperty = value; }
        }

        // Pen Size Property
        public byte[] width
        {
            // The getter hands out the live array, so edits through it change the sizes
            // PenSizeChange uses next. An array given to the setter needs at least 17 entries,
            // because the file read and write loops index 0 to 16.
            get { return this.widthProperty; }
            set { this.widthProperty = value; }
        }

        // Pen Color Property
        public Color[] color
        {
            // Returns the live palette, which PenColorChange reads on each call. An array given to
            // the setter needs at least 7 entries, because the file loops and the cursor indices
            // run 0 to 6.
            get { return this.colorProperty; }
            set { this.colorProperty = value; }
        }

        // Pen Pressure Property
        public double pressure
        {
            get { return this.pressureProperty; }
            set { this.pressureProperty = value; }
        }

        // Draw Layer Property
        public DrawingAttributes recDrawLayerDA
        {
            // The object returned is the one PenSizeChange and PenColorChange modify in place, so
            // anyone holding it sees their later changes. Replacing it redirects those methods to
            // the new object.
            get { return this.recDrawLayerDrawingAttributes; }
            set { this.recDrawLayerDrawingAttributes = value; }
        }

        // Backup Draw Layer Property
        public DrawingAttributes backupDrawLayerDA
        {
            get { return this.backupDrawLayerDrawingAttributes; }
            set { this.backupDrawLayerDrawingAttributes = value; }
        }

        // Smooting Attribute
        public bool smoothLine
        {
            get { return this.smoothLineProperty; }
            set { this.smoothLineProperty = value; }
        }

        /// <summary>
        /// The localizer is created here because every failure path in this class reports through
        /// it.
        /// </summary>
        public TB_Pen()
        {
            // 160321
            tbLocalize = new TB_Localize("3007");
        }

        /// <summary>
        /// Runs on the finalizer thread, so the localizer is released whenever the garbage
        /// collector collects this object, not at a fixed point.
        /// </summary>
        ~TB_Pen()
        {
            tbLocalize.Dispoase();
        }

        /// <summary>
        /// Must run before PenSizeChange, CursorAndPenColorChange or PenColorChange, because all of
        /// them write into recDrawLayerDrawingAttributes.
        /// </summary>
        public void Initialize()
        {
            // New DrawingAttributes
            this.recDrawLayerDrawingAttributes = new DrawingAttributes();
        }

        // assembly: 从调用处传过来, 应该指向MainWindow.TB3_DoubleDisplay, 因为该项目有各种Tablet支持的资源文件
        // resourcePrefix: 也是从调用处传过来, 如果不是笔记本, 可以传"TB3_DoubleDisplay.ResourceFile0"
        public bool CursorImageLoad(Assembly assembly, string resourcePrefix)
        {
            // A single try covers every load in both branches. If one resource fails partway, the
            // slots filled before it keep their new cursors, and later slots keep whatever they
            // held before.
            try
            {
                // Version 0x02 loads names without the "TB3_" prefix and loads no marker cursors.
                // The small eraser names are the same in both branches.
                if (penDataVersionProperty == 0x02)
                {
                    // Each resource name is the caller's prefix, a dot, then the file name. With
                    // the prefix "TB3_DoubleDisplay.ResourceFile0", this slot loads
                    // "TB3_DoubleDisplay.ResourceFile0.MagicWhite.cur".
                    magicCursor[0] = new Cursor(assembly.GetManifestResourceStream(resourcePrefix + ".MagicWhite.cur"));
                    magicCursor[1] = new Cursor(assembly.GetManifestResourceStream(resourcePrefix + ".MagicBlack.cur"));
                    magicCursor[2] = new Cursor(assembly.GetManifestResourceStream(resourcePrefix + ".MagicRed.cur"));
                    magicCursor[3] = new Cursor(assembly.GetManifestResourceStream(resourcePrefix + ".MagicPink.cur"));
                    magicCursor[4] = new Cursor(assembly.GetManifestResourceStream(resourcePrefix + ".MagicBlue.cur"));
                    magicCursor[5] = new Cursor(assembly.GetManifestResourceStream(resourcePrefix + ".MagicGreen.cur"));
                    magicCursor[6] = new Cursor(assembly.GetManifestResourceStream(resourcePrefix + ".MagicYellow.cur"));

                    chalkCursor[0] = new Cursor(assembly.GetManifestResourceStream(resourcePrefix + ".ChalkWhite.cur"));
                    chalkCursor[1] = new Cursor(assembly.GetManifestResourceStream(resourcePrefix + ".ChalkBlack.cur"));
                    chalkCursor[2] = new Cursor(assembly.GetManifestResourceStream(resourcePrefix + ".ChalkRed.cur"));
                    chalkCursor[3] = new Cursor(assembly.GetManifestResourceStream(resourcePrefix + ".ChalkPink.cur"));
                    chalkCursor[4] = new Cursor(assembly.GetManifestResourceStream(resourcePrefix + ".ChalkBlue.cur"));
                    chalkCursor[5] = new Cursor(assembly.GetManifestResourceStream(resourcePrefix + ".ChalkGreen.cur"));
                    chalkCursor[6] = new Cursor(assembly.GetManifestResourceStream(resourcePrefix + ".ChalkYellow.cur"));

                    arrowCursor[0] = new Cursor(assembly.GetManifestResourceStream(resourcePrefix + ".CursorWhite.cur"));
                    arrowCursor[1] = new Cursor(assembly.GetManifestResourceStream(resourcePrefix + ".CursorBlack.cur"));
                    arrowCursor[2] = new Cursor(assembly.GetManifestResourceStream(resourcePrefix + ".CursorRed.cur"));
                    arrowCursor[3] = new Cursor(assembly.GetManifestResourceStream(resourcePrefix + ".CursorPink.cur"));
                    arrowCursor[4] = new Cursor(assembly.GetManifestResourceStream(resourcePrefix + ".CursorBlue.cur"));
                    arrowCursor[5] = new Cursor(assembly.GetManifestResourceStream(resourcePrefix + ".CursorGreen.cur"));
                    arrowCursor[6] = new Cursor(assembly.GetManifestResourceStream(resourcePrefix + ".CursorYellow.cur"));

                    magicCursorCircle[0] = new Cursor(assembly.GetManifestResourceStream(resourcePrefix + ".CircleMagicWhite.cur"));
                    magicCursorCircle[1] = new Cursor(assembly.GetManifestResourceStream(resourcePrefix + ".CircleMagicBlack.cur"));
                    magicCursorCircle[2] = new Cursor(assembly.GetManifestResourceStream(resourcePrefix + ".CircleMagicRed.cur"));
                    magicCursorCircle[3] = new Cursor(assembly.GetManifestResourceStream(resourcePrefix + ".CircleMagicPink.cur"));
                    magicCursorCircle[4] = new Cursor(assembly.GetManifestResourceStream(resourcePrefix + ".CircleMagicBlue.cur"));
                    magicCursorCircle[5] = new Cursor(assembly.GetManifestResourceStream(resourcePrefix + ".CircleMagicGreen.cur"));
                    magicCursorCircle[6] = new Cursor(assembly.GetManifestResourceStream(resourcePrefix + ".CircleMagicYellow.cur"));

                    chalkCursorCircle[0] = new Cursor(assembly.GetManifestResourceStream(resourcePrefix + ".CircleChalkWhite.cur"));
                    chalkCursorCircle[1] = new Cursor(assembly.GetManifestResourceStream(resourcePrefix + ".CircleChalkBlack.cur"));
                    chalkCursorCircle[2] = new Cursor(assembly.GetManifestResourceStream(resourcePrefix + ".CircleChalkRed.cur"));
                    chalkCursorCircle[3] = new Cursor(assembly.GetManifestResourceStream(resourcePrefix + ".CircleChalkPink.cur"));
                    chalkCursorCircle[4] = new Cursor(assembly.GetManifestResourceStream(resourcePrefix + ".CircleChalkBlue.cur"));
                    chalkCursorCircle[5] = new Cursor(assembly.GetManifestResourceStream(resourcePrefix + ".CircleChalkGreen.cur"));
                    chalkCursorCircle[6] = new Cursor(assembly.GetManifestResourceStream(resourcePrefix + ".CircleChalkYellow.cur"));

                    drawCursor[0] = new Cursor(assembly.GetManifestResourceStream(resourcePrefix + ".LineWhite.cur"));
                    drawCursor[1] = new Cursor(assembly.GetManifestResourceStream(resourcePrefix + ".LineBlack.cur"));
                    drawCursor[2] = new Cursor(assembly.GetManifestResourceStream(resourcePrefix + ".LineRed.cur"));
                    drawCursor[3] = new Cursor(assembly.GetManifestResourceStream(resourcePrefix + ".LinePink.cur"));
                    drawCursor[4] = new Cursor(assembly.GetManifestResourceStream(resourcePrefix + ".LineBlue.cur"));
                    drawCursor[5] = new Cursor(assembly.GetManifestResourceStream(resourcePrefix + ".LineGreen.cur"));
                    drawCursor[6] = new Cursor(assembly.GetManifestResourceStream(resourcePrefix + ".LineYellow.cur"));

                    eraserCursor[0] = new Cursor(assembly.GetManifestResourceStream(resourcePrefix + ".Eraser.cur"));
                    eraserCursor[1] = new Cursor(assembly.GetManifestResourceStream(resourcePrefix + ".Eraserx2.cur"));

                    bbCursor[0] = new Cursor(assembly.GetManifestResourceStream(resourcePrefix + ".EraserBB.cur"));
                    bbCursor[1] = new Cursor(assembly.GetManifestResourceStream(resourcePrefix + ".EraserBBx2.cur"));

                    miniEraserCursor[0] = new Cursor(assembly.GetManifestResourceStream(resourcePrefix + ".EraserSmall1.cur"));
                    miniEraserCursor[1] = new Cursor(assembly.GetManifestResourceStream(resourcePrefix + ".EraserSmall2.cur"));
                    miniEraserCursor[2] = new Cursor(assembly.GetManifestResourceStream(resourcePrefix + ".EraserSmall3.cur"));
                }
                else
                {
                    // Same slot layout as the 0x02 branch, with "TB3_" put after the dot. For
                    // example, this slot loads the prefix followed by ".TB3_MagicWhite.cur".
                    magicCursor[0] = new Cursor(assembly.GetManifestResourceStream(resourcePrefix + ".TB3_MagicWhite.cur"));
                    magicCursor[1] = new Cursor(assembly.GetManifestResourceStream(resourcePrefix + ".TB3_MagicBlack.cur"));
                    magicCursor[2] = new Cursor(assembly.GetManifestResourceStream(resourcePrefix + ".TB3_MagicRed.cur"));
                    magicCursor[3] = new Cursor(assembly.GetManifestResourceStream(resourcePrefix + ".TB3_MagicPink.cur"));
                    magicCursor[4] = new Cursor(assembly.GetManifestResourceStream(resourcePrefix + ".TB3_MagicBlue.cur"));
                    magicCursor[5] = new Cursor(assembly.GetManifestResourceStream(resourcePrefix + ".TB3_MagicGreen.cur"));
                    magicCursor[6] = new Cursor(assembly.GetManifestResourceStream(resourcePrefix + ".TB3_MagicYellow.cur"));

                    chalkCursor[0] = new Cursor(assembly.GetManifestResourceStream(resourcePrefix + ".TB3_ChalkWhite.cur"));
                    chalkCursor[1] = new Cursor(assembly.GetManifestResourceStream(resourcePrefix + ".TB3_ChalkBlack.cur"));
                    chalkCursor[2] = new Cursor(assembly.GetManifestResourceStream(resourcePrefix + ".TB3_ChalkRed.cur"));
                    chalkCursor[3] = new Cursor(assembly.GetManifestResourceStream(resourcePrefix + ".TB3_ChalkPink.cur"));
                    chalkCursor[4] = new Cursor(assembly.GetManifestResourceStream(resourcePrefix + ".TB3_ChalkBlue.cur"));
                    chalkCursor[5] = new Cursor(assembly.GetManifestResourceStream(resourcePrefix + ".TB3_ChalkGreen.cur"));
                    chalkCursor[6] = new Cursor(assembly.GetManifestResourceStream(resourcePrefix + ".TB3_ChalkYellow.cur"));

                    arrowCursor[0] = new Cursor(assembly.GetManifestResourceStream(resourcePrefix + ".TB3_CursorWhite.cur"));
                    arrowCursor[1] = new Cursor(assembly.GetManifestResourceStream(resourcePrefix + ".TB3_CursorBlack.cur"));
                    arrowCursor[2] = new Cursor(assembly.GetManifestResourceStream(resourcePrefix + ".TB3_CursorRed.cur"));
                    arrowCursor[3] = new Cursor(assembly.GetManifestResourceStream(resourcePrefix + ".TB3_CursorPink.cur"));
                    arrowCursor[4] = new Cursor(assembly.GetManifestResourceStream(resourcePrefix + ".TB3_CursorBlue.cur"));
                    arrowCursor[5] = new Cursor(assembly.GetManifestResourceStream(resourcePrefix + ".TB3_CursorGreen.cur"));
                    arrowCursor[6] = new Cursor(assembly.GetManifestResourceStream(resourcePrefix + ".TB3_CursorYellow.cur"));

                    // Marker cursors are loaded only in this branch. CursorAndPenColorChange
                    // returns them for shape 1 in display modes 0 and 1, and only when the version
                    // is not 0x02.
                    markerCursor[0] = new Cursor(assembly.GetManifestResourceStream(resourcePrefix + ".TB3_MarkerWhite.cur"));
                    markerCursor[1] = new Cursor(assembly.GetManifestResourceStream(resourcePrefix + ".TB3_MarkerBlack.cur"));
                    markerCursor[2] = new Cursor(assembly.GetManifestResourceStream(resourcePrefix + ".TB3_MarkerRed.cur"));
                    markerCursor[3] = new Cursor(assembly.GetManifestResourceStream(resourcePrefix + ".TB3_MarkerPink.cur"));
                    markerCursor[4] = new Cursor(assembly.GetManifestResourceStream(resourcePrefix + ".TB3_MarkerBlue.cur"));
                    markerCursor[5] = new Cursor(assembly.GetManifestResourceStream(resourcePrefix + ".TB3_MarkerGreen.cur"));
                    markerCursor[6] = new Cursor(assembly.GetManifestResourceStream(resourcePrefix + ".TB3_MarkerYellow.cur"));

                    magicCursorCircle[0] = new Cursor(assembly.GetManifestResourceStream(resourcePrefix + ".TB3_CircleMagicWhite.cur"));
                    magicCursorCircle[1] = new Cursor(assembly.GetManifestResourceStream(resourcePrefix + ".TB3_CircleMagicBlack.cur"));
                    magicCursorCircle[2] = new Cursor(assembly.GetManifestResourceStream(resourcePrefix + ".TB3_CircleMagicRed.cur"));
                    magicCursorCircle[3] = new Cursor(assembly.GetManifestResourceStream(resourcePrefix + ".TB3_CircleMagicPink.cur"));
                    magicCursorCircle[4] = new Cursor(assembly.GetManifestResourceStream(resourcePrefix + ".TB3_CircleMagicBlue.cur"));
                    magicCursorCircle[5] = new Cursor(assembly.GetManifestResourceStream(resourcePrefix + ".TB3_CircleMagicGreen.cur"));
                    magicCursorCircle[6] = new Cursor(assembly.GetManifestResourceStream(resourcePrefix + ".TB3_CircleMagicYellow.cur"));

                    chalkCursorCircle[0] = new Cursor(assembly.GetManifestResourceStream(resourcePrefix + ".TB3_CircleChalkWhite.cur"));
                    chalkCursorCircle[1] = new Cursor(assembly.GetManifestResourceStream(resourcePrefix + ".TB3_CircleChalkBlack.cur"));
                    chalkCursorCircle[2] = new Cursor(assembly.GetManifestResourceStream(resourcePrefix + ".TB3_CircleChalkRed.cur"));
                    chalkCursorCircle[3] = new Cursor(assembly.GetManifestResourceStream(resourcePrefix + ".TB3_CircleChalkPink.cur"));
                    chalkCursorCircle[4] = new Cursor(assembly.GetManifestResourceStream(resourcePrefix + ".TB3_CircleChalkBlue.cur"));
                    chalkCursorCircle[5] = new Cursor(assembly.GetManifestResourceStream(resourcePrefix + ".TB3_CircleChalkGreen.cur"));
                    chalkCursorCircle[6] = new Cursor(assembly.GetManifestResourceStream(resourcePrefix + ".TB3_CircleChalkYellow.cur"));

                    drawCursor[0] = new Cursor(assembly.GetManifestResourceStream(resourcePrefix + ".TB3_LineWhite.cur"));
                    drawCursor[1] = new Cursor(assembly.GetManifestResourceStream(resourcePrefix + ".TB3_LineBlack.cur"));
                    drawCursor[2] = new Cursor(assembly.GetManifestResourceStream(resourcePrefix + ".TB3_LineRed.cur"));
                    drawCursor[3] = new Cursor(assembly.GetManifestResourceStream(resourcePrefix + ".TB3_LinePink.cur"));
                    drawCursor[4] = new Cursor(assembly.GetManifestResourceStream(resourcePrefix + ".TB3_LineBlue.cur"));
                    drawCursor[5] = new Cursor(assembly.GetManifestResourceStream(resourcePrefix + ".TB3_LineGreen.cur"));
                    drawCursor[6] = new Cursor(assembly.GetManifestResourceStream(resourcePrefix + ".TB3_LineYellow.cur"));

                    eraserCursor[0] = new Cursor(assembly.GetManifestResourceStream(resourcePrefix + ".TB3_Eraser.cur"));
                    eraserCursor[1] = new Cursor(assembly.GetManifestResourceStream(resourcePrefix + ".TB3_Eraserx2.cur"));

                    bbCursor[0] = new Cursor(assembly.GetManifestResourceStream(resourcePrefix + ".TB3_EraserBB.cur"));
                    bbCursor[1] = new Cursor(assembly.GetManifestResourceStream(resourcePrefix + ".TB3_EraserBBx2.cur"));

                    // The small eraser resources carry no "TB3_" prefix in this branch either.
                    miniEraserCursor[0] = new Cursor(assembly.GetManifestResourceStream(resourcePrefix + ".EraserSmall1.cur"));
                    miniEraserCursor[1] = new Cursor(assembly.GetManifestResourceStream(resourcePrefix + ".EraserSmall2.cur"));
                    miniEraserCursor[2] = new Cursor(assembly.GetManifestResourceStream(resourcePrefix + ".EraserSmall3.cur"));
                }
            }
            catch (Exception Exp)
            {
                // 160321
                tbLocalize.MessageSearch("E", 0);

                // The caller learns of the failure only through this false return and the message
                // raised through error index 0. Cursors already loaded are not cleared.
                return false;
            }

            // Reached only when every load in the chosen branch finished without an exception.
            return true;
        }
        /// <summary>
        /// 画笔的粗细大小
        /// </summary>
        /// <param name="flag">0:Memory 1:File 2:Save As File</param>
        /// <param name="fileName">文件名</param>
        /// <returns>如果操作失败则显示错误信息</returns>
        public bool PenSizeTableSetting(byte flag, string fileName)
        {
            // Declared once and reused by the using blocks of cases 1 and 2, so each case opens
            // its own stream on the file name it is given.
            FileStream mpenSizeStream;
            // A flag other than 0, 1 or 2 matches no case. The table is left as it was and the
            // method still returns true.
            switch (flag)
            {
                case 0:
                    // Version 0x02 sets only entries 0 to 12, so entries 13 to 16 keep their
                    // earlier values. The other table sets all 17 entries.
                    if (penDataVersionProperty == 0x02)
                    {
                        // Entries 0 to 2 are the default pen sizes. Entries 3 to 5 size shape 1
                        // (12, 24, 48).
                        widthProperty[0] = 2;
                        widthProperty[1] = 4;
                        widthProperty[2] = 8;
                        widthProperty[3] = 12;
                        widthProperty[4] = 24;
                        widthProperty[5] = 48;
                        // Entries 6 and 7 give the dot eraser 31 by 19, and entries 8 and 9 give
                        // the large eraser 62 by 38.
                        widthProperty[6] = 31;
                        widthProperty[7] = 19;
                        widthProperty[8] = 62;
                        widthProperty[9] = 38;
                        // Entries 10 to 12 are the small eraser sizes (4, 8, 16), indexed as 10
                        // plus the size index.
                        widthProperty[10] = 4;
                        widthProperty[11] = 8;
                        widthProperty[12] = 16;
                    }
                    else
                    {
                        // The table for other versions. Entries 10 to 13 hold the dot and large
                        // eraser sizes, 31 by 19 and 62 by 38. Entries 14 to 16 hold the small
                        // eraser sizes 2, 4 and 8. These match eraserEntry 10 in PenSizeChange.
                        widthProperty[0] = 2;
                        widthProperty[1] = 3;
                        widthProperty[2] = 4;
                        widthProperty[3] = 5;
                        widthProperty[4] = 6;
                        widthProperty[5] = 8;
                        widthProperty[6] = 12;
                        widthProperty[7] = 16;
                        widthProperty[8] = 20;
                        widthProperty[9] = 24;
                        widthProperty[10] = 31;
                        widthProperty[11] = 19;
                        widthProperty[12] = 62;
                        widthProperty[13] = 38;
                        widthProperty[14] = 2;
                        widthProperty[15] = 4;
                        widthProperty[16] = 8;
                    }
                    break;

                case 1:
                    // A missing file reports an error and leaves the table unchanged.
                    if (!File.Exists(fileName))
                    {
                        // 160321
                        tbLocalize.MessageSearch("E", 1);

                        return false;
                    }
                    else
                    {
                        // FileShare.None keeps other writers out while the 17 bytes are read.
                        using (mpenSizeStream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.None))
                        {
                            try
                            {
                                // A short file is a read error; the table is left unchanged.
                                if (mpenSizeStream.Length < 17) throw new EndOfStreamException();
                                // File byte i becomes entry i with no conversion, in the same
                                // order case 2 writes them, so the file is the table itself. Bytes
                                // after the 17th are never read.
                                for (int i = 0; i < 17; i++)
                                {
                                    // ReadByte returns an int. The length check above means each
                                    // of these reads has a byte to return, so the cast keeps the
                                    // value 0 to 255 unchanged.
                                    widthProperty[i] = (byte)mpenSizeStream.ReadByte();
                                }
                            }
                            catch (Exception Exp)
                            {
                                // The stream is closed before the message is raised, so the file
                                // is released while MessageSearch runs. Entries already read
                                // before the failure keep their new values.
                                mpenSizeStream.Close();
                                mpenSizeStream.Dispose();

                                // 160321
                                tbLocalize.MessageSearch("E", 2);

                                return false;
                            }
                        }
                    }
                    break;

                case 2:
                    // FileMode.Create truncates an existing file, so the file always ends up
                    // exactly 17 bytes long.
                    using (mpenSizeStream = new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.None))
                    {
                        try
                        {
                            // Writes entries 0 to 16 as one byte each, in the order case 1 reads
                            // them back. A file saved here therefore reloads to the same table.
                            for (int i = 0; i < 17; i++)
                            {
                                mpenSizeStream.WriteByte(widthProperty[i]);
                            }
                        }
                        catch (Exception Exp)
                        {
                            // Reading and writing both report error index 2, so the message alone
                            // does not tell a caller which direction failed.
                            mpenSizeStream.Close();
                            mpenSizeStream.Dispose();

                            // 160321
                            tbLocalize.MessageSearch("E", 2);

                            return false;
                        }
                    }
                    break;
            }

            // Reached after case 0, after a successful read or write, and for any flag that
            // matched no case.
            return true;
        }
        /// <summary>
        /// 画笔的颜色
        /// </summary>
        /// <param name="flag">0:Memory 1:File 2:Save As File</param>
        /// <param name="fileName">文件名</param>
        /// <returns>如果操作失败则显示错误信息</returns>
        public bool PenColorPaletteSetting(byte flag, string fileName)
        {
            // Follows the same pattern as PenSizeTableSetting, with 7 palette entries of 4 bytes
            // each instead of 17 single bytes.
            FileStream mpenColorStream;
            switch (flag)
            {
                // The built-in palette order White, Black, Red, Pink, Blue, Green, Yellow is the
                // same order the colour cursor arrays use. Because of this, one colour index picks
                // both the ink colour and the cursor.
                case 0:
                    colorProperty[0] = Colors.White;
                    colorProperty[1] = Colors.Black;
                    colorProperty[2] = Colors.Red;
                    // This is the Pink slot at index 3, written as opaque ARGB.
                    colorProperty[3] = Color.FromArgb(255, 255, 29, 255);
                    colorProperty[4] = Colors.Blue;
                    colorProperty[5] = Colors.Green;
                    colorProperty[6] = Colors.Yellow;
                    break;
                case 1:
                    // A missing file reports error index 3 and leaves the palette as it was.
                    if (!File.Exists(fileName))
                    {
                        // 160321
                        tbLocalize.MessageSearch("E", 3);

                        return false;
                    }
                    else
                    {
                        // Opened with FileShare.None, so no other writer can change the file
                        // during the 28-byte read.
                        using (mpenColorStream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.None))
                        {
                            try
                            {
                                // 28 bytes is 7 entries of 4. A shorter file throws into the catch
                                // before any entry changes, and bytes after the 28th are ignored.
                                if (mpenColorStream.Length < 28) throw new EndOfStreamException();
                                // Entry i takes bytes 4i to 4i+3 as A, R, G, B. For example, entry
                                // 3 reads bytes 12 to 15. A file saved from the built-in palette
                                // gives 255, 255, 29, 255 there.
                                for (int i = 0; i < 7; i++)
                                {
                                    // Color is a struct, but array elements are variables, so
                                    // these assignments change the stored palette entry in place.
                                    colorProperty[i].A = (byte)mpenColorStream.ReadByte();
                                    colorProperty[i].R = (byte)mpenColorStream.ReadByte();
                                    colorProperty[i].G = (byte)mpenColorStream.ReadByte();
                                    colorProperty[i].B = (byte)mpenColorStream.ReadByte();
                                }

                            }
                            catch (Exception Exp)
                            {
                                // Closing first releases the file before the message. Entries read
                                // before the failure keep their new channel values.
                                mpenColorStream.Close();
                                mpenColorStream.Dispose();

                                // 160321
                                tbLocalize.MessageSearch("E", 4);
                                return false;
                            }

                        }
                    }
                    break;
                case 2:
                    // FileMode.Create truncates any existing file, so after a successful write the
                    // file holds exactly the 28 palette bytes.
                    using (mpenColorStream = new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.None))
                    {
                        try
                        {
                            // Writes the channels in A, R, G, B order per entry, the layout case 1
                            // reads back.
                            for (int i = 0; i < 7; i++)
                            {
                                mpenColorStream.WriteByte(colorProperty[i].A);
                                mpenColorStream.WriteByte(colorProperty[i].R);
                                mpenColorStream.WriteByte(colorProperty[i].G);
                                mpenColorStream.WriteByte(colorProperty[i].B);
                            }
                        }
                        catch (Exception Exp)
                        {
                            // Save failures share error index 4 with load failures.
                            mpenColorStream.Close();
                            mpenColorStream.Dispose();

                            // 160321
                            tbLocalize.MessageSearch("E", 4);
                            return false;
                        }

                    }
                    break;
            }

            // Reached after case 0, after a successful read or write, and for any flag other than
            // 0, 1 or 2.
            return true;
        }
        /// <summary>
        /// 画笔的形状
        /// </summary>
        /// <param name="inkCanvas">主窗口的墨水画布</param>
        /// <param name="shapeTypeSelectIndex">笔的类型</param>
        /// <param name="penSizeSelectIndex">0:小</param>
        public void PenSizeChange(InkCanvas inkCanvas, int shapeTypeSelectIndex, int penSizeSelectIndex)
        {
            // DrawingAttributes is a class, so this is the same object as
            // recDrawLayerDrawingAttributes, and every change below lands on it directly.
            // Initialize must have run first, or it is null. The eraser offset declared next lets
            // one set of index sums serve both width tables.
            DrawingAttributes penNewDrawingAttribute = recDrawLayerDrawingAttributes;
            // The eraser entries start at 6 in the 0x02 table and at 10 in the other.
            int eraserEntry = penDataVersionProperty == 0x02 ? 6 : 10;

            // Only shapes 8, 9 and 10 change inkCanvas.EraserShape. Other shapes leave the canvas
            // untouched and go straight to the width rules below.
            switch (shapeTypeSelectIndex)
            {
                // The dot eraser uses the first two eraser entries, which give 31 by 19 in both
                // tables.
                case 8: //Rectangle Dot Eraser
                    penNewDrawingAttribute.StylusTip = StylusTip.Rectangle;

                    // RectangleStylusShape takes the width first and the height second, so the
                    // first entry of each eraser pair is the width.
                    inkCanvas.EraserShape = new RectangleStylusShape(widthProperty[eraserEntry], widthProperty[eraserEntry + 1]);
                    break;
                case 9: //Rectangle Large Eraser
                    penNewDrawingAttribute.StylusTip = StylusTip.Rectangle;

                    // The large eraser uses entries 8 and 9 with version 0x02, and entries 12 and
                    // 13 otherwise. Both give 62 by 38 with the built-in tables.
                    inkCanvas.EraserShape = new RectangleStylusShape(widthProperty[eraserEntry + 2], widthProperty[eraserEntry + 3]);
                    break;
                // The small eraser is square. For example, with version 0x02 and size index 2,
                // entry 12 makes it 16 by 16. A size index outside 0 to 2 falls outside the three
                // small eraser entries.
                case 10: //Rectangle Small Eraser
                    penNewDrawingAttribute.StylusTip = StylusTip.Rectangle;

                    // The same entry is used for both sides. For example, with another version and
                    // size index 1, the sum is 10 + 4 + 1 = 15, and entry 15 is 4, so the eraser
                    // is 4 by 4.
                    inkCanvas.EraserShape = new RectangleStylusShape(widthProperty[eraserEntry + 4 + penSizeSelectIndex], widthProperty[eraserEntry + 4 + penSizeSelectIndex]);
                    break;
                // Pen shapes change nothing here. Their width, if any, comes from the version 0x02
                // rules below.
                default:    //Pen
                    break;
            }

            // Width and height are set only for version 0x02 and shapes 0 to 7. With any other
            // version, or a size index outside 0 to 2, Width and Height keep their earlier values.
            // Shapes 8 to 10 keep them too.
            if (penDataVersionProperty == 0x02 && shapeTypeSelectIndex >= 0 && shapeTypeSelectIndex <= 7)
            {
                // 小的笔
                if (penSizeSelectIndex == 0)
                {
                    // Shape 1 takes entries 3 to 5 for small, medium and large, which with the
                    // 0x02 table are 12, 24 and 48.
                    if (shapeTypeSelectIndex == 1)
                    {
                        // Shape 1 at the small size uses entry 3, which is 12, so the tip is 12 by
                        // 12. Width and Height are always set to the same value in these rules.
                        penNewDrawingAttribute.Width = widthProperty[3];
                        penNewDrawingAttribute.Height = widthProperty[3];
                    }
                    else
                    {
                        // Shape 3 is always 2 wide, whatever the size index.
                        if (shapeTypeSelectIndex == 3)
                        {
                            penNewDrawingAttribute.Width = 2;
                            penNewDrawingAttribute.Height = 2;
                        }
                        else
                        {
                            // All other pen shapes at the small size use entry 0, which is 2 in
                            // the 0x02 table.
                            penNewDrawingAttribute.Width = widthProperty[0];
                            penNewDrawingAttribute.Height = widthProperty[0];
                        }
                    }
                }
                // 中笔
                else if (penSizeSelectIndex == 1)
                {
                    
                    // At the medium size, shape 1 uses entry 4, which is 24.
                    if (shapeTypeSelectIndex == 1)
                    {
                        penNewDrawingAttribute.Width = widthProperty[4];
                        penNewDrawingAttribute.Height = widthProperty[4];
                    }
                    else
                    {
                        if (shapeTypeSelectIndex == 3)
                        {
                            penNewDrawingAttribute.Width = 2;
                            penNewDrawingAttribute.Height = 2;
                        }
                        else
                        {
                            // For medium and large, shapes 4 to 6 stay at the small size from
                            // entry 0.
                            if (shapeTypeSelectIndex == 4 ||
                                shapeTypeSelectIndex == 5 ||
                                shapeTypeSelectIndex == 6)
                            {
                                penNewDrawingAttribute.Width = widthProperty[0];
                                penNewDrawingAttribute.Height = widthProperty[0];
                            }
                            else
                            {
                                // Only shapes 0, 2 and 7 reach this point at the medium size. They
                                // take entry 1, which is 4 in the 0x02 table.
                                penNewDrawingAttribute.Width = widthProperty[1];
                                penNewDrawingAttribute.Height = widthProperty[1];
                            }
                        }
                    }
                }
                // 大的笔
                else if (penSizeSelectIndex == 2)
                {
                    // At the large size, shape 1 uses entry 5, which is 48.
                    if (shapeTypeSelectIndex == 1)
                    {
                        penNewDrawingAttribute.Width = widthProperty[5];
                        penNewDrawingAttribute.Height = widthProperty[5];

                    }
                    else
                    {
                        if (shapeTypeSelectIndex == 3)
                        {
                            penNewDrawingAttribute.Width = 2;
                            penNewDrawingAttribute.Height = 2;
                        }
                        else
                        {
                            if (shapeTypeSelectIndex == 4 ||
                                shapeTypeSelectIndex == 5 ||
                                shapeTypeSelectIndex == 6)
                            {
                                penNewDrawingAttribute.Width = widthProperty[0];
                                penNewDrawingAttribute.Height = widthProperty[0];
                            }
                            else
                            {
                                // Shapes 0, 2 and 7 at the large size take entry 2, which is 8 in
                                // the 0x02 table.
                                penNewDrawingAttribute.Width = widthProperty[2];
                                penNewDrawingAttribute.Height = widthProperty[2];
                            }
                        }
                    }
                }
            }

            // This runs for every shape, erasers included. Only shape 1 keeps a rectangular tip;
            // every other shape, including 8 to 10, ends with an elliptical tip and highlighting
            // turned off. The eraser shape set on the canvas above is separate from this tip.
            if (shapeTypeSelectIndex == 1)
            {
                // Shape 1 keeps its IsHighlighter value unchanged. Only the other shapes turn
                // highlighting off.
                penNewDrawingAttribute.StylusTip = StylusTip.Rectangle;
            }
            else
            {
                if (penNewDrawingAttribute.IsHighlighter == true)
                {
                    penNewDrawingAttribute.IsHighlighter = false;
                }

                penNewDrawingAttribute.StylusTip = StylusTip.Ellipse;
            }
        }
        /// <summary>
        /// 笔和墨水的颜色变化
        /// </summary>
        /// <param name="inkCanvas">主窗口的墨水画布</param>
        /// <param name="shapeTypeSelectIndex">笔的类型</param>
        /// <param name="penSizeSelectIndex">笔的大小</param>
        /// <param name="penColorSelectIndex">笔的颜色</param>
        /// <param name="cursorModeFlag">0:电脑模式 1:电子白板的光标</param>
        /// <param name="cursorVisible">是否显示光标</param>
        /// <returns></returns>
        public Cursor CursorAndPenColorChange(InkCanvas inkCanvas, int shapeTypeSelectIndex, int penSizeSelectIndex, int penColorSelectIndex, byte cursorModeFlag, bool cursorVisible)
        {
            // Eraser shapes resize through PenSizeChange and leave the ink colour alone. Pen
            // shapes recolour through PenColorChange but never call PenSizeChange, so a caller
            // that changes a pen's size must call PenSizeChange separately.
            switch (shapeTypeSelectIndex)
            {
                case 8:
                    this.PenSizeChange(inkCanvas, shapeTypeSelectIndex, penSizeSelectIndex);
                    if (cursorVisible == true)
                    {
                        // Modes 0 and 2 share the eraser cursors, and every other mode gets the bb
                        // cursor.
                        if (cursorModeFlag == 0x00 || cursorModeFlag == 0x02)
                        {
                            // Shape 8 takes slot 0 of either eraser cursor array, and shape 9
                            // below takes slot 1.
                            return this.eraserCursor[0];
                        }
                        else
                        {
                            return this.bbCursor[0];
                        }
                    }
                    else
                    {
                        // Cursors.None hides the pointer, while the eraser shape set by
                        // PenSizeChange above stays in effect on the canvas.
                        return Cursors.None;
                    }
                case 9:
                    this.PenSizeChange(inkCanvas, shapeTypeSelectIndex, penSizeSelectIndex);
                    if (cursorVisible == true)
                    {
                        if (cursorModeFlag == 0x00 || cursorModeFlag == 0x02)
                        {
                            return this.eraserCursor[1];
                        }
                        else
                        {
                            return this.bbCursor[1];
                        }
                    }
                    else
                    {
                        return Cursors.None;
                    }
                case 10:
                    this.PenSizeChange(inkCanvas, shapeTypeSelectIndex, penSizeSelectIndex);
                    if (cursorVisible == true)
                    {
                        // The size index doubles as the cursor index, so only 0 to 2 have a
                        // cursor.
                        return this.miniEraserCursor[penSizeSelectIndex];
                    }
                    else
                    {
                        return Cursors.None;
                    }
                default:
                    // The display mode picks the cursor family. Mode 0 uses magic cursors, mode 1
                    // uses chalk cursors, and any other mode uses arrow cursors for shape 0. Each
                    // branch recolours the ink before choosing a cursor.
                    if (cursorModeFlag == 0x00)
                    {
                        // The colour is applied before the visibility test, so hidden-cursor mode
                        // still recolours the ink.
                        this.PenColorChange(penColorSelectIndex);
                        if (cursorVisible == true)
                        {
                            if (shapeTypeSelectIndex == 0)
                            {
                                // The colour index doubles as the cursor slot. For example, index
                                // 2 gives red ink with the built-in palette, together with the
                                // MagicRed cursor.
                                return this.magicCursor[penColorSelectIndex];
                            }
                            else if (shapeTypeSelectIndex == 1)
                            {
                                // Marker cursors exist only when the version is not 0x02, so
                                // version 0x02 shows the line cursor for shape 1 instead.
                                if (penDataVersionProperty == 0x02)
                                {
                                    return this.drawCursor[penColorSelectIndex];
                                }
                                else
                                {
                                    return this.markerCursor[penColorSelectIndex];
                                }
                            }
                            else
                            {
                                // Shape 6 gets the circle variant of the mode's cursor. Other pen
                                // shapes use the line cursor.
                                if (shapeTypeSelectIndex == 6)
                                {

                                    // Shape 6 in mode 0 gets the magic circle cursor in the same
                                    // colour slot.
                                    return this.magicCursorCircle[penColorSelectIndex];
                                }
                                else
                                {
                                    return this.drawCursor[penColorSelectIndex];
                                }
                            }
                        }
                        else
                        {
                            return Cursors.None;
                        }
                    }
                    else if (cursorModeFlag == 0x01)
                    {
                        // Mode 1 follows the same shape rules as mode 0 but takes its shape 0 and
                        // shape 6 cursors from the chalk arrays.
                        this.PenColorChange(penColorSelectIndex);
                        if (cursorVisible == true)
                        {
                            if (shapeTypeSelectIndex == 0)
                            {
                                return this.chalkCursor[penColorSelectIndex];
                            }
                            else if (shapeTypeSelectIndex == 1)
                            {
                                if (penDataVersionProperty == 0x02)
                                {
                                    return this.drawCursor[penColorSelectIndex];
                                }
                                else
                                {
                                    return this.markerCursor[penColorSelectIndex];
                                }
                            }
                            else
                            {
                                if (shapeTypeSelectIndex == 6)
                                {
                                    // Shape 6 in mode 1 uses the chalk circle cursor in the same
                                    // colour slot.
                                    return this.chalkCursorCircle[penColorSelectIndex];
                                }
                                else
                                {
                                    return this.drawCursor[penColorSelectIndex];
                                }
                            }
                        }
                        else
                        {
                            return Cursors.None;
                        }
                    }
                    else
                    {
                        // Every display mode other than 0 and 1 lands here, including mode 2,
                        // which shares the eraser cursors with mode 0 above.
                        this.PenColorChange(penColorSelectIndex);
                        if (cursorVisible == true)
                        {
                            // In this mode shape 1 takes the default branch and so gets the line
                            // cursor for every version.
                            switch (shapeTypeSelectIndex)
                            {
                                case 0:
                                    return this.arrowCursor[penColorSelectIndex];
                                case 6:
                                    // Shape 6 uses the magic circle cursors here too. Only mode 1
                                    // switches to the chalk circle cursors.
                                    return this.magicCursorCircle[penColorSelectIndex];
                                default:
                                    return this.drawCursor[penColorSelectIndex];
                            }
                        }
                        else
                        {
                            return Cursors.None;
                        }
                    }
            }
        }
        /// <summary>
        /// 笔的颜色变化
        /// </summary>
        /// <param name="penColorSelectIndex">笔的颜色索引</param>
        public void PenColorChange(int penColorSelectIndex)
        {
            // Builds a new Color from the palette entry's four channels. Color is a struct, so the
            // attributes hold their own copy, and a later palette change shows in the ink only
            // after this runs again. Initialize must have run first, and the index must be 0 to 6.
            // With the built-in palette, index 3 gives A 255, R 255, G 29, B 255.
            recDrawLayerDrawingAttributes.Color = Color.FromArgb(colorProperty[penColorSelectIndex].A, colorProperty[penColorSelectIndex].R,
                                          colorProperty[penColorSelectIndex].G, colorProperty[penColorSelectIndex].B);
        }
    }
}
