/*
 * Lays out the main window's production bar for four control modes and switches the bar between a
 * single layout and a column layout. Each ProductionBar_ModeNNNN method first hides buttons that
 * an earlier mode may have shown. It then records the mode in controlModeStatusFlag and places and
 * shows its own buttons. Positions depend on App.tbBlockManage.productionBarViewLayout
 * (columnViewLayout and horizontalViewLayout) and on the bar's ActualHeight.
 * ProductionBar_ViewModeChange is a mouse handler that reads productionBarStatusFlag and the
 * clicked image's name, then either hides the bar's panels or stores a new columnViewLayout and
 * calls Mode01_On or Mode04_On.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;


using TB3_Class;

namespace TB3_System {
	public partial class MainWindow:Window{
		#region 制作バー表示モード変更
		/// <summary>
		/// Mode 0007 turns the drawing tools on and lays out Button108, Separator1, Buttons 150,
		/// 105, 156, 151, 159 and 160 and Separator2. The lamp image and every position are chosen
		/// by layout. Buttons 157, 158 and 153, which other modes show, are hidden first.
		/// </summary>
		private void ProductionBar_Mode0007() {
			productionBar.Button100.Visibility = Visibility.Hidden;
			productionBar.Button101.Visibility = Visibility.Hidden;
			productionBar.Button102.Visibility = Visibility.Hidden;
			productionBar.Button103.Visibility = Visibility.Hidden;
			productionBar.Button104.Visibility = Visibility.Hidden;
			productionBar.Button200.Visibility = Visibility.Hidden;
			productionBar.Button157.Visibility = Visibility.Hidden;
			productionBar.Button158.Visibility = Visibility.Hidden;
			productionBar.Button159.Visibility = Visibility.Hidden;
			productionBar.Button160.Visibility = Visibility.Hidden;
			productionBar.Button152.Visibility = Visibility.Hidden;
			productionBar.Button153.Visibility = Visibility.Hidden;
			//
			controlModeStatusFlag = ControlMode.PresentationMode;/*0007*/
			int marginLeft = 6;
			int marginLeftP = 6;
			// marginLeftS is one pixel right of the common left edge, 7 by default, and is used
			// only for Button108.
			int marginLeftS = marginLeft + 1;
			// marginTop follows the bottom of the bar: 573 at a height of 768, plus any extra
			// height. For example, an ActualHeight of 900 gives 573 + 132 = 705. The int cast
			// drops a fractional height.
			int marginTop = 573 + ((int)productionBar.ActualHeight - 768);// 573
			DrawingToolVisible(true);
			//
			productionBar.GuideGrid0001Item.Visibility = Visibility.Visible;
			// Single layout: the buttons form one column at left 6, stepped 40 down from Button150
			// at 356 to Button160 at 556, with the statusLamp01 image and partsImage[14]
			// separators.
			if(!App.tbBlockManage.productionBarViewLayout.columnViewLayout) {
				productionBar.StatusLamp.Source = statusLamp01[1];
				if(App.tbBlockManage.productionBarViewLayout.horizontalViewLayout) {
					// In the horizontal single layout Button108 moves one more pixel right, to 8.
					marginLeftS += 1;
				}
				productionBar.Button108.Margin = new Thickness(marginLeftS,156,0,0);// ごみ箱
				// Button108 is shown only when eraserSelectComboBoxIndexProperty is 0 or more. At
				// -1 its visibility is left untouched here, so it keeps whatever an earlier mode
				// set.
				if(eraserSelectComboBoxIndexProperty > -1) {
					productionBar.Button108.Visibility = Visibility.Visible;// ごみ箱
				}
				productionBar.Separator1.Source = partsImage[14];// 部品BMP
				productionBar.Separator1.Margin = new Thickness(6,334,0,0);// ｾﾊﾟﾚｰﾀ
				productionBar.Separator1.Visibility = Visibility.Visible;
				productionBar.Button150.Margin = new Thickness(marginLeft,356,0,0);// ﾏﾈｰｼﾞｬ(出力)[>]
				productionBar.Button150.Visibility = Visibility.Visible;
				productionBar.Button105.Margin = new Thickness(marginLeft,396,0,0);// 変更ﾌﾞﾛｯｸ名
				productionBar.Button105.Visibility = Visibility.Visible;
				// Button156 is shown only when the BLOCK_FILE_SAVE_VISIBLE function flag is on.
				// With it off, the row at 436 stays empty and the buttons below keep their
				// positions.
				if (App.tbBase.productionModeFunctionFlagList[(int)ApplicationDefine.PRODUCTION_FUNCTION_FLAG_POSITION.BLOCK_FILE_SAVE_VISIBLE] ==
					ApplicationDefine.PRODUCTION_FUNCTION_FLAG_ON) {
					productionBar.Button156.Margin = new Thickness(marginLeftP,436,0,0);// ﾌﾞﾛｯｸ保存
					productionBar.Button156.Visibility = Visibility.Visible;
				}
				productionBar.Button151.Margin = new Thickness(marginLeft,476,0,0);// ﾏﾈｰｼﾞｬ(入力)[<]
				productionBar.Button151.Visibility = Visibility.Visible;
				productionBar.Button159.Margin = new Thickness(marginLeftP,516,0,0);// 音声付き実行
				productionBar.Button159.Visibility = Visibility.Visible;
				productionBar.Button160.Margin = new Thickness(marginLeft,556,0,0);// 近道実行
				productionBar.Button160.Visibility = Visibility.Visible;
				// Below 800 high, the lower separator is hidden. At 800 or more it goes to
				// marginTop, e.g. 573 + 32 = 605 for a height of 800.
				if(productionBar.ActualHeight < 800) {
					productionBar.Separator2.Visibility = Visibility.Hidden;// ｾﾊﾟﾚｰﾀ
				}else {
					productionBar.Separator2.Source = partsImage[14];// 部品BMP
					productionBar.Separator2.Margin = new Thickness(marginLeft,marginTop,0,0);// ｾﾊﾟﾚｰﾀ
					productionBar.Separator2.Visibility = Visibility.Visible;
				}
			}else {
				// Column layout uses the statusLamp04 images and partsImage[15] separators, and
				// places pairs of buttons side by side on shared rows.
				productionBar.StatusLamp.Source = statusLamp04[1];
				// Without horizontal layout, the two columns sit at left 91 and 132, with
				// Button108 at 12. With it, they sit at 6 and 47 (6 + 36 + 4 + 1), with Button108
				// at 7.
				if(!App.tbBlockManage.productionBarViewLayout.horizontalViewLayout) {
					marginLeft = 132;
					marginLeftP = 91;
					marginLeftS = 12;
				}else {
					marginLeft = 6;
					marginLeftP = marginLeft + 36 + 4 + 1;
					marginLeftS = marginLeft + 1;
				}
				productionBar.Button108.Margin = new Thickness(marginLeftS,195,0,0);// ごみ箱
				if(eraserSelectComboBoxIndexProperty > -1) {
					productionBar.Button108.Visibility = Visibility.Visible;// ごみ箱
				}
				productionBar.Separator1.Source = partsImage[15];// 部品BMP
				productionBar.Separator1.Margin = new Thickness(10,374,0,0);// ｾﾊﾟﾚｰﾀ
				productionBar.Separator1.Visibility = Visibility.Visible;
				productionBar.Button150.Margin = new Thickness(marginLeft,396,0,0);// ﾏﾈｰｼﾞｬ(出力)[>]
				productionBar.Button150.Visibility = Visibility.Visible;
				productionBar.Button105.Margin = new Thickness(marginLeft,436,0,0);// 変更ﾌﾞﾛｯｸ名
				productionBar.Button105.Visibility = Visibility.Visible;
				if (App.tbBase.productionModeFunctionFlagList[(int)ApplicationDefine.PRODUCTION_FUNCTION_FLAG_POSITION.BLOCK_FILE_SAVE_VISIBLE] ==
					ApplicationDefine.PRODUCTION_FUNCTION_FLAG_ON) {
					// Button156 and Button151 share the row at 476, and Button159 and Button160
					// share 516. The horizontal flag swaps which one of each pair takes
					// marginLeft. Non-horizontal puts 156 at 91 and 151 at 132; horizontal puts
					// 156 at 6 and 151 at 47.
					if(!App.tbBlockManage.productionBarViewLayout.horizontalViewLayout) {
						productionBar.Button156.Margin = new Thickness(marginLeftP,476,0,0);// ﾌﾞﾛｯｸ保存
					}else {
						productionBar.Button156.Margin = new Thickness(marginLeft,476,0,0);// ﾌﾞﾛｯｸ保存
					}
					productionBar.Button156.Visibility = Visibility.Visible;
				}
				if(!App.tbBlockManage.productionBarViewLayout.horizontalViewLayout) {
					productionBar.Button151.Margin = new Thickness(marginLeft,476,0,0);// ﾏﾈｰｼﾞｬ(入力)[<]
				}else {
					productionBar.Button151.Margin = new Thickness(marginLeftP,476,0,0);// ﾏﾈｰｼﾞｬ(入力)[<]
				}
				productionBar.Button151.Visibility = Visibility.Visible;
				if(!App.tbBlockManage.productionBarViewLayout.horizontalViewLayout) {
					productionBar.Button159.Margin = new Thickness(marginLeftP,516,0,0);// 音声付き実行
				}else {
					productionBar.Button159.Margin = new Thickness(marginLeft,516,0,0);// 音声付き実行
				}
				productionBar.Button159.Visibility = Visibility.Visible;
				if(!App.tbBlockManage.productionBarViewLayout.horizontalViewLayout) {
					productionBar.Button160.Margin = new Thickness(marginLeft,516,0,0);// 近道実行
				}else {
					productionBar.Button160.Margin = new Thickness(marginLeftP,516,0,0);// 近道実行
				}
				productionBar.Button160.Visibility = Visibility.Visible;
				productionBar.Separator2.Source = partsImage[15];// 部品BMP
				// In column layout Separator2 is shown whatever the bar's height, at left 10.
				productionBar.Separator2.Margin = new Thickness(10,marginTop,0,0);// ｾﾊﾟﾚｰﾀ
				productionBar.Separator2.Visibility = Visibility.Visible;
			}
			//
			marginTop += 23;// 596
			// Buttons 201 to 203 are stacked 40 apart below the separator, at 596, 636 and 676 for
			// a height of 768, but stay hidden in this mode. Mode0008 uses the same offsets and
			// shows them.
			productionBar.Button201.Margin = new Thickness(marginLeft,marginTop,0,0);// ﾌﾞﾛｯｸ（NET接続時のみ表示）
			productionBar.Button201.Visibility = Visibility.Hidden;
			marginTop += 40;// 636
			productionBar.Button202.Margin = new Thickness(marginLeft,marginTop,0,0);// ｶﾃｺﾞﾘ（NET接続時のみ表示）
			productionBar.Button202.Visibility = Visibility.Hidden;
			marginTop += 40;// 676
			productionBar.Button203.Margin = new Thickness(marginLeft,marginTop,0,0);// 端子（NET接続時のみ表示）
			productionBar.Button203.Visibility = Visibility.Hidden;
			//
			StatusPanel_ModeChange(ApplicationDefine.STATUS_PANEL_MODE_NOMAL);
		}
		/// <summary>
		/// Mode 0008 hides the editing buttons, turns the drawing tools off, shows Button157 and
		/// Button158 at 116 and 156, shows Buttons 201 to 203 under the separator, and puts the
		/// status panel in part mode.
		/// </summary>
		private void ProductionBar_Mode0008() {
			productionBar.Separator1.Visibility = Visibility.Hidden;
			productionBar.Button150.Visibility = Visibility.Hidden;
			productionBar.Button151.Visibility = Visibility.Hidden;
			// Button156 is hidden under the same function flag test that Mode0007 uses to show it.
			if(App.tbBase.productionModeFunctionFlagList[(int)ApplicationDefine.PRODUCTION_FUNCTION_FLAG_POSITION.BLOCK_FILE_SAVE_VISIBLE] ==
				ApplicationDefine.PRODUCTION_FUNCTION_FLAG_ON) {
				productionBar.Button156.Visibility = Visibility.Hidden;
			}
			productionBar.Button100.Visibility = Visibility.Hidden;
			productionBar.Button105.Visibility = Visibility.Hidden;
			productionBar.Button151.Visibility = Visibility.Hidden;
			productionBar.Button106.Visibility = Visibility.Hidden;
			productionBar.Button107.Visibility = Visibility.Hidden;
			productionBar.Button152.Visibility = Visibility.Hidden;
			productionBar.Button154.Visibility = Visibility.Hidden;
			productionBar.Button155.Visibility = Visibility.Hidden;
			productionBar.Button159.Visibility = Visibility.Hidden;
			productionBar.Button160.Visibility = Visibility.Hidden;
			//
			controlModeStatusFlag = 8;/*0008*/
			int marginLeft = 6;
			int marginTop = 573 + ((int)productionBar.ActualHeight - 768);// 573
			productionBar.Separator1.Visibility = Visibility.Hidden;
			DrawingToolVisible(false);
			//
			if(!App.tbBlockManage.productionBarViewLayout.columnViewLayout) {
				productionBar.StatusLamp.Source = statusLamp01[0];
				//
				productionBar.Separator2.Source = partsImage[14];// 部品BMP
				productionBar.Separator2.Margin = new Thickness(marginLeft,marginTop,0,0);// ｾﾊﾟﾚｰﾀ
			}else {
				productionBar.StatusLamp.Source = statusLamp04[5];
				//
				if(!App.tbBlockManage.productionBarViewLayout.horizontalViewLayout) {
					marginLeft = 132;
				}
				productionBar.Separator2.Source = partsImage[15];// 部品BMP
				productionBar.Separator2.Margin = new Thickness(10,marginTop,0,0);// ｾﾊﾟﾚｰﾀ
			}
			productionBar.Button157.Margin = new Thickness(marginLeft,116,0,0);// 巻き戻し
			productionBar.Button157.Visibility = Visibility.Visible;
			productionBar.Button158.Margin = new Thickness(marginLeft,156,0,0);// 早送り
			productionBar.Button158.Visibility = Visibility.Visible;
			//
			marginTop += 23;// 596
			productionBar.Button201.Margin = new Thickness(marginLeft,marginTop,0,0);// ﾌﾞﾛｯｸ（NET接続時のみ表示）
			productionBar.Button201.Visibility = Visibility.Visible;
			marginTop += 40;// 636
			productionBar.Button202.Margin = new Thickness(marginLeft,marginTop,0,0);// ｶﾃｺﾞﾘ（NET接続時のみ表示）
			productionBar.Button202.Visibility = Visibility.Visible;
			marginTop += 40;// 676
			productionBar.Button203.Margin = new Thickness(marginLeft,marginTop,0,0);// 端子（NET接続時のみ表示）
			productionBar.Button203.Visibility = Visibility.Visible;
			//
			StatusPanel_ModeChange(ApplicationDefine.STATUS_PANEL_MODE_PART);
		}
		/// <summary>
		/// Mode 0009 lays out like Mode0008 but also hides Button153 and Buttons 201 to 203, and
		/// uses lamp image 3 in both layouts.
		/// </summary>
		private void ProductionBar_Mode0009() {
			productionBar.Separator1.Visibility = Visibility.Hidden;
			productionBar.Button150.Visibility = Visibility.Hidden;
			productionBar.Button151.Visibility = Visibility.Hidden;
			if(App.tbBase.productionModeFunctionFlagList[(int)ApplicationDefine.PRODUCTION_FUNCTION_FLAG_POSITION.BLOCK_FILE_SAVE_VISIBLE] ==
				ApplicationDefine.PRODUCTION_FUNCTION_FLAG_ON) {
				productionBar.Button156.Visibility = Visibility.Hidden;
			}
			productionBar.Button100.Visibility = Visibility.Hidden;
			productionBar.Button105.Visibility = Visibility.Hidden;
			productionBar.Button151.Visibility = Visibility.Hidden;
			productionBar.Button106.Visibility = Visibility.Hidden;
			productionBar.Button107.Visibility = Visibility.Hidden;
			productionBar.Button152.Visibility = Visibility.Hidden;
			productionBar.Button153.Visibility = Visibility.Hidden;
			productionBar.Button154.Visibility = Visibility.Hidden;
			productionBar.Button155.Visibility = Visibility.Hidden;
			productionBar.Button159.Visibility = Visibility.Hidden;
			productionBar.Button160.Visibility = Visibility.Hidden;
			productionBar.Button201.Visibility = Visibility.Hidden;
			productionBar.Button202.Visibility = Visibility.Hidden;
			productionBar.Button203.Visibility = Visibility.Hidden;
			//
			controlModeStatusFlag = 9;/*0009*/
			int marginLeft = 6;
			int marginTop = 573 + ((int)productionBar.ActualHeight - 768);// 573
			productionBar.Separator1.Visibility = Visibility.Hidden;
			DrawingToolVisible(false);
			//
			if(!App.tbBlockManage.productionBarViewLayout.columnViewLayout) {
				productionBar.StatusLamp.Source = statusLamp01[3];
				//
				productionBar.Separator2.Source = partsImage[14];// 部品BMP
				productionBar.Separator2.Margin = new Thickness(marginLeft,marginTop,0,0);// ｾﾊﾟﾚｰﾀ
			}else {
				productionBar.StatusLamp.Source = statusLamp04[3];
				//
				if(!App.tbBlockManage.productionBarViewLayout.horizontalViewLayout) {
					marginLeft = 132;
				}
				productionBar.Separator2.Source = partsImage[15];// 部品BMP
				productionBar.Separator2.Margin = new Thickness(10,marginTop,0,0);// ｾﾊﾟﾚｰﾀ
			}
			productionBar.Button157.Margin = new Thickness(marginLeft,116,0,0);// 巻き戻し
			productionBar.Button157.Visibility = Visibility.Visible;
			productionBar.Button158.Margin = new Thickness(marginLeft,156,0,0);// 早送り
			productionBar.Button158.Visibility = Visibility.Visible;
			//
			StatusPanel_ModeChange(ApplicationDefine.STATUS_PANEL_MODE_PART);
		}
		/// <summary>
		/// Mode 0010 hides the whole status panel instead of changing its mode and hides the listed
		/// buttons. Of the controls touched here, it shows only Button151.
		/// </summary>
		private void ProductionBar_Mode0010() {
			controlModeStatusFlag = 10;/*0010*/
			int marginLeft = 6;
			int marginTop = 573 + ((int)productionBar.ActualHeight - 768);// 573
			productionBar.Separator1.Visibility = Visibility.Hidden;
			productionBar.Status_Panel.Visibility = Visibility.Hidden;
			DrawingToolVisible(false);
			//
			productionBar.Button108.Visibility = Visibility.Hidden;
			productionBar.Button152.Visibility = Visibility.Hidden;
			productionBar.Button153.Visibility = Visibility.Hidden;
			productionBar.Button105.Visibility = Visibility.Hidden;
			productionBar.Button159.Visibility = Visibility.Hidden;
			productionBar.Button160.Visibility = Visibility.Hidden;
			productionBar.Button201.Visibility = Visibility.Hidden;
			productionBar.Button202.Visibility = Visibility.Hidden;
			productionBar.Button203.Visibility = Visibility.Hidden;
			//
			if(!App.tbBlockManage.productionBarViewLayout.columnViewLayout) {
				productionBar.StatusLamp.Source = statusLamp01[3];
				productionBar.Separator2.Source = partsImage[14];// 部品BMP
				productionBar.Separator2.Margin = new Thickness(marginLeft,marginTop,0,0);// ｾﾊﾟﾚｰﾀ
			}else {
				productionBar.StatusLamp.Source = statusLamp04[3];
				if(!App.tbBlockManage.productionBarViewLayout.horizontalViewLayout) {
					marginLeft = 132;
				}
				productionBar.Separator2.Source = partsImage[15];// 部品BMP
				productionBar.Separator2.Margin = new Thickness(10,marginTop,0,0);// ｾﾊﾟﾚｰﾀ
			}
			// Button151 sits at top 236, at left 6, or at 132 in the non-horizontal column layout.
			productionBar.Button151.Margin = new Thickness(marginLeft,236,0,0);// ﾏﾈｰｼﾞｬ(入力)[<]
			productionBar.Button151.Visibility = Visibility.Visible;
		}
		#endregion
		#region 制作バー表示モード制御
		// モード変更
		private void ProductionBar_ViewModeChange(
			object sender,
			MouseEventArgs e
		) {
			// productionBarStatusFlag holds four states: 01_ON and 04_ON while the panel shows the
			// single or column layout, and 0001_ON and 0002_ON after the panels were hidden from
			// each. Clicking the current layout's image hides the panels. Clicking the other image
			// switches layout. From a hidden state, either image shows the panel again. Other name
			// and flag pairs change nothing. A sender that is not an Image makes the as cast null,
			// and the Name access then throws.
			if((sender as Image).Name.Equals(ApplicationDefine.PRODUCTION_BAR_BUTTON_ID_0101) &&
				productionBarStatusFlag == ApplicationDefine.PRODUCTION_BAR_STATUS_FLAG_01_ON
			) {
				// Hiding from the single layout swaps the Mode01 image to partsImage[0] and hides
				// the list boxes and both panels, without changing columnViewLayout.
				productionBar.Mode01_Button.Source = partsImage[0];// 部品BMP
				productionBarStatusFlag =
					ApplicationDefine.PRODUCTION_BAR_STATUS_FLAG_0001_ON;
				productionBar.ShapeListBox01.Visibility = Visibility.Hidden;
				productionBar.PenSizeListBox.Visibility = Visibility.Hidden;
				productionBar.PenColorListBox.Visibility = Visibility.Hidden;
				productionBar.GuideGridListBox.Visibility = Visibility.Hidden;
				productionBar.ProductionBar_Panel.Visibility = Visibility.Hidden;
				productionBar.Status_Panel.Visibility = Visibility.Hidden;
			}else if(
				(sender as Image).Name.Equals(ApplicationDefine.PRODUCTION_BAR_BUTTON_ID_0401) &&
				productionBarStatusFlag == ApplicationDefine.PRODUCTION_BAR_STATUS_FLAG_04_ON
			) {
				// Hiding from the column layout also hides Border01, Border04 and the column shape
				// and eraser lists. It records 0002_ON, which the branches below tell apart from
				// 0001_ON.
				productionBar.Mode04_Button.Source = partsImage[2];// 部品BMP
				productionBarStatusFlag =
					ApplicationDefine.PRODUCTION_BAR_STATUS_FLAG_0002_ON;
				productionBar.Border01.Visibility = Visibility.Hidden;
				productionBar.Border04.Visibility = Visibility.Hidden;
				productionBar.ShapeListBox04_01.Visibility = Visibility.Hidden;
				productionBar.ShapeListBox04_02.Visibility = Visibility.Hidden;
				productionBar.EraserListBox04.Visibility = Visibility.Hidden;
				productionBar.PenSizeListBox.Visibility = Visibility.Hidden;
				productionBar.PenColorListBox.Visibility = Visibility.Hidden;
				productionBar.GuideGridListBox.Visibility = Visibility.Hidden;
				productionBar.ProductionBar_Panel.Visibility = Visibility.Hidden;
				productionBar.Status_Panel.Visibility = Visibility.Hidden;
			}else if(
				(sender as Image).Name.Equals(ApplicationDefine.PRODUCTION_BAR_BUTTON_ID_0101) &&
				productionBarStatusFlag == ApplicationDefine.PRODUCTION_BAR_STATUS_FLAG_0001_ON
			) {
				// The layout is copied to a local, changed and assigned back whole. For a value
				// type, changing the local alone would not alter the stored layout. Layout and
				// flag are both stored before Mode01_On runs.
				TB_BlockManage.productionBarViewLayoutStruct viewLayout =
					App.tbBlockManage.productionBarViewLayout;
				viewLayout.columnViewLayout = false;
				App.tbBlockManage.productionBarViewLayout = viewLayout;
				productionBarStatusFlag = ApplicationDefine.PRODUCTION_BAR_STATUS_FLAG_01_ON;
				//
				Mode01_On();
				// Showing again makes ProductionBar_Panel visible, but Status_Panel, hidden
				// together with it, is not made visible here.
				productionBar.ProductionBar_Panel.Visibility = Visibility.Visible;
			}else if(
				(sender as Image).Name.Equals(ApplicationDefine.PRODUCTION_BAR_BUTTON_ID_0401) &&
				productionBarStatusFlag == ApplicationDefine.PRODUCTION_BAR_STATUS_FLAG_0001_ON
			) {
				TB_BlockManage.productionBarViewLayoutStruct viewLayout =
					App.tbBlockManage.productionBarViewLayout;
				viewLayout.columnViewLayout = true;
				App.tbBlockManage.productionBarViewLayout = viewLayout;
				productionBarStatusFlag = ApplicationDefine.PRODUCTION_BAR_STATUS_FLAG_04_ON;
				//
				Mode04_On();
				productionBar.ProductionBar_Panel.Visibility = Visibility.Visible;
				// From 0001_ON, only this path to the column layout calls
				// DrawingToolVisible(true); the path to the single layout above does not.
				DrawingToolVisible(true);
			}else if(
				(sender as Image).Name.Equals(ApplicationDefine.PRODUCTION_BAR_BUTTON_ID_0101) &&
				productionBarStatusFlag == ApplicationDefine.PRODUCTION_BAR_STATUS_FLAG_0002_ON
			) {
				TB_BlockManage.productionBarViewLayoutStruct viewLayout =
					App.tbBlockManage.productionBarViewLayout;
				viewLayout.columnViewLayout = false;
				App.tbBlockManage.productionBarViewLayout = viewLayout;
				productionBarStatusFlag = ApplicationDefine.PRODUCTION_BAR_STATUS_FLAG_01_ON;
				//
				Mode01_On();
				productionBar.ProductionBar_Panel.Visibility = Visibility.Visible;
				DrawingToolVisible(true);
			}else if(
				(sender as Image).Name.Equals(ApplicationDefine.PRODUCTION_BAR_BUTTON_ID_0401) &&
				productionBarStatusFlag == ApplicationDefine.PRODUCTION_BAR_STATUS_FLAG_0002_ON
			) {
				// Going back to the column layout that 0002_ON was reached from writes no layout
				// and does not call DrawingToolVisible.
				productionBarStatusFlag = ApplicationDefine.PRODUCTION_BAR_STATUS_FLAG_04_ON;
				// 
				Mode04_On();
				productionBar.ProductionBar_Panel.Visibility = Visibility.Visible;
			}else if(
				(sender as Image).Name.Equals(ApplicationDefine.PRODUCTION_BAR_BUTTON_ID_0401) &&
				productionBarStatusFlag == ApplicationDefine.PRODUCTION_BAR_STATUS_FLAG_01_ON
			) {
				// Switching layout while the panel is visible leaves panel visibility alone and
				// updates only the layout, the flag, the Mode04_On controls and the drawing tools.
				TB_BlockManage.productionBarViewLayoutStruct viewLayout =
					App.tbBlockManage.productionBarViewLayout;
				viewLayout.columnViewLayout = true;
				App.tbBlockManage.productionBarViewLayout = viewLayout;
				productionBarStatusFlag = ApplicationDefine.PRODUCTION_BAR_STATUS_FLAG_04_ON;
				//
				Mode04_On();
				DrawingToolVisible(true);
			}else if(
				(sender as Image).Name.Equals(ApplicationDefine.PRODUCTION_BAR_BUTTON_ID_0101) &&
				productionBarStatusFlag == ApplicationDefine.PRODUCTION_BAR_STATUS_FLAG_04_ON
			) {
				TB_BlockManage.productionBarViewLayoutStruct viewLayout =
					App.tbBlockManage.productionBarViewLayout;
				viewLayout.columnViewLayout = false;
				App.tbBlockManage.productionBarViewLayout = viewLayout;
				productionBarStatusFlag = ApplicationDefine.PRODUCTION_BAR_STATUS_FLAG_01_ON;
				//
				Mode01_On();
				DrawingToolVisible(true);
			}
			return;
		}
		#endregion
	}
}
