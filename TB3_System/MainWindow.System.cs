/*
 * Handles startup and shutdown, and switches this window between the small top menu and a
 * full-screen drawing overlay that sits under the production bar. Loaded runs
 * TB3_System_Initialize, which creates App.tbBase, the license edition and App.tbBlockManage that
 * every later handler relies on. A mode button enters production through ProductionModeStart, and
 * leaving goes through TopMenuReturn, then productionBar_Closing for cleanup, then
 * MainWindowSizeChange to restore the saved bounds. The flags mainWindowClosing, topMenuReturnFlag
 * and checkDialogSkipFlag are shared by these handlers so the capture confirmation is asked only
 * once per close. The selection handlers map production-bar list indices through the Drawing*Table
 * arrays into tbDrawing and its pen, then refresh the cursor.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

using TB3_Class;
using TB3_System.Models;
using TB3_System.ViewModels;

namespace TB3_System
{
    /// <summary>
    /// 起動・終了、トップメニューと制作バーの切り替え、描画ツールの選択
    /// </summary>
    public partial class MainWindow : Window
    {
        // メインウィンドウを閉じている（制作バーは一緒に閉じる）
        private bool mainWindowClosing = false;
        // ホームに戻るで制作バーを閉じている（確認は済んでいる）
        private bool topMenuReturnFlag = false;
        // 制作モードに入る前のトップメニューの位置と大きさ
        private Rect topMenuBounds;

        #region 起動・終了
        /// <summary>
        /// システムの初期化（Loaded から呼ぶ）
        /// </summary>
        /// <returns> false : 失敗 true : 正常終了</returns>
        private bool TB3_System_Initialize()
        {
            // Any exception during setup lands in the catch and makes startup report false;
            // App.tbBase is created first so that the catch can still write the log.
            try
            {
                // システム情報（失敗時の後始末でも使うので最初に作る）
                App.tbBase = new TB_Base();

                // ライセンス確認：ライセンスファイルからエディションと機能フラグを決める
                TB_UAM tbUam = new TB_UAM();
                // ReadLicenseFile may give null, which LicenseEdition turns into the no-recording
                // edition; the function flags are switched on either way.
                LicenseEdition.Apply(App.tbBase, tbUam.ReadLicenseFile(), DateTime.Today);

                // ブロック管理（描画・録音・再生・設定）。録音クラスが UI スレッドを使うので、ここで作る
                App.tbBlockManage = new TB_BlockManage(PenCanvas);

                // バージョンとタイトル（制作バーと設定画面に渡る）
                Assembly assembly = Assembly.GetExecutingAssembly();
                // editionVersion and productName are fields shared with the production bar and the
                // settings dialog, so they must be set before either is built.
                editionVersion = assembly.GetName().Version.ToString();
                productName = ((AssemblyProductAttribute)Attribute.GetCustomAttribute(assembly, typeof(AssemblyProductAttribute))).Product;
                this.Title = productName + " " + editionVersion;

                // アイコン（設定画面と進行画面が使う）。System\app.ico は起動失敗時に削除されるので、
                // ないときは exe のアイコンを使う
                string iconPath = AppDomain.CurrentDomain.BaseDirectory + @"System\app.ico";
                if (File.Exists(iconPath))
                {
                    // BitmapCacheOption.OnLoad reads the whole image when the frame is created, so
                    // the icon file is not kept open afterwards.
                    this.Icon = BitmapFrame.Create(new Uri(iconPath), BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
                }
                else
                {
                    // The System.Drawing icon is disposed as soon as it has been turned into a WPF
                    // BitmapSource for the window.
                    using (System.Drawing.Icon exeIcon = System.Drawing.Icon.ExtractAssociatedIcon(Path.Combine(App.ExePath, App.ExeFile)))
                    {
                        this.Icon = Imaging.CreateBitmapSourceFromHIcon(exeIcon.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                    }
                }

                // 表示時間制御タイマー（カウントダウン・録画時間）
                timeVisibleTimer = new DispatcherTimer();
                // Only created and hooked up here; nothing in this method starts the timer.
                timeVisibleTimer.Interval = TimeSpan.FromSeconds(1);
                timeVisibleTimer.Tick += new EventHandler(timeVisibleTimer_Tick);

                // トップメニュー
                TopMenuWindowInitialize();

                // 解除命令（-release）：サーバーで解除できたときだけライセンスファイルを削除し、
                // ライセンスなしのエディションに戻す
                if (LicenseEdition.ReleaseRequested(App.CommandLineArgs))
                {
                    // The release result arrives through the callback, so startup can return true
                    // before the server has answered; with no license file the callback runs at
                    // once with false.
                    LicenseEdition.Release(tbUam, (released) =>
                    {
                        if (released)
                        {
                            // Passing null to Apply drops the edition to the no-recording code
                            // right away, without restarting.
                            LicenseEdition.Apply(App.tbBase, null, DateTime.Today);
                        }
                        App.tbBase.LogFile(released ? "license released." : "license release failed.");
                    });
                }
                // True means the windows and managers exist; it says nothing about the outcome of
                // a pending release.
                return true;
            }
            catch (Exception e)
            {
                System.Console.WriteLine(e);
                // App.tbBase is null only when its own constructor threw, and then the exception
                // goes to the console alone.
                if (App.tbBase != null)
                {
                    App.tbBase.LogFile(e.ToString());
                }
                return false;
            }
        }

        /// <summary>
        /// Returning early with e.Cancel set leaves mainWindowClosing false, so the production bar
        /// keeps its normal closing path.
        /// </summary>
        private void MainWindow_Closing(object sender, CancelEventArgs e)
        {
            // 描画オーバーレイを直接閉じる時（Alt+F4）も、キャプチャ中は確認する
            if (App.tbBlockManage != null && App.tbBlockManage.captureMode > 0)
            {
                // Only a Cancel result keeps the window open; any other answer lets the close go
                // on.
                if (tbLocalize.MessageSearch("M", 7) == MessageBoxResult.Cancel)
                {
                    e.Cancel = true;
                    return;
                }
            }
            // 制作バーはこのウィンドウと一緒に閉じる。後始末は MainWindow_Closed で行う
            mainWindowClosing = true;
        }

        /// <summary>
        /// 終了処理
        /// </summary>
        private void MainWindow_Closed(object sender, EventArgs e)
        {
            // The per-frame handler is removed before playback is stopped, so no frame can run the
            // preview-end check while the session is being torn down.
            KeyCaptureStop();
            if (timeVisibleTimer != null)
            {
                timeVisibleTimer.Stop();
            }
            CompositionTarget.Rendering -= new EventHandler(this.CompositionTarget_Rendering);

            // App.tbBlockManage is null only when startup failed before creating it, and then only
            // the base cleanup runs.
            if (App.tbBlockManage != null)
            {
                // 録画・再生中なら停止する
                if (App.tbBlockManage.recordingBusy || App.tbBlockManage.tbSoundPlay.wavePlayer != null)
                {
                    App.tbBlockManage.Stop();
                }
                App.tbBlockManage.StanbyMode(false);

                // 設定（ペン・制作バー・保存先）を保存し、作業データを削除する
                App.tbBlockManage.SettingDataSave();
                App.tbBlockManage.TemporaryDataDelete(false);
            }
            if (App.tbBase != null)
            {
                App.tbBase.TemporaryDataDelete("");
            }
            TB3_System.Properties.Settings.Default.Save();

            // Clears a pen cursor still set by DrawingCursorChange, then Shutdown ends the
            // application even if the production bar is still open.
            Mouse.OverrideCursor = null;
            Application.Current.Shutdown();
        }

        /// <summary>
        /// トップメニューのドラッグ移動（制作中は全画面の描画オーバーレイなので移動しない）
        /// </summary>
        private void windowDragMove(object sender, MouseButtonEventArgs e)
        {
            // DragMove needs a pressed mouse button, so the state check guards the call, and the
            // top-menu check keeps the full-screen overlay from moving.
            if (e.ButtonState == MouseButtonState.Pressed && TopMenu_Panel.IsVisible)
            {
                DragMove();
            }
        }

        /// <summary>
        /// 描画フレーム毎の処理：見直し再生が最後まで進んだら、停止ボタンと同じく停止する
        /// </summary>
        private void CompositionTarget_Rendering(object sender, EventArgs e)
        {
            // A non-null productionBar and frameRateStopWatch, the Preview state and a null
            // wavePlayer together mean the preview has played to its end; passing Button152 as
            // sender makes the stop look like a click on the bar's stop button.
            if (productionBar != null && frameRateStopWatch != null && ProductState == ProductTypes.Preview
                && App.tbBlockManage.tbSoundPlay.wavePlayer == null)
            {
                StopButton_Click(productionBar.Button152, null);
            }
        }
        #endregion

        #region トップメニュー
        /// <summary>
        /// ボタンイベント:ノーマルモード
        /// </summary>
        private void NormalModeButton_Click(object sender, RoutedEventArgs e)
        {
            ProductionModeStart(1);
        }

        /// <summary>
        /// ボタンイベント:録画モード
        /// </summary>
        private void RecordModeButton_Click(object sender, RoutedEventArgs e)
        {
            ProductionModeStart(2);
        }

        /// <summary>
        /// ボタンイベント:プレゼンテーションモード
        /// </summary>
        private void PresenModeButton_Click(object sender, RoutedEventArgs e)
        {
            ProductionModeStart(3);
        }

        /// <summary>
        /// 制作モードに入る：トップメニューを隠し、このウィンドウを全画面の描画オーバーレイにして
        /// （最初のキャプチャまで非表示）、制作バーを表示する
        /// </summary>
        /// <param name="productionMode">1:ノーマル 2:録画 3:プレゼンテーション</param>
        private void ProductionModeStart(int productionMode)
        {
            // 制作バーはモード毎にボタンのイベントが変わるので、モードを先に設定する
            App.tbBase.productionMode = productionMode;

            // Saved before the window is turned into the overlay, so MainWindowSizeChange can put
            // the top menu back where it was.
            topMenuBounds = new Rect(this.Left, this.Top, this.Width, this.Height);
            TopMenu_Panel.Visibility = Visibility.Collapsed;
            // Hidden before it is moved and resized, so the full-screen resize is never shown.
            this.Hide();
            this.Left = 0;
            this.Top = 0;
            // The overlay takes the screen size reported by the block manager, starting at the
            // top-left corner.
            this.Width = App.tbBlockManage.screenWidth;
            this.Height = App.tbBlockManage.screenHeight;

            // The bar must be built before the next lines, which read its three list boxes.
            ProductionBarInitialize();
            // ペンを制作バーの図形・太さ・色にそろえる（StopProcessing の終わりと同じ）
            int penShapeIndex = DrawingShapeTable[productionBar.ShapeListBox01.SelectedIndex];
            App.tbBlockManage.tbDrawing.shapeTypeIndex = (byte)penShapeIndex;
            App.tbBlockManage.tbDrawing.tbPen.PenSizeChange(PenCanvas, penShapeIndex, DrawingSizeTable[productionBar.PenSizeListBox.SelectedIndex]);
            App.tbBlockManage.tbDrawing.tbPen.PenColorChange(DrawingColorTable[productionBar.PenColorListBox.SelectedIndex]);
            // The bar is maximized before it is shown, and productionBar_Loaded maximizes it again
            // before laying it out.
            productionBar.WindowState = WindowState.Maximized;
            productionBar.Show();
        }

        /// <summary>
        /// ボタンイベント:編集（トップメニュー・制作バー）。エディターを起動する
        /// </summary>
        private void EditButton_Click(object sender, RoutedEventArgs e)
        {
            // 制作バーからは、トップメニューに戻ってから起動する
            if (productionBar != null)
            {
                // If the return was cancelled, productionBar is still set, so the second check
                // stops here and the editor is not started.
                TopMenuReturn(sender, e);
                if (productionBar != null)
                {
                    return;
                }
            }

            try
            {
                // A missing or failing editor executable is only written to the log; the user gets
                // no message.
                Process.Start(Path.Combine(App.ExePath, "TeachBoardEditor.exe"));
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex);
                App.tbBase.LogFile(ex.Message);
            }
        }

        /// <summary>
        /// ボタンイベント:設定
        /// </summary>
        private void SettingButton_Click(object sender, RoutedEventArgs e)
        {
            // The dialog is modal, so OwnerClose is read only after the user has closed it.
            SettingsViewModel vm = new SettingsViewModel(editionVersion);
            SettingsWindow settingsWindow = new SettingsWindow(vm);
            settingsWindow.Owner = this;
            settingsWindow.ShowDialog();

            // 更新の確認でアプリケーションの終了を求められた
            if (vm.OwnerClose)
            {
                // Close goes through MainWindow_Closing and MainWindow_Closed like any other exit.
                Close();
            }
        }

        /// <summary>
        /// ボタンイベント:トップメニューの最小化
        /// </summary>
        private void MainWindowMinimize_Click(object sender, RoutedEventArgs e)
        {
            this.WindowState = WindowState.Minimized;
        }

        /// <summary>
        /// ボタンイベント:トップメニューの閉じる
        /// </summary>
        private void AppExit_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        #endregion

        #region 制作バー
        /// <summary>
        /// 制作バー表示時：最大化した大きさで 1列/4列の初期配置をし、ショートカットキーを受け付ける
        /// </summary>
        private void productionBar_Loaded(object sender, RoutedEventArgs e)
        {
            // 配置は ActualWidth/ActualHeight を使うので、最大化した大きさを先に確定する
            productionBar.WindowState = WindowState.Maximized;
            // UpdateLayout forces a layout pass so ActualWidth and ActualHeight already hold the
            // maximized size when the placement runs.
            productionBar.UpdateLayout();

            ProductionBarInitialPlacement();
            // Reset each time the bar loads, so the preview-end check in
            // CompositionTarget_Rendering starts out false.
            ProductState = ProductTypes.None;

            // Paired with the KeyCaptureStop calls in productionBar_Closing and MainWindow_Closed.
            KeyCaptureStart();
        }

        /// <summary>
        /// ボタンイベント:ホームに戻る（制作バーを閉じてトップメニューに戻る）
        /// </summary>
        private void TopMenuReturn(object sender, RoutedEventArgs e)
        {
            // EditButton_Click calls this too, and with no bar there is nothing to close.
            if (productionBar == null)
            {
                return;
            }

            // キャプチャ中は確認する（閉じるボタンは確認済みでスキップフラグを立てている）
            if (App.tbBlockManage.captureMode > 0 && !checkDialogSkipFlag)
            {
                // Cancelling leaves the bar open and topMenuReturnFlag unset.
                if (tbLocalize.MessageSearch("M", 7) == MessageBoxResult.Cancel)
                {
                    return;
                }
            }

            // 後始末は productionBar_Closing、トップメニューへの切り替えは MainWindowSizeChange
            topMenuReturnFlag = true;
            // The flag is raised before Close so productionBar_Closing does not ask a second time;
            // that handler lowers it again.
            productionBar.Close();
        }

        /// <summary>
        /// 制作バーを閉じる時（ホーム・閉じるボタン・Alt+F4）：録画・再生を止め、画面と作業データを消す
        /// </summary>
        private void productionBar_Closing(object sender, CancelEventArgs e)
        {
            // While the main window is closing, only key capture is stopped here, and
            // MainWindow_Closed does the rest of the cleanup.
            if (mainWindowClosing)
            {
                KeyCaptureStop();
                return;
            }

            // ホームに戻る以外で閉じる時も、キャプチャ中は確認する
            if (!topMenuReturnFlag && App.tbBlockManage.captureMode > 0)
            {
                if (tbLocalize.MessageSearch("M", 7) == MessageBoxResult.Cancel)
                {
                    // The cancelled close keeps the bar and its session as they were.
                    e.Cancel = true;
                    return;
                }
            }
            // Lowered on every close that gets past the confirmation, so a later Alt+F4 asks
            // again.
            topMenuReturnFlag = false;

            // カウントダウン中の録画開始を止める
            timeVisibleTimer.Stop();
            // Drawing is allowed again and the canvas takes input, so the next session does not
            // start blocked.
            App.tbBlockManage.tbDrawing.drawAbort = false;
            PenCanvas.IsEnabled = true;

            // 録画・再生を止めて画面をクリアする（確認は済んでいる）
            if (App.tbBlockManage.captureMode > 0)
            {
                // The skip flag is raised only around ScreenClearProcessing and is lowered right
                // after even when nothing was captured, so later dialogs are not skipped.
                checkDialogSkipFlag = true;
                ScreenClearProcessing();
            }
            checkDialogSkipFlag = false;

            // Removed together with key capture, so neither keeps acting once the bar is gone.
            CompositionTarget.Rendering -= new EventHandler(this.CompositionTarget_Rendering);
            KeyCaptureStop();
            App.tbBlockManage.StanbyMode(false);
            App.tbBlockManage.SettingDataSave();
            App.tbBase.TemporaryDataDelete("");
        }

        /// <summary>
        /// 制作バーを閉じた後：このウィンドウをトップメニューに戻す
        /// </summary>
        private void MainWindowSizeChange(object sender, EventArgs e)
        {
            // Other handlers, such as EditButton_Click, TopMenuReturn and
            // CompositionTarget_Rendering, test productionBar for null, so it is cleared first;
            // productionMode 0 is outside the 1 to 3 range of the modes.
            productionBar = null;
            App.tbBase.productionMode = 0;
            // During shutdown the top menu is not restored.
            if (mainWindowClosing)
            {
                return;
            }

            // The cursor and the drawing layers are cleared so no content from the overlay appears
            // on the top menu.
            Mouse.OverrideCursor = null;
            ImageEditMenu.Visibility = Visibility.Collapsed;
            LineDrawLayer.Source = null;
            AuxLineDrawLayer.Source = null;
            CursorDrawLayer.Source = null;

            // The window goes back to Normal first, then takes the bounds saved by
            // ProductionModeStart.
            this.WindowState = WindowState.Normal;
            this.Left = topMenuBounds.Left;
            this.Top = topMenuBounds.Top;
            this.Width = topMenuBounds.Width;
            this.Height = topMenuBounds.Height;
            TopMenu_Panel.Visibility = Visibility.Visible;
            this.Show();
            // Activate brings the top menu to the front after Show.
            this.Activate();
        }

        /// <summary>
        /// 制作バーの最小化・元に戻す：描画オーバーレイも隠す・表示する
        /// </summary>
        private void productionBar_StateChanged(object sender, EventArgs e)
        {
            // Minimizing the bar also hides the overlay, because the overlay is a separate window
            // that does not follow the bar.
            if (productionBar.WindowState == WindowState.Minimized)
            {
                if (this.IsVisible)
                {
                    this.Hide();
                }
            }
            else
            {
                // 制作バーは常に画面全体（透過）に配置する
                if (productionBar.WindowState == WindowState.Normal)
                {
                    productionBar.WindowState = WindowState.Maximized;
                }
                // On restore the overlay is shown again only while capturing, since it stays
                // hidden until the first capture.
                if (App.tbBlockManage.captureMode > 0 && !this.IsVisible)
                {
                    this.Show();
                }
            }
        }
        #endregion

        #region 描画ツールの選択
        /// <summary>
        /// 図形・消しゴムの選択（バー・キー操作・右クリック。CursorSwitching_Click から e = null で呼ばれる）
        /// </summary>
        private void ShapeTypeSelectBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int index = productionBar.ShapeListBox01.SelectedIndex;
            // SelectedIndex is -1 when the selection is cleared, and the tables cannot be indexed
            // with it.
            if (index < 0)
            {
                return;
            }
            int penShapeIndex = DrawingShapeTable[index];

            App.tbBlockManage.tbDrawing.shapeTypeIndex = (byte)penShapeIndex;
            // Clears the drag and click count so a shape begun with the previous tool is not
            // finished with the new one.
            App.tbBlockManage.tbDrawing.dragAndClickCount = 0;

            // ペン（0）はインクキャンバスが描き、図形（1～7）は TB_Drawing が描き、
            // 消しゴム（8～10）はキャンバスの消しゴム形状で消す
            if (penShapeIndex == 0)
            {
                PenCanvas.EditingMode = InkCanvasEditingMode.Ink;
            }
            else if (penShapeIndex >= 8)
            {
                PenCanvas.EditingMode = InkCanvasEditingMode.EraseByPoint;
            }
            else
            {
                PenCanvas.EditingMode = InkCanvasEditingMode.None;
            }

            // キー操作は SelectedIndex だけを変えるので、選択中の図形・消しゴムとバーの表示をそろえる
            // （3～10 が図形、0～2 が消しゴム。図形の値は ListBoxSelectIndexConvert と同じ）
            if (index >= 3 && index <= 10)
            {
                // Simplifies to Count - index - 1: with 11 items, index 3 gives 7 and index 10
                // gives 0, so the shape combo counts from the end of the list.
                shapeSelectComboBoxIndexProperty = -(index - productionBar.ShapeListBox01.Items.Count) - 1;
                eraserSelectComboBoxIndexProperty = -1;
            }
            else
            {
                shapeSelectComboBoxIndexProperty = -1;
                // Erasers keep their list index of 0 to 2, and the shape combo is set to -1.
                eraserSelectComboBoxIndexProperty = index;
            }
            if ((controlModeStatusFlag == ControlMode.RecordMode) || (controlModeStatusFlag == ControlMode.PresentationMode) || (controlModeStatusFlag == ControlMode.MemberEditMode) || (controlModeStatusFlag == ControlMode.PlaySelectMode))
            {
                // Button108 is only touched in these four control modes, where it shows only while
                // an eraser is selected; Hidden keeps its place in the layout.
                productionBar.Button108.Visibility = eraserSelectComboBoxIndexProperty > -1 ? Visibility.Visible : Visibility.Hidden;
            }
            // The image name is built from the list index padded to four digits, so index 5 looks
            // up Shape01_0005.
            productionBar.ShapeComboBox_SelectImage.Source = ((Image)productionBar.FindName("Shape01_" + string.Format("{0:D4}", index))).Source;

            // The size is applied again because PenSizeChange takes the shape as well as the size.
            App.tbBlockManage.tbDrawing.tbPen.PenSizeChange(PenCanvas, penShapeIndex, DrawingSizeTable[productionBar.PenSizeListBox.SelectedIndex]);
            // The cursor is refreshed last, after the shape has been changed.
            DrawingCursorChange();
        }

        /// <summary>
        /// ペンの太さの選択
        /// </summary>
        private void PenSizeSelectBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int index = productionBar.PenSizeListBox.SelectedIndex;
            if (index < 0)
            {
                return;
            }
            // The table value is stored in tbDrawing, then applied together with the current
            // shape.
            int penSizeIndex = DrawingSizeTable[index];

            App.tbBlockManage.tbDrawing.penSizeIndex = (byte)penSizeIndex;
            App.tbBlockManage.tbDrawing.tbPen.PenSizeChange(PenCanvas, DrawingShapeTable[productionBar.ShapeListBox01.SelectedIndex], penSizeIndex);

            // The size combo takes the list index as it stands, while color and guide go through
            // ListBoxSelectIndexConvert.
            penSizeSelectComboBoxIndexProperty = index;
            // PenSize plus the padded index, for example PenSize0002 for index 2.
            productionBar.PenSizeComboBox_SelectImage.Source = ((Image)productionBar.FindName("PenSize" + string.Format("{0:D4}", index))).Source;
            DrawingCursorChange();
        }

        /// <summary>
        /// ペンの色の選択
        /// </summary>
        private void PenColorSelectBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int index = productionBar.PenColorListBox.SelectedIndex;
            if (index < 0)
            {
                return;
            }
            int penColorIndex = DrawingColorTable[index];

            // Stored in tbDrawing and pushed to the pen, which then takes the table value, not the
            // list index.
            App.tbBlockManage.tbDrawing.penColorIndex = (byte)penColorIndex;
            App.tbBlockManage.tbDrawing.tbPen.PenColorChange(penColorIndex);

            penColorSelectComboBoxIndexProperty = ListBoxSelectIndexConvert(productionBar.PenColorListBox);
            productionBar.PenColorComboBox_SelectImage.Source = ((Image)productionBar.FindName("PenColor" + string.Format("{0:D4}", index))).Source;
            DrawingCursorChange();
        }

        /// <summary>
        /// ガイド（補助線・方眼）の選択。guideModeSkip の間は、バーの表示だけをそろえる
        /// </summary>
        private void GuideModeSelectBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int index = productionBar.GuideGridListBox.SelectedIndex;
            if (index < 0)
            {
                return;
            }

            // The combo value and the image are updated even while guideModeSkip is set; only the
            // guideMode assignment below is skipped.
            guideGridSelectComboBoxIndexProperty = ListBoxSelectIndexConvert(productionBar.GuideGridListBox);
            productionBar.GuideGridComboBox_SelectImage.Source = ((Image)productionBar.FindName("GuideGrid" + string.Format("{0:D4}", index))).Source;

            if (App.tbBlockManage.guideModeSkip)
            {
                return;
            }
            // 0:なし 1:補助線 2:方眼 16:9
            App.tbBlockManage.guideMode = DrawingGuideTable[index];
        }

        /// <summary>
        /// マウスカーソルを選択中の線の形・太さ・色に変更する（キャプチャ中のみ）
        /// </summary>
        private void DrawingCursorChange()
        {
            // Outside capture the current cursor is left unchanged.
            if (App.tbBlockManage.captureMode == 0)
            {
                return;
            }
            // The cursor is rebuilt from all three current selections, so any one of the selection
            // handlers can call this.
            int penShapeIndex = DrawingShapeTable[productionBar.ShapeListBox01.SelectedIndex];
            int penSizeIndex = DrawingSizeTable[productionBar.PenSizeListBox.SelectedIndex];
            int penColorIndex = DrawingColorTable[productionBar.PenColorListBox.SelectedIndex];

            // A pen-shaped cursor is built while the cursor view is on; otherwise Cursors.None
            // hides the pointer.
            if (App.tbBlockManage.productionBarCursorViewVisibleStatus)
            {
                Mouse.OverrideCursor = App.tbBlockManage.tbDrawing.tbPen.CursorAndPenColorChange(
                    PenCanvas,
                    penShapeIndex,
                    penSizeIndex,
                    penColorIndex,
                    App.tbBlockManage.tbDrawing.cursorMode,
                    App.tbBlockManage.productionBarCursorViewVisibleStatus
                    );
            }
            else
            {
                Mouse.OverrideCursor = Cursors.None;
            }
            // The bar keeps a copy of the override cursor.
            productionBar.mouseCursor = Mouse.OverrideCursor;
        }
        #endregion
    }
}
