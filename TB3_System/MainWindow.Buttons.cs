/*
 * Creates, wires and drives the separate ProductionBar window that MainWindow owns.
 * ProductionBarInitialize builds the bar and then runs, in order, the UI loading, the localized
 * labels (each fetched with tbLocalize.StatusAndControlMessageSearch("T", n)), the initial tool
 * selections and the click wiring for the current App.tbBase.productionMode. It also hands the
 * bar's meter, slider and time label to App.tbBlockManage. ProductionBarInitialPlacement then
 * maximizes the bar and picks the 1- or 4-column layout. The button handlers move the shared
 * ProductState through its states, and stackState carries the state from before a pause or undo
 * over to the undo confirm and cancel handlers.
 */
using System.Windows;
using System.Windows.Controls;

namespace TB3_System
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// 文言定義
        /// </summary>
        private void ProductBarTextLoading()
        {
            // 図形
            this.productionBar.Button100_TextBlock.Text = tbLocalize.StatusAndControlMessageSearch("T", 0);
            // 画像取込
            this.productionBar.Button101_TextBlock.Text = tbLocalize.StatusAndControlMessageSearch("T", 1);
            // ブロック取込
            this.productionBar.Button102_TextBlock.Text = tbLocalize.StatusAndControlMessageSearch("T", 2);
            // ホワイトボード
            this.productionBar.Button103_TextBlock.Text = tbLocalize.StatusAndControlMessageSearch("T", 3);
            // ブラックボード
            this.productionBar.Button104_TextBlock.Text = tbLocalize.StatusAndControlMessageSearch("T", 4);
            // 編集
            this.productionBar.Button200_TextBlock.Text = tbLocalize.StatusAndControlMessageSearch("T", 20);
            // クリア
            this.productionBar.Button108_TextBlock.Text = tbLocalize.StatusAndControlMessageSearch("T", 8);
            // 録音
            this.productionBar.Button150_TextBlock.Text = tbLocalize.StatusAndControlMessageSearch("T", 9);
            // 消去
            this.productionBar.Button105_TextBlock.Text = tbLocalize.StatusAndControlMessageSearch("T", 5);
            // 保存
            this.productionBar.Button106_TextBlock.Text = tbLocalize.StatusAndControlMessageSearch("T", 6);
            // 別名保存
            this.productionBar.Button107_TextBlock.Text = tbLocalize.StatusAndControlMessageSearch("T", 7);
            // やり直し
            this.productionBar.Button156_TextBlock.Text = tbLocalize.StatusAndControlMessageSearch("T", 13);
            // やり直し確認時チェック
            this.productionBar.Button157_TextBlock.Text = tbLocalize.StatusAndControlMessageSearch("T", 14);
            // やり直し確認時×
            this.productionBar.Button158_TextBlock.Text = tbLocalize.StatusAndControlMessageSearch("T", 15);
            // 再生
            this.productionBar.Button151_TextBlock.Text = tbLocalize.StatusAndControlMessageSearch("T", 10);
            // 停止
            this.productionBar.Button152_TextBlock.Text = tbLocalize.StatusAndControlMessageSearch("T", 11);
            // 一時停止
            this.productionBar.Button153_TextBlock.Text = tbLocalize.StatusAndControlMessageSearch("T", 12);
            // 範囲調整
            this.productionBar.Button154_TextBlock.Text = tbLocalize.StatusAndControlMessageSearch("T", 16);
            // 範囲調整確認時チェック
            this.productionBar.Button155_TextBlock.Text = tbLocalize.StatusAndControlMessageSearch("T", 17);
            // ブロック移動
            this.productionBar.Button159_TextBlock.Text = tbLocalize.StatusAndControlMessageSearch("T", 18);
            // ブロック移動追加
            this.productionBar.Button160_TextBlock.Text = tbLocalize.StatusAndControlMessageSearch("T", 19);
            // ホームに戻る
            this.productionBar.Button201_TextBlock.Text = tbLocalize.StatusAndControlMessageSearch("T", 21);
            // 最小化
            this.productionBar.Button202_TextBlock.Text = tbLocalize.StatusAndControlMessageSearch("T", 22);
            // 閉じる
            this.productionBar.Button203_TextBlock.Text = tbLocalize.StatusAndControlMessageSearch("T", 23);

            // 1列
            {
                // 長方形
                this.productionBar.Shape01_0000_TextBlock.Text = tbLocalize.StatusAndControlMessageSearch("T", 34);
                // 楕円
                this.productionBar.Shape01_0001_TextBlock.Text = tbLocalize.StatusAndControlMessageSearch("T", 33);
                // 右上がり三角
                this.productionBar.Shape01_0002_TextBlock.Text = tbLocalize.StatusAndControlMessageSearch("T", 32);
                // 右下がり三角
                this.productionBar.Shape01_0003_TextBlock.Text = tbLocalize.StatusAndControlMessageSearch("T", 31);
                // 直線
                this.productionBar.Shape01_0004_TextBlock.Text = tbLocalize.StatusAndControlMessageSearch("T", 30);
                // 矢印
                this.productionBar.Shape01_0005_TextBlock.Text = tbLocalize.StatusAndControlMessageSearch("T", 29);
                // 中線
                this.productionBar.Shape01_0006_TextBlock.Text = tbLocalize.StatusAndControlMessageSearch("T", 28);
                // 蛍光ペン
                this.productionBar.Shape01_0007_TextBlock.Text = tbLocalize.StatusAndControlMessageSearch("T", 27);
                // ペン
                this.productionBar.Shape01_0008_TextBlock.Text = tbLocalize.StatusAndControlMessageSearch("T", 26);
                // 矩形
                this.productionBar.Shape01_0009_TextBlock.Text = tbLocalize.StatusAndControlMessageSearch("T", 25);
                // 直線
                this.productionBar.Shape01_0010_TextBlock.Text = tbLocalize.StatusAndControlMessageSearch("T", 24);
            }

            // 4列
            {
                // 長方形
                this.productionBar.Shape04_0000_TextBlock.Text = tbLocalize.StatusAndControlMessageSearch("T", 27);
                // 楕円
                this.productionBar.Shape04_0001_TextBlock.Text = tbLocalize.StatusAndControlMessageSearch("T", 26);
                // 右上がり三角
                this.productionBar.Shape04_0002_TextBlock.Text = tbLocalize.StatusAndControlMessageSearch("T", 25);
                // 右下がり三角
                this.productionBar.Shape04_0003_TextBlock.Text = tbLocalize.StatusAndControlMessageSearch("T", 24);
                // 直線
                this.productionBar.Shape04_0004_TextBlock.Text = tbLocalize.StatusAndControlMessageSearch("T", 31);
                // 矢印
                this.productionBar.Shape04_0005_TextBlock.Text = tbLocalize.StatusAndControlMessageSearch("T", 30);
                // 中線
                this.productionBar.Shape04_0006_TextBlock.Text = tbLocalize.StatusAndControlMessageSearch("T", 29);
                // 蛍光ペン
                this.productionBar.Shape04_0007_TextBlock.Text = tbLocalize.StatusAndControlMessageSearch("T", 28);
                // 一括消しゴム
                this.productionBar.Eraser04_0000_TextBlock.Text = tbLocalize.StatusAndControlMessageSearch("T", 34);
                // 領域消しゴム
                this.productionBar.Eraser04_0001_TextBlock.Text = tbLocalize.StatusAndControlMessageSearch("T", 33);
                // ストローク消しゴム
                this.productionBar.Eraser04_0002_TextBlock.Text = tbLocalize.StatusAndControlMessageSearch("T", 32);
                // ペンの太さ 極細
                this.productionBar.PenSize0000_TextBlock.Text = tbLocalize.StatusAndControlMessageSearch("T", 37);
                // 細い
                this.productionBar.PenSize0001_TextBlock.Text = tbLocalize.StatusAndControlMessageSearch("T", 36);
                // 太い
                this.productionBar.PenSize0002_TextBlock.Text = tbLocalize.StatusAndControlMessageSearch("T", 35);
                // ペンの色 白色
                this.productionBar.PenColor0000_TextBlock.Text = tbLocalize.StatusAndControlMessageSearch("T", 44);
                // 黄色
                this.productionBar.PenColor0001_TextBlock.Text = tbLocalize.StatusAndControlMessageSearch("T", 43);
                // 緑色
                this.productionBar.PenColor0002_TextBlock.Text = tbLocalize.StatusAndControlMessageSearch("T", 42);
                // 青色
                this.productionBar.PenColor0003_TextBlock.Text = tbLocalize.StatusAndControlMessageSearch("T", 41);
                // 赤色
                this.productionBar.PenColor0004_TextBlock.Text = tbLocalize.StatusAndControlMessageSearch("T", 40);
                // 紫色
                this.productionBar.PenColor0005_TextBlock.Text = tbLocalize.StatusAndControlMessageSearch("T", 39);
                // 黒色
                this.productionBar.PenColor0006_TextBlock.Text = tbLocalize.StatusAndControlMessageSearch("T", 38);
                // ガイドグリッドなし
                this.productionBar.GuideGrid0000_TextBlock.Text = tbLocalize.StatusAndControlMessageSearch("T", 47);
                // 表示
                this.productionBar.GuideGrid0001_TextBlock.Text = tbLocalize.StatusAndControlMessageSearch("T", 46);
                // 隠す
                this.productionBar.GuideGrid0002_TextBlock.Text = tbLocalize.StatusAndControlMessageSearch("T", 45);
            }
        }

        /// <summary>
        /// 各図形選択ボタンの初期設定
        /// </summary>
        private void ProductionBarInitSettings()
        {
            // プルダウンクリック時のイベントハンドラの追加
            this.productionBar.ShapeComboBoxPullDownButton.PreviewMouseLeftButtonUp += DrawingTool_PreviewMouseLeftButtonUp;
            // One handler serves every drop-down button, preview image and list box. The Preview
            // (tunneling) form of the event reaches it before the list boxes and buttons handle
            // the release themselves.
            this.productionBar.ShapeComboBox_SelectImage.PreviewMouseLeftButtonUp += DrawingTool_PreviewMouseLeftButtonUp;
            this.productionBar.ShapeListBox01.PreviewMouseLeftButtonUp += DrawingTool_PreviewMouseLeftButtonUp;
            this.productionBar.ShapeListBox04_01.PreviewMouseLeftButtonUp += DrawingTool_PreviewMouseLeftButtonUp;
            this.productionBar.ShapeListBox04_02.PreviewMouseLeftButtonUp += DrawingTool_PreviewMouseLeftButtonUp;
            this.productionBar.EraserListBox04.PreviewMouseLeftButtonUp += DrawingTool_PreviewMouseLeftButtonUp;
            this.productionBar.PenSizeComboBoxPullDownButton.PreviewMouseLeftButtonUp += DrawingTool_PreviewMouseLeftButtonUp;
            this.productionBar.PenSizeComboBox_SelectImage.PreviewMouseLeftButtonUp += DrawingTool_PreviewMouseLeftButtonUp;
            this.productionBar.PenSizeListBox.PreviewMouseLeftButtonUp += DrawingTool_PreviewMouseLeftButtonUp;
            this.productionBar.PenColorComboBoxPullDownButton.PreviewMouseLeftButtonUp += DrawingTool_PreviewMouseLeftButtonUp;
            this.productionBar.PenColorComboBox_SelectImage.PreviewMouseLeftButtonUp += DrawingTool_PreviewMouseLeftButtonUp;
            this.productionBar.PenColorListBox.PreviewMouseLeftButtonUp += DrawingTool_PreviewMouseLeftButtonUp;
            this.productionBar.GuideGridComboBoxPullDownButton.PreviewMouseLeftButtonUp += DrawingTool_PreviewMouseLeftButtonUp;
            this.productionBar.GuideGridComboBox_SelectImage.PreviewMouseLeftButtonUp += DrawingTool_PreviewMouseLeftButtonUp;
            this.productionBar.GuideGridListBox.PreviewMouseLeftButtonUp += DrawingTool_PreviewMouseLeftButtonUp;

            // ペン/一括消去時垂直区切り線の表示
            this.productionBar.Separator2.Visibility = Visibility.Visible;

            // 1列/4列切り替えボタンのイベントハンドラの追加
            this.productionBar.Mode01_Button.MouseLeftButtonUp += this.ProductionBar_ViewModeChange;
            // Both layout buttons share ProductionBar_ViewModeChange.
            // ProductionBarInitialPlacement also calls it with a bare Image whose Name holds a
            // button ID and with null event args, so the handler must work from the sender's Name
            // alone.
            this.productionBar.Mode04_Button.MouseLeftButtonUp += this.ProductionBar_ViewModeChange;

            // 初期値設定
            // 図形0010
            this.shapeSelectComboBoxIndexProperty = 0;
            // List index 10 is the eleventh shape, and its image is copied into the combo's
            // preview at the next line. The stored property is set separately, to 0.
            this.productionBar.ShapeListBox01.SelectedIndex = 10;
            this.productionBar.ShapeComboBox_SelectImage.Source = this.productionBar.Shape01_0010.Source;
            // 線幅0001
            this.productionBar.ShapeListBox04_01.SelectedIndex = 3;
            // -1 clears the second 4-column list, so only index 3 in the first list shows as
            // selected.
            this.productionBar.ShapeListBox04_02.SelectedIndex = -1;
            // 消しゴム消去なし
            this.eraserSelectComboBoxIndexProperty = -1;
            // -1 in both the property and the list means no eraser is chosen at start.
            this.productionBar.EraserListBox04.SelectedIndex = -1;
            // 太さ細い
            this.penSizeSelectComboBoxIndexProperty = 1;
            this.productionBar.PenSizeListBox.SelectedIndex = 1;
            // The preview image is taken from the list item at the same index (0001 for index 1)
            // so the closed combo shows the current choice.
            this.productionBar.PenSizeComboBox_SelectImage.Source = this.productionBar.PenSize0001.Source;
            // 色赤
            this.penColorSelectComboBoxIndexProperty = 2;
            // List index 4 is PenColor0004, whose image is mirrored into the preview. The stored
            // property is set to 2 on its own.
            this.productionBar.PenColorListBox.SelectedIndex = 4;
            this.productionBar.PenColorComboBox_SelectImage.Source = productionBar.PenColor0004.Source;
            // 隠す
            this.guideGridSelectComboBoxIndexProperty = 0;
            // Index 2 selects GuideGrid0002, and its image becomes the combo preview.
            this.productionBar.GuideGridListBox.SelectedIndex = 2;
            this.productionBar.GuideGridComboBox_SelectImage.Source = this.productionBar.GuideGrid0002.Source;

            // 図形選択ボタンの選択変更時のイベントハンドラの追加
            this.productionBar.ShapeListBox01.SelectionChanged += ShapeTypeSelectBox_SelectionChanged;
            // The SelectionChanged handlers are attached only after all initial indices are set,
            // so the assignments above don't fire them. ShapeListBox04_01/02 and EraserListBox04
            // get no SelectionChanged handler here.
            this.productionBar.PenSizeListBox.SelectionChanged += PenSizeSelectBox_SelectionChanged;
            this.productionBar.PenColorListBox.SelectionChanged += PenColorSelectBox_SelectionChanged;
            this.productionBar.GuideGridListBox.SelectionChanged += GuideModeSelectBox_SelectionChanged;
        }

        /// <summary>
        /// ボタンの初期設定
        /// </summary>
        private void ProductionBarButtonInitSettings()
        {
            // Modes 1 and 2 get the capture, image import, board, save and range buttons. Every
            // other mode gets only block import and block move.
            if (App.tbBase.productionMode == 1 || App.tbBase.productionMode == 2)
            {
                this.productionBar.Button100.Click += CaptureButton_Click;
                this.productionBar.Button101.Click += ImgImportButton_Click;
                this.productionBar.Button102.Click += ContentImportButton_Click;
                this.productionBar.Button103.Click += WhiteboardButton_Click;
                this.productionBar.Button104.Click += BlackboardButton_Click;
                this.productionBar.Button106.Click += SaveButton_Click;
                this.productionBar.Button107.Click += AliasSaveButton_Click;
                // Button154 and Button155 share one handler. FixRangeProcessing gets the clicked
                // button's Name to tell them apart.
                this.productionBar.Button154.Click += FixRangeButton_Click;
                this.productionBar.Button155.Click += FixRangeButton_Click;

            } else
            {
                // Button102 is wired in both branches, so block import has exactly one handler in
                // every mode.
                this.productionBar.Button102.Click += ContentImportButton_Click;
                // Button159 and Button160 share BlockMove_Click and are told apart by Name.
                this.productionBar.Button159.Click += BlockMove_Click;
                this.productionBar.Button160.Click += BlockMove_Click;
            }
            // The buttons from here on are wired in every production mode.
            this.productionBar.Button108.Click += DrawingClear_Click;
            this.productionBar.Button105.Click += ScreenClearButton_Click;
            this.productionBar.Button150.Click += RecordButton_Click;
            this.productionBar.Button151.Click += PlayButton_Click;
            this.productionBar.Button152.Click += StopButton_Click;
            this.productionBar.Button153.Click += PauseButton_Click;
            // The three undo buttons go together: UndoButton_Click saves stackState, and the
            // confirm and cancel handlers restore it.
            this.productionBar.Button156.Click += UndoButton_Click;
            this.productionBar.Button157.Click += UndoDetermineButton_Click;
            this.productionBar.Button158.Click += UndoCancelButton_Click;
            this.productionBar.Button200.Click += EditButton_Click;
            this.productionBar.Button201.Click += TopMenuReturn;
            this.productionBar.Button202.Click += AppMinimize;
            this.productionBar.Button203.Click += AppExit;

        }
        /// <summary>
        /// 制作バーの初期化
        /// </summary>
        private void ProductionBarInitialize()
        {
            // A new bar is built on each call. Making MainWindow its Owner keeps the bar above
            // MainWindow and makes it minimize and close with MainWindow, as WPF owned windows do.
            this.productionBar = new ProductionBar();
            this.productionBar.Owner = this;
            this.productionBar.Title = this.Title;
            this.productionBar.Loaded += productionBar_Loaded;
            this.productionBar.Closing += productionBar_Closing;
            // When the bar closes, MainWindowSizeChange runs.
            this.productionBar.Closed += MainWindowSizeChange;
            this.productionBar.StateChanged += productionBar_StateChanged;
            // Drag-and-drop is hooked only in the modes that also have the capture and import
            // buttons.
            if (App.tbBase.productionMode == 1 || App.tbBase.productionMode == 2)
            {
                this.productionBar.DragOver += dropArea_DragOver;
                this.productionBar.Drop += dropArea_Drop;
            }

            // 図形選択バー(前面の図形選択バーを設定)
            this.ProductionBarUILoading();

            //ボタン名・最小化ボタン・閉じるボタンのテキストを設定する
            this.ProductBarTextLoading();

            // ボタンの初期設定用変数の設定
            this.ProductionBarInitSettings();

            // ボタンの初期設定用変数の設定
            this.ProductionBarButtonInitSettings();

            // 製作バー上のメーター、スライダーを設定
            App.tbBlockManage.tbSoundRec.levelMeter = this.productionBar.LevelMeter;
            // Pins the level meter to the bottom-right corner of the screen. With a 1366×768
            // screen and a 200×30 meter, the left margin is 1366-200-8 = 1158 and the top margin
            // is 768-30-10 = 728.
            this.productionBar.LevelMeter.Margin = new Thickness(App.tbBlockManage.screenWidth - this.productionBar.LevelMeter.Width - 8, App.tbBlockManage.screenHeight - this.productionBar.LevelMeter.Height - 10, 0, 0);
            // The block manager keeps these references to the bar's controls and uses them after
            // initialization.
            App.tbBlockManage.seekSlider = this.productionBar.SeekSlider;
            App.tbBlockManage.playTimeLabel = this.productionBar.RecordTime_Label;

            // Starts with no block imported. ContentImportButton_Click sets this to true and
            // ProductionBar_Mode0000 sets it back to false.
            this.BlockImpoert = false;

            this.controlModeStatusFlag = ControlMode.NoneImportMode;
            // Assigns _productState directly rather than through the ProductState property that
            // the handlers use.
            this._productState = ProductTypes.None;
        }
        /// <summary>
        /// 制作バーの初期配置制御
        /// 制作モードの1列/4列の切り替え
        /// </summary>
        private void ProductionBarInitialPlacement()
        {
            // 制作バーの最大化
            productionBar.WindowState = WindowState.Maximized;

            // This Image is never shown. It only carries a button ID as its Name into
            // ProductionBar_ViewModeChange.
            Image sender = new Image();
            // The layout is read here, before the forced 1-column switch, and assigned back to
            // App.tbBlockManage after it, ahead of the 4-column check.
            var productionBarViewLayout = App.tbBlockManage.productionBarViewLayout;

            productionBarViewLayout.columnViewLayout = App.tbBlockManage.productionBarViewLayout.columnViewLayout;

            // The status flag is switched before the first mode change so that the handler runs
            // under the initial-placement flag.
            this.productionBarStatusFlag = ApplicationDefine.PRODUCTION_BAR_STATUS_FLAG_0001_ON;    // 初期配置のためステータスフラグの切り替え

            // 1列表示(初期表示)
            sender.Name = ApplicationDefine.PRODUCTION_BAR_BUTTON_ID_0101;
            // The bar always passes through 1-column first. The switch to 4 columns at 306 happens
            // only when columnViewLayout is true.
            ProductionBar_ViewModeChange(sender, null);

            // 2ビューのレイアウト設定値によって1列か4列
            App.tbBlockManage.productionBarViewLayout = productionBarViewLayout;
            if (App.tbBlockManage.productionBarViewLayout.columnViewLayout)
            {
                sender.Name = ApplicationDefine.PRODUCTION_BAR_BUTTON_ID_0401;
                ProductionBar_ViewModeChange(sender, null);
            }
        }
        /// <summary>
        /// ボタンイベント:クリアボタンClick
        /// </summary>
        private void DrawingClear_Click(object sender, RoutedEventArgs e)
        {
            // In line-eraser mode all lines are erased first. The draw layer is then cleared
            // whichever mode is active.
            if (App.tbBlockManage.LineEraserMode)
            {
                App.tbBlockManage.LineAllErase();
            }

            App.tbBlockManage.tbDrawing.DrawLayerAllClear(true);
        }
        /// <summary>
        /// ボタンイベント:保存ボタンClick
        /// </summary>
        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            // The state returns to None whatever BlockSaveProcessing returns. The alias save at
            // 334 does so only when the save reports success.
            this.BlockSaveProcessing(((System.Windows.Controls.Button)sender).Name);
            this.ProductState = ProductTypes.None;
        }
        /// <summary>
        /// ボタンイベント:別名保存ボタンClick
        /// </summary>
        private void AliasSaveButton_Click(object sender, RoutedEventArgs e)
        {
            // sender must be a Button, because its Name is what tells BlockSaveProcessing which
            // save was asked for.
            if (this.BlockSaveProcessing(((System.Windows.Controls.Button)sender).Name))
            {
                this.ProductState = ProductTypes.None;
            }
        }
        /// <summary>
        /// ボタンイベント:消去ボタンClick
        /// </summary>
        private void ScreenClearButton_Click(object sender, RoutedEventArgs e)
        {
            // The state stays as it was when ScreenClearProcessing returns false.
            if (this.ScreenClearProcessing())
            {
                this.ProductState = ProductTypes.None;
            }
        }
        /// <summary>
        /// ボタンイベント:図形ボタンClick
        /// </summary>
        private void CaptureButton_Click(object sender, RoutedEventArgs e)
        {
            // In Pause_Fix a confirmation message ("M", 2) is shown first, and Cancel leaves
            // everything untouched.
            if (ProductState == ProductTypes.Pause_Fix)
            {
                if (tbLocalize.MessageSearch("M", 2) == MessageBoxResult.Cancel)
                {
                    return;
                }
            }

            // The state ends as Standby whatever CaptureProcessing returns, unlike the image and
            // block import handlers.
            this.CaptureProcessing(((System.Windows.Controls.Button)sender).Name);

            // ProductState is read again after the capture. If it is still Pause_Fix, the paused
            // playback is stopped before the state moves to Standby.
            if (ProductState == ProductTypes.Pause_Fix)
            {
                this.StopProcessing();
            }
            this.ProductState = ProductTypes.Standby;
        }
        /// <summary>
        /// ボタンイベント:画像取込ボタンClick
        /// </summary>
        private void ImgImportButton_Click(object sender, RoutedEventArgs e)
        {
            // Standby is set only when the capture reports success. On failure the previous state
            // remains.
            if (this.CaptureProcessing(((System.Windows.Controls.Button)sender).Name))
            {
                this.ProductState = ProductTypes.Standby;
            }
        }
        /// <summary>
        /// ボタンイベント:ブロック取込ボタンClick
        /// </summary>
        private void ContentImportButton_Click(object sender, RoutedEventArgs e)
        {
            // The button's Name is the key CaptureProcessing uses to decide what to import, and it
            // may get a suffix below.
            string btnName = ((System.Windows.Controls.Button)sender).Name;

            // The choice dialog appears only in admin mode and in production modes below 3.
            // Closing the dialog without confirming cancels the import.
            if (App.SysAdMode && App.tbBase.productionMode < 3)
            {
                SelectWindow sl = new SelectWindow();
                sl.Owner = this;
                // ShowDialog returns a nullable bool, so both false and null count as not
                // confirmed.
                if (sl.ShowDialog() != true)
                {
                    return;
                }

                // Choosing a block import appends "_Block", so a Name X reaches CaptureProcessing
                // as "X_Block".
                if (sl.ImportType == SelectWindow.IType.Block)
                {
                    btnName += "_Block";
                }
            }

            if (this.CaptureProcessing(btnName))
            {
                // Set only once the import went through, so a cancelled dialog leaves no Play button.
                this.BlockImpoert = true;
                this.ProductState = ProductTypes.Standby;
            }
        }
        /// <summary>
        /// ボタンイベント:ホワイトボードボタンClick
        /// </summary>
        private void WhiteboardButton_Click(object sender, RoutedEventArgs e)
        {
            // Unlike the image import, the whiteboard sets Standby without checking
            // CaptureProcessing's result.
            this.CaptureProcessing(((System.Windows.Controls.Button)sender).Name);
            this.ProductState = ProductTypes.Standby;
        }
        /// <summary>
        /// ボタンイベント:ブラックボードボタンClick
        /// </summary>
        private void BlackboardButton_Click(object sender, RoutedEventArgs e)
        {
            // Sets Standby whatever CaptureProcessing returns, the same as the whiteboard.
            this.CaptureProcessing(((System.Windows.Controls.Button)sender).Name);
            this.ProductState = ProductTypes.Standby;
        }
        /// <summary>
        /// ボタンイベント:録音ボタンClick
        /// </summary>
        private void RecordButton_Click(object sender, RoutedEventArgs e)
        {
            // In Pause_Fix, Record finalizes a flexible fix instead of starting a new recording.
            // Nothing changes when FlexFixProcessing returns false.
            if (ProductState == ProductTypes.Pause_Fix)
            {
                if (FlexFixProcessing())
                {
                    // fixMode 1 ends in a savable state with no recording. Any other fixMode goes
                    // straight into re-recording, with false passed to RecordProcessing.
                    if (App.tbBlockManage.tbBlockEdit.fixMode == 1)
                    {
                        ProductState = ProductTypes.Standby_Save;
                    }
                    else
                    {
                        ProductState = ProductTypes.Rerecording;
                        RecordProcessing(false);
                    }
                }
            }
            else
            {
                // Recording over content that could already be saved asks for confirmation first
                // ("M", 2), and Cancel keeps the current state.
                if (ProductState == ProductTypes.Standby_Save)
                {
                    if (tbLocalize.MessageSearch("M", 2) == MessageBoxResult.Cancel)
                    {
                        return;
                    }
                }

                // The state is set before RecordProcessing runs, so code that reads ProductState
                // during that call sees Recording.
                ProductState = ProductTypes.Recording;
                RecordProcessing(true);
            }
        }
        /// <summary>
        /// ボタンイベント:再生ボタンClick
        /// </summary>
        private void PlayButton_Click(object sender, RoutedEventArgs e)
        {
            // Each paused state resumes into its matching running state: Pause_Fix and Pause go to
            // Preview, and Pause_Re goes to Rerecording.
            if (ProductState == ProductTypes.Pause_Fix)
            {
                ProductState = ProductTypes.Preview;
                this.ResumeProcessing();
            }
            else if (ProductState == ProductTypes.Pause_Re)
            {
                ProductState = ProductTypes.Rerecording;
                this.ResumeProcessing();
            }
            else if (ProductState == ProductTypes.Pause)
            {
                ProductState = ProductTypes.Preview;
                this.ResumeProcessing();
            }
            else
            {
                // Any other state, including Standby, None and Pause_Undo, starts a fresh preview
                // instead of resuming.
                ProductState = ProductTypes.Preview;
                this.PreviewPlayProcessing();
            }
        }
        /// <summary>
        /// ボタンイベント:一時停止ボタンClick
        /// </summary>
        private void PauseButton_Click(object sender, RoutedEventArgs e)
        {
            // The state before the pause is kept so that the undo confirm or cancel handler can
            // restore it.
            stackState = ProductState;

            this.PauseProcessing(((System.Windows.Controls.Button)sender).Name);

            // The branch uses ProductState as it stands after PauseProcessing. Pausing a recording
            // starts an undo at once.
            if (ProductState == ProductTypes.Recording)
            {
                this.UndoProcessing();
                ProductState = ProductTypes.Pause_Undo;
            }
            else if (ProductState == ProductTypes.Preview)
            {
                // A paused preview in mode 3 becomes a plain Pause. In any other mode it becomes
                // Pause_Fix, which Record and the capture button treat specially.
                if (App.tbBase.productionMode == 3)
                {
                    ProductState = ProductTypes.Pause;
                }
                else
                {
                    ProductState = ProductTypes.Pause_Fix;
                }
            }
            else if (ProductState == ProductTypes.Rerecording)
            {
                // States not matched above (Standby, for example) are left unchanged after
                // PauseProcessing.
                ProductState = ProductTypes.Pause_Re;
            }
        }
        /// <summary>
        /// ボタンイベント:停止ボタンClick
        /// </summary>
        private void StopButton_Click(object sender, RoutedEventArgs e)
        {
            this.StopProcessing();

            // Stopping a re-recording completes the flexible fix, except in mode 3.
            if (ProductState == ProductTypes.Rerecording && App.tbBase.productionMode != 3)
            {
                this.FlexFixCompleteProcessing();
            }

            // 保存可能状態にする
            if (App.tbBase.productionMode == 1)
            {
                ProductState = ProductTypes.Standby_Save;
            }
            else if(App.tbBase.productionMode == 3)
            {
                if (ProductState == ProductTypes.Preview || ProductState == ProductTypes.Pause) ProductState = ProductTypes.Standby;
            }
        }

        /// <summary>
        /// ボタンイベント:やり直しの確定ボタンClick
        /// </summary>
        private void UndoDetermineButton_Click(object sender, RoutedEventArgs e)
        {
            // For example, Record then Pause gives stackState Recording and state Pause_Undo.
            // Confirming then resumes the recording and restores Recording.
            this.UndoDetermineProcessing();

            if (ProductState == ProductTypes.Pause_Undo)
            {
                this.ResumeProcessing();
            }
            // The state saved by the Pause or Undo click is restored whether or not playback was
            // resumed.
            this.ProductState = stackState;
        }
        /// <summary>
        /// ボタンイベント:やり直しの取消ボタンClick
        /// </summary>
        private void UndoCancelButton_Click(object sender, RoutedEventArgs e)
        {

            // Canceling follows the same resume-and-restore path as confirming. Only the
            // processing call differs.
            this.UndoCancelProcessing();

            if (ProductState == ProductTypes.Pause_Undo)
            {
                this.ResumeProcessing();
            }

            this.ProductState = stackState;
        }
        /// <summary>
        /// ボタンイベント:やり直しボタンClick
        /// </summary>
        private void UndoButton_Click(object sender, RoutedEventArgs e)
        {
            // The state is saved before entering Undo. Because the state is Undo rather than
            // Pause_Undo, the confirm and cancel handlers will restore it without resuming.
            stackState = ProductState;

            ProductState = ProductTypes.Undo;
            this.UndoProcessing();
        }
        /// <summary>
        /// ボタンイベント:範囲調整ボタンClick
        /// </summary>
        private void FixRangeButton_Click(object sender, RoutedEventArgs e)
        {
            // Button154 and Button155 both arrive here, and the processing is keyed by the
            // sender's Name.
            this.FixRangeProcessing(((System.Windows.Controls.Button)sender).Name);
        }
        //---------------------------------------------------------------------------------------
        /// <summary>
        /// ボタンイベント:ブロック移動ボタンClick
        /// </summary>
        private void BlockMove_Click(object sender, RoutedEventArgs e)
        {
            // Button159 and Button160 both arrive here, keyed by Name.
            this.BlockMoveProcessing(((System.Windows.Controls.Button)sender).Name);
        }
        //***************************************************************************************

        /// <summary>
        /// ボタンクリックイベント：「最小化ボタン」処理
        /// </summary>
        private void AppMinimize(object sender, RoutedEventArgs e)
        {
            // While recording or re-recording, minimizing pauses as if Button153 had been pressed.
            // ProductState is not changed here.
            if (ProductState == ProductTypes.Recording || ProductState == ProductTypes.Rerecording)
            {
                this.PauseProcessing(this.productionBar.Button153.Name);
            }

            // Only the bar is minimized. MainWindow's own WindowState is not touched.
            this.productionBar.WindowState = System.Windows.WindowState.Minimized;
        }
        /// <summary>
        /// ボタンクリックイベント：「閉じるボタン」処理
        /// </summary>
        private void AppExit(object sender, RoutedEventArgs e)
        {
            // While captureMode is above zero, exiting asks for confirmation ("M", 7), and Cancel
            // keeps the app open.
            if (App.tbBlockManage.captureMode > 0)
            {
                if (tbLocalize.MessageSearch("M", 7) == MessageBoxResult.Cancel)
                {
                    return;
                }
            }

            // The flag is set before TopMenuReturn is called so that it is in effect during that
            // call. MainWindow is closed afterward.
            checkDialogSkipFlag = true;
            TopMenuReturn(sender, e);

            // 親画面を閉じる
            this.Close();
        }
        //====================================================================

        /// <summary>
        /// 制作バー制作モード処理：全ボタン非表示 
        /// </summary>
        private void ProductionBar_Mode0000()
        {
            // Resets the import mode and the block-imported flag before rebuilding the button
            // column.
            this.controlModeStatusFlag = ControlMode.NoneImportMode;
            this.BlockImpoert = false;  // ブロック取込有り無しフラグ設定

            int leftMargin = 6;
            // The separator stays anchored to the bottom edge by offsetting 573 with the bar's
            // height beyond 768. A height of 1080 gives 573 + 312 = 885, and the int cast drops
            // any fraction.
            int complexBottomMargin = 573 + ((int)this.productionBar.ActualHeight - 768);
            this.productionBar.Separator1.Visibility = Visibility.Hidden;
            this.productionBar.Status_Panel.Visibility = Visibility.Hidden;
            // Button100–104 and Button200 are not hidden here. Further down they are only shown
            // when their flag is 1.
            this.productionBar.Button105.Visibility = Visibility.Hidden;
            this.productionBar.Button108.Visibility = Visibility.Hidden;
            this.productionBar.Button150.Visibility = Visibility.Hidden;
            this.productionBar.Button151.Visibility = Visibility.Hidden;
            this.productionBar.Button152.Visibility = Visibility.Hidden;
            this.productionBar.Button153.Visibility = Visibility.Hidden;
            this.productionBar.Button106.Visibility = Visibility.Hidden;
            this.productionBar.Button107.Visibility = Visibility.Hidden;
            this.productionBar.Button154.Visibility = Visibility.Hidden;
            this.productionBar.Button155.Visibility = Visibility.Hidden;
            this.productionBar.Button156.Visibility = Visibility.Hidden;
            this.productionBar.Button159.Visibility = Visibility.Hidden;
            this.productionBar.Button160.Visibility = Visibility.Hidden;
            this.DrawingToolVisible(false);

            // ステータス下、セパレート線
            if (!App.tbBlockManage.productionBarViewLayout.columnViewLayout)
            {
                this.productionBar.StatusLamp.Source = this.statusLamp01[0];
                this.productionBar.Separator2.Source = this.partsImage[14];  //1列目ペン、一括消しゴムの一番上の仕切線
                this.productionBar.Separator2.Margin = new Thickness(leftMargin, complexBottomMargin, 0, 0);
            }
            else
            {
                this.productionBar.StatusLamp.Source = this.statusLamp04[0];

                // In 4 columns without the horizontal layout, the buttons placed below shift to a
                // left margin of 132. Separator2 keeps its own fixed left margin of 10.
                if (!App.tbBlockManage.productionBarViewLayout.horizontalViewLayout) leftMargin = 132;

                this.productionBar.Separator2.Source = this.partsImage[15];     //4列目ペン、一括消しゴムの左上の仕切線
                this.productionBar.Separator2.Margin = new Thickness(10, complexBottomMargin, 0, 0);
            }
            this.productionBar.Separator2.Visibility = Visibility.Visible;    // ペン、一括消しゴム透過設定時のセパレート

            // The mode-specific buttons sit in fixed 40-pixel slots (116, 156, 196, 236, 276, 316,
            // 356), so a disabled function leaves a gap instead of moving the others up.
            if(App.tbBase.productionMode == 1 || App.tbBase.productionMode == 2)
            {
                // 図形ボタン
                if (App.tbBase.productionModeFunctionFlagList[0] == 1)
                {
                    this.productionBar.Button100.Margin = new Thickness(leftMargin, 116, 0, 0);
                    this.productionBar.Button100.Visibility = Visibility.Visible;
                }

                // 画像取り込み
                if (App.tbBase.productionModeFunctionFlagList[1] == 1)
                {
                    this.productionBar.Button101.Margin = new Thickness(leftMargin, 156, 0, 0);
                    this.productionBar.Button101.Visibility = Visibility.Visible;
                }

                // ホワイトボード
                if (App.tbBase.productionModeFunctionFlagList[4] == 1)
                {
                    this.productionBar.Button103.Margin = new Thickness(leftMargin, 236, 0, 0);
                    this.productionBar.Button103.Visibility = Visibility.Visible;
                }

                // ブラックボード
                if (App.tbBase.productionModeFunctionFlagList[5] == 1)
                {
                    this.productionBar.Button104.Margin = new Thickness(leftMargin, 276, 0, 0);
                    this.productionBar.Button104.Visibility = Visibility.Visible;
                }

                // 録音
                if (App.tbBase.productionMode == 2)
                {
                    this.productionBar.Button150.Margin = new Thickness(leftMargin, 356, 0, 0);
                    this.productionBar.Button150.Visibility = Visibility.Visible;
                }
            }

            // ブロック取込
            if (App.tbBase.productionModeFunctionFlagList[2] == 1)
            {
                this.productionBar.Button102.Margin = new Thickness(leftMargin, 196, 0, 0);
                this.productionBar.Button102.Visibility = Visibility.Visible;
            }

            // 編集ボタン
            if (App.tbBase.mainFunctionFlagList[2] == 1)
            {
                this.productionBar.Button200.Margin = new Thickness(leftMargin, 316, 0, 0);
                this.productionBar.Button200.Visibility = Visibility.Visible;
            }

            // 他バーボタン表示設定
            complexBottomMargin = 596 + ((int)this.productionBar.ActualHeight - 768);
            this.productionBar.Button201.Margin = new Thickness(leftMargin, complexBottomMargin, 0, 0);
            this.productionBar.Button201.Visibility = Visibility.Visible;
            complexBottomMargin = 636 + ((int)this.productionBar.ActualHeight - 768);
            this.productionBar.Button202.Margin = new Thickness(leftMargin, complexBottomMargin, 0, 0);
            this.productionBar.Button202.Visibility = Visibility.Visible;
            complexBottomMargin = 676 + ((int)this.productionBar.ActualHeight - 768);
            this.productionBar.Button203.Margin = new Thickness(leftMargin, complexBottomMargin, 0, 0);
            this.productionBar.Button203.Visibility = Visibility.Visible;
        }
    }
}
