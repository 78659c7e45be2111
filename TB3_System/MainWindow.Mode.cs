/*
 * Rearranges the production bar for six control modes. Each ProductionBar_Mode method records its
 * mode in controlModeStatusFlag, hides the buttons that mode does not use and switches the drawing
 * tools on or off. It then picks a status lamp and separator image, places its buttons with
 * absolute Thickness margins and ends with StatusPanel_ModeChange. Positions depend on two flags
 * in App.tbBlockManage.productionBarViewLayout: columnViewLayout picks a second set of images and,
 * in modes 1, 2 and 4, lower rows, while horizontalViewLayout inside it decides whether buttons
 * stay near x 6 or move to x 132. A method only changes the controls it names, so every other
 * control keeps the visibility an earlier mode call gave it.
 */
using System.Windows;

namespace TB3_System
{
    /// <summary>
    /// メインウィンドウ
    /// </summary>
    public partial class MainWindow : Window
    {
        #region メソッド
        /// <summary>
        /// Switches the bar to play-select mode. Drawing tools and the guide grid are shown, and
        /// the erase, symbol, optional caption and import buttons are stacked, with the back,
        /// option and save buttons anchored to the bottom.
        /// </summary>
        private void ProductionBar_Mode0001()
        {
            //ボタン配置変更
            productionBar.Button100.Visibility      = Visibility.Hidden;//書き込み再生
            productionBar.Button101.Visibility      = Visibility.Hidden;//ブロック登録
            productionBar.Button102.Visibility      = Visibility.Hidden;//ブロック再生位置
            productionBar.Button103.Visibility      = Visibility.Hidden;//ブロック割当
            productionBar.Button104.Visibility      = Visibility.Hidden;//ブロック編集
            productionBar.Button200.Visibility      = Visibility.Hidden;//タイムライン
            productionBar.Button157.Visibility      = Visibility.Hidden;//シーケンサ変更
            productionBar.Button158.Visibility      = Visibility.Hidden;//シーケンサ変更2
            productionBar.Button154.Visibility      = Visibility.Hidden;//グループ登録
            productionBar.Button155.Visibility      = Visibility.Hidden;//グループ解除
            productionBar.Button152.Visibility      = Visibility.Hidden;//ブロック絵差し替え
            productionBar.Button153.Visibility      = Visibility.Hidden;//ブロック割当

            controlModeStatusFlag = ControlMode.PlaySelectMode;

            int marginTop;
            int marginLeft = 6;
            int marginLeftS = marginLeft + 1;
            // Bottom anchoring: 573 is the separator row at the reference height of 768. A bar 900
            // high gives 573 + (900 - 768) = 705, and a bar shorter than 768 moves it up by the
            // difference. The cast truncates any fractional ActualHeight.
            marginTop = 573 + ((int)productionBar.ActualHeight - 768);

            // Modes 1, 2 and 4 pass true here; modes 3, 5 and 6 pass false.
            DrawingToolVisible(true);

            productionBar.GuideGrid0001Item.Visibility = Visibility.Visible;

            if (!App.tbBlockManage.productionBarViewLayout.columnViewLayout)
            {
                //状態
                productionBar.StatusLamp.Source = this.statusLamp01[1];

                // marginLeftS starts at 7 and becomes 8 in the horizontal layout. It is used only
                // for Button108.
                if (App.tbBlockManage.productionBarViewLayout.horizontalViewLayout)
                {
                    marginLeftS++;
                }
                productionBar.Button108.Margin = new Thickness(marginLeftS, 156, 0, 0);
                // Button108 is only ever made visible here, when the eraser selection index is 0
                // or more. At -1 or below it keeps whatever visibility it already had.
                if(this.eraserSelectComboBoxIndexProperty > -1)
                {
                    productionBar.Button108.Visibility = Visibility.Visible;
                }

                // The row layout uses partsImage[14] for both separators, and the column layout
                // uses partsImage[15].
                productionBar.Separator1.Source = this.partsImage[14];
                productionBar.Separator1.Margin = new Thickness(6, 334, 0, 0);
                productionBar.Separator1.Visibility = Visibility.Visible;

                // Buttons stack in 40-pixel steps from 356: 150, 105, then the optional 156 at 436
                // and 151 at 476. A missing optional button leaves its row empty instead of
                // pulling later ones up.
                productionBar.Button150.Margin = new Thickness(marginLeft, 356, 0, 0);//全面消去
                productionBar.Button150.Visibility = Visibility.Visible;

                productionBar.Button105.Margin = new Thickness(marginLeft, 396, 0, 0);//記号屋さん
                productionBar.Button105.Visibility = Visibility.Visible;

                // Function flag 7 must be exactly 1 for the caption editor button to be placed and
                // shown. Otherwise it keeps its previous visibility.
                if (App.tbBase.productionModeFunctionFlagList[7] == 1)
                {
                    productionBar.Button156.Margin = new Thickness(marginLeft, 436, 0, 0);//キャプションエディタ
                    productionBar.Button156.Visibility = Visibility.Visible;
                }

                // The import button needs both function flag 2 equal to 1 and BlockImpoert true.
                if (App.tbBase.productionModeFunctionFlagList[2] == 1 && this.BlockImpoert)
                {
                    productionBar.Button151.Margin = new Thickness(marginLeft, 476, 0, 0);//ブロックインポート
                    productionBar.Button151.Visibility = Visibility.Visible;
                }
                else if (productionBar.Button151.IsVisible)
                {
                    productionBar.Button151.Visibility = Visibility.Hidden;
                }

                productionBar.Separator2.Source = this.partsImage[14];
                // Separator2 gets its image and position here, but its Visibility is left
                // unchanged.
                productionBar.Separator2.Margin = new Thickness(marginLeft, marginTop, 0, 0);
            }
            else
            {
                //状態
                productionBar.StatusLamp.Source = this.statusLamp04[1];

                int marginLeftAlt;
                // In the vertical column layout the main buttons move to x 132 and Button108 goes
                // to x 12. In the horizontal column layout marginLeft stays 6 and Button108 goes
                // to x 7.
                if (!App.tbBlockManage.productionBarViewLayout.horizontalViewLayout)
                {
                    marginLeft = 132;
                    marginLeftAlt = 12;
                }
                else
                {
                    marginLeftAlt = marginLeft + 1;
                }
                // In the column layout the upper rows sit lower than in the row layout: Button108
                // at 195 instead of 156, Separator1 at 374 instead of 334, and the stack starts at
                // 396 instead of 356.
                productionBar.Button108.Margin = new Thickness(marginLeftAlt, 195, 0, 0);
                if(this.eraserSelectComboBoxIndexProperty > -1)
                {
                    productionBar.Button108.Visibility = Visibility.Visible;
                }

                productionBar.Separator1.Source = this.partsImage[15];
                productionBar.Separator1.Margin = new Thickness(10, 374, 0, 0);
                productionBar.Separator1.Visibility = Visibility.Visible;

                productionBar.Button150.Margin = new Thickness(marginLeft, 396, 0, 0);//全面消去
                productionBar.Button150.Visibility = Visibility.Visible;

                productionBar.Button105.Margin = new Thickness(marginLeft, 436, 0, 0);//記号屋さん
                productionBar.Button105.Visibility = Visibility.Visible;

                if (App.tbBase.productionModeFunctionFlagList[7] == 1)
                {
                    productionBar.Button156.Margin = new Thickness(marginLeft, 476, 0, 0);//キャプションエディタ
                    productionBar.Button156.Visibility = Visibility.Visible;
                }

                if (App.tbBase.productionModeFunctionFlagList[2] == 1 && this.BlockImpoert)
                {
                    productionBar.Button151.Margin = new Thickness(marginLeft, 516, 0, 0);//ブロックインポート
                    productionBar.Button151.Visibility = Visibility.Visible;
                }
                else if (productionBar.Button151.IsVisible)
                {
                    productionBar.Button151.Visibility = Visibility.Hidden;
                }

                productionBar.Separator2.Source = this.partsImage[15];
                // In the column layout Separator2 always sits at x 10, whatever marginLeft became
                // above.
                productionBar.Separator2.Margin = new Thickness(10, marginTop, 0, 0);
            }

            // The three bottom buttons follow the same bottom anchoring, spaced 40 apart. At a
            // height of 768 they sit at 596, 636 and 676. They use marginLeft, so in the vertical
            // column layout they also move to x 132.
            marginTop = 596 + ((int)productionBar.ActualHeight - 768);
            productionBar.Button201.Margin = new Thickness(marginLeft, marginTop, 0, 0);//もどる
            productionBar.Button201.Visibility = Visibility.Visible;

            marginTop = 636 + ((int)productionBar.ActualHeight - 768);
            productionBar.Button202.Margin = new Thickness(marginLeft, marginTop, 0, 0);//オプション
            productionBar.Button202.Visibility = Visibility.Visible;

            marginTop = 676 + ((int)productionBar.ActualHeight - 768);
            productionBar.Button203.Margin = new Thickness(marginLeft, marginTop, 0, 0);//保存
            productionBar.Button203.Visibility = Visibility.Visible;

            //ステータスパネル表示変更
            this.StatusPanel_ModeChange(0);
        }

        /// <summary>
        /// Switches the bar to record mode. Editing and navigation buttons are hidden, the two
        /// sound block buttons are shown, and, for a new recording in production mode 3, the
        /// play/stop and record buttons appear with the time and level meter backgrounds placed.
        /// </summary>
        private void ProductionBar_Mode0002()
        {
            //ボタン配置変更
            productionBar.Button100.Visibility = Visibility.Hidden;//書き込み
            productionBar.Button101.Visibility = Visibility.Hidden;//ブロック登録
            productionBar.Button102.Visibility = Visibility.Hidden;//ブロック再生位置
            productionBar.Button103.Visibility = Visibility.Hidden;//ブロック割当
            productionBar.Button104.Visibility = Visibility.Hidden;//ブロック編集
            productionBar.Button200.Visibility = Visibility.Hidden;//タイムライン
            productionBar.Button150.Visibility = Visibility.Hidden;//全面消去
            productionBar.Button151.Visibility = Visibility.Hidden;//ブロックインポート
            productionBar.Button106.Visibility = Visibility.Hidden;//音声登録
            productionBar.Button107.Visibility = Visibility.Hidden;//絵出し
            productionBar.Button105.Visibility = Visibility.Hidden;//記号屋さん
            productionBar.Button156.Visibility = Visibility.Hidden;//キャプションエディタ
            productionBar.Button151.Visibility = Visibility.Hidden;//ブロックインポート
            productionBar.Button154.Visibility = Visibility.Hidden;//グループ登録
            productionBar.Button155.Visibility = Visibility.Hidden;//グループ解除
            productionBar.Button157.Visibility = Visibility.Hidden;//シーケンサ変更
            productionBar.Button158.Visibility = Visibility.Hidden;//シーケンサ変更2
            productionBar.Button201.Visibility = Visibility.Hidden;//もどる
            productionBar.Button202.Visibility = Visibility.Hidden;//オプション
            productionBar.Button203.Visibility = Visibility.Hidden;//保存

            // 再録の場合
            if (ProductState == ProductTypes.Rerecording)
            {
                // 再録のみ
                productionBar.Button159.Visibility = Visibility.Hidden;//録音再生・停止ボタン
                // In rerecording both recording buttons are hidden. In any other state that fails
                // the check further down, they keep their earlier visibility.
                productionBar.Button160.Visibility = Visibility.Hidden;//録音ボタン
            }

            // The back, option and save buttons hidden above are not shown again in this mode.
            controlModeStatusFlag = ControlMode.RecordMode;

            int marginTop;
            int marginLeft = 6;
            int marginLeftS = marginLeft + 1;
            marginTop = 573 + ((int)productionBar.ActualHeight - 768);

            DrawingToolVisible(true);

            // The guide grid is hidden here, while modes 1 and 4 show it.
            productionBar.GuideGrid0001Item.Visibility = Visibility.Hidden;

            if (!App.tbBlockManage.productionBarViewLayout.columnViewLayout)
            {
                //状態
                productionBar.StatusLamp.Source = this.statusLamp01[2];

                if (App.tbBlockManage.productionBarViewLayout.horizontalViewLayout)
                {
                    marginLeftS++;
                }
                productionBar.Button108.Margin = new Thickness(marginLeftS, 156, 0, 0);
                if(this.eraserSelectComboBoxIndexProperty > -1)
                {
                    productionBar.Button108.Visibility = Visibility.Visible;
                }

                productionBar.Separator1.Source = this.partsImage[14];
                productionBar.Separator1.Margin = new Thickness(6, 334, 0, 0);
                productionBar.Separator1.Visibility = Visibility.Visible;

                // Button152 takes the first row at 356 and Button153 the next at 396.
                productionBar.Button152.Margin = new Thickness(marginLeft, 356, 0, 0);//基本になるサウンドブロック登録
                productionBar.Button152.Visibility = Visibility.Visible;

                productionBar.Button153.Margin = new Thickness(marginLeft, 396, 0, 0);//区切りサウンドブロック登録
                productionBar.Button153.Visibility = Visibility.Visible;

                // Both conditions are required: production mode must be exactly 3 and the product
                // state must be Recording.
                if (App.tbBase.productionMode == 3 && ProductState == ProductTypes.Recording)
                {
                    // In the row layout the recording buttons jump to 516 and 556, so rows 436 and
                    // 476 stay empty between them and the sound block buttons.
                    productionBar.Button159.Margin = new Thickness(marginLeft, 516, 0, 0);//録音再生・停止ボタン
                    productionBar.Button159.Visibility = Visibility.Visible;

                    productionBar.Button160.Margin = new Thickness(marginLeft, 556, 0, 0);//録音ボタン
                    productionBar.Button160.Visibility = Visibility.Visible;
                }

                productionBar.Separator2.Source = this.partsImage[14];
                productionBar.Separator2.Margin = new Thickness(marginLeft, marginTop, 0, 0);

                // Both backgrounds sit on row 717, at x 851 and 997 in the row layout and at x 726
                // and 871 in the column layout. The margin goes on LevelMeter_Bg, while the
                // visibility is set on LevelMeter.
                productionBar.RecordTime_Bg.Margin = new Thickness(851, 717, 0, 0);
                productionBar.RecordTime_Bg.Visibility = Visibility.Visible;
                productionBar.LevelMeter_Bg.Margin = new Thickness(997, 717, 0, 0);
                productionBar.LevelMeter.Visibility = Visibility.Visible;
            }
            else
            {
                //状態
                productionBar.StatusLamp.Source = this.statusLamp04[2];

                // Same x choice as in play-select mode: 132 and 12 in the vertical column layout,
                // 6 and 7 in the horizontal one.
                int marginLeftAlt;
                if (!App.tbBlockManage.productionBarViewLayout.horizontalViewLayout)
                {
                    marginLeft = 132;
                    marginLeftAlt = 12;
                }
                else
                {
                    marginLeftAlt = marginLeft + 1;
                }
                productionBar.Button108.Margin = new Thickness(marginLeftAlt, 195, 0, 0);
                if(this.eraserSelectComboBoxIndexProperty > -1)
                {
                    productionBar.Button108.Visibility = Visibility.Visible;
                }

                productionBar.Separator1.Source = this.partsImage[15];
                productionBar.Separator1.Margin = new Thickness(10, 374, 0, 0);
                productionBar.Separator1.Visibility = Visibility.Visible;

                // The column layout keeps the 40-pixel spacing but starts the stack at 396, so
                // Button153 lands at 436.
                productionBar.Button152.Margin = new Thickness(marginLeft, 396, 0, 0);//基本になるサウンドブロック登録
                productionBar.Button152.Visibility = Visibility.Visible;

                productionBar.Button153.Margin = new Thickness(marginLeft, 436, 0, 0);//区切りサウンドブロック登録
                productionBar.Button153.Visibility = Visibility.Visible;

                // In the column layout the two recording buttons share row 516. In the vertical
                // case, Button159 goes to x 12 and Button160 to x 132, side by side. In the
                // horizontal case, they go to x 6 and x 7, the same order the marginLeftAlt/marginLeft
                // swap below produces.
                if (App.tbBase.productionMode == 3 && ProductState == ProductTypes.Recording)
                {
                    if (!App.tbBlockManage.productionBarViewLayout.horizontalViewLayout)
                    {
                        productionBar.Button159.Margin = new Thickness(marginLeftAlt, 516, 0, 0);//録音再生・停止ボタン
                    }
                    else
                    {
                        productionBar.Button159.Margin = new Thickness(marginLeft, 516, 0, 0);//録音再生・停止ボタン
                    }
                    productionBar.Button159.Visibility = Visibility.Visible;

                    if (!App.tbBlockManage.productionBarViewLayout.horizontalViewLayout)
                    {
                        productionBar.Button160.Margin = new Thickness(marginLeft, 516, 0, 0);//録音ボタン
                    }
                    else
                    {
                        productionBar.Button160.Margin = new Thickness(marginLeftAlt, 516, 0, 0);//録音ボタン
                    }
                    productionBar.Button160.Visibility = Visibility.Visible;
                }

                productionBar.Separator2.Source = this.partsImage[15];
                productionBar.Separator2.Margin = new Thickness(10, marginTop, 0, 0);

                // The column layout moves the time and level meter backgrounds 125 and 126 pixels
                // left of their row layout positions on the same row, 717.
                productionBar.RecordTime_Bg.Margin = new Thickness(726, 717, 0, 0);
                productionBar.RecordTime_Bg.Visibility = Visibility.Visible;
                productionBar.LevelMeter_Bg.Margin = new Thickness(871, 717, 0, 0);
                productionBar.LevelMeter.Visibility = Visibility.Visible;
            }

            //ステータスパネル表示変更
            this.StatusPanel_ModeChange(1);
        }

        /// <summary>
        /// Switches the bar to mode 3. Drawing tools and Separator1 are off, and the erase,
        /// write/play, sound, block and optional group buttons are stacked from the top at 116.
        /// </summary>
        private void ProductionBar_Mode0003()
        {
            controlModeStatusFlag = 3;

            int marginLeft = 6;
            // marginTop holds the bottom-anchored separator height in this method.
            int marginTop = 573 + ((int)productionBar.ActualHeight - 768);

            // Separator1 is hidden in modes 3, 5 and 6, and modes 1, 2 and 4 show it again.
            this.productionBar.Separator1.Visibility = Visibility.Hidden;

            DrawingToolVisible(false);

            //ボタン配置変更
            productionBar.Button108.Visibility = Visibility.Hidden;
            productionBar.Button152.Visibility = Visibility.Hidden;
            productionBar.Button153.Visibility = Visibility.Hidden;
            productionBar.Button105.Visibility = Visibility.Hidden;
            productionBar.Button201.Visibility = Visibility.Hidden;//もどる
            productionBar.Button202.Visibility = Visibility.Hidden;//オプション
            productionBar.Button203.Visibility = Visibility.Hidden;//保存

            if (!App.tbBlockManage.productionBarViewLayout.columnViewLayout)
            {
                //状態
                productionBar.StatusLamp.Source = this.statusLamp01[3];

                productionBar.Separator2.Source = this.partsImage[14];
                // Separator2 is placed at the height computed before marginLeft can change. The
                // column branch always uses x 10, whatever marginLeft becomes.
                productionBar.Separator2.Margin = new Thickness(marginLeft, marginTop, 0, 0);
            }
            else
            {
                //状態
                productionBar.StatusLamp.Source = this.statusLamp04[3];

                // Only the vertical column layout moves the buttons to x 132. Both the horizontal
                // column layout and the row layout keep x 6.
                if (!App.tbBlockManage.productionBarViewLayout.horizontalViewLayout)
                {
                    marginLeft = 132;
                }

                productionBar.Separator2.Source = this.partsImage[15];
                productionBar.Separator2.Margin = new Thickness(10, marginTop, 0, 0);
            }

            // Rows are fixed 40 apart from 116: 150, 100, 152, 151, 154, 155. If function flag 0
            // is not 1, row 156 stays empty and Button152 still lands at 196.
            productionBar.Button150.Margin = new Thickness(marginLeft, 116, 0, 0);//全面消去
            productionBar.Button150.Visibility = Visibility.Visible;
            if (App.tbBase.productionModeFunctionFlagList[0] == 1)
            {
                productionBar.Button100.Margin = new Thickness(marginLeft, 156, 0, 0);//書き込み・再生ボタン
                productionBar.Button100.Visibility = Visibility.Visible;
            }
            productionBar.Button152.Margin = new Thickness(marginLeft, 196, 0, 0);//基本サウンド登録
            productionBar.Button152.Visibility = Visibility.Visible;
            // Button151 is shown here without the flag 2 and BlockImpoert check that play-select
            // mode applies.
            productionBar.Button151.Margin = new Thickness(marginLeft, 236, 0, 0);//ブロック登録
            productionBar.Button151.Visibility = Visibility.Visible;
            // Function flag 6 controls both group buttons, so they appear or stay as they were
            // together.
            if (App.tbBase.productionModeFunctionFlagList[6] == 1)
            {
                productionBar.Button154.Margin = new Thickness(marginLeft, 276, 0, 0);//グループ登録
                productionBar.Button154.Visibility = Visibility.Visible;
            }
            if (App.tbBase.productionModeFunctionFlagList[6] == 1)
            {
                productionBar.Button155.Margin = new Thickness(marginLeft, 316, 0, 0);//グループ解除
                productionBar.Button155.Visibility = Visibility.Visible;
            }

            //ステータスパネル表示変更
            this.StatusPanel_ModeChange(3);
        }

        /// <summary>
        /// Switches the bar to member edit mode. Drawing tools and the guide grid are shown, and in
        /// the column layout the editing buttons are arranged as a small grid of up to three
        /// columns.
        /// </summary>
        private void ProductionBar_Mode0004()
        {
            //ボタン配置変更
            productionBar.Button150.Visibility = Visibility.Hidden;//全面消去
            productionBar.Button100.Visibility = Visibility.Hidden;//書き込み再生
            productionBar.Button151.Visibility = Visibility.Hidden;//ブロック登録
            productionBar.Button152.Visibility = Visibility.Hidden;//ブロック再生位置
            productionBar.Button153.Visibility = Visibility.Hidden;//ブロック割当
            productionBar.Button154.Visibility = Visibility.Hidden;//グループ登録
            productionBar.Button155.Visibility = Visibility.Hidden;//グループ解除
            productionBar.Button156.Visibility = Visibility.Hidden;//キャプションエディタ
            productionBar.Button157.Visibility = Visibility.Hidden;//シーケンサ変更
            productionBar.Button158.Visibility = Visibility.Hidden;//シーケンサ変更2

            // Both this mode and play-select mode end with StatusPanel_ModeChange(0) and use lamp
            // index 1.
            controlModeStatusFlag = ControlMode.MemberEditMode;

            DrawingToolVisible(true);

            productionBar.GuideGrid0001Item.Visibility = Visibility.Visible;

            // x1, x2 and x3 are the first, second and third columns, and x4 is the x of Button108.
            // In the row layout x1, x2 and x3 all stay at 6.
            int x1 = 6;
            int x2 = x1;
            int x3 = x1;
            int x4 = x1 + 1;
            int y = 573 + ((int)productionBar.ActualHeight - 768);

            if (!App.tbBlockManage.productionBarViewLayout.columnViewLayout)
            {
                //状態
                productionBar.StatusLamp.Source = this.statusLamp01[1];

                // As in the other modes, Button108 moves from x 7 to x 8 in the horizontal layout.
                if (App.tbBlockManage.productionBarViewLayout.horizontalViewLayout)
                {
                    x4++;
                }

                productionBar.Button108.Margin = new Thickness(x4, 156, 0, 0);
                if(this.eraserSelectComboBoxIndexProperty > -1)
                {
                    productionBar.Button108.Visibility = Visibility.Visible;
                }

                productionBar.Separator1.Source = this.partsImage[14];
                productionBar.Separator1.Margin = new Thickness(6, 334, 0, 0);
                productionBar.Separator1.Visibility = Visibility.Visible;

                // In the row layout six rows stack from 356: the optional 156, then 150 at 396,
                // 151 at 436, 106 at 476, 107 at 516 and 105 at 556.
                if (App.tbBase.productionModeFunctionFlagList[7] == 1)
                {
                    productionBar.Button156.Margin = new Thickness(x1, 356, 0, 0);//キャプションエディタ
                    productionBar.Button156.Visibility = Visibility.Visible;
                }

                productionBar.Button150.Margin = new Thickness(x1, 396, 0, 0);//全面消去
                productionBar.Button150.Visibility = Visibility.Visible;

                productionBar.Button151.Margin = new Thickness(x1, 436, 0, 0);//ブロック登録
                productionBar.Button151.Visibility = Visibility.Visible;

                productionBar.Button106.Margin = new Thickness(x1, 476, 0, 0);//絵出し
                productionBar.Button106.Visibility = Visibility.Visible;

                productionBar.Button107.Margin = new Thickness(x1, 516, 0, 0);//文字枠表示
                productionBar.Button107.Visibility = Visibility.Visible;

                productionBar.Button105.Margin = new Thickness(x1, 556, 0, 0);//記号屋さん
                productionBar.Button105.Visibility = Visibility.Visible;

                // Below a height of 800 the separator is hidden. At 768 it would sit at 573, only
                // 17 below Button105's top at 556. At 800 it goes to 573 + 32 = 605. This branch
                // never sets it back to Visible, while the column branch does.
                if (productionBar.ActualHeight < 800)
                {
                    productionBar.Separator2.Visibility = Visibility.Hidden;
                }
                else
                {
                    productionBar.Separator2.Source = this.partsImage[14];
                    productionBar.Separator2.Margin = new Thickness(x1, y, 0, 0);
                }
            }
            else
            {
                //状態
                productionBar.StatusLamp.Source = this.statusLamp04[1];

                // Vertical column: x1 = 50, x2 = 50 + 36 + 4 + 1 = 91, x3 = 50 + 82 = 132, x4 =
                // 12. Horizontal column: x1 = 6, x2 = 47, x3 = 88, x4 = 7.
                if (!App.tbBlockManage.productionBarViewLayout.horizontalViewLayout)
                {
                    x1 = 50;
                    x4 = 12;
                    x2 = x1 + 36 + 4 + 1;
                    x3 = x1 + 82;
                }
                else
                {
                    x4 = x1 + 1;
                    x2 = x1 + 36 + 4 + 1;
                    x3 = x1 + 82;
                }

                productionBar.Button108.Margin = new Thickness(x4, 195, 0, 0);
                if(this.eraserSelectComboBoxIndexProperty > -1)
                {
                    productionBar.Button108.Visibility = Visibility.Visible;
                }

                productionBar.Separator1.Source = this.partsImage[15];
                productionBar.Separator1.Margin = new Thickness(10, 374, 0, 0);
                productionBar.Separator1.Visibility = Visibility.Visible;

                if (App.tbBase.productionModeFunctionFlagList[7] == 1)
                {
                    productionBar.Button156.Margin = new Thickness(x1, 396, 0, 0);//キャプションエディタ
                    productionBar.Button156.Visibility = Visibility.Visible;
                }

                // Row 396 holds three buttons side by side: the optional caption editor at x1,
                // erase at x2 and block registration at x3.
                productionBar.Button150.Margin = new Thickness(x2, 396, 0, 0);//全面消去
                productionBar.Button150.Visibility = Visibility.Visible;

                productionBar.Button151.Margin = new Thickness(x3, 396, 0, 0);//ブロック登録
                productionBar.Button151.Visibility = Visibility.Visible;

                // The vertical layout fills row 436 from the second column and puts Button105
                // under the third. The horizontal layout shifts both rows one column to the left.
                if (!App.tbBlockManage.productionBarViewLayout.horizontalViewLayout)
                {
                    productionBar.Button107.Margin = new Thickness(x2, 436, 0, 0);//文字枠表示
                    productionBar.Button106.Margin = new Thickness(x3, 436, 0, 0);//絵出し

                    productionBar.Button105.Margin = new Thickness(x3, 476, 0, 0);//記号屋さん
                }
                else
                {
                    productionBar.Button107.Margin = new Thickness(x1, 436, 0, 0);//文字枠表示
                    productionBar.Button106.Margin = new Thickness(x2, 436, 0, 0);//絵出し

                    productionBar.Button105.Margin = new Thickness(x1, 476, 0, 0);//記号屋さん
                }
                productionBar.Button107.Visibility = Visibility.Visible;
                productionBar.Button106.Visibility = Visibility.Visible;
                productionBar.Button105.Visibility = Visibility.Visible;

                productionBar.Separator2.Source = this.partsImage[15];
                productionBar.Separator2.Margin = new Thickness(10, y, 0, 0);
                productionBar.Separator2.Visibility = Visibility.Visible;

                // The horizontal column layout resets x3 to x1 = 6, so the bottom three buttons go
                // to the left edge. The vertical layout keeps them at x 132.
                if (App.tbBlockManage.productionBarViewLayout.horizontalViewLayout)
                {
                    x3 = x1;
                }
            }

            // These use the same bottom anchoring as the other modes, at 596, 636 and 676 for a
            // height of 768, and they take their x from x3.
            y = 596 + ((int)productionBar.ActualHeight - 768);
            productionBar.Button201.Margin = new Thickness(x3, y, 0, 0);//もどる
            productionBar.Button201.Visibility = Visibility.Visible;

            y = 636 + ((int)productionBar.ActualHeight - 768);
            productionBar.Button202.Margin = new Thickness(x3, y, 0, 0);//オプション
            productionBar.Button202.Visibility = Visibility.Visible;

            y = 676 + ((int)productionBar.ActualHeight - 768);
            productionBar.Button203.Margin = new Thickness(x3, y, 0, 0);//保存
            productionBar.Button203.Visibility = Visibility.Visible;

            //ステータスパネル表示変更
            this.StatusPanel_ModeChange(0);
        }

        /// <summary>
        /// Switches the bar to mode 5. Drawing tools, Separator1 and the editing buttons are off,
        /// and only Button152 and Button153 stay, at the top.
        /// </summary>
        private void ProductionBar_Mode0005()
        {
            //ボタン配置変更
            productionBar.Button100.Visibility = Visibility.Hidden;//書き込み
            productionBar.Button156.Visibility = Visibility.Hidden;//キャプションエディタ
            productionBar.Button150.Visibility = Visibility.Hidden;//全面消去
            productionBar.Button151.Visibility = Visibility.Hidden;//ブロック登録
            productionBar.Button106.Visibility = Visibility.Hidden;//音声登録
            productionBar.Button107.Visibility = Visibility.Hidden;//絵出し
            productionBar.Button105.Visibility = Visibility.Hidden;//記号屋さん
            productionBar.Button154.Visibility = Visibility.Hidden;//グループ登録
            productionBar.Button155.Visibility = Visibility.Hidden;//グループ解除
            productionBar.Button159.Visibility = Visibility.Hidden;//連続再生
            productionBar.Button160.Visibility = Visibility.Hidden;//ブロック編集
            productionBar.Button201.Visibility = Visibility.Hidden;//もどる
            productionBar.Button202.Visibility = Visibility.Hidden;//オプション
            productionBar.Button203.Visibility = Visibility.Hidden;//保存

            // Button108 is not hidden in this mode, so it keeps the visibility the previous mode
            // left.
            controlModeStatusFlag = 5;

            int marginTop;
            int marginLeft = 6;
            marginTop = 573 + ((int)productionBar.ActualHeight - 768);
            this.productionBar.Separator1.Visibility = Visibility.Hidden;

            DrawingToolVisible(false);

            if (!App.tbBlockManage.productionBarViewLayout.columnViewLayout)
            {
                //状態
                productionBar.StatusLamp.Source = this.statusLamp01[4];

                productionBar.Separator2.Source = this.partsImage[14];
                productionBar.Separator2.Margin = new Thickness(marginLeft, marginTop, 0, 0);
            }
            else
            {
                //状態
                productionBar.StatusLamp.Source = this.statusLamp04[4];

                // Only the vertical column layout moves the two buttons to x 132.
                if (!App.tbBlockManage.productionBarViewLayout.horizontalViewLayout)
                {
                    marginLeft = 132;
                }

                productionBar.Separator2.Source = this.partsImage[15];
                productionBar.Separator2.Margin = new Thickness(10, marginTop, 0, 0);
            }

            // The two buttons take rows 116 and 156, and nothing is placed below them apart from
            // Separator2.
            productionBar.Button152.Margin = new Thickness(marginLeft, 116, 0, 0);//ブロック再生位置
            productionBar.Button152.Visibility = Visibility.Visible;
            productionBar.Button153.Margin = new Thickness(marginLeft, 156, 0, 0);//ブロック割当
            productionBar.Button153.Visibility = Visibility.Visible;

            //ステータスパネル表示変更
            this.StatusPanel_ModeChange(ApplicationDefine.STATUS_PANEL_MODE_PART);
        }

        /// <summary>
        /// Switches the bar to mode 6. It is like mode 5, but Button108 and the status panel are
        /// also hidden, and Button151 takes the second row instead of Button153.
        /// </summary>
        private void ProductionBar_Mode0006()
        {
            // The flag is set before the controls change. Nothing in this method reads it.
            controlModeStatusFlag = 6;

            //ボタン配置変更
            productionBar.Button100.Visibility   = Visibility.Hidden;//書き込み
            productionBar.Button156.Visibility   = Visibility.Hidden;//キャプションエディタ
            productionBar.Button150.Visibility   = Visibility.Hidden;//全面消去
            productionBar.Button153.Visibility   = Visibility.Hidden;//ブロック登録
            productionBar.Button106.Visibility   = Visibility.Hidden;//音声登録
            productionBar.Button107.Visibility   = Visibility.Hidden;//絵出し
            productionBar.Button105.Visibility   = Visibility.Hidden;//記号屋さん
            productionBar.Button154.Visibility   = Visibility.Hidden;//グループ登録
            productionBar.Button155.Visibility   = Visibility.Hidden;//グループ解除
            productionBar.Button159.Visibility   = Visibility.Hidden;//連続再生
            productionBar.Button160.Visibility = Visibility.Hidden;//ブロック編集
            // Button108 is hidden here, unlike in mode 5, which leaves it as it was.
            productionBar.Button108.Visibility = Visibility.Hidden;
            productionBar.Button201.Visibility   = Visibility.Hidden;//もどる
            productionBar.Button202.Visibility   = Visibility.Hidden;//オプション
            productionBar.Button203.Visibility   = Visibility.Hidden;//保存

            int marginLeft = 6;
            int marginTop = 573 + ((int)productionBar.ActualHeight - 768);

            this.productionBar.Separator1.Visibility = Visibility.Hidden;
            // Status_Panel is hidden directly before StatusPanel_ModeChange is called at the end
            // of the method.
            this.productionBar.Status_Panel.Visibility = Visibility.Hidden;

            DrawingToolVisible(false);

            if (!App.tbBlockManage.productionBarViewLayout.columnViewLayout)
            {
                //状態
                productionBar.StatusLamp.Source = this.statusLamp01[3];

                productionBar.Separator2.Source = this.partsImage[14];
                productionBar.Separator2.Margin = new Thickness(marginLeft, marginTop, 0, 0);
            }
            else
            {
                //状態
                productionBar.StatusLamp.Source = this.statusLamp04[3];

                if (!App.tbBlockManage.productionBarViewLayout.horizontalViewLayout)
                {
                    marginLeft = 132;
                }

                productionBar.Separator2.Source = this.partsImage[15];
                productionBar.Separator2.Margin = new Thickness(10, marginTop, 0, 0);
            }

            // Button153 was hidden above, so rows 116 and 156 hold Button152 and Button151.
            productionBar.Button152.Margin = new Thickness(marginLeft, 116, 0, 0);//ブロック再生位置
            productionBar.Button152.Visibility = Visibility.Visible;
            productionBar.Button151.Margin = new Thickness(marginLeft, 156, 0, 0);//選択ブロック再生
            productionBar.Button151.Visibility = Visibility.Visible;

            //ステータスパネル表示変更
            this.StatusPanel_ModeChange(ApplicationDefine.STATUS_PANEL_MODE_PART);
        }
        #endregion
    }
}
