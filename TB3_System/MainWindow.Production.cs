/*
 * Handles the authoring window's undo, range-edit, save and pointer-input work on shared
 * block-management state. Undo mode starts in UndoProcessing and ends in either
 * UndoDetermineProcessing or UndoCancelProcessing, which both clear IsUndo and turn the line
 * eraser back on. Range edits first confirm and evacuate the block data, then rebuild DD.PMD and
 * VD.WAV from the pre-edit copies DD3.PMD and VD3.WAV by trimming, concatenating and copying; on a
 * failed trim both are restored from those copies so strokes and voice stay aligned. Mouse, stylus
 * and touch handlers all feed the same three InputDevice methods, with deviceId (-1 when free)
 * letting one pen or touch contact own a stroke at a time. Those methods look up the selected
 * tool, size and colour and step the shared dragAndClickCount state, which decides whether a
 * press, move or release starts, extends or ends a shape.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace TB3_System
{
    /// <summary>
    /// システムの各種処理
    /// </summary>
    public partial class MainWindow
    {
        #region Controlパネル操作セット：Undo処理
        /// <summary>
        /// 前へ処理
        /// </summary>
        private void UndoProcessing()
        {
            // Runs before any undo flag is set, so the undo state below starts from the non-eraser
            // tool state.
            ReturnfromEraser();
            if (App.tbBlockManage.tbDrawing.drawDataList == null) System.Console.WriteLine("drawing null !!");

            // The seek slider is usable only when at least one draw entry exists; with an empty
            // list it stays disabled, so no rollback position can be picked.
            if (App.tbBlockManage.tbDrawing.drawDataList.Count > 0)
            {
                productionBar.SeekSlider.IsEnabled = true;
            }
            else
            {
                productionBar.SeekSlider.IsEnabled = false;
            }

            // Both flags stay in these states for the whole undo session; UndoDetermineProcessing
            // and UndoCancelProcessing each set IsUndo back to false and LineEraserMode back to
            // true, so every entry here must end in one of them.
            App.tbBlockManage.tbDrawing.IsUndo = true;
            App.tbBlockManage.LineEraserMode = false;

            // The current drawing is saved to a "tmp" file under workDataStorePath at the current
            // dpi and loaded back; the reload and the DrawLayerAllClear(false) call run only when
            // Save returns true, so a failed save leaves the canvas as it was.
            string path = Path.Combine(App.tbBlockManage.workDataStorePath, "tmp");
            if (App.tbBlockManage.tbDrawing.Save(path, App.tbBlockManage.dpiX, App.tbBlockManage.dpiY))
            {
                App.tbBlockManage.LoadDraw(path);
                App.tbBlockManage.tbDrawing.DrawLayerAllClear(false);
            }
        }
        #endregion

        #region Controlパネル操作セット：UndoWindow 「OK」ボタン
        /// <summary>
        /// OK処理
        /// </summary>
        private void UndoDetermineProcessing()
        {
            // Acts only when the slider sits before Maximum - 1: with Maximum 600, a value of 598
            // truncates, while 599 skips straight to the flag resets below, leaving drawings and
            // voice unchanged.
            if (productionBar.SeekSlider.Value < productionBar.SeekSlider.Maximum - 1)
            {
                // The window and production bar are disabled while the progress window is shown,
                // so no other button or pen input runs during the file work; both are re-enabled
                // after the branch.
                IsEnabled = false;
                productionBar.IsEnabled = false;

                this.ProcessWindowVisible(
                    true,
                    false,
                    "",
                    tbLocalize.StatusAndControlMessageSearch("S", 4));

                // In the Pause_Undo state drawing and voice are both cut at the slider position
                // and recording resumes from there; in any other state only the draw data is cut.
                if (ProductState == ProductTypes.Pause_Undo)
                {
                    /*再収録処理*/
                    App.tbBlockManage.DrawUpdateTimerStop();
                    // blockDataStorePath is joined to file names by plain string concatenation, so
                    // it must already end with a directory separator.
                    string path = App.tbBlockManage.blockDataStorePath;

                    // fixStartPoint becomes the cut position used by the erase and WAV trims
                    // below; fixEndPoint is zeroed so a later range edit treats the end as unset.
                    App.tbBlockManage.tbBlockEdit.fixStartPoint = productionBar.SeekSlider.Value;
                    App.tbBlockManage.tbBlockEdit.fixEndPoint = 0;

                    // The draw erase takes the cut time truncated to long, so a slider value of
                    // 12.7 passes 12.
                    App.tbBlockManage.tbDrawing.EraseDrawDataRange((long)App.tbBlockManage.tbBlockEdit.fixStartPoint, 0);
                    App.tbBlockManage.CursorLayerClear();

                    // Recording is stopped before the WAV files are read and rewritten below.
                    App.tbBlockManage.tbSoundRec.Stop();

                    // When VD1.WAV exists, VD1 and VD are joined into VD2, VD2 is trimmed at the
                    // cut into VD3, VD3 replaces VD1 and both temporaries are deleted; otherwise
                    // VD is trimmed straight into VD1. Either way VD1 ends up holding the voice up
                    // to the cut.
                    if (File.Exists(path + "VD1.WAV"))
                    {
                        IEnumerable<string> inFilePath = new List<string> { path + "VD1.WAV", path + "VD.WAV" };
                        App.tbBlockManage.tbBlockEdit.WaveFileConcatenate(path + "VD2.WAV", inFilePath);
                        App.tbBlockManage.tbBlockEdit.WavFileTrim(path + "VD2.WAV", path + "VD3.WAV", App.tbBlockManage.tbBlockEdit.fixStartPoint, true);

                        File.Copy(path + "VD3.WAV", path + "VD1.WAV", true);
                        File.Delete(path + "VD3.WAV");
                        File.Delete(path + "VD2.WAV");
                    }
                    else
                    {
                        // The true flag is the same one the range-edit draw trims use to keep the
                        // part before the point.
                        App.tbBlockManage.tbBlockEdit.WavFileTrim(path + "VD.WAV", path + "VD1.WAV", App.tbBlockManage.tbBlockEdit.fixStartPoint, true);
                    }

                    // The int cast truncates, so a slider value of 12.7 resumes the recording
                    // clock at 12.
                    App.tbBlockManage.recordingTime = (int)(productionBar.SeekSlider.Value);
                    App.tbBlockManage.tbSoundRec.Rec(true);
                }
                else
                {
                    /*再授業処理*/
                    App.tbBlockManage.DrawUpdateTimerStop();
                    // Same draw cut as the re-record branch, with the same truncation to long, but
                    // the voice files and recording are left alone.
                    App.tbBlockManage.tbDrawing.EraseDrawDataRange((long)(productionBar.SeekSlider.Value), 0);
                    App.tbBlockManage.CursorLayerClear();
                }
                // Reached only when a cut was made; the progress window is hidden and input
                // re-enabled in the reverse of the order used on entry.
                this.ProcessWindowVisible(false);
                IsEnabled = true;
                productionBar.IsEnabled = true;
            }
            // These resets run whether or not a cut was made, closing the undo session started by
            // UndoProcessing.
            App.tbBlockManage.tbDrawing.IsUndo = false;
            App.tbBlockManage.LineEraserMode = true;
            // Only productionMode 3 refreshes the block move buttons after an undo.
            if (App.tbBase.productionMode == 3)
            {
                PresenModeBlockMoveButtonEnabledStatusCheck();
            }
        }
        #endregion

        #region Controlパネル操作セット：UndoWindow 「Cancel」ボタン
        /// <summary>
        /// Cancel処理
        /// </summary>
        private void UndoCancelProcessing()
        {
            // Cancel refreshes the block move buttons first in productionMode 3, before the view
            // is restored.
            if (App.tbBase.productionMode == 3)
                PresenModeBlockMoveButtonEnabledStatusCheck();

            // Both branches stop the draw timer, replay draw data up to seekSlider.Maximum cast to
            // int and clear the cursor layer, so the view returns to the full length regardless of
            // ProductState.
            if (ProductState == ProductTypes.Pause_Undo)
            {
                App.tbBlockManage.DrawUpdateTimerStop();
                App.tbBlockManage.DrawDataPlay((int)App.tbBlockManage.seekSlider.Maximum, false);
                App.tbBlockManage.CursorLayerClear();
            }
            else
            {
                App.tbBlockManage.DrawUpdateTimerStop();
                App.tbBlockManage.DrawDataPlay((int)App.tbBlockManage.seekSlider.Maximum, false);
                App.tbBlockManage.CursorLayerClear();
            }

            // Closes the undo session the same way UndoDetermineProcessing does.
            App.tbBlockManage.tbDrawing.IsUndo = false;
            App.tbBlockManage.LineEraserMode = true;
        }
        #endregion

        #region Check blockMoveButton IsEnabled
        /// <summary>
        /// ブロック移動ボタン状態チェック
        /// </summary>
        private void PresenModeBlockMoveButtonEnabledStatusCheck()
        {

            // Block index 1 is treated as the first block: Button159 is disabled with the image at
            // index 9; any other index enables it with the image at index 11.
            if (App.tbBlockManage.blockDataIndex == 1)
            {
                productionBar.Button159.IsEnabled = false;
                productionBar.Button159_Image.Source = controlButton[9];
            }
            else
            {
                productionBar.Button159.IsEnabled = true;
                productionBar.Button159_Image.Source = controlButton[11];
            }


            // The last index is the entry count divided by four with integer division, e.g. 22
            // entries give 5, so block 5 disables Button160 with the image at index 10; other
            // indices enable it with the image at index 12.
            if (App.tbBlockManage.blockDataIndex == tbDecode.sequenceDataList.Count / 4)
            {
                productionBar.Button160.IsEnabled = false;
                productionBar.Button160_Image.Source = controlButton[10];
            }
            else
            {
                productionBar.Button160.IsEnabled = true;
                productionBar.Button160_Image.Source = controlButton[12];
            }

        }
        #endregion

        #region Edit Mode
        #region [時間指定]ボタン
        /// <summary>
        /// [範囲指定]ボタン処理
        /// </summary>
        /// <param name="senderName">senderの名前</param>
        private void FixRangeProcessing(string senderName)
        {
            // Button154 sets the range start and Button155 the range end from the slider; any
            // other sender name changes nothing.
            if (senderName.Equals("Button154"))
            {
                double tmpTime = productionBar.SeekSlider.Value;
                // A start at or past the slider Maximum is pulled back by 10, e.g. Maximum 300 and
                // value 300 give 290, so the start never lands on the very end; the end point gets
                // no such adjustment.
                if (tmpTime >= productionBar.SeekSlider.Maximum)
                    tmpTime = tmpTime - 10;
                App.tbBlockManage.tbBlockEdit.fixStartPoint = tmpTime;
                productionBar.FixStartPoint_Label.Content = App.tbBlockManage.GetTimetoSting(App.tbBlockManage.tbBlockEdit.fixStartPoint);
            }
            else if (senderName.Equals("Button155"))
            {
                App.tbBlockManage.tbBlockEdit.fixEndPoint = productionBar.SeekSlider.Value;
                productionBar.FixEndPoint_Label.Content = App.tbBlockManage.GetTimetoSting(App.tbBlockManage.tbBlockEdit.fixEndPoint);
            }
        }
        #endregion

        #region [フレックス編集]ボタン
        /// <summary>
        /// [フレックス編集]ボタン処理
        /// </summary>
        private bool FlexFixProcessing()
        {
            // A value of 0.0 means the point is unset. An unset start takes the slider value,
            // except in fixMode 1 with an end already set, where it stays 0 so the delete runs
            // from the beginning; the label is refreshed either way.
            if (App.tbBlockManage.tbBlockEdit.fixStartPoint == 0.0)
            {
                if (App.tbBlockManage.tbBlockEdit.fixMode != 1 || App.tbBlockManage.tbBlockEdit.fixEndPoint == 0.0)
                    App.tbBlockManage.tbBlockEdit.fixStartPoint = productionBar.SeekSlider.Value;
                productionBar.FixStartPoint_Label.Content = App.tbBlockManage.GetTimetoSting(App.tbBlockManage.tbBlockEdit.fixStartPoint);
            }
            // An unset end defaults to Maximum - 1, e.g. 299 for a Maximum of 300.
            if (App.tbBlockManage.tbBlockEdit.fixEndPoint == 0.0)
            {
                App.tbBlockManage.tbBlockEdit.fixEndPoint = productionBar.SeekSlider.Maximum - 1;
                productionBar.FixEndPoint_Label.Content = App.tbBlockManage.GetTimetoSting(App.tbBlockManage.tbBlockEdit.fixEndPoint);
            }


            // A start after the end shows error message E1 and returns false with no files
            // touched; equal points pass this check.
            if (App.tbBlockManage.tbBlockEdit.fixStartPoint > App.tbBlockManage.tbBlockEdit.fixEndPoint)
            {
                tbLocalize.MessageSearch("E", 1, null, false);
                Keyboard.Focus(this);
                return false;
            }
            else if (App.tbBlockManage.tbBlockEdit.fixMode == 0)
            {
                /*部分再収録処理*/
                System.Console.WriteLine("-Re-recording-");
                // Re-record only evacuates the block data here and returns true; DD.PMD and VD.WAV
                // are rebuilt later by FlexFixCompleteProcessing. Declining the dialog falls
                // through to the final return false.
                if (tbLocalize.MessageSearch("M", 3, null, true) == MessageBoxResult.OK)
                {
                    this.StopProcessing();
                    App.tbBlockManage.BlockDataEvacuate("3");
                    return true;
                }
            }
            else if (App.tbBlockManage.tbBlockEdit.fixMode == 1)
            {
                /*部分削除処理*/
                System.Console.WriteLine("-Delete-");
                // Delete mode does all its file work here: DD3.PMD and VD3.WAV are read as the
                // pre-edit copies, each trimmed into a front part before the start and a back part
                // after the end, which are joined to drop the range between.
                if (tbLocalize.MessageSearch("M", 4, null, true) == MessageBoxResult.OK)
                {
                    IsEnabled = false;
                    productionBar.IsEnabled = false;

                    this.ProcessWindowVisible(
                        true,
                        false,
                        "",
                        tbLocalize.StatusAndControlMessageSearch("S", 4));

                    // Stopping and evacuating must come before the trims, since the trims read the
                    // DD3.PMD and VD3.WAV files afterwards.
                    StopProcessing();
                    App.tbBlockManage.BlockDataEvacuate("3");
                    string path = App.tbBlockManage.blockDataStorePath;

                    bool chk = false;
                    bool Ret = App.tbBlockManage.tbBlockEdit.DrawDataTrim(path + "DD3.PMD", path + "DD1.PMD", App.tbBlockManage.tbBlockEdit.fixStartPoint, true);       //前半に残しておく区間を抽出するので、true指定
                    chk = App.tbBlockManage.tbBlockEdit.DrawDataTrim(path + "DD3.PMD", path + "DD2.PMD", App.tbBlockManage.tbBlockEdit.fixEndPoint, false);      //後半に残しておく区間を抽出するので、false指定
                    if (Ret && chk)
                    {
                        // With both parts present they are concatenated; with one, it is copied;
                        // with neither, DD3.PMD is copied unchanged. Each result is staged in
                        // DDC.PMD before overwriting DD.PMD.
                        if (File.Exists(path + "DD1.PMD") && File.Exists(path + "DD2.PMD"))
                            App.tbBlockManage.tbBlockEdit.DrawDataConcatenate(path + "DDC.PMD", new string[] { path + "DD1.PMD", path + "DD2.PMD" });
                        else if (File.Exists(path + "DD1.PMD"))
                            File.Copy(path + "DD1.PMD", path + "DDC.PMD", true);
                        else if (File.Exists(path + "DD2.PMD"))
                            File.Copy(path + "DD2.PMD", path + "DDC.PMD", true);
                        else
                            File.Copy(path + "DD3.PMD", path + "DDC.PMD", true);

                        // DD.PMD is replaced before the voice is trimmed, so a later voice failure
                        // has to restore it from DD3.PMD, as the else branch below does.
                        File.Copy(path + "DDC.PMD", path + "DD.PMD", true);
                        File.Delete(path + "DDC.PMD");
                        File.Delete(path + "DD2.PMD");
                        File.Delete(path + "DD1.PMD");

                        // The voice is trimmed at the same two points as the draw data, keeping
                        // the two tracks the same length.
                        Ret = App.tbBlockManage.tbBlockEdit.WavFileTrim(path + "VD3.WAV", path + "VD1.WAV", App.tbBlockManage.tbBlockEdit.fixStartPoint, true);
                        chk = App.tbBlockManage.tbBlockEdit.WavFileTrim(path + "VD3.WAV", path + "VD2.WAV", App.tbBlockManage.tbBlockEdit.fixEndPoint, false);
                        if (Ret && chk)
                        {
                            // Same four-way choice as for the draw data, staged in VDC.WAV before
                            // overwriting VD.WAV.
                            if (File.Exists(path + "VD1.WAV") && File.Exists(path + "VD2.WAV"))
                                App.tbBlockManage.tbBlockEdit.WaveFileConcatenate(path + "VDC.WAV", new string[] { path + "VD1.WAV", path + "VD2.WAV" });
                            else if (File.Exists(path + "VD1.WAV"))
                                File.Copy(path + "VD1.WAV", path + "VDC.WAV", true);
                            else if (File.Exists(path + "VD2.WAV"))
                                File.Copy(path + "VD2.WAV", path + "VDC.WAV", true);
                            else
                                File.Copy(path + "VD3.WAV", path + "VDC.WAV", true);

                            File.Copy(path + "VDC.WAV", path + "VD.WAV", true);
                            File.Delete(path + "VDC.WAV");
                            // The pre-edit copies and every temporary are deleted only after both
                            // tracks have been rebuilt.
                            File.Delete(path + "DD3.PMD");
                            File.Delete(path + "VD3.WAV");
                            File.Delete(path + "VD2.WAV");
                            File.Delete(path + "VD1.WAV");

                            this.ProcessWindowVisible(false);

                            IsEnabled = true;
                            productionBar.IsEnabled = true;
                            Keyboard.Focus(this);
                            return true;
                        }
                        else
                        {
                            // When the sound trim fails, DD.PMD and VD.WAV are both restored from
                            // DD3 and VD3, so strokes and voice stay as they were before the edit.
                            File.Copy(path + "DD3.PMD", path + "DD.PMD", true);
                            System.IO.File.Copy(path + "VD3.WAV", path + "VD.WAV", true);
                            File.Delete(path + "DD3.PMD");
                            File.Delete(path + "VD3.WAV");
                            File.Delete(path + "VD2.WAV");
                            File.Delete(path + "VD1.WAV");

                            this.ProcessWindowVisible(false);

                            IsEnabled = true;
                            productionBar.IsEnabled = true;
                            Keyboard.Focus(this);
                            return false;
                        }

                    }
                    else
                    {
                        // A failed draw trim restores both DD.PMD and VD.WAV from the pre-edit
                        // copies and returns false, so the voice is never trimmed alone.
                        File.Copy(path + "DD3.PMD", path + "DD.PMD", true);
                        File.Copy(path + "VD3.WAV", path + "VD.WAV", true);
                        File.Delete(path + "DD3.PMD");
                        File.Delete(path + "DD2.PMD");
                        File.Delete(path + "DD1.PMD");
                        File.Delete(path + "VD3.WAV");

                        this.ProcessWindowVisible(false);

                        IsEnabled = true;
                        productionBar.IsEnabled = true;
                        Keyboard.Focus(this);
                        return false;
                    }
                }
            }
            else if (App.tbBlockManage.tbBlockEdit.fixMode == 2)
            {
                /*挿入収録処理*/
                System.Console.WriteLine("-Insert-");
                if (tbLocalize.MessageSearch("M", 5, null, true) == MessageBoxResult.OK)
                {
                    this.StopProcessing();
                    App.tbBlockManage.BlockDataEvacuate("3");
                    return true;
                }
            }

            // Reached when a confirmation dialog is declined or fixMode is not 0, 1 or 2.
            Keyboard.Focus(this);                                                       //ウインドウにフォーカスを移す
            return false;
        }

        /// <summary>
        /// フレックス編集完了
        /// </summary>
        private void FlexFixCompleteProcessing()
        {
            // Merges the new recording in DD.PMD and VD.WAV with the pre-edit copies. In fixMode 0
            // with start 30 and end 50 the result is old 0–30, new take, old 50–end; in fixMode 2
            // both points are the start, so start 30 gives old 0–30, new take, old 30–end and
            // nothing old is dropped.
            if (tbLocalize.MessageSearch("M", 6, null, true) == MessageBoxResult.OK)
            {
                double fixPointA = 0, fixPointB = 0;
                if (App.tbBlockManage.tbBlockEdit.fixMode == 0)
                {
                    //部分再収録処理
                    System.Console.WriteLine("再収録後");
                    fixPointA = App.tbBlockManage.tbBlockEdit.fixStartPoint;
                    fixPointB = App.tbBlockManage.tbBlockEdit.fixEndPoint;
                }
                else if (App.tbBlockManage.tbBlockEdit.fixMode == 2)
                {
                    //挿入処理
                    System.Console.WriteLine("挿入後");
                    // Using the start for both trims splits the old data at one point, so the new
                    // take is inserted rather than replacing a range.
                    fixPointA = App.tbBlockManage.tbBlockEdit.fixStartPoint;
                    fixPointB = App.tbBlockManage.tbBlockEdit.fixStartPoint;
                }
                else
                {
                    // Any other fixMode, including delete, which already finished in
                    // FlexFixProcessing, only reverts the evacuated block data.
                    App.tbBlockManage.BlockDataReverted("3");
                    Keyboard.Focus(this);                                           //ウインドウにフォーカスを移す
                    return;
                }

                // Input is locked while the progress window shows, matching the delete path.
                IsEnabled = false;
                productionBar.IsEnabled = false;

               
                this.ProcessWindowVisible(
                    true,
                    false,
                    "",
                    tbLocalize.StatusAndControlMessageSearch("S", 4));

                string path = App.tbBlockManage.blockDataStorePath;
                bool chk = false;

                // The same trim pair as the delete path, but here the current DD.PMD is the new
                // take placed between the two parts.
                bool Ret = App.tbBlockManage.tbBlockEdit.DrawDataTrim(path + "DD3.PMD", path + "DD1.PMD", fixPointA, true);       //前半に残しておく区間を抽出するので、true指定
                chk = App.tbBlockManage.tbBlockEdit.DrawDataTrim(path + "DD3.PMD", path + "DD2.PMD", fixPointB, false);     //後半に残しておく区間を抽出するので、false指定
                if (Ret && chk)
                {
                    // The take goes between the parts when both exist, or after or before the
                    // single part present; with neither part no DDC.PMD is made and DD.PMD is left
                    // as the take alone.
                    if (File.Exists(path + "DD1.PMD") && File.Exists(path + "DD2.PMD"))
                        App.tbBlockManage.tbBlockEdit.DrawDataConcatenate(path + "DDC.PMD", new string[] { path + "DD1.PMD", path + "DD.PMD", path + "DD2.PMD" });
                    else if (File.Exists(path + "DD1.PMD"))
                        App.tbBlockManage.tbBlockEdit.DrawDataConcatenate(path + "DDC.PMD", new string[] { path + "DD1.PMD", path + "DD.PMD" });
                    else if (File.Exists(path + "DD2.PMD"))
                        App.tbBlockManage.tbBlockEdit.DrawDataConcatenate(path + "DDC.PMD", new string[] { path + "DD.PMD", path + "DD2.PMD" });

                    // DDC.PMD exists only when one of the concatenations above ran, so the copy is
                    // guarded.
                    if (File.Exists(path + "DDC.PMD"))
                    {
                        File.Copy(path + "DDC.PMD", path + "DD.PMD", true);
                        File.Delete(path + "DDC.PMD");
                    }
                    // The front and back parts are deleted whether or not a merge happened.
                    File.Delete(path + "DD2.PMD");
                    File.Delete(path + "DD1.PMD");

                    // The voice is cut at the same two points, so voice and strokes line up around
                    // the new take.
                    Ret = App.tbBlockManage.tbBlockEdit.WavFileTrim(path + "VD3.WAV", path + "VD1.WAV", fixPointA, true);
                    chk = App.tbBlockManage.tbBlockEdit.WavFileTrim(path + "VD3.WAV", path + "VD2.WAV", fixPointB, false);
                    if (Ret && chk)
                    {
                        if (File.Exists(path + "VD1.WAV") && File.Exists(path + "VD2.WAV"))
                            App.tbBlockManage.tbBlockEdit.WaveFileConcatenate(path + "VDC.WAV", new string[] { path + "VD1.WAV", path + "VD.WAV", path + "VD2.WAV" });
                        else if (File.Exists(path + "VD1.WAV"))
                            App.tbBlockManage.tbBlockEdit.WaveFileConcatenate(path + "VDC.WAV", new string[] { path + "VD1.WAV", path + "VD.WAV" });
                        else if (File.Exists(path + "VD2.WAV"))
                            App.tbBlockManage.tbBlockEdit.WaveFileConcatenate(path + "VDC.WAV", new string[] { path + "VD.WAV", path + "VD2.WAV" });

                        // VDC.WAV is copied over VD.WAV only if a concatenation produced it, as
                        // for the draw data.
                        if (File.Exists(path + "VDC.WAV"))
                        {
                            File.Copy(path + "VDC.WAV", path + "VD.WAV", true);
                            File.Delete(path + "VDC.WAV");
                        }
                        // The pre-edit copies are removed only once both tracks are merged.
                        File.Delete(path + "DD3.PMD");
                        File.Delete(path + "VD3.WAV");
                        File.Delete(path + "VD2.WAV");
                        File.Delete(path + "VD1.WAV");
                    }
                    else
                    {
                        // The draw data goes back with the sound, so the two stay aligned.
                        File.Copy(path + "DD3.PMD", path + "DD.PMD", true);
                        File.Copy(path + "VD3.WAV", path + "VD.WAV", true);
                        File.Delete(path + "DD3.PMD");
                        File.Delete(path + "VD3.WAV");
                        File.Delete(path + "VD2.WAV");
                        File.Delete(path + "VD1.WAV");
                    }

                    this.ProcessWindowVisible(false);

                    IsEnabled = true;
                    productionBar.IsEnabled = true;
                    Keyboard.Focus(this);
                }
                else
                {
                    // A failed draw trim restores both DD.PMD and VD.WAV from the pre-edit copies,
                    // discarding the new take.
                    File.Copy(path + "DD3.PMD", path + "DD.PMD", true);
                    File.Copy(path + "VD3.WAV", path + "VD.WAV", true);
                    File.Delete(path + "DD3.PMD");
                    File.Delete(path + "VD3.WAV");
                    File.Delete(path + "DD2.PMD");
                    File.Delete(path + "DD1.PMD");

                    this.ProcessWindowVisible(false);

                    IsEnabled = true;
                    productionBar.IsEnabled = true;
                    Keyboard.Focus(this);
                }
            }
            else
            {
                // Declining the completion dialog reverts the evacuated block data.
                App.tbBlockManage.BlockDataReverted("3");
            }
        }
        #endregion
        #endregion

        #region Controlパネル操作セット：Save処理
        /// <summary>
        /// 保存処理
        /// </summary>
        private bool BlockSaveProcessing(string senderName)
        {
            // Key capture is paused for the whole save; each return path restarts it first.
            KeyCaptureStop();

            bool ret = false;
            // Button106 saves under the current name, passing true when productionMode is 3 or
            // more; Button107 asks for a name. Any other sender saves nothing and leaves ret
            // false.
            if (senderName.Equals("Button106"))
            {
                ret = App.tbBase.productionMode >= 3 ? App.tbBlockManage.BlockDataSave(true) : App.tbBlockManage.BlockDataSave(false);
            }
            else if (senderName.Equals("Button107"))
            {
                var saveFileDialog = new Microsoft.Win32.SaveFileDialog();
                saveFileDialog.InitialDirectory = App.tbBlockManage.blockDataStorePath;
                saveFileDialog.FilterIndex = 1;
                // The filter label text comes from the localized control message C11, with *.PNG
                // as the pattern.
                saveFileDialog.Filter = string.Format("{0}(PNG)|*.PNG",
                    tbLocalize.StatusAndControlMessageSearch("C", 11));

                // ShowDialog returns a nullable bool, so both false and null count as cancel and
                // return false without saving.
                if (saveFileDialog.ShowDialog() != true)
                {
                    KeyCaptureStart();
                    return false;
                }

                // Only the chosen file name without its extension is passed to BlockDataSave; the
                // folder picked in the dialog is not passed.
                ret = App.tbBlockManage.BlockDataSave(false, Path.GetFileNameWithoutExtension(saveFileDialog.FileName));
                saveFileDialog.FileName = null;
            }
            // After a successful save, and unless presenModeBlockMoveCheck is set, the screen is
            // cleared with checkDialogSkipFlag set before ScreenClearProcessing runs.
            if (ret && !App.tbBase.presenModeBlockMoveCheck)
            {
                checkDialogSkipFlag = true;
                ScreenClearProcessing();
            }

            KeyCaptureStart();
            // Returns true even when BlockDataSave fails; only a cancelled dialog returns false.
            return true;
        }
        #endregion

        #region Operation Mouse
        /// <summary>
        /// PreviewMouseLeftButtonDownイベント処理
        /// </summary>
        /// <param name="sender">PenCanvasインスタンス</param>
        /// <param name="e">MouseButtonEventArgsインスタンス</param>
        private void PenCanvas_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Mouse events that WPF promotes from pen or touch input carry a StylusDevice and are
            // skipped, so each contact is handled once by its own stylus or touch handler.
            if (e.StylusDevice == null)
            {
                Point point = e.GetPosition(PenCanvas);
                InputDeviceLeftButtonDown(point);
                // Capturing the mouse keeps move and release events coming to the canvas while the
                // pointer is outside it.
                PenCanvas.CaptureMouse();
            }
        }

        /// <summary>
        /// MouseMoveイベント処理
        /// </summary>
        /// <param name="sender">PenCanvasインスタンス</param>
        /// <param name="e">MouseButtonEventArgsインスタンス</param>
        private void PenCanvas_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.StylusDevice == null)
            {
                bool penCheck = false;
                // penCheck is true only while the left button is held; plain hovering passes
                // false, which lets a clicked freehand line follow the pointer.
                if (e.LeftButton == MouseButtonState.Pressed)
                {
                    penCheck = true;
                }
                Point point = e.GetPosition(PenCanvas);
                InputDeviceMove(point, penCheck);
            }
        }

        /// <summary>
        /// MouseLeftButtonUpイベント処理
        /// </summary>
        /// <param name="sender">PenCanvasインスタンス</param>
        /// <param name="e">MouseButtonEventArgsインスタンス</param>
        private void PenCanvas_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (e.StylusDevice == null)
            {
                Point point = e.GetPosition(PenCanvas);
                InputDeviceLeftButtonUp(point);
                PenCanvas.ReleaseMouseCapture();
            }
        }

        /// <summary>
        /// MouseRightButtonUpイベント処理
        /// </summary>
        /// <param name="sender">PenCanvasインスタンス</param>
        /// <param name="e">MouseButtonEventArgsインスタンス</param>
        private void PenCanvas_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Once a right release is handled, isProcessing blocks further right releases until
            // the dispatcher reaches ApplicationIdle and clears it.
            if (e.StylusDevice == null && !isProcessing)
            {
                // 処理中はコンテキストメニュー表示しない。IdleでfalseにもどるようDispatch
                isProcessing = true;
                this.Dispatcher.BeginInvoke(
                    (Action)(() => 
                    {
                        isProcessing = false;
                    }),
                    DispatcherPriority.ApplicationIdle);

                Point point = e.GetPosition(PenCanvas);
                InputDeviceRightButtonUp(point);
            }
        }
        #endregion

        #region Operation Stylus
        /// <summary>
        /// StylusDownイベント処理
        /// </summary>
        /// <param name="sender">penCanvasインスタンス</param>
        /// <param name="e">StylusDownEventArgsインスタンス</param>
        private void PenCanvas_StylusDown(object sender, StylusDownEventArgs e)
        {
            // deviceId -1 means no pen or touch contact owns a stroke; touch handlers share it, so
            // a second device is ignored until the first lifts.
            if (e.StylusDevice.TabletDevice.Type == TabletDeviceType.Stylus && deviceId == -1)
            {
                deviceId = e.StylusDevice.Id;
                Point point = e.GetPosition(PenCanvas);
                InputDeviceLeftButtonDown(point);
                PenCanvas.CaptureStylus();
            }
        }

        /// <summary>
        /// StylusMoveイベント処理
        /// </summary>
        /// <param name="sender">penCanvasインスタンス</param>
        /// <param name="e">StylusEventArgsインスタンス</param>
        private void PenCanvas_StylusInAirMove(object sender, StylusEventArgs e)
        {
            // Hover moves are passed only while no contact owns a stroke, always with pressFlag
            // false.
            if (e.StylusDevice.TabletDevice.Type == TabletDeviceType.Stylus && deviceId == -1)
            {
                Point point = e.GetPosition(PenCanvas);
                InputDeviceMove(point, false);
            }
        }

        /// <summary>
        /// StylusMoveイベント処理
        /// </summary>
        /// <param name="sender">penCanvasインスタンス</param>
        /// <param name="e">StylusEventArgsインスタンス</param>
        private void PenCanvas_StylusMove(object sender, StylusEventArgs e)
        {
            // Only the stylus that started the stroke can extend it.
            if (e.StylusDevice.TabletDevice.Type == TabletDeviceType.Stylus && deviceId == e.StylusDevice.Id)
            {
                Point point = e.GetPosition(PenCanvas);
                InputDeviceMove(point, true);
            }
        }

        /// <summary>
        /// StylusUpイべント処理
        /// </summary>
        /// <param name="sender">penCanvasインスタンス</param>
        /// <param name="e">StylusUpイベント</param>
        private void PenCanvas_StylusUp(object sender, StylusEventArgs e)
        {
            if (e.StylusDevice.TabletDevice.Type == TabletDeviceType.Stylus && deviceId == e.StylusDevice.Id)
            {
                Point point = e.GetPosition(PenCanvas);
                InputDeviceLeftButtonUp(point);
                PenCanvas.ReleaseStylusCapture();
                // Freeing deviceId after release lets the next pen or touch contact start a
                // stroke.
                deviceId = -1;
            }
        }
        #endregion

        #region Operation Touch
        /// <summary>
        /// TouchDownイベント
        /// </summary>
        /// <param name="sender">PenCanvasインスタンス</param>
        /// <param name="e">TouchEventArgsインスタンス</param>
        private void PenCanvas_TouchDown(object sender, TouchEventArgs e)
        {
            // A touch starts a stroke only when no pen or touch contact owns one, and the touch is
            // captured to the canvas.
            if (deviceId == -1)
            {
                deviceId = e.TouchDevice.Id;
                TouchPoint touchPoint = e.GetTouchPoint(PenCanvas);
                InputDeviceLeftButtonDown(touchPoint.Position);
                PenCanvas.CaptureTouch(e.TouchDevice);
            }
        }

        /// <summary>
        /// TouchMoveイベント処理
        /// </summary>
        /// <param name="sender">PenCanvasインスタンス</param>
        /// <param name="e">TouchEventArgsインスタンス</param>
        private void PenCanvas_TouchMove(object sender, TouchEventArgs e)
        {
            if (deviceId == e.TouchDevice.Id)
            {
                TouchPoint touchPoint = e.GetTouchPoint(PenCanvas);
                // Freehand tool 6 passes touch moves as not pressed, so InputDeviceMove takes its
                // freehand branch; other tools are passed as drags.
                if (DrawingShapeTable[productionBar.ShapeListBox01.SelectedIndex] == 6)
                {
                    InputDeviceMove(touchPoint.Position, false);
                }
                else
                {
                    InputDeviceMove(touchPoint.Position, true);
                }
            }
        }

        /// <summary>
        /// TouchUpイベント処理
        /// </summary>
        /// <param name="sender">PenCanvasインスタンス</param>
        /// <param name="e">TouchEventArgsインスタンス</param>
        private void PenCanvas_TouchUp(object sender, TouchEventArgs e)
        {
            if (deviceId == e.TouchDevice.Id)
            {
                TouchPoint touchPoint = e.GetTouchPoint(PenCanvas);
                InputDeviceLeftButtonUp(touchPoint.Position);
                PenCanvas.ReleaseTouchCapture(e.TouchDevice);
                deviceId = -1;
            }
        }
        /// <summary>
        /// 操作開始処理
        /// </summary>
        /// <param name="sender">operInfoインスタンス</param>
        /// <param name="e">ManipulationStartedEventArgsインスタンス</param>
        private void PenCanvas_ManipulationStarted(object sender, ManipulationStartedEventArgs e)
        {
            // inputDevice is 2 while a manipulation runs and 0 after it, which InputDeviceMove and
            // InputDeviceLeftButtonUp read to tell touch from mouse or pen freehand.
            App.tbBlockManage.inputDevice = 2;

            // The start time is recorded only when press-and-hold is enabled on the canvas.
            if (Stylus.GetIsPressAndHoldEnabled(PenCanvas))
            {
                stackDateTime = DateTime.Now;
            }
        }

        /// <summary>
        /// 操作終了処理
        /// </summary>
        /// <param name="sender">operInfoインスタンス</param>
        /// <param name="e">ManipulationCompletedEventArgsインスタンス</param>
        private void PenCanvas_ManipulationCompleted(object sender, ManipulationCompletedEventArgs e)
        {
            App.tbBlockManage.inputDevice = 0;
            DateTime now = DateTime.Now;
            // A hold over 1000 ms opens the image edit menu when it is visible, e.g. 1.2 s opens
            // it and 0.8 s does not; StaysOpen false lets it close on an outside click.
            if (Stylus.GetIsPressAndHoldEnabled(PenCanvas) &&
                now.Subtract(stackDateTime).TotalMilliseconds > 1000 &&
                ImageEditMenu.Visibility == Visibility.Visible)
            {
                ImageEditMenu.IsOpen = true;
                ImageEditMenu.StaysOpen = false;
            }
        }
        #endregion

        #region UnifyedInput OperationEvent
        /// <summary>
        /// 入力WIdgetタッチ処理
        /// </summary>
        /// <param name="point">座標</param>
        public void InputDeviceLeftButtonDown(Point point)
        {
            // The three lookups index tables by the list boxes' selected indices, so each list
            // needs a selection within its table's range.
            int productToolType = DrawingShapeTable[productionBar.ShapeListBox01.SelectedIndex];        // productToolType
            int productToolSize = DrawingSizeTable[productionBar.PenSizeListBox.SelectedIndex];         // productToolSize
            int productToolColor = DrawingColorTable[productionBar.PenColorListBox.SelectedIndex];      // productToolColor

            // ｸﾘｯｸ描画
            switch (productToolType)
            {
                // dragAndClickCount is 0 when idle and 1 during a stroke; freehand briefly uses 2
                // when it ends. After the switch every press is passed to DrawDataGetV2 with its
                // second argument true.
                case 0:                             // ﾍﾟﾝ
                    App.tbBlockManage.tbDrawing.dragAndClickCount = 1;
                    break;

                case 8:                             //SplitterEraser
                case 9:                             //RectEraser
                case 10:                            //Ellipse
                    App.tbBlockManage.tbDrawing.dragAndClickCount = 1;
                    // Erasers record their erase position on press and again on every drag.
                    App.tbBlockManage.SetEraseState(point);
                    break;

                case 1:                             // 直線
                case 2:                             // 点線
                case 3:                             // 四角枠線
                case 4:                             // 斜め四角枠線
                case 5:                             // 楕円枠線
                case 7:                             // ﾏｰｶｰ線
                    App.tbBlockManage.tbDrawing.dragAndClickCount = 0;
                    App.tbBlockManage.tbDrawing.Drawing(TB3_Class.TB_Drawing.DrawState.StartPoint, (byte)productToolType, point);
                    break;

                // Freehand starts only from count 0 and leaves the count unchanged. With a mouse,
                // the release raises it to 1, moves without a button extend the line, and a second
                // click's release sets 2 and ends it. With touch, the first move raises it to 1
                // and the lift ends it.
                case 6:                             // ﾌﾘｰﾊﾝﾄﾞ
                    if (App.tbBlockManage.tbDrawing.dragAndClickCount == 0)
                    {
                        App.tbBlockManage.tbDrawing.Drawing(TB3_Class.TB_Drawing.DrawState.StartPoint, (byte)productToolType, point);
                    }
                    break;
            }

            // 描画情報取得
            App.tbBlockManage.tbDrawing.DrawDataGetV2(
                App.tbBlockManage.recordingBusy, true, productToolType, productToolSize,
                productToolColor, point, true, false, App.tbBlockManage.captureMode);
        }
        /// <summary>
        /// 入力Widgetムーブ
        /// </summary>
        /// <param name="point">座標</param>
        /// <param name="pressFlag">true：ドラッグ</param> 
        public void InputDeviceMove(Point point, bool pressFlag)
        {
            // The tool, size and colour are looked up again on each move, so a change in the lists
            // applies mid-stroke.
            int productToolType = DrawingShapeTable[productionBar.ShapeListBox01.SelectedIndex];        // productToolType
            int productToolSize = DrawingSizeTable[productionBar.PenSizeListBox.SelectedIndex];         // productToolSize
            int productToolColor = DrawingColorTable[productionBar.PenColorListBox.SelectedIndex];      // productToolColor

            // ドラッグ描画
            if (pressFlag)
            {
                // Drags set the count to 1 for pen, eraser and shape tools and extend shapes;
                // freehand tool 6 has no case here, so pressed drags draw nothing with it.
                switch (productToolType)
                {
                    case 0:                         //ペン
                        App.tbBlockManage.tbDrawing.dragAndClickCount = 1;
                        break;

                    case 8:                         //SplitterEraser
                    case 9:                         //RectEraser
                    case 10:                        //Ellipse
                        App.tbBlockManage.tbDrawing.dragAndClickCount = 1;
                        App.tbBlockManage.SetEraseState(point);
                        break;

                    // 部分線
                    case 1:                     // 直線
                    case 2:                     // 点線
                    case 3:                     // 四角枠線
                    case 4:                     // 斜め四角枠線
                    case 5:                     // 楕円枠線
                    case 7:                     // マーカー線
                        App.tbBlockManage.tbDrawing.dragAndClickCount = 1;
                        App.tbBlockManage.tbDrawing.Drawing(TB3_Class.TB_Drawing.DrawState.Drag, (byte)productToolType, point);
                        break;
                }
            }
            // ドラッグ中
            else
            {
                // フリーハンドの場合
                if (productToolType == 6)
                {
                    // The touch check lets the first unpressed move start a freehand stroke; for
                    // mouse or pen the stroke is extended only once a click has set the count to
                    // 1.
                    if (App.tbBlockManage.inputDevice == 2 &&
                         App.tbBlockManage.tbDrawing.dragAndClickCount == 0)
                    {
                        App.tbBlockManage.tbDrawing.dragAndClickCount = 1;
                        App.tbBlockManage.tbDrawing.Drawing(TB3_Class.TB_Drawing.DrawState.Drag, (byte)productToolType, point);
                    }
                    else if (App.tbBlockManage.tbDrawing.dragAndClickCount == 1)
                    {
                        // Count 1 means a freehand line is in progress, so each move extends it.
                        App.tbBlockManage.tbDrawing.Drawing(TB3_Class.TB_Drawing.DrawState.Drag, (byte)productToolType, point);
                    }
                }
            }

            // 描画情報取得
            App.tbBlockManage.tbDrawing.DrawDataGetV2(
                App.tbBlockManage.recordingBusy, false, productToolType, productToolSize,
                productToolColor, point, true, false, App.tbBlockManage.captureMode);
        }
        /// <summary>
        /// 入力Widget離す
        /// </summary>
        /// <param name="point">座標</param>
        public void InputDeviceLeftButtonUp(Point point)
        {
            // The release uses the tools selected at release time for both the stop point and
            // DrawDataGetV2.
            int productToolType = DrawingShapeTable[productionBar.ShapeListBox01.SelectedIndex];        // productToolType
            int productToolSize = DrawingSizeTable[productionBar.PenSizeListBox.SelectedIndex];         // productToolSize
            int productToolColor = DrawingColorTable[productionBar.PenColorListBox.SelectedIndex];      // productToolColor

            // クリック描画＆ドラッグ描画
            // （ドラッグ始点とドラッグ最終To位置は完全に線画する必要あり）
            switch (productToolType)
            {

                // 部分線
                case 1:                             // 直線
                case 2:                             // 点線
                case 3:                             // 四角枠線
                case 4:                             // 斜め四角枠線
                case 5:                             // 楕円枠線
                case 7:                             // マーカー線
                    // Shape tools finish at the release point and return to idle.
                    App.tbBlockManage.tbDrawing.Drawing(TB3_Class.TB_Drawing.DrawState.StopPoint,
                                                        (byte)productToolType, point);
                    App.tbBlockManage.tbDrawing.dragAndClickCount = 0;
                    break;

                case 6:                       // ﾌﾘｰﾊﾝﾄﾞ
                    // A first freehand release from mouse or pen (inputDevice below 2) arms
                    // click-to-draw by setting 1; a touch release at count 0 leaves it idle.
                    if (App.tbBlockManage.tbDrawing.dragAndClickCount == 0)
                    {
                        if (App.tbBlockManage.inputDevice < 2) 
                        {
                            App.tbBlockManage.tbDrawing.dragAndClickCount = 1;
                        }
                    }
                    // クリック描画の場合
                    else if (App.tbBlockManage.tbDrawing.dragAndClickCount == 1)
                    {
                        // The second release ends the freehand line; 2 marks that the stop was
                        // just drawn.
                        App.tbBlockManage.tbDrawing.dragAndClickCount = 2;
                        App.tbBlockManage.tbDrawing.Drawing(TB3_Class.TB_Drawing.DrawState.StopPoint,
                                                            (byte)productToolType, point);
                    }
                    break;

                case 8:                       //SplitterEraser
                case 9:                       //EraserRect
                case 10:                      //EraserEllipse
                    App.tbBlockManage.tbDrawing.dragAndClickCount = 0;
                    break;

                default:
                    App.tbBlockManage.tbDrawing.dragAndClickCount = 0;
                    break;
            }
            // Every tool but freehand always leaves the release at count 0, whatever its case did.
            if (productToolType != 6)
            {
                App.tbBlockManage.tbDrawing.dragAndClickCount = 0;
            }

            //描画情報取得
            App.tbBlockManage.tbDrawing.DrawDataGetV2(
                App.tbBlockManage.recordingBusy, true, productToolType, productToolSize,
                productToolColor, point, false, false, App.tbBlockManage.captureMode);
            // A freehand count of 2 returns to 0 only after DrawDataGetV2 has recorded the
            // release, so the next press can start a new line.
            if (productToolType == 6 && App.tbBlockManage.tbDrawing.dragAndClickCount == 2)
            {
                App.tbBlockManage.tbDrawing.dragAndClickCount = 0;

            }
        }
        #endregion
    }

}
