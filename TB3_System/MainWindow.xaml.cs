/*
 * Keeps the main window's production-bar state and loads the bitmaps its controls show. The
 * ProductState setter stores a ProductTypes value and calls one ProductionBar_Mode method to lay
 * out the bar for that state. ProductionBarUILoading reads images from the System\Data folder
 * under the application's base directory through App.tbBlockManage.tbImage.Load2, keeps them in
 * the icon arrays, and sets them as Source on productionBar's controls. Feature flags in
 * App.tbBase decide which optional images get loaded, so slots for disabled features stay null.
 * productionBar must be created before ProductionBarUILoading runs, because the method writes to
 * its controls with no null check.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using TB3_Class;

namespace TB3_System
{
    /// <summary>
    /// MainWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class MainWindow : Window
    {

        /// <summary>
        /// These image arrays stay null until ProductionBarUILoading creates them. Their sizes are
        /// fixed there, for example 18 for partsImage and 13 for controlButton. A slot whose
        /// feature flag is not 1 stays null, so code that reads these arrays must allow for null
        /// entries.
        /// </summary>
        private BitmapImage[] partsImage = null;
        private BitmapImage[] statusLamp01 = null;
        private BitmapImage[] statusLamp04 = null;
        private BitmapImage[] functionButton = null;
        private BitmapImage[] systemButton = null;
        private BitmapImage[] controlButton = null;
        private BitmapImage[] shapeIcon = null;
        private BitmapImage[] eraserIcon = null;
        private BitmapImage[] penSizeIcon = null;
        private BitmapImage[] penColorIcon = null;

        private BitmapImage[] gridGuideIcon = null;

        /// <summary>
        /// Starts with the flag constant named ..._0001_ON from ApplicationDefine. It is a byte, so
        /// it can hold combined bit values if the constants are chosen that way.
        /// </summary>
        private byte productionBarStatusFlag = ApplicationDefine.PRODUCTION_BAR_STATUS_FLAG_0001_ON;
        /// <summary>
        /// Starts in ControlMode.NoneImportMode and is held as a byte, like
        /// productionBarStatusFlag.
        /// </summary>
        private byte controlModeStatusFlag = ControlMode.NoneImportMode;

        /// <summary>
        /// Backing stores for the combo-box index properties below. Each starts at 0, so index 0 is
        /// the selection in effect until something assigns another value.
        /// </summary>
        private int shapeSelectComboBoxIndexProperty = 0;
        private int eraserSelectComboBoxIndexProperty = 0;
        private int penSizeSelectComboBoxIndexProperty = 0;
        private int penColorSelectComboBoxIndexProperty = 0;
        private int guideGridSelectComboBoxIndexProperty = 0;

        private ProductTypes _productState;
        private ProductionBar productionBar;
        private ProcessWindow processWindow;
        private DispatcherTimer timeVisibleTimer;
        private bool checkDialogSkipFlag;
        private DispatcherTimer keyCaptureTimer;
        private int previousTimeMsec;
        private int frameRate;
        private Stopwatch frameRateStopWatch;
        private BitmapImage Image000_0001;
        private BitmapImage Image000_0002;
        private BitmapImage Image000_0003;
        private BitmapImage Image000_0004;
        private BitmapImage Image000_0005;
        private BitmapImage Image000_0006;
        private BitmapImage Image000_0007;
        private BitmapImage Image000_0008;
        private BitmapImage Image000_0009;
        private BitmapImage Image000_0010;
        private BitmapImage Image000_0011;
        private BitmapImage Image000_0012;
        private BitmapImage Image000_0013;
        private BitmapImage Image000_0014;
        private TB_Localize tbLocalize;
        private TB_Decode tbDecode;
        private DateTime stackDateTime;
        /// <summary>
        /// Declared volatile so that each read sees the latest value written by another thread
        /// instead of a cached copy. This gives visibility only; it does not make a read followed
        /// by a write atomic.
        /// </summary>
        private volatile bool isProcessing;
        private DispatcherTimer progressBarUpdateTimer;
        private string editionVersion;
        private bool isElipseCancel;
        private System.Drawing.RotateFlipType rotate;
        private string[] dragImage;
        private bool dragFlg;

        /// <summary>
        /// These getters have no setters, so outside code can only read these four selections. They
        /// change only through the private backing fields inside MainWindow.
        /// </summary>
        public int shapeSelectComboBoxIndex { get { return shapeSelectComboBoxIndexProperty; } }
        public int eraserSelectComboBoxIndex { get { return eraserSelectComboBoxIndexProperty; } }
        public int penSizeSelectComboBoxIndex { get { return penSizeSelectComboBoxIndexProperty; } }
        public int penColorSelectComboBoxIndex { 
            get { 
                return penColorSelectComboBoxIndexProperty; 
            } 
        }
        /// <summary>
        /// Unlike the four indexes above, the guide-grid index has a public setter that stores any
        /// int as given, with no range check against the three grid icons loaded below.
        /// </summary>
        public int guideGridSelectComboBoxIndex
        {
            get { return guideGridSelectComboBoxIndexProperty; }
            set { guideGridSelectComboBoxIndexProperty = value; }
        }
        /// <summary>
        /// Auto-property with no logic of its own; it starts as false.
        /// </summary>
        public Boolean BlockImpoert { get; set; }

        /// <summary>
        /// Any assignment, including one that repeats the current value, resets deviceId and
        /// re-runs the matching layout method, because the setter does not compare the new value
        /// with the old one.
        /// </summary>
        public ProductTypes ProductState
        {
            get { return _productState; }
            set
            {   // ボタン移動

                // deviceId is set to -1 before the new state is stored, so every state change
                // leaves deviceId at -1 until other code sets it again.
                deviceId = -1;
                _productState = value;

                // Each case picks exactly one ProductionBar_Mode method. A ProductTypes value not
                // listed here only updates _productState and deviceId and does not change the bar.
                switch (value)
                {
                    case ProductTypes.None: // 製作しない
                        ProductionBar_Mode0000();
                        break;
                    case ProductTypes.Standby: // 製作準備完了
                        // Standby is the only state whose layout depends on outside data. With
                        // App.tbBase.productionMode equal to 3 it uses Mode0007; any other value,
                        // for example 2, falls to Mode0001.
                        if (App.tbBase.productionMode == 3)
                        {
                            ProductionBar_Mode0007();
                        }
                        else
                        {
                            ProductionBar_Mode0001();
                        }
                        break;
                    case ProductTypes.Pause: // 製作停止中
                        ProductionBar_Mode0006();
                        break;
                    case ProductTypes.Undo: // もどる
                        ProductionBar_Mode0008();
                        break;
                    case ProductTypes.Recording: // 製作なう
                        ProductionBar_Mode0002();
                        break;
                    case ProductTypes.Pause_Undo: // もどる　停止
                        ProductionBar_Mode0009();
                        break;
                    case ProductTypes.Standby_Save: // 製作保存
                        ProductionBar_Mode0004();
                        break;
                    case ProductTypes.Preview: // 見直し
                        ProductionBar_Mode0005();
                        break;
                    case ProductTypes.Pause_Fix: // 見直し停止
                        ProductionBar_Mode0003();
                        break;
                    // Rerecording uses the same Mode0002 layout as Recording, so both states look
                    // the same on the bar, and only _productState tells them apart.
                    case ProductTypes.Rerecording: // そこから
                        ProductionBar_Mode0002();
                        break;
                    case ProductTypes.Pause_Re: //もどる2
                        ProductionBar_Mode0010();
                        break;
                }
            }
        }

        /// <summary>
        /// プロダクションバーで使用する画像を設定する
        /// </summary>
        private void ProductionBarUILoading()
        {
            //画像を読み込む
            partsImage = new BitmapImage[18];
            // Every path is built by concatenating AppDomain.CurrentDomain.BaseDirectory, which
            // normally ends with a separator, and a relative "System\Data\001_nnnn.TB3_IMG" name.
            // So the files are found relative to the application folder, not the working
            // directory. Slots 0 to 3 are kept in partsImage and not assigned to a control here.
            partsImage[0] = App.tbBlockManage.tbImage.Load2(AppDomain.CurrentDomain.BaseDirectory + "System\\Data\\001_0000.TB3_IMG");
            partsImage[1] = App.tbBlockManage.tbImage.Load2(AppDomain.CurrentDomain.BaseDirectory + "System\\Data\\001_0001.TB3_IMG");
            partsImage[2] = App.tbBlockManage.tbImage.Load2(AppDomain.CurrentDomain.BaseDirectory + "System\\Data\\001_0002.TB3_IMG");
            partsImage[3] = App.tbBlockManage.tbImage.Load2(AppDomain.CurrentDomain.BaseDirectory + "System\\Data\\001_0003.TB3_IMG");
            partsImage[4] = App.tbBlockManage.tbImage.Load2(AppDomain.CurrentDomain.BaseDirectory + "System\\Data\\001_0004.TB3_IMG");
            // Width and Height are copied from the bitmap, which WPF reports in device-independent
            // units, so the background control matches the image's size. If Load2 returned null,
            // reading Width would throw a NullReferenceException here.
            productionBar.BlockCounter_Bg.Source = partsImage[4];
            productionBar.BlockCounter_Bg.Width = partsImage[4].Width;
            productionBar.BlockCounter_Bg.Height = partsImage[4].Height;
            partsImage[5] = App.tbBlockManage.tbImage.Load2(AppDomain.CurrentDomain.BaseDirectory + "System\\Data\\001_0005.TB3_IMG");
            productionBar.LevelMeter_Bg.Source = partsImage[5];
            productionBar.LevelMeter_Bg.Width = partsImage[5].Width;
            productionBar.LevelMeter_Bg.Height = partsImage[5].Height;
            partsImage[6] = App.tbBlockManage.tbImage.Load2(AppDomain.CurrentDomain.BaseDirectory + "System\\Data\\001_0006.TB3_IMG");
            productionBar.RecordTime_Bg.Source = partsImage[6];
            productionBar.RecordTime_Bg.Width = partsImage[6].Width;
            productionBar.RecordTime_Bg.Height = partsImage[6].Height;
            partsImage[7] = App.tbBlockManage.tbImage.Load2(AppDomain.CurrentDomain.BaseDirectory + "System\\Data\\001_0007.TB3_IMG");
            productionBar.SeekBar_Bg.Source = partsImage[7];
            productionBar.SeekBar_Bg.Width = partsImage[7].Width;
            productionBar.SeekBar_Bg.Height = partsImage[7].Height;
            // Slot 8 is loaded but not given to a control in this method; slot 9 goes to the fix
            // start point.
            partsImage[8] = App.tbBlockManage.tbImage.Load2(AppDomain.CurrentDomain.BaseDirectory + "System\\Data\\001_0008.TB3_IMG");
            partsImage[9] = App.tbBlockManage.tbImage.Load2(AppDomain.CurrentDomain.BaseDirectory + "System\\Data\\001_0009.TB3_IMG");
            productionBar.FixStartPoint_Bg.Source = partsImage[9];
            productionBar.FixStartPoint_Bg.Width = partsImage[9].Width;
            productionBar.FixStartPoint_Bg.Height = partsImage[9].Height;
            partsImage[10] = App.tbBlockManage.tbImage.Load2(AppDomain.CurrentDomain.BaseDirectory + "System\\Data\\001_0010.TB3_IMG");
            productionBar.FixEndPoint_Bg.Source = partsImage[10];
            productionBar.FixEndPoint_Bg.Width = partsImage[10].Width;
            productionBar.FixEndPoint_Bg.Height = partsImage[10].Height;
            partsImage[11] = App.tbBlockManage.tbImage.Load2(AppDomain.CurrentDomain.BaseDirectory + "System\\Data\\001_0011.TB3_IMG");
            partsImage[12] = App.tbBlockManage.tbImage.Load2(AppDomain.CurrentDomain.BaseDirectory + "System\\Data\\001_0012.TB3_IMG");
            // The two slider thumb images are passed through an anonymous object as DataContext,
            // not as a direct Source. Bindings under productionBar can reach them only by the
            // property names ThumbImageSource1 and ThumbImageSource2, so renaming either one
            // breaks those bindings.
            productionBar.DataContext = new
            {
                ThumbImageSource1 = partsImage[11],
                ThumbImageSource2 = partsImage[12]
            };
            partsImage[13] = App.tbBlockManage.tbImage.Load2(AppDomain.CurrentDomain.BaseDirectory + "System\\Data\\001_0013.TB3_IMG");
            // The same bitmap instance is shared by both borders, so one load serves two controls.
            productionBar.Border01.Source = partsImage[13];
            productionBar.Border04.Source = partsImage[13];
            // Slots 14 to 17 are loaded into partsImage without being assigned to any control in
            // this method.
            partsImage[14] = App.tbBlockManage.tbImage.Load2(AppDomain.CurrentDomain.BaseDirectory + "System\\Data\\001_0014.TB3_IMG");
            partsImage[15] = App.tbBlockManage.tbImage.Load2(AppDomain.CurrentDomain.BaseDirectory + "System\\Data\\001_0015.TB3_IMG");
            partsImage[16] = App.tbBlockManage.tbImage.Load2(AppDomain.CurrentDomain.BaseDirectory + "System\\Data\\001_0016.TB3_IMG");
            partsImage[17] = App.tbBlockManage.tbImage.Load2(AppDomain.CurrentDomain.BaseDirectory + "System\\Data\\001_0017.TB3_IMG");

            // All five statusLamp01 images are loaded with no condition.
            statusLamp01 = new BitmapImage[5];
            statusLamp01[0] = App.tbBlockManage.tbImage.Load2(AppDomain.CurrentDomain.BaseDirectory + "System\\Data\\001_0050.TB3_IMG");
            statusLamp01[1] = App.tbBlockManage.tbImage.Load2(AppDomain.CurrentDomain.BaseDirectory + "System\\Data\\001_0051.TB3_IMG");
            statusLamp01[2] = App.tbBlockManage.tbImage.Load2(AppDomain.CurrentDomain.BaseDirectory + "System\\Data\\001_0052.TB3_IMG");
            statusLamp01[3] = App.tbBlockManage.tbImage.Load2(AppDomain.CurrentDomain.BaseDirectory + "System\\Data\\001_0053.TB3_IMG");
            statusLamp01[4] = App.tbBlockManage.tbImage.Load2(AppDomain.CurrentDomain.BaseDirectory + "System\\Data\\001_0054.TB3_IMG");
            // statusLamp04 has six slots, but slot 5 is filled only when
            // productionModeFunctionFlagList[6] is 1. With any other flag value that slot stays
            // null.
            statusLamp04 = new BitmapImage[6];
            statusLamp04[0] = App.tbBlockManage.tbImage.Load2(AppDomain.CurrentDomain.BaseDirectory + "System\\Data\\001_0055.TB3_IMG");
            statusLamp04[1] = App.tbBlockManage.tbImage.Load2(AppDomain.CurrentDomain.BaseDirectory + "System\\Data\\001_0056.TB3_IMG");
            statusLamp04[2] = App.tbBlockManage.tbImage.Load2(AppDomain.CurrentDomain.BaseDirectory + "System\\Data\\001_0057.TB3_IMG");
            statusLamp04[3] = App.tbBlockManage.tbImage.Load2(AppDomain.CurrentDomain.BaseDirectory + "System\\Data\\001_0058.TB3_IMG");
            statusLamp04[4] = App.tbBlockManage.tbImage.Load2(AppDomain.CurrentDomain.BaseDirectory + "System\\Data\\001_0059.TB3_IMG");
            if (App.tbBase.productionModeFunctionFlagList[6] == 1)
            {
                statusLamp04[5] = App.tbBlockManage.tbImage.Load2(AppDomain.CurrentDomain.BaseDirectory + "System\\Data\\001_0060.TB3_IMG");
            }
            // Slots 0 to 4 each depend on an entry of productionModeFunctionFlagList being exactly
            // 1. With any other value, the slot stays null and the matching button keeps whatever
            // Source it already had.
            functionButton = new BitmapImage[9];
            if (App.tbBase.productionModeFunctionFlagList[0] == 1)
            {
                functionButton[0] = App.tbBlockManage.tbImage.Load2(AppDomain.CurrentDomain.BaseDirectory + "System\\Data\\001_0100.TB3_IMG");
                productionBar.Button100_Image.Source = functionButton[0];
            }
            if (App.tbBase.productionModeFunctionFlagList[1] == 1)
            {
                functionButton[1] = App.tbBlockManage.tbImage.Load2(AppDomain.CurrentDomain.BaseDirectory + "System\\Data\\001_0101.TB3_IMG");
                productionBar.Button101_Image.Source = functionButton[1];
            }
            if (App.tbBase.productionModeFunctionFlagList[2] == 1)
            {
                functionButton[2] = App.tbBlockManage.tbImage.Load2(AppDomain.CurrentDomain.BaseDirectory + "System\\Data\\001_0102.TB3_IMG");
                productionBar.Button102_Image.Source = functionButton[2];
            }
            // Slot 3 follows flag index 4 and slot 4 follows flag index 5. Flag index 3 is not
            // read anywhere in this method.
            if (App.tbBase.productionModeFunctionFlagList[4] == 1)
            {
                functionButton[3] = App.tbBlockManage.tbImage.Load2(AppDomain.CurrentDomain.BaseDirectory + "System\\Data\\001_0103.TB3_IMG");
                productionBar.Button103_Image.Source = functionButton[3];
            }
            if (App.tbBase.productionModeFunctionFlagList[5] == 1)
            {
                functionButton[4] = App.tbBlockManage.tbImage.Load2(AppDomain.CurrentDomain.BaseDirectory + "System\\Data\\001_0104.TB3_IMG");
                productionBar.Button104_Image.Source = functionButton[4];
            }
            // Slots 5 to 8 are loaded with no condition, so Button105 to Button108 always receive
            // an image.
            functionButton[5] = App.tbBlockManage.tbImage.Load2(AppDomain.CurrentDomain.BaseDirectory + "System\\Data\\001_0105.TB3_IMG");
            productionBar.Button105_Image.Source = functionButton[5];
            functionButton[6] = App.tbBlockManage.tbImage.Load2(AppDomain.CurrentDomain.BaseDirectory + "System\\Data\\001_0106.TB3_IMG");
            productionBar.Button106_Image.Source = functionButton[6];
            functionButton[7] = App.tbBlockManage.tbImage.Load2(AppDomain.CurrentDomain.BaseDirectory + "System\\Data\\001_0107.TB3_IMG");
            productionBar.Button107_Image.Source = functionButton[7];
            // Slot 8 comes from file 0303, outside the 0100 to 0107 numbering used by slots 0 to
            // 7.
            functionButton[8] = App.tbBlockManage.tbImage.Load2(AppDomain.CurrentDomain.BaseDirectory + "System\\Data\\001_0303.TB3_IMG");
            productionBar.Button108_Image.Source = functionButton[8];
            
            // Buttons 150 to 153 always get images. The later slots come in groups, each gated by
            // one flag, so a group is either all loaded or all left null.
            controlButton = new BitmapImage[13];
            controlButton[0] = App.tbBlockManage.tbImage.Load2(AppDomain.CurrentDomain.BaseDirectory + "System\\Data\\001_0150.TB3_IMG");
            productionBar.Button150_Image.Source = controlButton[0];
            controlButton[1] = App.tbBlockManage.tbImage.Load2(AppDomain.CurrentDomain.BaseDirectory + "System\\Data\\001_0151.TB3_IMG");
            productionBar.Button151_Image.Source = controlButton[1];
            controlButton[2] = App.tbBlockManage.tbImage.Load2(AppDomain.CurrentDomain.BaseDirectory + "System\\Data\\001_0152.TB3_IMG");
            productionBar.Button152_Image.Source = controlButton[2];
            controlButton[3] = App.tbBlockManage.tbImage.Load2(AppDomain.CurrentDomain.BaseDirectory + "System\\Data\\001_0153.TB3_IMG");
            productionBar.Button153_Image.Source = controlButton[3];
            // productionModeFunctionFlagList[6] gates Button154 and Button155 together, and the
            // same flag also decides statusLamp04[5] above.
            if (App.tbBase.productionModeFunctionFlagList[6] == 1)
            {
                controlButton[4] = App.tbBlockManage.tbImage.Load2(AppDomain.CurrentDomain.BaseDirectory + "System\\Data\\001_0154.TB3_IMG");
                productionBar.Button154_Image.Source = controlButton[4];
                controlButton[5] = App.tbBlockManage.tbImage.Load2(AppDomain.CurrentDomain.BaseDirectory + "System\\Data\\001_0155.TB3_IMG");
                productionBar.Button155_Image.Source = controlButton[5];
            }
            // Flag index 7 means productionModeFunctionFlagList must hold at least eight entries,
            // or this read throws IndexOutOfRangeException.
            if (App.tbBase.productionModeFunctionFlagList[7] == 1)
            {
                controlButton[6] = App.tbBlockManage.tbImage.Load2(AppDomain.CurrentDomain.BaseDirectory + "System\\Data\\001_0156.TB3_IMG");
                productionBar.Button156_Image.Source = controlButton[6];
                controlButton[7] = App.tbBlockManage.tbImage.Load2(AppDomain.CurrentDomain.BaseDirectory + "System\\Data\\001_0157.TB3_IMG");
                productionBar.Button157_Image.Source = controlButton[7];
                controlButton[8] = App.tbBlockManage.tbImage.Load2(AppDomain.CurrentDomain.BaseDirectory + "System\\Data\\001_0158.TB3_IMG");
                productionBar.Button158_Image.Source = controlButton[8];
            }
            // mainFunctionFlagList[2] gates control slots 9 to 12 here and systemButton[0] below.
            // Turning that flag off removes all of these images together.
            if (App.tbBase.mainFunctionFlagList[2] == 1)
            {
                controlButton[9] = App.tbBlockManage.tbImage.Load2(AppDomain.CurrentDomain.BaseDirectory + "System\\Data\\001_0159.TB3_IMG");
                productionBar.Button159_Image.Source = controlButton[9];
                controlButton[10] = App.tbBlockManage.tbImage.Load2(AppDomain.CurrentDomain.BaseDirectory + "System\\Data\\001_0160.TB3_IMG");
                productionBar.Button160_Image.Source = controlButton[10];
                // Slots 11 and 12 are loaded only into the array; no control receives them in this
                // method.
                controlButton[11] = App.tbBlockManage.tbImage.Load2(AppDomain.CurrentDomain.BaseDirectory + "System\\Data\\001_0161.TB3_IMG");
                controlButton[12] = App.tbBlockManage.tbImage.Load2(AppDomain.CurrentDomain.BaseDirectory + "System\\Data\\001_0162.TB3_IMG");
            }
            // Only slot 0 is conditional; slots 1 to 3 always load and are assigned to Button201
            // to Button203.
            systemButton = new BitmapImage[4];
            if (App.tbBase.mainFunctionFlagList[2] == 1)
            {
                systemButton[0] = App.tbBlockManage.tbImage.Load2(AppDomain.CurrentDomain.BaseDirectory + "System\\Data\\001_0200.TB3_IMG");
                productionBar.Button200_Image.Source = systemButton[0];
            }
            systemButton[1] = App.tbBlockManage.tbImage.Load2(AppDomain.CurrentDomain.BaseDirectory + "System\\Data\\001_0201.TB3_IMG");
            productionBar.Button201_Image.Source = systemButton[1];
            systemButton[2] = App.tbBlockManage.tbImage.Load2(AppDomain.CurrentDomain.BaseDirectory + "System\\Data\\001_0202.TB3_IMG");
            productionBar.Button202_Image.Source = systemButton[2];
            systemButton[3] = App.tbBlockManage.tbImage.Load2(AppDomain.CurrentDomain.BaseDirectory + "System\\Data\\001_0203.TB3_IMG");
            productionBar.Button203_Image.Source = systemButton[3];
            // Each shape icon goes to two controls, each set counted in its own order. The Shape01
            // names count down, so icon 0 goes to Shape01_0010 and icon 7 to Shape01_0003. The
            // Shape04 names start at icon 3 and wrap, so icon 3 goes to Shape04_0000 and icon 4 to
            // Shape04_0007.
            shapeIcon = new BitmapImage[8];
            shapeIcon[0] = App.tbBlockManage.tbImage.Load2(AppDomain.CurrentDomain.BaseDirectory + "System\\Data\\001_0250.TB3_IMG");
            productionBar.Shape01_0010.Source = shapeIcon[0];
            productionBar.Shape04_0003.Source = shapeIcon[0];
            shapeIcon[1] = App.tbBlockManage.tbImage.Load2(AppDomain.CurrentDomain.BaseDirectory + "System\\Data\\001_0251.TB3_IMG");
            productionBar.Shape01_0009.Source = shapeIcon[1];
            productionBar.Shape04_0002.Source = shapeIcon[1];
            shapeIcon[2] = App.tbBlockManage.tbImage.Load2(AppDomain.CurrentDomain.BaseDirectory + "System\\Data\\001_0252.TB3_IMG");
            productionBar.Shape01_0008.Source = shapeIcon[2];
            productionBar.Shape04_0001.Source = shapeIcon[2];
            shapeIcon[3] = App.tbBlockManage.tbImage.Load2(AppDomain.CurrentDomain.BaseDirectory + "System\\Data\\001_0253.TB3_IMG");
            productionBar.Shape01_0007.Source = shapeIcon[3];
            productionBar.Shape04_0000.Source = shapeIcon[3];
            shapeIcon[4] = App.tbBlockManage.tbImage.Load2(AppDomain.CurrentDomain.BaseDirectory + "System\\Data\\001_0254.TB3_IMG");
            productionBar.Shape01_0006.Source = shapeIcon[4];
            // This is where the Shape04 numbering wraps: icons 4 to 7 fill Shape04_0007 down to
            // Shape04_0004, after icons 0 to 3 filled Shape04_0003 down to Shape04_0000.
            productionBar.Shape04_0007.Source = shapeIcon[4];
            shapeIcon[5] = App.tbBlockManage.tbImage.Load2(AppDomain.CurrentDomain.BaseDirectory + "System\\Data\\001_0255.TB3_IMG");
            productionBar.Shape01_0005.Source = shapeIcon[5];
            productionBar.Shape04_0006.Source = shapeIcon[5];
            shapeIcon[6] = App.tbBlockManage.tbImage.Load2(AppDomain.CurrentDomain.BaseDirectory + "System\\Data\\001_0256.TB3_IMG");
            productionBar.Shape01_0004.Source = shapeIcon[6];
            productionBar.Shape04_0005.Source = shapeIcon[6];
            shapeIcon[7] = App.tbBlockManage.tbImage.Load2(AppDomain.CurrentDomain.BaseDirectory + "System\\Data\\001_0257.TB3_IMG");
            productionBar.Shape01_0003.Source = shapeIcon[7];
            productionBar.Shape04_0004.Source = shapeIcon[7];
            // Eraser icons fill Shape01_0002 down to Shape01_0000, the indexes below the shape
            // icons. Together the Shape01 controls hold three eraser images at 0 to 2 and eight
            // shape images at 3 to 10.
            eraserIcon = new BitmapImage[3];
            eraserIcon[0] = App.tbBlockManage.tbImage.Load2(AppDomain.CurrentDomain.BaseDirectory + "System\\Data\\001_0300.TB3_IMG");
            productionBar.Shape01_0002.Source = eraserIcon[0];
            productionBar.Eraser04_0002.Source = eraserIcon[0];
            eraserIcon[1] = App.tbBlockManage.tbImage.Load2(AppDomain.CurrentDomain.BaseDirectory + "System\\Data\\001_0301.TB3_IMG");
            productionBar.Shape01_0001.Source = eraserIcon[1];
            productionBar.Eraser04_0001.Source = eraserIcon[1];
            eraserIcon[2] = App.tbBlockManage.tbImage.Load2(AppDomain.CurrentDomain.BaseDirectory + "System\\Data\\001_0302.TB3_IMG");
            productionBar.Shape01_0000.Source = eraserIcon[2];
            productionBar.Eraser04_0000.Source = eraserIcon[2];
            // Pen size icons are in reverse order: array index 0 goes to PenSize0002 and index 2
            // to PenSize0000.
            penSizeIcon = new BitmapImage[3];
            penSizeIcon[0] = App.tbBlockManage.tbImage.Load2(AppDomain.CurrentDomain.BaseDirectory + "System\\Data\\001_0350.TB3_IMG");
            productionBar.PenSize0002.Source = penSizeIcon[0];
            penSizeIcon[1] = App.tbBlockManage.tbImage.Load2(AppDomain.CurrentDomain.BaseDirectory + "System\\Data\\001_0351.TB3_IMG");
            productionBar.PenSize0001.Source = penSizeIcon[1];
            penSizeIcon[2] = App.tbBlockManage.tbImage.Load2(AppDomain.CurrentDomain.BaseDirectory + "System\\Data\\001_0352.TB3_IMG");
            productionBar.PenSize0000.Source = penSizeIcon[2];
            // Pen colors are also reversed: array index k goes to PenColor000(6-k), so index 0
            // fills PenColor0006 and index 6 fills PenColor0000.
            penColorIcon = new BitmapImage[7];
            penColorIcon[0] = App.tbBlockManage.tbImage.Load2(AppDomain.CurrentDomain.BaseDirectory + "System\\Data\\001_0400.TB3_IMG");
            productionBar.PenColor0006.Source = penColorIcon[0];
            penColorIcon[1] = App.tbBlockManage.tbImage.Load2(AppDomain.CurrentDomain.BaseDirectory + "System\\Data\\001_0401.TB3_IMG");
            productionBar.PenColor0005.Source = penColorIcon[1];
            penColorIcon[2] = App.tbBlockManage.tbImage.Load2(AppDomain.CurrentDomain.BaseDirectory + "System\\Data\\001_0402.TB3_IMG");
            productionBar.PenColor0004.Source = penColorIcon[2];
            penColorIcon[3] = App.tbBlockManage.tbImage.Load2(AppDomain.CurrentDomain.BaseDirectory + "System\\Data\\001_0403.TB3_IMG");
            productionBar.PenColor0003.Source = penColorIcon[3];
            penColorIcon[4] = App.tbBlockManage.tbImage.Load2(AppDomain.CurrentDomain.BaseDirectory + "System\\Data\\001_0404.TB3_IMG");
            productionBar.PenColor0002.Source = penColorIcon[4];
            penColorIcon[5] = App.tbBlockManage.tbImage.Load2(AppDomain.CurrentDomain.BaseDirectory + "System\\Data\\001_0405.TB3_IMG");
            productionBar.PenColor0001.Source = penColorIcon[5];
            penColorIcon[6] = App.tbBlockManage.tbImage.Load2(AppDomain.CurrentDomain.BaseDirectory + "System\\Data\\001_0406.TB3_IMG");
            productionBar.PenColor0000.Source = penColorIcon[6];
            // The three grid guide icons are reversed in the same way, index k going to
            // GuideGrid000(2-k).
            gridGuideIcon = new BitmapImage[3];

            gridGuideIcon[0] = App.tbBlockManage.tbImage.Load2(AppDomain.CurrentDomain.BaseDirectory + "System\\Data\\001_0450.TB3_IMG");
            productionBar.GuideGrid0002.Source = gridGuideIcon[0];
            gridGuideIcon[1] = App.tbBlockManage.tbImage.Load2(AppDomain.CurrentDomain.BaseDirectory + "System\\Data\\001_0451.TB3_IMG");
            productionBar.GuideGrid0001.Source = gridGuideIcon[1];
            gridGuideIcon[2] = App.tbBlockManage.tbImage.Load2(AppDomain.CurrentDomain.BaseDirectory + "System\\Data\\001_0452.TB3_IMG");
            productionBar.GuideGrid0000.Source = gridGuideIcon[2];


        }

    }
}
