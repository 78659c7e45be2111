/*
 * Handles the main window's mouse, keyboard, drag-and-drop and right-click menu input, which
 * switches the drawing tool, pen size, color and guide grid, and edits the captured image. Each of
 * the three list boxes is read through its table (DrawingShapeTable, DrawingSizeTable,
 * DrawingColorTable) to get the value the drawing code uses.
 * App.tbBlockManage.shapeTypeIndexBackup holds the list index to go back to after a temporary tool
 * switch, with -1 meaning nothing is saved, and several handlers here share it. Keyboard shortcuts
 * come from polling the key state every 100 ms on a DispatcherTimer that KeyCaptureStart creates
 * and KeyCaptureStop ends. A progress window with its own 250 ms timer shows decode progress. The
 * rotate field holds the image orientation for the rotate, resize and reset menu items.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

using TB3_Class;

namespace TB3_System
{
    public partial class MainWindow : Window
    {
        #region マウスカーソル制御関連

        /// <summary>
        /// マウスの右ボタンが押されたときに実行される処理
        /// </summary>
        /// <param name="point">座標情報</param>
        public void InputDeviceRightButtonUp(System.Windows.Point point)
        {
            // Each list's SelectedIndex is mapped through its table to the value the drawing code
            // works with, so the list must have a valid selection when this runs.
            int shapeType = DrawingShapeTable[productionBar.ShapeListBox01.SelectedIndex];
            int penSize = DrawingSizeTable[productionBar.PenSizeListBox.SelectedIndex];
            int penColorType = DrawingColorTable[productionBar.PenColorListBox.SelectedIndex];

            // Only shape type 6, after exactly one earlier drag or click, starts a drawing at this
            // point and passes it to DrawDataGetV2 with the current pen size and color.
            if ((shapeType == 6) && (App.tbBlockManage.tbDrawing.dragAndClickCount == 1))
            {
                // Drawing must be called with DrawState.Start before DrawDataGetV2 takes the point
                // data.
                App.tbBlockManage.tbDrawing.Drawing(TB_Drawing.DrawState.Start, (byte)shapeType, point);

                App.tbBlockManage.tbDrawing.DrawDataGetV2(App.tbBlockManage.recordingBusy, true, shapeType, penSize, penColorType, point, false, false, App.tbBlockManage.captureMode);

            }

            else if (shapeType >= 8 && shapeType <= 10)
            {
                // This early return, and the one in the else branch, skip the dragAndClickCount
                // reset at the end of the method.
                if (ImageEditMenu.Visibility == Visibility.Visible)
                {
                    //画像に対する操作を受け付けに移る
                    return;
                }

                //図形モード：ペンモードか、レーザーモード
                if (App.tbBlockManage.shapeTypeIndexBackup == -1)
                {
                    // With no saved tool, list index 10 is selected as the fallback.
                    productionBar.ShapeListBox01.SelectedIndex = 10;
                }
                else
                {
                    // The saved index is used once and then cleared to -1, so the next switch away
                    // saves a new one.
                    productionBar.ShapeListBox01.SelectedIndex = App.tbBlockManage.shapeTypeIndexBackup;
                    App.tbBlockManage.shapeTypeIndexBackup = -1;
                }
            }
            else
            {
                // A right-click is ignored while the image edit menu is shown or the left button
                // is still held, so a drag in progress keeps its tool.
                if ((ImageEditMenu.Visibility == Visibility.Visible)
                      || (System.Windows.Input.Mouse.LeftButton == MouseButtonState.Pressed))
                {
                    //メニュー画像に対する操作を受け付けに移る

                    return;
                }

                // The backup is written only when empty, so repeated switches keep the first tool.
                // For example, with index 4 selected, a right-click saves 4 and selects 1. A later
                // right-click while the shape type is 8–10 selects 4 again and clears the backup.
                if (App.tbBlockManage.shapeTypeIndexBackup == -1)
                {
                    App.tbBlockManage.shapeTypeIndexBackup = productionBar.ShapeListBox01.SelectedIndex;
                }
                productionBar.ShapeListBox01.SelectedIndex = 1;
            }

            // Resetting the count means the shape type 6 branch needs a new first drag or click
            // before it fires again.
            App.tbBlockManage.tbDrawing.dragAndClickCount = 0;
        }


        /// <summary>
        /// Does the same restore-or-fallback switch as the right-click for shape types 8–10, then
        /// makes sure the drawing layers are shown.
        /// </summary>
        private void ReturnfromEraser()
        {
            int shapeType = DrawingShapeTable[productionBar.ShapeListBox01.SelectedIndex];

            // Only shape types 8–10 switch the tool back. Other types keep their selection but
            // still get the layer check below.
            if (shapeType >= 8 && shapeType <= 10)
            {
                if (App.tbBlockManage.shapeTypeIndexBackup == -1)
                {
                    productionBar.ShapeListBox01.SelectedIndex = 10;
                }
                else
                {
                    productionBar.ShapeListBox01.SelectedIndex = App.tbBlockManage.shapeTypeIndexBackup;
                    App.tbBlockManage.shapeTypeIndexBackup = -1;
                }
            }

            // Only LineDrawLayer is checked, but all three layers are made visible together when
            // it is hidden.
            if (LineDrawLayer.Visibility != Visibility.Visible)
            {
                LineDrawLayer.Visibility = System.Windows.Visibility.Visible;
                AuxLineDrawLayer.Visibility = System.Windows.Visibility.Visible;
                CursorDrawLayer.Visibility = System.Windows.Visibility.Visible;
            }
        }
        #endregion

        /// <summary>
        /// ショットカットキー受入
        /// </summary>
        public void KeyCaptureStart()
        {
            //キー監視を開始
            keyCaptureTimer = new DispatcherTimer();
            //検知間隔を指定
            keyCaptureTimer.Interval = new TimeSpan(0, 0, 0, 0, 100);
            //キー検知のメソッドを指定
            keyCaptureTimer.Tick += new EventHandler(KeyCaptureTimer_Tick);
            //取込キー検知を開始
            keyCaptureTimer.Start();
        }

        /// <summary>
        /// ショットカットキー受入終了
        /// </summary>
        public void KeyCaptureStop()
        {
            //取込キー検知を中止
            if (keyCaptureTimer != null)
            {
                // The timer is stopped and then dropped. Because of the null check, a second stop
                // call does nothing.
                keyCaptureTimer.Stop();
                keyCaptureTimer = null;
            }
        }

        /// <summary>
        /// Runs on the UI thread every 100 ms. It reads the key state at each tick instead of
        /// handling key events, so a held key counts again on every tick.
        /// </summary>
        private void KeyCaptureTimer_Tick(object sender, EventArgs e)
        {
            // PrintScreen is checked before the focus test below, so it triggers a capture even
            // when no element has keyboard focus. It is skipped in production mode 3 and while a
            // capture is already running.
            if ((App.tbBlockManage.captureMode == 0)
            && ((Keyboard.IsKeyDown(Key.Snapshot)) && (App.tbBase.productionMode != 3)))
            {
                //ファンクションキー[PrintScreen]と取込ボタン[取込]を検知
                CaptureButton_Click(
                productionBar.Button100    //取込ボタン名
                , null);
            }

            //フォーカス確認
            if (Keyboard.FocusedElement == null)
            {
                // When nothing has keyboard focus, every other shortcut is skipped for this tick.
                return;
            }

            // The modifiers are read once, and the Shift test below uses this value.
            ModifierKeys modifier = Keyboard.Modifiers;

            //修正エリア指定中
            if (App.tbBase.productionMode < 3 && ProductState == ProductTypes.Pause_Fix)
            {
                //修正ボタン[範囲開始][範囲終了]
                if ((modifier & ModifierKeys.Shift) != 0)
                {
                    // With Shift held in fix-pause, R, T and Y choose the fix operation. This
                    // block does not return, so the checks after it still run in the same tick.
                    if (Keyboard.IsKeyDown(Key.R))
                    {

                        // Writes the chosen action to the console.
                        System.Console.WriteLine("SHIFT + R = 再収録");


                        // fixMode is set before FlexFixProcessing is called. The state changes
                        // only when that call returns true.
                        App.tbBlockManage.tbBlockEdit.fixMode = 0;

                        // If FlexFixProcessing returns false, ProductState stays Pause_Fix and
                        // nothing is recorded.
                        if (FlexFixProcessing())
                        {
                            // The state becomes Rerecording before RecordProcessing(false) starts.
                            ProductState = ProductTypes.Rerecording;
                            // Re-record and insert (fixMode 0 and 2) both continue into recording,
                            // while delete (fixMode 1) goes to Standby_Save.
                            RecordProcessing(false);
                        }
                    }
                    else if (Keyboard.IsKeyDown(Key.T))
                    {
                        // Writes the chosen action to the console.
                        System.Console.WriteLine("SHIFT + T = 削除");

                        // fixMode 1 is the delete choice. If it succeeds, recording is not
                        // restarted.
                        App.tbBlockManage.tbBlockEdit.fixMode = 1;

                        if (FlexFixProcessing())
                        {
                            // After a delete, the state moves to Standby_Save.
                            ProductState = ProductTypes.Standby_Save;
                        }
                    }
                    else if (Keyboard.IsKeyDown(Key.Y))
                    {
                        // Writes the chosen action to the console.
                        System.Console.WriteLine("SHIFT + Y = 挿入");

                        // fixMode 2 is the insert choice. If it succeeds, recording restarts the
                        // same way as re-record.
                        App.tbBlockManage.tbBlockEdit.fixMode = 2;

                        if (FlexFixProcessing())
                        {
                            ProductState = ProductTypes.Rerecording;
                            RecordProcessing(false);
                        }
                    }
                }
                else if (Keyboard.IsKeyDown(Key.OemComma))
                {
                    //「,」から修正位置の範囲設定

                    System.Console.WriteLine("< = 開始位置指定");


                    //範囲開始
                    FixRangeProcessing(productionBar.Button154.Name);
                }
                else if (Keyboard.IsKeyDown(Key.OemPeriod))
                {
                    //「.」から修正位置の範囲設定

                    System.Console.WriteLine("> = 終了位置指定");


                    //範囲終了
                    FixRangeProcessing(productionBar.Button155.Name);
                }
            }

            // In each ladder below only the first matching key acts per tick. For example, holding
            // Z and X together triggers only the Z capture.
            if (App.tbBlockManage.captureMode == 0)
            {

                // Z and X are not available in production mode 3. R records only in mode 2, and A
                // returns to the top menu in any mode.
                if (Keyboard.IsKeyDown(Key.Z) && (App.tbBase.productionMode != 3))
                {
                    CaptureButton_Click(
                    productionBar.Button103    //取込ボタン名
                    , null);
                }
                else if (Keyboard.IsKeyDown(Key.X) && (App.tbBase.productionMode != 3))
                {
                    CaptureButton_Click(
                    productionBar.Button104    //取込ボタン名
                    , null);
                }
                else if (Keyboard.IsKeyDown(Key.R) && (App.tbBase.productionMode == 2))
                {
                    RecordButton_Click(
                    productionBar.Button150    //説明ボタン名
                    , null);
                }
                else if (Keyboard.IsKeyDown(Key.A))
                {
                    TopMenuReturn(productionBar.Button201, null);

                }

            }
            else if (App.tbBlockManage.captureMode > 0)
            {
                // The four table lookups run before the left-button test, so every list must have
                // a selection even when the tick then returns.
                int shapeType = DrawingShapeTable[productionBar.ShapeListBox01.SelectedIndex];
                int penSize = DrawingSizeTable[productionBar.PenSizeListBox.SelectedIndex];
                int penColorType = DrawingColorTable[productionBar.PenColorListBox.SelectedIndex];
                int gridGuideType = DrawingGuideTable[productionBar.GuideGridListBox.SelectedIndex];

                // No shortcut acts while the left button is held, so the tool, size or color
                // cannot change in the middle of a stroke.
                if (Mouse.LeftButton == MouseButtonState.Pressed)
                {
                    return;
                }

                // Space or either Shift works as a hold-to-switch. While any of them is down,
                // every tick ends here and no other shortcut in this branch runs.
                if (Keyboard.IsKeyDown(Key.Space) || Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
                {
                    // The switch happens only from shape type 0 and only once per hold, because
                    // freeLineAndSpaceKey stays true until the keys are released.
                    if ((App.tbBlockManage.freeLineAndSpaceKey == false)
                        && (shapeType == 0))
                    {
                        App.tbBlockManage.freeLineAndSpaceKey = true;
                        productionBar.ShapeListBox01.SelectedIndex = 8;
                    }
                    // This return runs on every tick while the key is held, even when no switch
                    // was made.
                    return;
                }
                else if (App.tbBlockManage.freeLineAndSpaceKey)
                {
                    // On the first tick after release, the flag is cleared and index 10 is
                    // selected, and no other shortcut is handled in that tick.
                    App.tbBlockManage.freeLineAndSpaceKey = false;
                    productionBar.ShapeListBox01.SelectedIndex = 10;
                }
                else if (Keyboard.IsKeyDown(Key.F1))
                {
                    //太さ[極細]
                    productionBar.PenSizeListBox.SelectedIndex = 0;

                    // F1–F3 always set the pen size. If the shape type is 8 or 9, they also switch
                    // to list index 0 and save the current index if none is saved. The test uses
                    // shapeType as it was read at the start of the tick.
                    if ((shapeType == 8)
                    || (shapeType == 9))
                    {
                        if (App.tbBlockManage.shapeTypeIndexBackup == -1)
                        {
                            App.tbBlockManage.shapeTypeIndexBackup = productionBar.ShapeListBox01.SelectedIndex;
                        }
                        productionBar.ShapeListBox01.SelectedIndex = 0;
                    }
                }
                else if (Keyboard.IsKeyDown(Key.F2))
                {
                    //太さ[細い]
                    productionBar.PenSizeListBox.SelectedIndex = 1;
                    // Same rule as F1, for the second size.
                    if ((shapeType == 8)
                    || (shapeType == 9))
                    {
                        if (App.tbBlockManage.shapeTypeIndexBackup == -1)
                        {
                            App.tbBlockManage.shapeTypeIndexBackup = productionBar.ShapeListBox01.SelectedIndex;
                        }
                        productionBar.ShapeListBox01.SelectedIndex = 0;
                    }
                }
                else if (Keyboard.IsKeyDown(Key.F3))
                {
                    //太さ[太い]
                    productionBar.PenSizeListBox.SelectedIndex = 2;
                    // Same rule as F1, for the third size.
                    if ((shapeType == 8)
                    || (shapeType == 9))
                    {
                        if (App.tbBlockManage.shapeTypeIndexBackup == -1)
                        {
                            App.tbBlockManage.shapeTypeIndexBackup = productionBar.ShapeListBox01.SelectedIndex;
                        }
                        productionBar.ShapeListBox01.SelectedIndex = 0;
                    }
                }
                else if (Keyboard.IsKeyDown(Key.F5))
                {
                    //色[黒]
                    productionBar.PenColorListBox.SelectedIndex = 5;
                }
                else if (Keyboard.IsKeyDown(Key.F6))
                {
                    //色[灰]
                    productionBar.PenColorListBox.SelectedIndex = 4;
                }
                else if (Keyboard.IsKeyDown(Key.F7))
                {
                    //色[青]
                    productionBar.PenColorListBox.SelectedIndex = 2;
                }
                else if (Keyboard.IsKeyDown(Key.F8))
                {
                    //色[赤]
                    productionBar.PenColorListBox.SelectedIndex = 1;
                }
                else if (Keyboard.IsKeyDown(Key.W))
                {
                    //色[白]
                    productionBar.PenColorListBox.SelectedIndex = 6;
                }
                else if (Keyboard.IsKeyDown(Key.Y))
                {
                    //色[黄]
                    productionBar.PenColorListBox.SelectedIndex = 0;
                }
                else if (Keyboard.IsKeyDown(Key.P))
                {
                    //色[桃]
                    productionBar.PenColorListBox.SelectedIndex = 3;

                }
                else if (Keyboard.IsKeyDown(Key.D1))
                {
                    //種類[レーザーマウス]
                    productionBar.ShapeListBox01.SelectedIndex = 10;
                }
                else if (Keyboard.IsKeyDown(Key.D2))
                {
                    //種類[レーザーポインター]
                    productionBar.ShapeListBox01.SelectedIndex = 9;
                }
                else if (Keyboard.IsKeyDown(Key.D3))
                {
                    //種類[画面に線を引く]
                    productionBar.ShapeListBox01.SelectedIndex = 8;
                }
                else if (Keyboard.IsKeyDown(Key.D4))
                {
                    //種類[四角形]
                    productionBar.ShapeListBox01.SelectedIndex = 7;
                }
                else if (Keyboard.IsKeyDown(Key.D5))
                {
                    //種類[楕円]
                    productionBar.ShapeListBox01.SelectedIndex = 6;
                }
                else if (Keyboard.IsKeyDown(Key.D6))
                {
                    //種類[矢印]
                    productionBar.ShapeListBox01.SelectedIndex = 5;
                }
                else if (Keyboard.IsKeyDown(Key.D7))
                {
                    //種類[電子ペン]
                    productionBar.ShapeListBox01.SelectedIndex = 4;
                }
                else if (Keyboard.IsKeyDown(Key.D8))
                {
                    //種類[電子マーカー]
                    productionBar.ShapeListBox01.SelectedIndex = 3;
                }
                else if (Keyboard.IsKeyDown(Key.E))
                {
                    //消しゴムか
                    //種類[元の描画種類の値
                    if (shapeType != 10)
                    {
                        // E toggles the tool. From any shape type other than 10, it saves the
                        // index and selects list index 0. When the type is 10, it goes back to the
                        // saved index.
                        if (App.tbBlockManage.shapeTypeIndexBackup == -1)
                        {
                            App.tbBlockManage.shapeTypeIndexBackup = productionBar.ShapeListBox01.SelectedIndex;
                        }

                        productionBar.ShapeListBox01.SelectedIndex = 0;
                    }
                    else
                    {
                        if (App.tbBlockManage.shapeTypeIndexBackup == -1)
                        {
                            // With nothing saved, this returns before the sleep, so the key is
                            // checked again on the next tick.
                            return;
                        }

                        productionBar.ShapeListBox01.SelectedIndex = App.tbBlockManage.shapeTypeIndexBackup;
                        App.tbBlockManage.shapeTypeIndexBackup = -1;
                    }
                    // The sleep blocks the dispatcher thread for 100 ms, so the next tick is
                    // delayed too. A held E still toggles again on later ticks.
                    System.Threading.Thread.Sleep(100);

                }
                else if (Keyboard.IsKeyDown(Key.F9))
                {
                    //種類[電子フリーハンド]
                    if (shapeType != 8)
                    {
                        // F9 toggles the same way around shape type 8: it selects list index 1,
                        // and it goes back to the saved index when the type is already 8.
                        if (App.tbBlockManage.shapeTypeIndexBackup == -1)
                        {
                            App.tbBlockManage.shapeTypeIndexBackup = productionBar.ShapeListBox01.SelectedIndex;
                        }

                        productionBar.ShapeListBox01.SelectedIndex = 1;
                    }
                    else
                    {
                        // As for E: an eraser chosen in the list has no tool to go back to (index
                        // -1 would select nothing, and the next tick's table lookup throws).
                        if (App.tbBlockManage.shapeTypeIndexBackup == -1)
                        {
                            return;
                        }

                        productionBar.ShapeListBox01.SelectedIndex = App.tbBlockManage.shapeTypeIndexBackup;
                        App.tbBlockManage.shapeTypeIndexBackup = -1;
                    }
                    // Same 100 ms pause on the UI thread as the E toggle.
                    System.Threading.Thread.Sleep(100);
                }
                else if (Keyboard.IsKeyDown(Key.F10))
                {
                    //種類[部分消去]
                    if (shapeType != 9)
                    {
                        // F10 toggles around shape type 9: it selects list index 2, and it goes
                        // back to the saved index when the type is already 9.
                        if (App.tbBlockManage.shapeTypeIndexBackup == -1)
                        {
                            App.tbBlockManage.shapeTypeIndexBackup = productionBar.ShapeListBox01.SelectedIndex;
                        }

                        productionBar.ShapeListBox01.SelectedIndex = 2;
                    }
                    else
                    {
                        // As for E: an eraser chosen in the list has no tool to go back to (index
                        // -1 would select nothing, and the next tick's table lookup throws).
                        if (App.tbBlockManage.shapeTypeIndexBackup == -1)
                        {
                            return;
                        }

                        productionBar.ShapeListBox01.SelectedIndex = App.tbBlockManage.shapeTypeIndexBackup;
                        App.tbBlockManage.shapeTypeIndexBackup = -1;
                    }
                    // Same 100 ms pause on the UI thread as the E toggle.
                    System.Threading.Thread.Sleep(100);
                }
                else if ((shapeType >= 8 && shapeType <= 10)
                        && (Keyboard.IsKeyDown(Key.F11)))
                {
                    //全部消去
                    if (App.tbBlockManage.LineEraserMode)
                    {
                        // The line data is erased only in line-eraser mode, but the draw layers
                        // are cleared in both cases.
                        App.tbBlockManage.LineAllErase();
                    }
                    App.tbBlockManage.tbDrawing.DrawLayerAllClear(true);
                }
                else if (Keyboard.IsKeyDown(Key.Q))
                {
                    //カーソル表示
                    if (App.tbBlockManage.tbDrawing.cursorMode == 2)
                    {
                        // cursorMode cycles 0 → 1 → 2 → 0, one step per tick while Q is held.
                        App.tbBlockManage.tbDrawing.cursorMode = 0;
                    }
                    else
                    {
                        App.tbBlockManage.tbDrawing.cursorMode++;
                    }
                    // When the cursor view is on, the cursor is rebuilt from the current tool,
                    // size, color and new mode. When it is off, no cursor is shown.
                    if (App.tbBlockManage.productionBarCursorViewVisibleStatus)
                    {
                        Mouse.OverrideCursor = App.tbBlockManage.tbDrawing.tbPen.
                        CursorAndPenColorChange(PenCanvas, shapeType, penSize, penColorType,
                            App.tbBlockManage.tbDrawing.cursorMode, App.tbBlockManage.
                            productionBarCursorViewVisibleStatus);
                    }
                    else
                    {
                        Mouse.OverrideCursor = Cursors.None;
                    }
                    // The cursor is copied into the production bar so it can use the same cursor.
                    productionBar.mouseCursor = Mouse.OverrideCursor;
                }

                else if (Keyboard.IsKeyDown(Key.F11))
                {
                    //補助線があるない
                    if (gridGuideType != 1)
                    {
                        // This F11 branch is reached only when the shape type is outside 8–10,
                        // because the erase-all branch above takes F11 first. It selects guide
                        // index 0 unless the current guide value is 1, and then it selects index
                        // 2.
                        productionBar.GuideGridListBox.SelectedIndex = 0;
                    }
                    else
                    {
                        productionBar.GuideGridListBox.SelectedIndex = 2;
                    }
                }

                else if (Keyboard.IsKeyDown(Key.F12))
                {
                    //方眼がある 16:9 ない
                    if (ProductState != ProductTypes.Recording && ProductState != ProductTypes.Rerecording)
                    {
                        // F12 is ignored while recording or re-recording. It selects guide index 1
                        // unless the current guide value is 2, and then it selects index 2.
                        if (gridGuideType != 2)
                        {
                            productionBar.GuideGridListBox.SelectedIndex = 1;
                        }
                        else
                        {
                            productionBar.GuideGridListBox.SelectedIndex = 2;
                        }
                    }

                }

                else if (Keyboard.IsKeyDown(Key.C) && productionBar.Button105.Visibility == Visibility.Visible)
                {
                    //描画を消去ボタン名
                    ScreenClearButton_Click(sender, null);

                }
                else if (Keyboard.IsKeyDown(Key.R) && productionBar.Button150.Visibility == Visibility.Visible)
                {
                    //録音開始ボタン
                    RecordButton_Click(productionBar.Button150, null);
                }
                else if (Keyboard.IsKeyDown(Key.T))
                {
                    //通常時はポーズ
                    if (ProductState == ProductTypes.Recording || ProductState == ProductTypes.Rerecording
                    || ProductState == ProductTypes.Preview)
                    {
                        // T works as a single key whose action depends on state: it pauses in
                        // Recording, Rerecording and Preview, cancels in Pause_Undo, and plays in
                        // Pause_Fix and Pause_Re.
                        PauseButton_Click(productionBar.Button153, null);
                    }
                    //やり直しポーズ
                    else if (ProductState == ProductTypes.Pause_Undo)
                    {
                        // In Pause_Undo, T cancels the undo pause.
                        UndoCancelButton_Click(productionBar.Button158, null);
                    }
                    //修正ポーズ・再収録ポーズ
                    else if (ProductState == ProductTypes.Pause_Fix || ProductState == ProductTypes.Pause_Re)
                    {
                        // In Pause_Fix or Pause_Re, T resumes playback.
                        PlayButton_Click(productionBar.Button151, null);
                    }
                    // The 150 ms pause runs even when no state above matched.
                    System.Threading.Thread.Sleep(150);
                }
                else if (Keyboard.IsKeyDown(Key.S) && productionBar.Button152.Visibility == Visibility.Visible)
                {
                    //停止
                    StopButton_Click(productionBar.Button152, null);
                }
            }
        }

        /// <summary>
        /// カーソルレイヤーの移動
        /// </summary>
        /// <param name="sender">イベント発生元</param>
        /// <param name="e">イベント引数</param>
        private void CursorDrawLayer_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {

        }

        /// <summary>
        /// カーソル表示チェックボックスのチェック動作
        /// </summary>
        /// <param name="sender">イベント発生元</param>
        /// <param name="e">イベント引数</param>
        private void CusorVisibleCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            // The check box state is saved first, because the cursor choice below and the Q
            // shortcut both read this flag.
            App.tbBlockManage.productionBarCursorViewVisibleStatus = (bool)((CheckBox)sender).IsChecked;

            // The current tool, size and color are read so the new cursor matches them.
            int shapeType = DrawingShapeTable[productionBar.ShapeListBox01.SelectedIndex];
            int penSize = DrawingSizeTable[productionBar.PenSizeListBox.SelectedIndex];
            int penColorType = DrawingColorTable[productionBar.PenColorListBox.SelectedIndex];

            if (App.tbBlockManage.productionBarCursorViewVisibleStatus)
            {
                // The cursor is built from the current shape, pen size, color and cursorMode.
                Mouse.OverrideCursor = 
                    App.tbBlockManage.tbDrawing.tbPen.CursorAndPenColorChange(PenCanvas, shapeType, penSize, penColorType, 
                    App.tbBlockManage.tbDrawing.cursorMode, App.tbBlockManage.productionBarCursorViewVisibleStatus);
            }
            else
            {
                // With the cursor view off, the mouse cursor is hidden completely.
                Mouse.OverrideCursor = Cursors.None;
            }
        }

        /// <summary>
        /// 環境条件欄 初期化ボタン
        /// </summary>
        /// <param name="sender">イベント発生元</param>
        /// <param name="e">イベント引数</param>
        private void SettingAllClearButton_Click(object sender, RoutedEventArgs e)
        {
            // The settings are cleared for any message result other than Cancel.
            if (tbLocalize.MessageSearch("M", 1, null, true) != System.Windows.MessageBoxResult.Cancel)
            {
                App.tbBlockManage.SettingAllClear();
            }
        }

        /// <summary>
        /// 進行画面表示
        /// </summary>
        /// <param name="visible">表示（T:表示,F:非表示）</param>
        /// <param name="mode">タイトル（T:％,F:----）</param>
        /// <param name="title">タイトル文字列</param>
        /// <param name="statusMessage">ステータスメッセージ</param>
        private void ProcessWindowVisible(bool visible, bool mode = false, string title = "", string statusMessage = "")
        {
            if (visible == true)
            {
                // The production bar stays disabled until this method is called with visible
                // false, which turns it back on at the end.
                productionBar.IsEnabled = false;

                // A new ProcessWindow is created on every show, and it replaces the one in the
                // field.
                processWindow = new ProcessWindow();
                processWindow.Owner = this;
                processWindow.Icon = this.Icon;

                //進行バー初期化
                if (mode == false)
                {
                    // With mode false, the progress bar just animates with no value and the
                    // percentage text is hidden.
                    processWindow.ProgressBarTB.IsIndeterminate = true;
                    processWindow.PercentText.Visibility = Visibility.Hidden;
                }
                else
                {
                    processWindow.ProgressBarTB.IsIndeterminate = false;
                    processWindow.PercentText.Visibility = Visibility.Visible;
                    // Only mode true starts the 250 ms update timer, so hiding must also pass mode
                    // true to stop it.
                    ProgressBarUpdateTimerStart();
                }

                // The window takes over the current override cursor.
                processWindow.mouseCursor = Mouse.OverrideCursor;
                processWindow.Title = title;
                processWindow.StatusMessage.Content = statusMessage;
                // closeCancelCheck is true while the window is shown. It is set to false just
                // before the window is closed by the hide branch.
                processWindow.closeCancelCheck = true;
                // The window is shown through its own WindowVisible call.
                processWindow.WindowVisible(true);

                // DoEvents pumps the pending messages so the new window is drawn before the caller
                // goes on with work on this thread.
                System.Windows.Forms.Application.DoEvents();

            }
            else
            {
                // The hide branch does nothing to the window if none was created. The production
                // bar is still turned back on.
                if (processWindow != null)
                {
                    // The timer is stopped only when the same mode true is passed as when the
                    // window was shown.
                    if (mode == true)
                    {
                        // Stopping the timer also sets the bar to 100% before the window closes.
                        ProgressBarUpdateTimerStop();
                    }
                    // The flag is cleared before Close is called.
                    processWindow.closeCancelCheck = false;
                    // The window is closed, but the field still refers to it afterwards.
                    processWindow.Close();
                }

                // Turns the production bar back on in every hide call.
                productionBar.IsEnabled = true;
            }
        }

        /// <summary>
        /// 進行バー更新用タイマー開始
        /// </summary>
        private void ProgressBarUpdateTimerStart()
        {
            //進行バー更新用タイマー
            progressBarUpdateTimer = new DispatcherTimer();
            // The bar is refreshed every 250 ms, on the UI thread.
            progressBarUpdateTimer.Interval = TimeSpan.FromMilliseconds(250);
            // Each tick copies the decode counts into the bar.
            progressBarUpdateTimer.Tick += new EventHandler(progressBarUpdateTimer_Tick);
            // Starts the progress updates.
            progressBarUpdateTimer.Start();
        }

        /// <summary>
        /// 進行バー更新用タイマー終了
        /// </summary>
        private void ProgressBarUpdateTimerStop()
        {
            // The bar is set to full and shows "100%" no matter what the last tick showed.
            processWindow.ProgressBarTB.Value = (double)tbDecode.blockDataConvertTotalCount;
            processWindow.PercentText.Text = "100%";

            // Stops the timer after the final values are set.
            progressBarUpdateTimer.Stop();
        }

        /// <summary>
        /// 進行バー更新用タイマー
        /// </summary>
        /// <param name="sender">イベント発生元</param>
        /// <param name="e">イベント引数</param>
        void progressBarUpdateTimer_Tick(object sender, EventArgs e)
        {
            // This guard avoids dividing by zero before the total count is known. Until then the
            // bar keeps its last values.
            if (tbDecode.blockDataConvertTotalCount > 0)
            {
                // The maximum is reset on each tick, so a total that changes during decoding is
                // followed.
                processWindow.ProgressBarTB.Maximum = (double)tbDecode.blockDataConvertTotalCount;
                processWindow.ProgressBarTB.Value = (double)tbDecode.blockDataExtractCount;
                // Multiplying before dividing keeps the result whole. For example, with integer
                // counts of 37 extracted out of 120, this gives 3700 / 120 = 30, shown as "30%".
                processWindow.PercentText.Text = (tbDecode.blockDataExtractCount
                    * 100 / tbDecode.blockDataConvertTotalCount).ToString() + "%";
                // DoEvents lets the new value paint at once.
                System.Windows.Forms.Application.DoEvents();
            }
        }

        /// <summary>
        /// ファイル形式の選択
        /// </summary>
        /// <param name="name">　拡張子</param>
        /// <returns></returns>
        private bool extensionSelect(string name)
        {
            // The comparison ignores case and needs an exact match. ".JPG" passes, while ".jpeg",
            // ".gif" and "" do not.
            if (name.ToLower() == ".jpg")
            {
                return true;
            }
            else if (name.ToLower() == ".png")
            {
                return true;
            }
            else if (name.ToLower() == ".bmp")
            {
                return true;
            }

            else return false;
        }

        /// <summary>
        /// Accepts a drag only in Standby or Standby_Save, and only when the first file has a .jpg,
        /// .png or .bmp extension.
        /// </summary>
        private void dropArea_DragOver(object sender, System.Windows.DragEventArgs e)
        {
            // In any other state the drop effect is None.
            if (ProductState == ProductTypes.Standby || ProductState == ProductTypes.Standby_Save)
            {
                // extension stays null when the data has no file list, and the drag is then
                // refused.
                string extension = null;
                // The second argument also accepts data that can be converted to a file list.
                if (e.Data.GetDataPresent(DataFormats.FileDrop, true))
                {
                    //ファイル・ドラッグオーバー
                    dragImage = e.Data.GetData(DataFormats.FileDrop) as string[];
                    // Only the first file's extension is checked, and the whole path array is kept
                    // in the dragImage field.
                    if (dragImage != null && dragImage.Length > 0)
                    {
                        // The extension includes its leading dot, which extensionSelect expects.
                        extension = System.IO.Path.GetExtension(dragImage[0]);
                    }
                }
                // The null test comes first, so extensionSelect is never called with null.
                if (extension != null && extensionSelect(extension))
                {
                    // Copy is the effect shown for an accepted image.
                    e.Effects = System.Windows.DragDropEffects.Copy;
                }
                else
                {
                    // None is the effect for any other file or data.
                    e.Effects = System.Windows.DragDropEffects.None;
                }
            }
            else
            {
                // Outside the standby states, no effect is allowed.
                e.Effects = System.Windows.DragDropEffects.None;
            }

            // Handled stops WPF from applying its default drag-over handling, which would
            // overwrite the effect set here.
            e.Handled = true;
        }


        /// <summary>
        /// Starts the image import on a drop in the standby states. Other states ignore the drop.
        /// </summary>
        private void dropArea_Drop(object sender, System.Windows.DragEventArgs e)
        {
            // The same state test as the drag-over runs again here.
            if (ProductState == ProductTypes.Standby || ProductState == ProductTypes.Standby_Save)
            {
                // dragFlg is set before the import handler runs.
                dragFlg = true;

                // The orientation is reset so the imported image starts unrotated for the rotate
                // menu items.
                rotate = System.Drawing.RotateFlipType.RotateNoneFlipNone;
                //取込
                ImgImportButton_Click(productionBar.Button101, null);
            }
        }



        //右クリックメニュー----------------------------------------------

        /// <summary>
        /// 図形モード切り替え
        /// </summary>
        /// <param name="sender">イベント発生元</param>
        /// <param name="e">イベント引数</param>
        private void CursorSwitching_Click(object sender, RoutedEventArgs e)
        {

            // Works like the right-button toggle, except that in the fallback case it also calls
            // the selection-changed handler directly, with null arguments.
            int shapeType = DrawingShapeTable[productionBar.ShapeListBox01.SelectedIndex];
            
            // Only shape types 8, 9 and 10 switch back to a saved or fallback tool.
            if (shapeType == 8 || shapeType == 9 || shapeType == 10)
            {

                // With no saved index, index 10 is selected and
                // ShapeTypeSelectBox_SelectionChanged is called by hand.
                if (App.tbBlockManage.shapeTypeIndexBackup == -1)
                {
                    // Index 10 is the fallback selection.
                    productionBar.ShapeListBox01.SelectedIndex = 10;
                    // The handler is called with null event arguments.
                    ShapeTypeSelectBox_SelectionChanged(productionBar.ShapeListBox01, null);
                }
                else
                {
                    // Restoring the saved index does not call the handler by hand.
                    productionBar.ShapeListBox01.SelectedIndex = App.tbBlockManage.shapeTypeIndexBackup;
                    // The backup is cleared after it is used.
                    App.tbBlockManage.shapeTypeIndexBackup = -1;
                }
            }
            else
            {
                // Saves the current index only if none is saved yet, so the first tool is kept.
                if (App.tbBlockManage.shapeTypeIndexBackup == -1)
                {
                    App.tbBlockManage.shapeTypeIndexBackup = productionBar.ShapeListBox01.SelectedIndex;
                }
                // Index 1 is selected in place of the current tool.
                productionBar.ShapeListBox01.SelectedIndex = 1;
            }
        }

        /// <summary>
        /// 左回転
        /// </summary>
        /// <param name="sender">イベント発生元</param>
        /// <param name="e">イベント引数</param>
        private void LeftRotation_Click(object sender, RoutedEventArgs e)
        {   
            // Selects guide index 2 before the image is changed, as the other three image menu
            // items also do.
            if (productionBar.GuideGridListBox.SelectedIndex != 2)
            {
                productionBar.GuideGridListBox.SelectedIndex = 2;
            }
           
            // Steps 90° to the left: None → 270 → 180 → 90 → None. After two right rotations
            // rotate is 180, and one left rotation makes it 90.
            switch (rotate)
            {
                // 270 becomes 180.
                case System.Drawing.RotateFlipType.Rotate270FlipNone:
                    // Sets 180.
                    rotate = System.Drawing.RotateFlipType.Rotate180FlipNone;
                    break;
                // 180 becomes 90.
                case System.Drawing.RotateFlipType.Rotate180FlipNone:
                    // Sets 90.
                    rotate = System.Drawing.RotateFlipType.Rotate90FlipNone;
                    break;
                // 90 becomes None.
                case System.Drawing.RotateFlipType.Rotate90FlipNone:
                    // Sets None.
                    rotate = System.Drawing.RotateFlipType.RotateNoneFlipNone;
                    break;
                // None wraps around to 270.
                case System.Drawing.RotateFlipType.RotateNoneFlipNone:
                    // Sets 270.
                    rotate = System.Drawing.RotateFlipType.Rotate270FlipNone;
                    break;
            }
            // The total orientation, not the single step, is passed for SS.bmp in the block data
            // folder. The screen is then captured again.
            App.tbBlockManage.tbImage.ImageRotation(rotate, App.tbBlockManage.blockDataStorePath + "SS.bmp");

            //描画レイヤーを含むキャプチャ画像作成・登録
            App.tbBlockManage.ScreenCapture(5, System.Windows.Media.Colors.White, false, false);
            


        }

        /// <summary>
        /// 右回転
        /// </summary>
        /// <param name="sender">イベント発生元</param>
        /// <param name="e">イベント引数</param>
        private void RightRotation_Click(object sender, RoutedEventArgs e)
        {

            // Selects guide index 2 before the image is changed.
            if (productionBar.GuideGridListBox.SelectedIndex != 2)
            {
                productionBar.GuideGridListBox.SelectedIndex = 2;
            }

            // Steps 90° to the right: None → 90 → 180 → 270 → None.
            switch (rotate)
            {
                // None becomes 90.
                case System.Drawing.RotateFlipType.RotateNoneFlipNone:
                    // Sets 90.
                    rotate = System.Drawing.RotateFlipType.Rotate90FlipNone;
                    break;
                // 90 becomes 180.
                case System.Drawing.RotateFlipType.Rotate90FlipNone:
                    // Sets 180.
                    rotate = System.Drawing.RotateFlipType.Rotate180FlipNone;
                    break;
                // 180 becomes 270.
                case System.Drawing.RotateFlipType.Rotate180FlipNone:
                    // Sets 270.
                    rotate = System.Drawing.RotateFlipType.Rotate270FlipNone;
                    break;
                // 270 wraps around to None.
                case System.Drawing.RotateFlipType.Rotate270FlipNone:
                    // Sets None.
                    rotate = System.Drawing.RotateFlipType.RotateNoneFlipNone;
                    break;
            }
            // Passes the total orientation for SS.bmp. The screen capture then follows.
            App.tbBlockManage.tbImage.ImageRotation(rotate, App.tbBlockManage.blockDataStorePath + "SS.bmp");

            //描画レイヤーを含むキャプチャ画像作成・登録
            App.tbBlockManage.ScreenCapture(5, System.Windows.Media.Colors.White, false, false);

        }

        /// <summary>
        /// スクリーンに合わせて表示を拡大縮小
        /// </summary>
        /// <param name="sender">イベント発生元</param>
        /// <param name="e">イベント引数</param>
        private void DisplayResize_Click(object sender, RoutedEventArgs e)
        {

            // Selects guide index 2 before the image is changed.
            if (productionBar.GuideGridListBox.SelectedIndex != 2)
            {
                productionBar.GuideGridListBox.SelectedIndex = 2;
            }


            // The target size is the stored original screen size, not the window size.
            int pixelheight = App.tbBlockManage.screenOriginalHeight;
            // Width comes from the same stored original screen size.
            int pixelwidth = App.tbBlockManage.screenOriginalWidth;

            // The current orientation is passed with the size, so a rotated image keeps its
            // rotation when it is resized.
            App.tbBlockManage.tbImage.ImageResize(App.tbBlockManage.blockDataStorePath + "SS.bmp", pixelwidth, pixelheight, rotate);

            //描画レイヤーを含むキャプチャ画像作成・登録
            App.tbBlockManage.ScreenCapture(5, System.Windows.Media.Colors.White, false, false);

        }

        /// <summary>
        /// もどす
        /// </summary>
        /// <param name="sender">イベント発生元</param>
        /// <param name="e">イベント引数</param>
        private void ReturnOriginal_Click(object sender, RoutedEventArgs e)
        {
            // Selects guide index 2 before the image is changed.
            if (productionBar.GuideGridListBox.SelectedIndex != 2)
            {
                productionBar.GuideGridListBox.SelectedIndex = 2;
            }

            // rotate is cleared first, so later rotations count from the unrotated image again.
            rotate = System.Drawing.RotateFlipType.RotateNoneFlipNone;
            // ImageReset works on the same SS.bmp file that the rotate and resize items edit.
            App.tbBlockManage.tbImage.ImageReset(App.tbBlockManage.blockDataStorePath + "SS.bmp");


            //描画レイヤーを含むキャプチャ画像作成・登録
            App.tbBlockManage.ScreenCapture(5, System.Windows.Media.Colors.White, false, false);
        }

        /// <summary>
        /// Holds an NAudio audio device together with a text description.
        /// </summary>
        public class WasapiDeviceComboItem
        {

            /// <summary>
            /// The NAudio CoreAudioApi device this item stands for.
            /// </summary>
            public NAudio.CoreAudioApi.MMDevice Device { get; set; }
            /// <summary>
            /// The text stored with the device.
            /// </summary>
            public String Description { get; set; }
        }
    }
}
