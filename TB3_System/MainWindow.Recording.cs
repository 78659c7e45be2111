/*
 * Handles capture, import, clearing, recording, preview, stop, pause, resume and block moves for
 * the main window, all acting on the shared App.tbBlockManage state and on the working files
 * SS.BMP, DD.PMD and VD.WAV in blockDataStorePath. CaptureProcessing loads a background by screen
 * capture, image file, content file or block selection, then rebinds the draw layers and re-enters
 * standby. RecordProcessing prepares recording and starts timeVisibleTimer, whose tick runs any
 * countdown and then starts the actual recording. StopProcessing ends recording or preview, joins
 * audio takes, saves, and in presentation mode may clear the screen. BlockMoveProcessing steps
 * through the content blocks in tbDecode.sequenceDataList, four entries per block, stopping and
 * resuming any recording around the move.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace TB3_System {
    /// <summary>
    /// MainWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class MainWindow {

        /// <summary>
        /// 画面キャプチャ処理
        /// </summary>
        /// <param name="senderName">ボタン名</param>
        /// <param name="mouseKeep">マウスポジションkeep on/off</param>
        /// <returns> false : 失敗 true : 正常終了</returns>
        bool CaptureProcessing(string senderName, bool mouseKeep = false) {

            // Keeps the cursor override in effect before the capture so every failure path can put
            // it back; the block-import branch reads it again after its dialog.
            Cursor tmpCursor;
            //ショートカットキー入力を中止する
            KeyCaptureStop();

            //キャプチャ前にウィンドウを隠す
            if(senderName.Equals("Button100")) {
                // Only the plain capture button hides the production bar's window area beforehand;
                // its failure path and the shared tail show it again.
                productionBar.WindowAreaHidden(true);
            }

            //キャプチャーモードをオフにする
            App.tbBlockManage.captureMode = 0;

            //グラフィックバッファ初期化
            App.tbBlockManage.RecBufferInitialize();

            //数回スリープをして、ウィンドウの再表示を待つ
            for(int i = 0; i < 10; i++) {
                // Ten 20 ms sleeps, with DoEvents pumping the message queue after each, give the
                // hide and the layout changes about 200 ms to reach the screen before anything is
                // grabbed.
                System.Threading.Thread.Sleep(20);
                System.Windows.Forms.Application.DoEvents();
            }

            //スクリーンキャプチャは、このアプリとマウスカーソルを除外等する
            tmpCursor = Mouse.OverrideCursor;
            // Cursors.None keeps the pointer out of the capture; the shared tail replaces it with
            // the pen cursor or leaves it as None.
            Mouse.OverrideCursor = Cursors.None;
            // Only the image-import branch makes this menu visible again; the other branches leave
            // it collapsed.
            ImageEditMenu.Visibility = Visibility.Collapsed;

            // Each case restores the saved cursor and restarts key capture before returning false
            // on failure; on success it breaks to the shared tail, which rebinds layers and
            // returns true. A name that matches no case goes straight to that tail.
            switch(senderName) {
            case "Button100": //キャプチャ

                //画像キャプチャ
                if(!App.tbBlockManage.ScreenCapture(1, Colors.White, true, mouseKeep)) {

                    //マウスカーソルを戻す
                    Mouse.OverrideCursor = tmpCursor;

                    //ショートカットキー入力を有効にする
                    KeyCaptureStart();

                    //メインウィンドウを可視状態に戻す
                    productionBar.WindowAreaHidden(false);
                    // This failure path also shows the window area again, since this case is the
                    // one that hid it.
                    return false;
                }
                break;
            // This case and Button104 differ from Button100 only in the mode number and fill
            // colour passed to ScreenCapture, and they pass false for mouseKeep whatever the
            // caller asked.
            case "Button103": //カスタム背景

                //画像キャプチャ
                if(!App.tbBlockManage.ScreenCapture(2, Colors.White, true, false)) {

                    //マウスカーソルを戻す
                    Mouse.OverrideCursor = tmpCursor;

                    //ショートカットキー入力を有効にする
                    KeyCaptureStart();
                    return false;
                }
                break;
            case "Button104": //グリーンバック

                //画像キャプチャ
                if(!App.tbBlockManage.ScreenCapture(3, Color.FromArgb(255, 59, 93, 95), true, false)) {

                    //マウスカーソルを戻す
                    Mouse.OverrideCursor = tmpCursor;

                    //ショートカットキー入力を有効にする
                    KeyCaptureStart();
                    return false;
                }
                break;
            case "Button101": //画像インポート

                // Switch sections share one scope, so result is declared once here and reused by
                // the Button102 and Button102_Block cases without being redeclared.
                bool? result = false;
                string fileName = string.Empty;
                // A pending drop supplies the first path in dragImage instead of a dialog;
                // clearing dragFlg makes the next import open the dialog again.
                if(dragFlg) {
                    result = true;
                    fileName = dragImage[0];
                    dragFlg = false;
                } else {
                    //ファイルダイアログのインスタンスを生成
                    Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog {
                        //初期ディレクトリをPersonalにする
                        InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal),

                        //フィルタの初期インデックス
                        FilterIndex = 1,

                        //デフォルトファイルの種類
                        Filter = string.Format("{0}(JPEG/PNG/BMP)|*.jpg;*.png;*.bmp", tbLocalize.StatusAndControlMessageSearch("C", 12))
                    };

                    //読み込み
                    result = dlg.ShowDialog();
                    // FileName is read even on cancel, but the check below returns before it is
                    // used.
                    fileName = dlg.FileName;
                }

                // ShowDialog returns a nullable bool, so both false and null count as a cancel
                // here.
                if(!(result == true)) {

                    //マウスカーソルを戻す
                    Mouse.OverrideCursor = tmpCursor;

                    //ショートカットキー入力を有効にする
                    KeyCaptureStart();
                    return false;
                }
                //拡張子がBMPなら、そのままTemporaryにコピー
                //JPGorPNGならBMP変換してから、Temporaryｂにコピー
                //JPGorPNGは、BMPに変換する必要がある メモリ上でI/F間の転送が必要
                ProcessWindowVisible(true, false, "", tbLocalize.StatusAndControlMessageSearch("S", 2));
                // A BMP is loaded and copied as SS.BMP as it is; JPEG and PNG are converted to BMP
                // through Save. The copy overwrites an SS.BMP left from an earlier capture.
                if(string.Compare(Path.GetExtension(fileName), ".bmp", true) == 0) {
                    // The extension checks pass true as the ignore-case argument, so ".BMP" and
                    // ".bmp" take the same branch.
                    App.tbBlockManage.tbImage.Load(fileName);
                    File.Copy(fileName, App.tbBlockManage.blockDataStorePath + "SS.BMP", true);
                } else if((string.Compare(Path.GetExtension(fileName), ".jpg", true) == 0 ||
                    string.Compare(Path.GetExtension(fileName), ".jpeg", true) == 0 ||
                    string.Compare(Path.GetExtension(fileName).ToLower(), ".png", true) == 0)) {

                    // Save is given "SS" with no extension; the later copies of SS.BMP in this
                    // file rely on it writing that name. A file whose extension matches neither
                    // branch writes nothing here, and the flow goes on to ScreenCapture with
                    // whatever SS.BMP is already present.
                    if(!App.tbBlockManage.tbImage.Save(fileName, App.tbBlockManage.blockDataStorePath + "SS",
                        TB3_Image.ImageSaveFormat.BMP)) {
                        ProcessWindowVisible(false);
                        Mouse.OverrideCursor = tmpCursor;
                        productionBar.WindowAreaHidden(false);

                        //ショートカットキー入力を有効にする
                        KeyCaptureStart();
                        return false;
                    }
                }
                // The new image starts unrotated, as on a drop.
                rotate = System.Drawing.RotateFlipType.RotateNoneFlipNone;

                //画像データキャプチャ
                if(!App.tbBlockManage.ScreenCapture(5, Colors.White, true, false)) {
                    // Closes the progress window opened before the conversion and shows the window
                    // area again before giving up.
                    ProcessWindowVisible(false);
                    Mouse.OverrideCursor = tmpCursor;
                    productionBar.WindowAreaHidden(false);

                    //ショートカットキー入力を有効にする
                    KeyCaptureStart();
                    return false;
                }

                //画像編集メニューを閉じる
                ImageEditMenu.IsOpen = false;
                ImageEditMenu.Visibility = Visibility.Visible;
                ProcessWindowVisible(false);

                break;
            case "Button102":  //コンテンツインポート デフォルト

                // The folder of the chosen content file is kept here and written to
                // contentsDataStorePath only after every step of the non-presentation import
                // succeeds, so the next content dialog opens there.
                string wdpath = null;

                //TBOファイルダイアログのインスタンスを生成
                Microsoft.Win32.OpenFileDialog openFileDialogTbo = new Microsoft.Win32.OpenFileDialog();
                // productionMode below 3 takes the two-stage import with a user-chosen JPEG
                // background; 3 or above takes the presentation import, which expands into the
                // work folder and loads block 1. The dialog title follows the same split.
                if(App.tbBase.productionMode < 3) {
                    openFileDialogTbo.Title = tbLocalize.StatusAndControlMessageSearch("C", 13);
                } else {
                    openFileDialogTbo.Title = tbLocalize.StatusAndControlMessageSearch("C", 14);
                }

                //インポートデータのディレクトリをベースディレクトリにする
                openFileDialogTbo.InitialDirectory = App.tbBlockManage.contentsDataStorePath;

                //フィルタの初期インデックス
                openFileDialogTbo.FilterIndex = 1;
                // The filter offers the four content extensions under one localized label.
                openFileDialogTbo.Filter = string.Format("{0}(TBO-L/TBO-LN/TBO-M/TBO-MN)|*.TBO-L;*.TBO-LN;*.TBO-M;*.TBO-MN", tbLocalize.StatusAndControlMessageSearch("C", 15));

                //読み込み
                result = openFileDialogTbo.ShowDialog();
                var tboFileName = openFileDialogTbo.FileName;

                // Cancelling here returns before any temporary data is deleted or any content is
                // expanded.
                if(!(result == true)) {
                    ProcessWindowVisible(false);
                    Mouse.OverrideCursor = tmpCursor;
                    //ショートカットキー入力を有効にする
                    KeyCaptureStart();
                    return false;
                }

                //すべてのテンポラリーデータを削除
                App.tbBase.TemporaryDataDelete("");

                //ファイル名を保存　描画処理の際に利用するため
                App.tbBlockManage.importContentsDataName = tboFileName;

                //コンテンツを解凍
                tbDecode = new TB3_Class.TB_Decode();
                if(App.tbBase.productionMode < 3) {
                    // Mode 1 uses message 1 as the progress title and any other mode below 3 uses
                    // message 2; the block-import case makes the same choice.
                    var modeNameIndex = App.tbBase.productionMode == 1 ? 1 : 2;
                    ProcessWindowVisible(true, false,
                        tbLocalize.StatusAndControlMessageSearch("C", modeNameIndex), tbLocalize.StatusAndControlMessageSearch("S", 0));
                    // The first stage passes 1 and no image path; the second stage below passes 2
                    // with the JPEG the user picks in between, so the two calls must run in this
                    // order.
                    if(!tbDecode.TbContentsDataExpand(1,
                        false,
                        App.tbBlockManage.tbDrawing.penDataVersion,
                        App.tbBlockManage.importContentsDataName,
                        null,
                        App.tbBlockManage.workDataStorePath,
                        App.tbBlockManage.blockDataStorePath)) {

                        //メソッドが失敗したら終了
                        ProcessWindowVisible(false);
                        Mouse.OverrideCursor = tmpCursor;
                        //ショートカットキー入力を有効にする
                        KeyCaptureStart();
                        return false;
                    }

                    //BGのダイアログを出すパスを記憶しておく
                    wdpath = Path.GetDirectoryName(tboFileName) + "\\";
                    // The progress window is closed so the JPEG dialog below is not covered by it.
                    ProcessWindowVisible(false);

                    //イメージファイルのインスタンスを生成
                    Microsoft.Win32.OpenFileDialog openFileDialogJpg = new Microsoft.Win32.OpenFileDialog {

                        //初期ディレクトリをベースディレクトリにする
                        InitialDirectory = App.tbBlockManage.workDataStorePath,

                        //フィルタの初期インデックス
                        FilterIndex = 1,

                        //デフォルトファイルの種類
                        Filter = string.Format("{0}(JPEG)|*.jpg", tbLocalize.StatusAndControlMessageSearch("C", 12))
                    };

                    //読み込み
                    result = openFileDialogJpg.ShowDialog();
                    // Cancelling after the first stage deletes the temporary data again, as was
                    // done before that stage ran.
                    if(!(result == true)) {
                        ProcessWindowVisible(false);
                        App.tbBase.TemporaryDataDelete("");
                        Mouse.OverrideCursor = tmpCursor;
                        //ショートカットキー入力を有効にする
                        KeyCaptureStart();
                        return false;
                    }
                    // The progress window is reopened with status message 1 for the second expand
                    // stage.
                    ProcessWindowVisible(true, false,
                        tbLocalize.StatusAndControlMessageSearch("C", modeNameIndex), tbLocalize.StatusAndControlMessageSearch("S", 1));
                    //テンポラリフォルダから、背景とアプリのディレクトリにファイルを戻す
                    if(!tbDecode.TbContentsDataExpand(2,
                        false,
                        App.tbBlockManage.tbDrawing.penDataVersion,
                        App.tbBlockManage.importContentsDataName,
                        openFileDialogJpg.FileName,
                        App.tbBlockManage.workDataStorePath,
                        App.tbBlockManage.blockDataStorePath)) {

                        //メソッドが失敗したら終了
                        ProcessWindowVisible(false);
                        Mouse.OverrideCursor = tmpCursor;
                        //ショートカットキー入力を有効にする
                        KeyCaptureStart();
                        return false;
                    }

                    //拡張子がBMPなら、そのままTemporaryにコピー
                    //JPGorPNGならBMP変換してから、Temporaryｂにコピー
                    //JPGorPNGは、BMPに変換する必要がある メモリ上でI/F間の転送が必要
                    if(!App.tbBlockManage.tbImage.Save(openFileDialogJpg.FileName,
                        App.tbBlockManage.blockDataStorePath + "SS",
                        TB3_Image.ImageSaveFormat.BMP)) {
                        // A failed conversion shows the window area again before returning, as the
                        // image-import branch does.
                        ProcessWindowVisible(false);
                        Mouse.OverrideCursor = tmpCursor;
                        productionBar.WindowAreaHidden(false);

                        //ショートカットキー入力を有効にする
                        KeyCaptureStart();
                        return false;
                    }

                    //画像データキャプチャ
                    if(!App.tbBlockManage.ScreenCapture(5, Colors.White, true, false)) {
                        // If the capture of the new background fails, contentsDataStorePath is
                        // left unchanged.
                        ProcessWindowVisible(false);
                        Mouse.OverrideCursor = tmpCursor;
                        //ショートカットキー入力を有効にする
                        KeyCaptureStart();
                        return false;
                    }

                    //オープン時、背景を開いたフォルダを保存する
                    App.tbBlockManage.contentsDataStorePath = wdpath;
                    ProcessWindowVisible(false);
                } else {
                    //プレゼンテレーションモード
                    ProcessWindowVisible(true, true,
                        tbLocalize.StatusAndControlMessageSearch("C", 3), tbLocalize.StatusAndControlMessageSearch("S", 1));
                    // In presentation mode the expand uses mode 0 and the work folder for both
                    // target paths; block 1 is then assembled into blockDataStorePath from
                    // sequenceDataList entries 1, 2 and 3.
                    if(!tbDecode.TbContentsDataExpand(0,
                        false,
                        App.tbBlockManage.tbDrawing.penDataVersion,
                        App.tbBlockManage.importContentsDataName,
                        null, App.tbBlockManage.workDataStorePath,
                        App.tbBlockManage.workDataStorePath)) {
                        // The second argument true pairs this close with the open call above that
                        // also passed true.
                        ProcessWindowVisible(false, true);
                        Mouse.OverrideCursor = tmpCursor;

                        //ショートカットキー入力を有効にする
                        KeyCaptureStart();
                        return false;
                    }
                    ProcessWindowVisible(false, true);

                    //一枚目のデータを読む

                    // 一枚目の背景を読み込みブロック化
                    ProcessWindowVisible(true, false,
                        tbLocalize.StatusAndControlMessageSearch("C", 3), tbLocalize.StatusAndControlMessageSearch("S", 3));
                    // The old SS.BMP is removed first so the file copied below can only be the one
                    // Save writes now.
                    File.Delete(App.tbBlockManage.blockDataStorePath + "SS.BMP");

                    // Entries are grouped four per block and entry (n-1)*4+1 is block n's
                    // background; for block 1 that is index 1, for block 3 index 9.
                    if(!App.tbBlockManage.tbImage.Save(App.tbBlockManage.workDataStorePath + tbDecode.sequenceDataList[1],
                        App.tbBlockManage.blockDataStorePath + "SS",
                        TB3_Image.ImageSaveFormat.BMP)) {
                        ProcessWindowVisible(false);
                        Mouse.OverrideCursor = tmpCursor;
                        productionBar.WindowAreaHidden(false);

                        //ショートカットキー入力を有効にする
                        KeyCaptureStart();
                        return false;
                    }

                    // The converted BMP is cached in the work folder under the image's base name
                    // with ".BMP" and the source image is then deleted; BlockMoveProcessing checks
                    // for this cached BMP and skips conversion when it exists.
                    File.Copy(App.tbBlockManage.blockDataStorePath + "SS.BMP",
                        App.tbBlockManage.workDataStorePath + Path.GetFileNameWithoutExtension(tbDecode.sequenceDataList[1]) + ".BMP");
                    File.Delete(App.tbBlockManage.workDataStorePath + tbDecode.sequenceDataList[1]);

                    // 画像データをクリア
                    if(!App.tbBlockManage.ScreenCapture(5, Colors.White, true, false)) {
                        // Closes the progress window before giving up if the capture of block 1's
                        // background fails.
                        ProcessWindowVisible(false);

                        //マウスカーソルを戻す
                        Mouse.OverrideCursor = tmpCursor;

                        //ショートカットキー入力を有効にする
                        KeyCaptureStart();
                        return false;
                    }

                    // 一枚目の描画データ読み込みブロック化
                    File.Delete(App.tbBlockManage.blockDataStorePath + "DD.PMD");
                    // This copy has no overwrite flag, which is why DD.PMD is deleted first;
                    // without that delete an existing DD.PMD would make it throw.
                    File.Copy(App.tbBlockManage.workDataStorePath + tbDecode.sequenceDataList[2],
                        App.tbBlockManage.blockDataStorePath + "DD.PMD");

                    // 一枚目の音声ファイルをブロック化
                    File.Delete(App.tbBlockManage.blockDataStorePath + "VD.WAV");
                    // Only the base name of entry 3 is used and ".WAV" is appended, so the WAV of
                    // that name is copied whatever extension the entry lists.
                    File.Copy(App.tbBlockManage.workDataStorePath + Path.GetFileNameWithoutExtension(tbDecode.sequenceDataList[3]) + ".WAV",
                        App.tbBlockManage.blockDataStorePath + "VD.WAV");

                    ProcessWindowVisible(false);

                    //ブロックインデックスの初期化

                    //ブロックデータインデックスを初期化
                    App.tbBlockManage.blockDataIndex = 1;

                    //ブロック数の表示更新
                    productionBar.BlockCounter_Label.Content = string.Format("{0:D2}", App.tbBlockManage.blockDataIndex) + "/" +
                        string.Format("{0:D2}", tbDecode.sequenceDataList.Count / 4);

                    //ブロック移動ボタン活性状態の確認
                    PresenModeBlockMoveButtonEnabledStatusCheck();
                }
                break;

            case "Button102_Block":     // コンテンツインポート ブロック

                // The pointer hidden for the capture is restored so the user can work the modal
                // block dialog; tmpCursor is then read again after the dialog closes.
                Mouse.OverrideCursor = tmpCursor;

                BlocksWindow blockSelectWindow = new BlocksWindow(App.tbBlockManage.blockDataStorePath) {
                    //オーナー
                    Owner = this,
                };
                result = blockSelectWindow.ShowDialog();
                // The dialog's DataContext holds the selection: BlockCollection with the chosen
                // item at BlockIndex.
                ViewModels.BlocksSelect selectedItem = blockSelectWindow.DataContext as ViewModels.BlocksSelect;

                tmpCursor = Mouse.OverrideCursor;

                // A negative BlockIndex counts as no selection even when the dialog itself
                // returned true.
                if(!(result == true) || selectedItem.BlockIndex < 0) {

                    ProcessWindowVisible(false);
                    Mouse.OverrideCursor = tmpCursor;

                    //ショートカットキー入力を有効にする
                    KeyCaptureStart();
                    return false;
                }
                var blockModeNameIndex = App.tbBase.productionMode == 1 ? 1 : 2;

                ProcessWindowVisible(true, false,
                    tbLocalize.StatusAndControlMessageSearch("C", blockModeNameIndex), tbLocalize.StatusAndControlMessageSearch("S", 1));

                // The selected block's BlockData supplies the three source paths: background,
                // drawing data and audio.
                var itemMain = selectedItem.BlockCollection[selectedItem.BlockIndex];
                // Every file step for the selected block is in this try, so any exception prints,
                // closes the progress window, restores the cursor and returns false.
                try {
                    string srcbgpath = itemMain.BlockData.BackgroundPath;
                    string destbgpath = Path.Combine(App.tbBlockManage.blockDataStorePath, "SS");
                    if(!App.tbBlockManage.tbImage.Save(srcbgpath, destbgpath, TB3_Image.ImageSaveFormat.BMP)) {
                        ProcessWindowVisible(false);
                        Mouse.OverrideCursor = tmpCursor;

                        //ショートカットキー入力を有効にする
                        KeyCaptureStart();
                        return false;
                    }

                    // 一枚目の描画データ読み込みブロック化
                    var extDd = Path.GetExtension(itemMain.BlockData.DrawingPath);
                    // The drawing file keeps its own extension, so a source ending in ".PMD"
                    // becomes DD.PMD in blockDataStorePath.
                    var destdrpath = Path.Combine(App.tbBlockManage.blockDataStorePath, "DD" + extDd);
                    File.Copy(itemMain.BlockData.DrawingPath, destdrpath, true);
                    // File.Copy keeps the source's last-write time; this stamps the copy with the
                    // current time instead.
                    File.SetLastWriteTime(destdrpath, DateTime.Now);

                    // 音声ファイルデータ
                    var srcaudP = itemMain.BlockData.AudioPath;
                    var extAd = Path.GetExtension(srcaudP);
                    // MP3 audio is converted to VD.WAV; other audio (.wav/.wave) is copied as
                    // VD.WAV, the name every later step reads.
                    if(extAd.ToLower().Equals(".mp3")) {
                        var destaudP = Path.Combine(App.tbBlockManage.blockDataStorePath, "VD.WAV");
                        // Mp3ToWav writes the converted audio straight to VD.WAV.
                        TB3_Class.TB_Decode.Mp3ToWav(srcaudP, destaudP);
                    } else {
                        var destaudP = Path.Combine(App.tbBlockManage.blockDataStorePath, "VD.WAV");
                        File.Copy(srcaudP, destaudP, true);
                    }
                } catch(Exception e) {
                    // The exception only goes to the console; the user gets just the false return.
                    Console.WriteLine(e);
                    ProcessWindowVisible(false);
                    Mouse.OverrideCursor = tmpCursor;

                    //ショートカットキー入力を有効にする
                    KeyCaptureStart();
                    return false;
                }

                // 画像データをクリア
                if(!App.tbBlockManage.ScreenCapture(5, Colors.White, true, false)) {
                    // Closes the progress window if the capture of the selected block's background
                    // fails.
                    ProcessWindowVisible(false);

                    //マウスカーソルを戻す
                    Mouse.OverrideCursor = tmpCursor;

                    //ショートカットキー入力を有効にする
                    KeyCaptureStart();
                    return false;
                }

                ProcessWindowVisible(false);
                break;
            }
            // On every successful path the three image controls are rebound to the block manager's
            // current layer objects before drawing resumes.
            LineDrawLayer.Source = App.tbBlockManage.LineDrawLayer;
            AuxLineDrawLayer.Source = App.tbBlockManage.InterimDrawLayer;
            CursorDrawLayer.Source = App.tbBlockManage.CursorDrawLayer;
            // Line eraser mode is switched on after each capture; ScreenClearProcessing and
            // PreviewPlayProcessing turn it off and StopProcessing turns it on again.
            App.tbBlockManage.LineEraserMode = true;
            //product bar 線引形状インデックスをOMファイルにセット
            int penShapeIndex = DrawingShapeTable[productionBar.ShapeListBox01.SelectedIndex];
            // Each list box index is mapped through its table to the pen value; the same three
            // lookups recur in ScreenClearProcessing, RecordProcessing and StopProcessing.
            int penSizeIndex = DrawingSizeTable[productionBar.PenSizeListBox.SelectedIndex];
            int penColorIndex = DrawingColorTable[productionBar.PenColorListBox.SelectedIndex];

            //マウスカーソルを線の色に変更する
            if(App.tbBlockManage.productionBarCursorViewVisibleStatus) {
                // With the cursor view on, the pointer becomes a pen cursor built from shape,
                // size, colour and cursorMode; otherwise it stays hidden.
                Mouse.OverrideCursor = App.tbBlockManage.tbDrawing.tbPen.CursorAndPenColorChange(
                    PenCanvas,
                    penShapeIndex,
                    penSizeIndex,
                    penColorIndex,
                    App.tbBlockManage.tbDrawing.cursorMode,
                    App.tbBlockManage.productionBarCursorViewVisibleStatus
                    );
            } else {
                Mouse.OverrideCursor = Cursors.None;
            }
            // The production bar keeps its own copy of the cursor just chosen.
            productionBar.mouseCursor = Mouse.OverrideCursor;

            //メインウィンドウを可視状態に戻す
            if(!this.IsVisible) this.Show();
            // Shows the window area again only for Button100, the case that hid it before
            // capturing.
            if(senderName.Equals("Button100")) {
                productionBar.WindowAreaHidden(false);
            }

            //ショートカットキー入力を有効にする
            KeyCaptureStart();
            // Standby is entered after a capture; RecordProcessing and ScreenClearProcessing leave
            // it and StopProcessing enters it again.
            App.tbBlockManage.StanbyMode(true);
            // The handler is removed before it is added, as in PreviewPlayProcessing, so repeated
            // captures do not add it twice.
            CompositionTarget.Rendering -= new EventHandler(this.CompositionTarget_Rendering);
            CompositionTarget.Rendering += new EventHandler(this.CompositionTarget_Rendering);
            return true;
        }

        /// <summary>
        /// 画面クリア（描画データ、音声データも閉じる）
        /// </summary>
        bool ScreenClearProcessing() {
            //本線モードの場合は、サウンドを停止する
            if(App.tbBlockManage.captureMode > 0) {

                //スキップフラグチェック
                if(!checkDialogSkipFlag) {

                    //メッセージボックス
                    if(tbLocalize.MessageSearch("M", 0) == MessageBoxResult.Cancel) {
                        // Cancel on the confirmation message aborts the clear and returns false,
                        // leaving any recording or playback running.
                        return false;
                    }
                } else {
                    // The skip flag works once: StopProcessing sets it just before it invokes
                    // ScreenClearButton_Click, and clearing it here makes the next clear ask
                    // again.
                    checkDialogSkipFlag = false;
                }

                // Recording or an existing wave player is stopped first, so StopProcessing's save
                // and audio-joining steps run before the data is cleared.
                if(App.tbBlockManage.recordingBusy || App.tbBlockManage.tbSoundPlay.wavePlayer != null) {
                    StopProcessing();
                }
            }

            ReturnfromEraser();
            App.tbBlockManage.guideModeSkip = true;
            // guideModeSkip is raised only while the guide list is set to index 2, the same index
            // StopProcessing resets it to, and is lowered straight after.
            productionBar.GuideGridListBox.SelectedIndex = 2;
            App.tbBlockManage.guideModeSkip = false;
            //product bar 線引形状インデックスをOMファイルにセット
            int penShapeIndex = DrawingShapeTable[productionBar.ShapeListBox01.SelectedIndex];
            int penSizeIndex = DrawingSizeTable[productionBar.PenSizeListBox.SelectedIndex];
            int penColorIndex = DrawingColorTable[productionBar.PenColorListBox.SelectedIndex];

            // The table values are stored as bytes in tbDrawing so the cleared screen starts with
            // the pen currently shown on the production bar.
            App.tbBlockManage.tbDrawing.shapeTypeIndex = (byte)penShapeIndex;
            App.tbBlockManage.tbDrawing.penSizeIndex = (byte)penSizeIndex;
            App.tbBlockManage.tbDrawing.penColorIndex = (byte)penColorIndex;

            // 初期処理
            // 画像データをクリア
            App.tbBlockManage.ScreenClear();

            //線消去モードに戻す
            if(App.tbBlockManage.LineEraserMode) App.tbBlockManage.LineEraserMode = false;

            //スタンバイモードに戻す
            App.tbBlockManage.StanbyMode(false);
            // The window is hidden after the clear; the shared tail of CaptureProcessing shows it
            // again if it is not visible.
            this.Hide();
            //マウスカーソルを線の色に変更する
            if(App.tbBlockManage.productionBarCursorViewVisibleStatus) {
                Mouse.OverrideCursor = App.tbBlockManage.tbDrawing.tbPen.CursorAndPenColorChange(
                    PenCanvas,
                    penShapeIndex,
                    penSizeIndex,
                    penColorIndex,
                    App.tbBlockManage.tbDrawing.cursorMode,
                    App.tbBlockManage.productionBarCursorViewVisibleStatus
                    );
            } else {
                Mouse.OverrideCursor = Cursors.None;
            }
            productionBar.mouseCursor = Mouse.OverrideCursor;
            return true;
        }


        /// <summary>
        /// 録画開始処理
        /// </summary>
        void RecordProcessing(bool isCapture = true) {
            //もし、消しゴムモードだったら、戻す
            ReturnfromEraser();

            //キャプチャボタンが押されていない時はキャプチャする
            if(isCapture) {
                // Guide mode 1 is switched off for the capture and put back afterwards, so the
                // grabbed image is taken with guide mode 0.
                bool setGuideMode = false;
                //キャプチャ時にガイドモードがオンならオフにしておく
                if(App.tbBlockManage.guideMode == 1) {
                    setGuideMode = true;
                    App.tbBlockManage.guideMode = 0;
                }
                // The capture is run as if Button100 were pressed, with mouseKeep true.
                CaptureProcessing(productionBar.Button100.Name, true);

                if(setGuideMode) {
                    App.tbBlockManage.guideMode = 1;
                }
            }
            //スタンバイモードを解除する
            App.tbBlockManage.StanbyMode(false);

            //タイムラインエディットモードならキャプチャーボタン押下後、開始点の画像を描画し、直前の線はパージする
            if(ProductState == ProductTypes.Rerecording) {
                //上描画
                App.tbBlockManage.DrawDataPlay((int)App.tbBlockManage.tbBlockEdit.fixStartPoint, true);

                //カーソルは一旦クリアする
                App.tbBlockManage.CursorLayerClear();

                //線消去モードに設定
                App.tbBlockManage.LineEraserMode = true;
            } else //通常モードか編集モードで終了点の画像が存在しない場合、
              {
                //線消去モードに設定
                App.tbBlockManage.LineEraserMode = true;
            }
            // The production bar cannot be resized while recording; StopProcessing sets it back to
            // CanMinimize.
            productionBar.ResizeMode = System.Windows.ResizeMode.NoResize;

            // DrawLayerModeChange is called here when recording is prepared and again in
            // StopProcessing when it ends.
            App.tbBlockManage.DrawLayerModeChange();
            // 描画モードに設定
            int penShapeIndex = DrawingShapeTable[productionBar.ShapeListBox01.SelectedIndex];
            int penSizeIndex = DrawingSizeTable[productionBar.PenSizeListBox.SelectedIndex];
            int penColorIndex = DrawingColorTable[productionBar.PenColorListBox.SelectedIndex];
            // drawAbort stays true until the timer tick has called Rec(true), so no strokes are
            // taken during the countdown.
            App.tbBlockManage.tbDrawing.drawAbort = true;
            // Rec() only prepares; the tick of timeVisibleTimer calls Rec(true) once the countdown
            // reaches zero, so the two calls must come in this order.
            App.tbBlockManage.Rec();

            // 設定によりカウントダウン
            if(Properties.Settings.Default.CountDownEnable) {
                // With the countdown off, countDownTime is 0 and the first tick of
                // timeVisibleTimer starts recording at once.
                App.tbBlockManage.countDownTime = Properties.Settings.Default.CountDownTimer;
            } else {
                App.tbBlockManage.countDownTime = 0;
            }
            // The canvas and the production bar stay disabled until the tick enables them when
            // recording starts.
            PenCanvas.IsEnabled = false;
            productionBar.IsEnabled = false;

            //録画時やカウントダウン中は、時間指定のキャンバスを上に表示する。
            //表示時間制御タイマーを起動する
            timeVisibleTimer.Start();
        }

        /// <summary>
        /// プレビュー再生処理
        /// </summary>
        void PreviewPlayProcessing() {
            //スタンバイモードを解除する
            App.tbBlockManage.StanbyMode(false);

            //もし、消しゴムモードだったら、戻す
            ReturnfromEraser();

            // 画像データをクリア 描画データはクリアしない
            App.tbBlockManage.tbDrawing.DrawLayerAllClear(false);

            //線消去モードに設定
            if(App.tbBlockManage.LineEraserMode) App.tbBlockManage.LineEraserMode = false;

            // The pen canvas is hidden for preview; StopProcessing makes it visible again.
            PenCanvas.Visibility = Visibility.Hidden;
            productionBar.LevelMeter.Value = 0;
            productionBar.FixStartPoint_Label.Content = "00:00:00";
            productionBar.FixEndPoint_Label.Content = "00:00:00";
            // Both fix points and their labels are reset to zero so the preview starts from the
            // beginning.
            App.tbBlockManage.tbBlockEdit.fixStartPoint = 0;
            App.tbBlockManage.tbBlockEdit.fixEndPoint = 0;
            // BlockImpoert chooses the Play overload with true as its second argument; a failed
            // Play returns before the stopwatch and render handler are set up.
            if(BlockImpoert) {
                if(!App.tbBlockManage.Play(0, true)) {
                    return;
                }
            } else {
                if(!App.tbBlockManage.Play(0)) {
                    return;
                }
            }
            //フレームレート測定用
            frameRateStopWatch = new System.Diagnostics.Stopwatch();
            // A non-null frameRateStopWatch is what StopProcessing uses to decide whether to
            // unhook CompositionTarget_Rendering.
            frameRateStopWatch.Start();

            //過去のイベントをクリアする 二重登録にならないようにする
            CompositionTarget.Rendering -= new EventHandler(this.CompositionTarget_Rendering);
            CompositionTarget.Rendering += new EventHandler(this.CompositionTarget_Rendering);

        }

        /// <summary>
        /// タイマー表示のタイマー
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void timeVisibleTimer_Tick(object sender, EventArgs e) {
            //録画中なら
            if(App.tbBlockManage.recordingBusy) {
                //エディションコード1の場合は、録音時間を表示する
                if(App.tbBase.editionCode == 1 && App.tbBlockManage.remainingRecordingTime >= 0) {
                    // Edition 1 redraws the time text while remainingRecordingTime is zero or
                    // above.
                    App.tbBlockManage.TimeTextDraw(1);
                }
                //プレゼンテレーションの場合は、カウントアッップ
                else if(App.tbBase.editionCode == 3) {
                    // Edition 3 refreshes the recording-time label only in the Recording and
                    // Rerecording states.
                    if(ProductState == ProductTypes.Recording || ProductState == ProductTypes.Rerecording) {
                        productionBar.RecordTime_Label.Content = App.tbBlockManage.GetRecordingTime();
                    }
                }
                //エディションコード2の場合は、停止する
                else if(App.tbBase.editionCode == 2) {
                    // Edition 2 calls the stop handler on any tick that finds recording running,
                    // passing null event arguments.
                    StopButton_Click(sender, null);
                }
            }
            //録画中でなかったら
            else {
                //カウントダウン中なら
                if(App.tbBlockManage.countDownTime > 0) {
                    // While the countdown is above zero, each tick only draws the countdown text.
                    App.tbBlockManage.TimeTextDraw(0);
                }
                //カウントダウン終わったら（或いは、カウントダウンが無い場合
                else {
                    // countDownTime is moved well below zero once the countdown is over or was
                    // never set.
                    App.tbBlockManage.countDownTime = -1000;

                    PenCanvas.IsEnabled = true;
                    // The 500 ms sleep runs on a pool thread and the continuation runs on the UI
                    // context, so the production bar stays disabled for half a second after
                    // recording starts without blocking the UI thread.
                    System.Threading.Tasks.Task.Factory.StartNew(() => {
                        // 0.5秒間を待機（実行スレッドが停止）
                        System.Threading.Thread.Sleep(500);

                    }).ContinueWith((p) => {
                        productionBar.IsEnabled = true;
                        Keyboard.Focus(this);

                    }, System.Threading.Tasks.TaskScheduler.FromCurrentSynchronizationContext());
                    // Layout is updated on the now-enabled canvas before recording begins.
                    PenCanvas.UpdateLayout();

                    // 録音開始
                    App.tbBlockManage.Rec(true);
                    // Drawing is allowed only after Rec(true) has started recording, so no stroke
                    // falls before the recording begins.
                    App.tbBlockManage.tbDrawing.drawAbort = false;

                    //プレゼンテレーションの場合は、録画時間を初期化する
                    if(App.tbBase.editionCode == 3) {
                        // Edition 3 resets recordingTime here, so the count-up shown in the label
                        // starts from zero.
                        App.tbBlockManage.recordingTime = 0;
                    }
                }
            }
        }


        /// <summary>
        /// 停止処理
        /// </summary>
        void StopProcessing() {
            //描画停止
            if(frameRateStopWatch != null) {
                // A stopwatch exists only after PreviewPlayProcessing hooked the render handler,
                // so here the handler is unhooked and the stopwatch dropped.
                CompositionTarget.Rendering -= new EventHandler(this.CompositionTarget_Rendering);
                frameRateStopWatch.Stop();
                frameRateStopWatch = null;
            }

            //録画中なら、表示タイマーを停止する
            if(App.tbBlockManage.recordingBusy) timeVisibleTimer.Stop();
            //録音中状態を一時保存
            bool recStatus = App.tbBlockManage.recordingBusy;
            // recordingBusy is saved before Stop() so the save and clear decisions at the end use
            // the state from before stopping.
            App.tbBlockManage.Stop();

            //消しゴムモードに設定
            App.tbBlockManage.LineEraserMode = true;

            // ガイドグリッド停止
            if(productionBar.GuideGridListBox.SelectedIndex != 2) {
                // guideModeSkip is raised only while the guide list is reset to index 2 and
                // lowered straight after.
                App.tbBlockManage.guideModeSkip = true;
                productionBar.GuideGridListBox.SelectedIndex = 2;
                App.tbBlockManage.guideModeSkip = false;
            }

            // 連結データの作成　※録音モードと録画モードのみ
            if(ProductState == ProductTypes.Recording) {
                // In the Recording state, when VD1.WAV exists the two takes are joined in the
                // order VD1.WAV then VD.WAV into VD2.WAV, which then replaces VD.WAV; VD2.WAV and
                // VD1.WAV are deleted afterwards.
                string WDPath = App.tbBlockManage.blockDataStorePath;
                if(File.Exists(WDPath + "VD1.WAV")) {
                    // A VD2.WAV left over is removed first so the join writes a new file.
                    if(File.Exists(WDPath + "VD2.WAV")) File.Delete(WDPath + "VD2.WAV");
                    App.tbBlockManage.tbBlockEdit.WaveFileConcatenate(WDPath + "VD2.WAV", new List<string> { WDPath + "VD1.WAV", WDPath + "VD.WAV" });

                    File.Copy(WDPath + "VD2.WAV", WDPath + "VD.WAV", true);
                    File.Delete(WDPath + "VD2.WAV");

                    File.Delete(WDPath + "VD1.WAV");
                }
            }

            //全描画入力モード（消しゴムマウスを選択されている場合は上位のメソッドで戻している
            ReturnfromEraser();

            int penShapeIndex = DrawingShapeTable[productionBar.ShapeListBox01.SelectedIndex];
            int penSizeIndex = DrawingSizeTable[productionBar.PenSizeListBox.SelectedIndex];
            int penColorIndex = DrawingColorTable[productionBar.PenColorListBox.SelectedIndex];
            //描画線設定情報　
            App.tbBlockManage.tbDrawing.shapeTypeIndex = (byte)penShapeIndex;

            //本線モードを解除
            App.tbBlockManage.DrawLayerModeChange();
            // Pen size and colour are applied to the canvas again from the production bar after
            // the draw layer mode change.
            App.tbBlockManage.tbDrawing.tbPen.PenSizeChange(this.PenCanvas, penShapeIndex, penSizeIndex);
            App.tbBlockManage.tbDrawing.tbPen.PenColorChange(penColorIndex);

            PenCanvas.Visibility = Visibility.Visible;

            //ブロック移動ボタン活性状態の確認
            if(App.tbBase.productionMode == 3) {
                // In presentation mode the previous and next block buttons are re-checked after
                // each stop.
                PresenModeBlockMoveButtonEnabledStatusCheck();
            }

            productionBar.WindowAreaHidden(false);
            // Restores the production bar's resize mode set to NoResize by RecordProcessing.
            productionBar.ResizeMode = System.Windows.ResizeMode.CanMinimize;
            App.tbBlockManage.StanbyMode(true);

            // Only a stop that ended a recording saves: mode 2 runs the save handler as if
            // Button106 were pressed, and mode 3 saves the current block.
            if(recStatus) {
                if(App.tbBase.productionMode == 2) {
                    SaveButton_Click(productionBar.Button106, null);   //上書き保存　古い録音を上書きする
                } else if(App.tbBase.productionMode == 3) {
                    BlockSaveProcessing(productionBar.Button106.Name);
                }
            }
            //プレゼンテレーションモード　最終ブロック以外の場合は、画面クリアは、しない
            if(((App.tbBase.productionMode == 3) & recStatus) && !App.tbBase.presenModeBlockMoveCheck) {
                // When a presentation recording stops and no block move is under way, the clear
                // runs without its confirmation message; BlockMoveProcessing sets
                // presenModeBlockMoveCheck so that a stop caused by a move keeps the screen.
                checkDialogSkipFlag = true;
                ScreenClearButton_Click(null, null);
            }
        }


        /// <summary>
        /// 一時停止処理
        /// </summary>
        /// <param name="senderName">呼び出し元</param>
        void PauseProcessing(string senderName) {
            // Only Button153 pauses; any other sender name leaves the state unchanged.
            if(senderName.Equals("Button153")) {
                App.tbBlockManage.Pause();
                //再生中なら、再生開始位置に戻す。
                if(App.tbBase.productionMode < 3 && ProductState == ProductTypes.Preview) {
                    //先頭位置に戻す
                    App.tbBlockManage.tbBlockEdit.fixMode = 0;

                }

            }
        }

        /// <summary>
        /// 再開処理
        /// </summary>
        void ResumeProcessing() {
            // Resume is passed straight to the block manager.
            App.tbBlockManage.Resume();
        }

        /// <summary>
        /// プロダクションバーのブロック移動ボタン　ハンドラ
        /// </summary>
        /// <param name="senderName"></param>
        void BlockMoveProcessing(string senderName) {
            // recflg records whether recording was running so it can be resumed on the new block.
            bool recflg;
            //前のブロック移動の場合
            if(senderName.Equals("Button159")) {
                // Button159 moves back and does nothing at block 1.
                if(!(App.tbBlockManage.blockDataIndex > 1)) {
                    return;
                }
            }
            //次のブロック移動の場合
            else {
                // Any other sender name moves forward and does nothing at the last block, Count /
                // 4; for example, 20 entries make 5 blocks.
                if(App.tbBlockManage.blockDataIndex == tbDecode.sequenceDataList.Count / 4) {
                    return;
                }
            }

            //対象のブロックフォルダから背景画像、音声ファイル、描画データを「プレゼン編集フォルダー」にコピーする

            ProcessWindowVisible(true, false,
                tbLocalize.StatusAndControlMessageSearch("C", 3), tbLocalize.StatusAndControlMessageSearch("S", 3));

            recflg = App.tbBlockManage.recordingBusy;
            if(App.tbBlockManage.recordingBusy) {
                // The flag is raised only for this StopProcessing call, so the stop saves the take
                // without clearing the screen.
                App.tbBase.presenModeBlockMoveCheck = true;
                StopProcessing();
                App.tbBase.presenModeBlockMoveCheck = false;
            }
            // The block number changes after the take is saved, so it is saved under its own block.
            App.tbBlockManage.blockDataIndex += senderName.Equals("Button159") ? -1 : 1;
            // The button states are re-checked for the new block number.
            PresenModeBlockMoveButtonEnabledStatusCheck();

            // Only the image layers are cleared; the drawing data is kept.
            App.tbBlockManage.tbDrawing.DrawLayerAllClear(false); // 画像データをクリア 描画データはクリアしない

            // SS.BMP is deleted first, since neither copy below overwrites it.
            File.Delete(App.tbBlockManage.blockDataStorePath + "SS.BMP");  // 背景画像の保存ファイル

            // 対象のブロックの背景画像の保存ファイルが存在するなら、書き込み済みのため、上書き不要
            if(File.Exists(App.tbBlockManage.workDataStorePath + Path.GetFileNameWithoutExtension(tbDecode.sequenceDataList[(App.tbBlockManage.blockDataIndex - 1) * 4 + 1]) + ".BMP")) {
                // A BMP already cached in the work folder for this block is copied as SS.BMP
                // without converting again.
                File.Copy(App.tbBlockManage.workDataStorePath + Path.GetFileNameWithoutExtension(tbDecode.sequenceDataList[(App.tbBlockManage.blockDataIndex - 1) * 4 + 1]) + ".BMP",
                    App.tbBlockManage.blockDataStorePath + "SS.BMP");
            } else {
                // On a first visit the background is converted into SS, cached as a BMP in the
                // work folder, and the source image deleted. For block 2, entry (2-1)*4+1 = 5 is
                // the background, 6 the drawing data and 7 the audio.
                if(!App.tbBlockManage.tbImage.Save(App.tbBlockManage.workDataStorePath + tbDecode.sequenceDataList[(App.tbBlockManage.blockDataIndex - 1) * 4 + 1],
                    App.tbBlockManage.blockDataStorePath + "SS",
                    TB3_Image.ImageSaveFormat.BMP)) {
                    // A failed conversion closes the progress window and shows the window area
                    // again before returning, without resuming recording.
                    ProcessWindowVisible(false);

                    productionBar.WindowAreaHidden(false);

                    //ショートカットキー入力を有効にする
                    KeyCaptureStart();
                    return ;
                }

                File.Copy(App.tbBlockManage.blockDataStorePath + "SS.BMP",
                    App.tbBlockManage.workDataStorePath + Path.GetFileNameWithoutExtension(tbDecode.sequenceDataList[(App.tbBlockManage.blockDataIndex - 1) * 4 + 1]) + ".BMP");
                File.Delete(App.tbBlockManage.workDataStorePath + tbDecode.sequenceDataList[(App.tbBlockManage.blockDataIndex - 1) * 4 + 1]);
            }

            // 画像データをクリア
            App.tbBlockManage.ScreenCapture(5, Colors.White, true, false);

            // 対象のブロックの描画データ保存ファイル
            File.Delete(App.tbBlockManage.blockDataStorePath + "DD.PMD");
            // DD.PMD was deleted just before, since this copy has no overwrite flag.
            File.Copy(App.tbBlockManage.workDataStorePath + tbDecode.sequenceDataList[(App.tbBlockManage.blockDataIndex - 1) * 4 + 2],
                App.tbBlockManage.blockDataStorePath + "DD.PMD");

            // 一枚目の音声ファイルをブロック化
            File.Delete(App.tbBlockManage.blockDataStorePath + "VD.WAV");
            // As with block 1, only the base name of the audio entry is used and ".WAV" is
            // appended.
            File.Copy(App.tbBlockManage.workDataStorePath + Path.GetFileNameWithoutExtension(tbDecode.sequenceDataList[(App.tbBlockManage.blockDataIndex - 1) * 4 + 3]) + ".WAV",
                App.tbBlockManage.blockDataStorePath + "VD.WAV");

            // The progress window opened for the move is closed once all three block files are in
            // place.
            ProcessWindowVisible(false);

            // After the layers are rebound and the block counter updated, a recording that was
            // running before the move is restarted through RecordProcessing(false), which skips
            // the capture.
            LineDrawLayer.Source = App.tbBlockManage.LineDrawLayer;
            AuxLineDrawLayer.Source = App.tbBlockManage.InterimDrawLayer;
            CursorDrawLayer.Source = App.tbBlockManage.CursorDrawLayer;

            // ブロック数の表示更新
            productionBar.BlockCounter_Label.Content = string.Format("{0:D2}", App.tbBlockManage.blockDataIndex) + "/" + string.Format("{0:D2}", tbDecode.sequenceDataList.Count / 4);


            // 録音モードだったら直ぐに録音再開
            if(recflg) RecordProcessing(false);
        }
    }
}
