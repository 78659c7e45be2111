/*
 * Lays out the production bar for two control modes and positions the status panel beside it,
 * placing every element by computed margins against the bar's rendered size. Mode01_On and
 * Mode04_On each choose a background image from partsImage and size ProductionBar_Panel from it.
 * They anchor the bar at the right edge or the left edge depending on horizontalViewLayout, and
 * arrange that mode's drop-downs and list boxes. Each then uses controlModeStatusFlag to pick a
 * status lamp image and run one ProductionBar_ModeNNNN routine. StatusPanel_ModeChange chooses
 * which status widgets appear and attaches Status_Panel to the bar. Because it reads
 * ProductionBar_Panel's margin and width, it places the panel correctly only after one of the mode
 * methods has set them.
 */
using System.Windows;
using Point = System.Windows.Point;

namespace TB3_System
{
    /// <summary>
    /// MainWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class MainWindow : System.Windows.Window
    {
        //**************************************************************************************************
        //●制御モード変更処理　Start
        //**************************************************************************************************
        private void Mode01_On()
        {
            // Mode01_On takes the background from partsImage[16] and copies its pixel width, so
            // the panel and everything aligned to it follow the image's size.
            this.productionBar.ProductionBar_Bg.Source = partsImage[16];          //画像指定
            this.productionBar.ProductionBar_Bg.Width = partsImage[16].Width;

            // When horizontalViewLayout is false, the panel is pushed flush to the right edge. For
            // example, ActualWidth 1920 and background width 120 give a left margin of 1800. When
            // it is true, the panel starts at the left edge. ActualWidth is 0 until WPF has run a
            // layout pass, so a call before that yields a negative margin.
            if( App.tbBlockManage.productionBarViewLayout.horizontalViewLayout == false )
            {
                this.productionBar.ProductionBar_Panel.Margin = new Thickness( ( this.productionBar.ActualWidth - this.productionBar.ProductionBar_Bg.Width ), 0, 0, 0 );
            }
            else
            {
                this.productionBar.ProductionBar_Panel.Margin = new Thickness( 0, 0, 0, 0 );
            }
            
            // Panel width matches the image, but only the background's height is stretched to the
            // bar here. Mode04_On also sets the panel's height.
            this.productionBar.ProductionBar_Panel.Width = partsImage[16].Width;
            this.productionBar.ProductionBar_Bg.Height = this.productionBar.ActualHeight;
            // Mode01_On gives the two mode buttons images 1 and 2. Mode04_On gives them 0 and 3,
            // so the pair shown depends on which mode method ran last.
            this.productionBar.Mode01_Button.Source = partsImage[1];
            this.productionBar.Mode04_Button.Source = partsImage[2];
            // Right-anchored layout: origin (1,1) with ScaleX 1 draws each element unmirrored.
            // This undoes any flip left behind by an earlier horizontal-layout call.
            if( App.tbBlockManage.productionBarViewLayout.horizontalViewLayout == false )
            {
                this.productionBar.ProductionBar_Bg.RenderTransformOrigin = new Point( 1, 1 );
                this.productionBar.ProductionBar_Bg_ScaleTransform.ScaleX = 1;
                this.productionBar.Mode01_Button.RenderTransformOrigin = new Point( 1, 1 );
                this.productionBar.Mode01_ScaleTransform.ScaleX = 1;
                // Mode01_Button sits at the bar's top-right corner. Mode04_Button is also moved
                // down by ActualHeight minus its own height, which puts it at the bottom-right
                // corner.
                this.productionBar.Mode01_Button.Margin = new Thickness( ( this.productionBar.ActualWidth - this.productionBar.Mode01_Button.Width ), 0, 0, 0 );
                this.productionBar.Mode04_Button.RenderTransformOrigin = new Point( 1, 1 );
                this.productionBar.Mode04_ScaleTransform.ScaleX = 1;
                this.productionBar.Mode04_Button.Margin = new Thickness( ( this.productionBar.ActualWidth - this.productionBar.Mode04_Button.Width ), ( this.productionBar.ActualHeight - this.productionBar.Mode04_Button.Height ), 0, 0 );
                this.productionBar.Border01.RenderTransformOrigin = new Point( 1, 1 );
                this.productionBar.Border01_ScaleTransform.ScaleX = 1;
                this.productionBar.Border04.RenderTransformOrigin = new Point( 1, 1 );
                this.productionBar.Border04_ScaleTransform.ScaleX = 1;

                // Each drop-down row uses a fixed top (116, 196, 236, 276), with the pull-down
                // button at left 33 and the selected-item border at left 7. The same four tops are
                // reused in the horizontal branch.
                this.productionBar.ShapeComboBoxPullDownButton.Margin = new Thickness( 33, 116, 0, 0 );
                this.productionBar.ShapeComboBoxPullDownButton.RenderTransformOrigin = new Point( 1, 1 );
                this.productionBar.ShapeComboBoxPullDownButton_ScaleTransform.ScaleX = 1;
                this.productionBar.ShapeComboBox_SelectImageBorder.Margin = new Thickness( 7, 116, 0, 0 );
                // The list box's right edge lines up with the right edge of the select border, so
                // the list extends leftward, away from the screen edge. For example, panel left
                // 1800, list width 200 and border width 26 give x = 1800 - 200 + 26 + 7 = 1633, so
                // the list spans 1633–1833, and 1833 = 1800 + 7 + 26.
                double x = this.productionBar.ProductionBar_Panel.Margin.Left - this.productionBar.ShapeListBox01.Width + this.productionBar.ShapeComboBox_SelectImageBorder.Width + 7;
                this.productionBar.ShapeListBox01.Margin = new Thickness( x, 116, 0, 0 );

                this.productionBar.PenSizeComboBoxPullDownButton.Margin = new Thickness( 33, 196, 0, 0 );
                this.productionBar.PenSizeComboBoxPullDownButton.RenderTransformOrigin = new Point( 1, 1 );
                this.productionBar.PenSizeComboBoxPullDownButton_ScaleTransform.ScaleX = 1;
                this.productionBar.PenSizeComboBox_SelectImageBorder.Margin = new Thickness( 7, 196, 0, 0 );
                // The same right-edge alignment is applied to the pen size list, using its own
                // width and border.
                x = this.productionBar.ProductionBar_Panel.Margin.Left - this.productionBar.PenSizeListBox.Width + this.productionBar.PenSizeComboBox_SelectImageBorder.Width + 7;
                this.productionBar.PenSizeListBox.Margin = new Thickness( x, 196, 0, 0 );

                this.productionBar.PenColorComboBoxPullDownButton.Margin = new Thickness( 33, 236, 0, 0 );
                this.productionBar.PenColorComboBoxPullDownButton.RenderTransformOrigin = new Point( 1, 1 );
                this.productionBar.PenColorComboBoxPullDownButton_ScaleTransform.ScaleX = 1;
                this.productionBar.PenColorComboBox_SelectImageBorder.Margin = new Thickness( 7, 236, 0, 0 );
                x = this.productionBar.ProductionBar_Panel.Margin.Left - this.productionBar.PenColorListBox.Width + this.productionBar.PenColorComboBox_SelectImageBorder.Width + 7;
                this.productionBar.PenColorListBox.Margin = new Thickness( x, 236, 0, 0 );

                this.productionBar.GuideGridComboBoxPullDownButton.Margin = new Thickness( 33, 276, 0, 0 );
                this.productionBar.GuideGridComboBoxPullDownButton.RenderTransformOrigin = new Point( 1, 1 );
                this.productionBar.GuideGridComboBoxPullDownButton_ScaleTransform.ScaleX = 1;
                this.productionBar.GuideGridComboBox_SelectImageBorder.Margin = new Thickness( 7, 276, 0, 0 );
                x = this.productionBar.ProductionBar_Panel.Margin.Left - this.productionBar.GuideGridListBox.Width + this.productionBar.GuideGridComboBox_SelectImageBorder.Width + 7;
                this.productionBar.GuideGridListBox.Margin = new Thickness( x, 276, 0, 0 );
            }
            else
            {
                // Left-anchored layout mirrors each element with ScaleX -1 around its centre. The
                // centre origin keeps the flipped image inside its own box, whereas a (1,1) origin
                // would flip it across its right edge and out of place.
                this.productionBar.ProductionBar_Bg.RenderTransformOrigin = new Point( 1.0 / 2, 1.0 / 2 );
                this.productionBar.ProductionBar_Bg_ScaleTransform.ScaleX = -1;
                this.productionBar.Mode01_Button.RenderTransformOrigin = new Point( 1.0 / 2, 1.0 / 2 );
                this.productionBar.Mode01_ScaleTransform.ScaleX = -1;
                // Mode buttons move to the left edge: Mode01 at the top and Mode04 at the bottom,
                // using the same height offset as the right-anchored branch.
                this.productionBar.Mode01_Button.Margin = new Thickness( 0, 0, 0, 0 );
                this.productionBar.Mode04_Button.RenderTransformOrigin = new Point( 1.0 / 2, 1.0 / 2 );
                this.productionBar.Mode04_ScaleTransform.ScaleX = -1;
                this.productionBar.Mode04_Button.Margin = new Thickness( 0, ( this.productionBar.ActualHeight - this.productionBar.Mode04_Button.Height ), 0, 0 );
                this.productionBar.Border01.RenderTransformOrigin = new Point( 1.0 / 2, 1.0 / 2 );
                this.productionBar.Border01_ScaleTransform.ScaleX = -1;
                this.productionBar.Border04.RenderTransformOrigin = new Point( 1.0 / 2, 1.0 / 2 );
                this.productionBar.Border04_ScaleTransform.ScaleX = -1;

                this.productionBar.ShapeComboBoxPullDownButton.Margin = new Thickness( 7, 116, 0, 0 );
                this.productionBar.ShapeComboBoxPullDownButton.RenderTransformOrigin = new Point( 1.0 / 2, 1.0 / 2 );
                this.productionBar.ShapeComboBoxPullDownButton_ScaleTransform.ScaleX = -1;
                // In mirrored layout the button sits at left 7 and the border starts one pixel
                // before the button's right edge, so the two overlap by one pixel. For example, a
                // 30-wide button puts the border at 7 + 30 - 1 = 36.
                this.productionBar.ShapeComboBox_SelectImageBorder.Margin = new Thickness( ( 7 + this.productionBar.ShapeComboBoxPullDownButton.Width - 1 ), 116, 0, 0 );
                // The list box starts at that same x, 36 in the example, and opens rightward. It
                // reads the button's margin, so the button's Margin assignment just above must
                // come first.
                this.productionBar.ShapeListBox01.Margin = new Thickness( ( this.productionBar.ShapeComboBoxPullDownButton.Margin.Left + this.productionBar.ShapeComboBoxPullDownButton.Width - 1 ), 116, 0, 0 );

                this.productionBar.PenSizeComboBoxPullDownButton.Margin = new Thickness( 7, 196, 0, 0 );
                this.productionBar.PenSizeComboBoxPullDownButton.RenderTransformOrigin = new Point( 1.0 / 2, 1.0 / 2 );
                this.productionBar.PenSizeComboBoxPullDownButton_ScaleTransform.ScaleX = -1;
                // The pen size border and list use the same one-pixel overlap as the shape row, on
                // the 196 row.
                this.productionBar.PenSizeComboBox_SelectImageBorder.Margin = new Thickness( ( 7 + this.productionBar.PenSizeComboBoxPullDownButton.Width - 1 ), 196, 0, 0 );
                this.productionBar.PenSizeListBox.Margin = new Thickness( ( this.productionBar.PenSizeComboBoxPullDownButton.Margin.Left + this.productionBar.PenSizeComboBoxPullDownButton.Width - 1 ), 196, 0, 0 );

                this.productionBar.PenColorComboBoxPullDownButton.Margin = new Thickness( 7, 236, 0, 0 );
                this.productionBar.PenColorComboBoxPullDownButton.RenderTransformOrigin = new Point( 1.0 / 2, 1.0 / 2 );
                this.productionBar.PenColorComboBoxPullDownButton_ScaleTransform.ScaleX = -1;
                this.productionBar.PenColorComboBox_SelectImageBorder.Margin = new Thickness( ( 7 + this.productionBar.PenColorComboBoxPullDownButton.Width - 1 ), 236, 0, 0 );
                this.productionBar.PenColorListBox.Margin = new Thickness( ( this.productionBar.PenColorComboBoxPullDownButton.Margin.Left + this.productionBar.PenColorComboBoxPullDownButton.Width - 1 ), 236, 0, 0 );

                this.productionBar.GuideGridComboBoxPullDownButton.Margin = new Thickness( 7, 276, 0, 0 );
                this.productionBar.GuideGridComboBoxPullDownButton.RenderTransformOrigin = new Point( 1.0 / 2, 1.0 / 2 );
                this.productionBar.GuideGridComboBoxPullDownButton_ScaleTransform.ScaleX = -1;
                this.productionBar.GuideGridComboBox_SelectImageBorder.Margin = new Thickness( ( 7 + this.productionBar.GuideGridComboBoxPullDownButton.Width - 1 ), 276, 0, 0 );
                this.productionBar.GuideGridListBox.Margin = new Thickness( ( this.productionBar.GuideGridComboBoxPullDownButton.Margin.Left + this.productionBar.GuideGridComboBoxPullDownButton.Width - 1 ), 276, 0, 0 );
            }
            // Mode01_On hides both mode borders. Mode04_On places them and makes them visible.
            this.productionBar.Border01.Visibility = Visibility.Hidden;
            this.productionBar.Border04.Visibility = Visibility.Hidden;
            // The flag picks the lamp and the mode routine. Flags 0 and 8 use lamp 0; 1, 4 and 7
            // use lamp 1; 2 uses lamp 2; 3, 9 and 10 use lamp 3; 5 and 6 use lamp 4. A value
            // outside 0–10 matches no case, so the lamp and the mode-specific layout stay as they
            // were.
            switch( controlModeStatusFlag )
            {
                case 0:
                    this.productionBar.StatusLamp.Source = statusLamp01[0];
                    ProductionBar_Mode0000();
                    break;

                case 1:
                    this.productionBar.StatusLamp.Source = statusLamp01[1];
                    ProductionBar_Mode0001();
                    // Only flags 1 and 2 force Status_Panel visible after their routine runs. For
                    // every other flag its visibility is whatever the routine or earlier state
                    // left.
                    this.productionBar.Status_Panel.Visibility = Visibility.Visible;
                    break;

                case 2:
                    this.productionBar.StatusLamp.Source = statusLamp01[2];
                    ProductionBar_Mode0002();
                    this.productionBar.Status_Panel.Visibility = Visibility.Visible;
                    break;

                case 3:
                    this.productionBar.StatusLamp.Source = statusLamp01[3];
                    ProductionBar_Mode0003();
                    break;
                
                case 4:
                    this.productionBar.StatusLamp.Source = statusLamp01[1];
                    ProductionBar_Mode0004();
                    break;

                case 5:
                    this.productionBar.StatusLamp.Source = statusLamp01[4];
                    ProductionBar_Mode0005();
                    break;

                case 6:
                    this.productionBar.StatusLamp.Source = statusLamp01[4];
                    ProductionBar_Mode0006();
                    break;

                case 7:
                    this.productionBar.StatusLamp.Source = statusLamp01[1];
                    ProductionBar_Mode0007();
                    break;

                case 8:
                    this.productionBar.StatusLamp.Source = statusLamp01[0];
                    ProductionBar_Mode0008();
                    break;

                case 9:
                    this.productionBar.StatusLamp.Source = statusLamp01[3];
                    ProductionBar_Mode0009();
                    break;

                case 10:
                    this.productionBar.StatusLamp.Source = statusLamp01[3];
                    ProductionBar_Mode0010();
                    break;

            }
        }

        /// <summary>
        /// Follows the same sequence as Mode01_On with partsImage[17]. It lays out the Mode04 list
        /// set (two shape lists, eraser, pen size, pen colour, guide grid) without pull-down
        /// buttons, and it sets no RenderTransformOrigin or ScaleX. Any mirroring applied by
        /// Mode01_On therefore stays on the elements it flipped.
        /// </summary>
        private void Mode04_On()
        {
            productionBar.ProductionBar_Bg.Source = partsImage[17];               //画像指定
            productionBar.ProductionBar_Bg.Width = partsImage[17].Width;
            if( App.tbBlockManage.productionBarViewLayout.horizontalViewLayout == false )
            {
                // Right or left anchoring uses the same rule as Mode01_On, but with the Mode04
                // image's width.
                this.productionBar.ProductionBar_Panel.Margin = new Thickness( ( this.productionBar.ActualWidth - this.productionBar.ProductionBar_Bg.Width ), 0, 0, 0 );
            }
            else
            {
                this.productionBar.ProductionBar_Panel.Margin = new Thickness( 0, 0, 0, 0 );
            }
            this.productionBar.ProductionBar_Panel.Width = partsImage[17].Width;
            // Unlike Mode01_On, the panel's height is also stretched to the bar's ActualHeight
            // here.
            this.productionBar.ProductionBar_Panel.Height = this.productionBar.ActualHeight;
            productionBar.ProductionBar_Bg.Height = productionBar.ActualHeight;
            this.productionBar.Mode01_Button.Source = partsImage[0];
            this.productionBar.Mode04_Button.Source = partsImage[3];

            if( App.tbBlockManage.productionBarViewLayout.horizontalViewLayout == false )
            {
                // Both shape lists share a left edge 12 pixels inside the panel and stack at tops
                // 116 and 156. The reads below use ShapeListBox04_01's margin, so these
                // assignments must run first.
                double x = this.productionBar.ProductionBar_Panel.Margin.Left + 12;
                this.productionBar.ShapeListBox04_01.Margin = new Thickness( x, 116, 0, 0 );
                this.productionBar.ShapeListBox04_02.Margin = new Thickness( x, 156, 0, 0 );
                // The eraser, pen size, pen colour and guide grid lists are right-aligned to
                // ShapeListBox04_01. Their left is the shape list's right edge minus their own
                // width. For example, shape left 1812 and width 100 give a right edge of 1912, so
                // a 60-wide eraser list gets x = 1852.
                x = this.productionBar.ShapeListBox04_01.Margin.Left + this.productionBar.ShapeListBox04_01.Width - this.productionBar.EraserListBox04.Width;
                this.productionBar.EraserListBox04.Margin = new Thickness( x, 196, 0, 0 );
                x = this.productionBar.ShapeListBox04_01.Margin.Left + this.productionBar.ShapeListBox04_01.Width - this.productionBar.PenSizeListBox.Width;
                this.productionBar.PenSizeListBox.Margin = new Thickness( x, 236, 0, 0 );
                x = this.productionBar.ShapeListBox04_01.Margin.Left + this.productionBar.ShapeListBox04_01.Width - this.productionBar.PenColorListBox.Width;
                this.productionBar.PenColorListBox.Margin = new Thickness( x, 276, 0, 0 );
                x = this.productionBar.ShapeListBox04_01.Margin.Left + this.productionBar.ShapeListBox04_01.Width - this.productionBar.GuideGridListBox.Width;
                this.productionBar.GuideGridListBox.Margin = new Thickness( x, 316, 0, 0 );
            }
            else
            {
                // In left-anchored layout the lists take fixed lefts instead: 7 for the shape and
                // pen colour lists, 46 for the eraser, pen size and guide grid lists. The tops
                // match the right-anchored branch.
                this.productionBar.ShapeListBox04_01.Margin = new Thickness( 7, 116, 0, 0 );
                this.productionBar.ShapeListBox04_02.Margin = new Thickness( 7, 156, 0, 0 );
                this.productionBar.EraserListBox04.Margin = new Thickness( 46, 196, 0, 0 );
                this.productionBar.PenSizeListBox.Margin = new Thickness( 46, 236, 0, 0 );
                this.productionBar.PenColorListBox.Margin = new Thickness( 7, 276, 0, 0 );
                this.productionBar.GuideGridListBox.Margin = new Thickness( 46, 316, 0, 0 );
            }

            // Both borders start at the panel's left edge. Border01's top is half the Mode01
            // button's height minus 6; a button height of 80 gives 34. Border04's top is measured
            // up from the bottom: ActualHeight 1080 with an 80-high Mode04 button gives 1080 - 40
            // - 6 = 1034.
            if( App.tbBlockManage.productionBarViewLayout.horizontalViewLayout == false )
            {
                this.productionBar.Border01.Margin = new Thickness( ( this.productionBar.ActualWidth - this.productionBar.ProductionBar_Bg.Width ), ( ( this.productionBar.Mode01_Button.Height / 2 ) - 6 ), 0, 0 );
                this.productionBar.Border04.Margin = new  Thickness( ( this.productionBar.ActualWidth - this.productionBar.ProductionBar_Bg.Width ), ( this.productionBar.ActualHeight - ( this.productionBar.Mode04_Button.Height / 2 ) - 6 ), 0, 0 );
            }
            else
            {
                // In left-anchored layout the panel starts at 0, so the borders keep the same tops
                // with a left of 0.
                this.productionBar.Border01.Margin = new Thickness( 0, ( ( this.productionBar.Mode01_Button.Height / 2 ) - 6 ), 0, 0 );
                this.productionBar.Border04.Margin = new Thickness( 0, ( this.productionBar.ActualHeight - ( this.productionBar.Mode04_Button.Height / 2 ) - 6 ), 0, 0 );
            }
            this.productionBar.Border01.Visibility = Visibility.Visible;
            this.productionBar.Border04.Visibility = Visibility.Visible;
            // The flag-to-routine mapping is the same as in Mode01_On, but the lamp images come
            // from statusLamp04.
            switch( controlModeStatusFlag )
            {
                case 0:
                    this.productionBar.StatusLamp.Source = statusLamp04[0];
                    ProductionBar_Mode0000();
                    break;

                case 1:
                    this.productionBar.StatusLamp.Source = statusLamp04[1];
                    ProductionBar_Mode0001();
                    this.productionBar.Status_Panel.Visibility = Visibility.Visible;
                    break;

                case 2:
                    this.productionBar.StatusLamp.Source = statusLamp04[2];
                    ProductionBar_Mode0002();
                    this.productionBar.Status_Panel.Visibility = Visibility.Visible;
                    break;

                case 3:
                    this.productionBar.StatusLamp.Source = statusLamp04[3];
                    ProductionBar_Mode0003();
                    break;
                
                case 4:
                    this.productionBar.StatusLamp.Source = statusLamp04[1];
                    ProductionBar_Mode0004();
                    break;

                case 5:
                    this.productionBar.StatusLamp.Source = statusLamp04[4];
                    ProductionBar_Mode0005();
                    break;

                case 6:
                    this.productionBar.StatusLamp.Source = statusLamp04[4];
                    ProductionBar_Mode0006();
                    break;

                case 7:
                    this.productionBar.StatusLamp.Source = statusLamp04[1];
                    ProductionBar_Mode0007();
                    break;

                case 8:
                    // Flag 8 uses index 5 here, while Mode01_On uses index 0. Index 5 must exist
                    // in statusLamp04, or this line throws.
                    this.productionBar.StatusLamp.Source = statusLamp04[5];
                    ProductionBar_Mode0008();
                    break;

                case 9:
                    this.productionBar.StatusLamp.Source = statusLamp04[3];
                    ProductionBar_Mode0009();
                    break;

                case 10:
                    this.productionBar.StatusLamp.Source = statusLamp04[3];
                    ProductionBar_Mode0010();
                    break;

            }
        }

        // パネルへの表示変更メソッド

        private void StatusPanel_ModeChange( byte flag )
        {
            // The flag selects the status layout: 0 shows the level meter alone; 1 shows recording
            // time plus the level meter; 2 shows the seek bar with time label and slider; 3 adds
            // start and end point boxes above the seek bar; 4 shows the block counter plus the
            // level meter. Each case hides the widgets it does not use, positions the rest inside
            // Status_Panel, sizes the panel, and anchors it to the bar. A flag above 4 runs no
            // case and only makes the panel visible with its previous layout.
            switch( flag )
            {
                case 0:
                    //statusPanelのレイアウト
                    this.productionBar.RecordTime_Bg.Visibility = Visibility.Hidden;
                    this.productionBar.RecordTime_Label.Visibility = Visibility.Hidden;
                    this.productionBar.SeekBar_Bg.Visibility = Visibility.Hidden;
                    this.productionBar.SeekSlider.Visibility = Visibility.Hidden;
                    this.productionBar.FixStartPoint_Bg.Visibility = Visibility.Hidden;
                    this.productionBar.FixStartPoint_Label.Visibility = Visibility.Hidden;
                    this.productionBar.FixEndPoint_Bg.Visibility = Visibility.Hidden;
                    this.productionBar.FixEndPoint_Label.Visibility = Visibility.Hidden;
                    this.productionBar.BlockCounter_Bg.Visibility = Visibility.Hidden;
                    this.productionBar.BlockCounter_Label.Visibility = Visibility.Hidden;
                    //panelの配置
                    this.productionBar.LevelMeter_Bg.Margin = new Thickness( 0, 0, 0, 0 );
                    this.productionBar.LevelMeter_Bg.Visibility = Visibility.Visible;
                    // The level meter sits at offset (62,12) over its background. Cases 1 and 4
                    // keep that same offset relative to wherever the background moves.
                    this.productionBar.LevelMeter.Margin = new Thickness( 62, 12, 0, 0 );
                    this.productionBar.LevelMeter.Visibility = Visibility.Visible;
                    // The panel takes the single background's size, so nothing is clipped or left
                    // empty.
                    this.productionBar.Status_Panel.Width = this.productionBar.LevelMeter_Bg.Width;
                    this.productionBar.Status_Panel.Height = this.productionBar.LevelMeter_Bg.Height;
                    if( App.tbBlockManage.productionBarViewLayout.horizontalViewLayout == false )
                    {
                        // With the bar on the right, the status panel sits to its left and
                        // overlaps it by one pixel. Panel left 1800 and status width 300 give
                        // 1501, so the right edge is 1801. Its top is ActualHeight minus its
                        // height, which bottom-aligns it.
                        this.productionBar.Status_Panel.Margin = new Thickness( ( this.productionBar.ProductionBar_Panel.Margin.Left - this.productionBar.Status_Panel.Width + 1 ), ( this.productionBar.ActualHeight - this.productionBar.LevelMeter_Bg.Height ), 0, 0 );
                    }
                    else
                    {
                        // With the bar on the left, the bar's margin is 0, so its width alone
                        // marks its right edge. The status panel starts one pixel before that
                        // edge.
                        this.productionBar.Status_Panel.Margin = new Thickness( ( this.productionBar.ProductionBar_Panel.Width- 1 ), ( this.productionBar.ActualHeight - this.productionBar.LevelMeter_Bg.Height ), 0, 0 );
                    }
                    break;

                case 1:
                    //statusPanelのレイアウト
                    this.productionBar.SeekBar_Bg.Visibility = Visibility.Hidden;
                    this.productionBar.SeekSlider.Visibility = Visibility.Hidden;
                    this.productionBar.FixStartPoint_Bg.Visibility = Visibility.Hidden;
                    this.productionBar.FixStartPoint_Label.Visibility = Visibility.Hidden;
                    this.productionBar.FixEndPoint_Bg.Visibility = Visibility.Hidden;
                    this.productionBar.FixEndPoint_Label.Visibility = Visibility.Hidden;
                    this.productionBar.BlockCounter_Bg.Visibility = Visibility.Hidden;
                    this.productionBar.BlockCounter_Label.Visibility = Visibility.Hidden;

                    this.productionBar.RecordTime_Bg.Margin = new Thickness( 0, 0, 0, 0 );
                    this.productionBar.RecordTime_Bg.Visibility = Visibility.Visible;
                    this.productionBar.RecordTime_Label.Margin = new Thickness( 62, 12, 0, 0 );
                    this.productionBar.RecordTime_Label.Visibility = Visibility.Visible;
                    // The level meter background follows the recording time background and
                    // overlaps it by one pixel. The panel width subtracts that pixel once; for
                    // example, 250 + 300 - 1 = 549.
                    this.productionBar.LevelMeter_Bg.Margin = new Thickness( ( this.productionBar.RecordTime_Bg.Width - 1 ), 0, 0, 0 );
                    this.productionBar.LevelMeter_Bg.Visibility = Visibility.Visible;
                    this.productionBar.LevelMeter.Margin = new Thickness( ( this.productionBar.LevelMeter_Bg.Margin.Left + 62 ), 12, 0, 0 );
                    this.productionBar.LevelMeter.Visibility = Visibility.Visible;
                    this.productionBar.Status_Panel.Width = this.productionBar.RecordTime_Bg.Width + this.productionBar.LevelMeter_Bg.Width - 1;
                    this.productionBar.Status_Panel.Height = this.productionBar.LevelMeter_Bg.Height;
                    if( App.tbBlockManage.productionBarViewLayout.horizontalViewLayout == false )
                    {
                        this.productionBar.Status_Panel.Margin = new Thickness( ( this.productionBar.ProductionBar_Panel.Margin.Left - this.productionBar.Status_Panel.Width + 1 ), ( this.productionBar.ActualHeight - this.productionBar.LevelMeter_Bg.Height ), 0, 0 );
                    }
                    else
                    {
                        this.productionBar.Status_Panel.Margin = new Thickness( ( this.productionBar.ProductionBar_Panel.Width - 1 ), ( this.productionBar.ActualHeight - this.productionBar.LevelMeter_Bg.Height ), 0, 0 );
                    }
                    break;

                case 2:
                    //statusPanelのレイアウト
                    this.productionBar.LevelMeter_Bg.Visibility = Visibility.Hidden;
                    this.productionBar.LevelMeter.Visibility = Visibility.Hidden;
                    this.productionBar.FixStartPoint_Bg.Visibility = Visibility.Hidden;
                    this.productionBar.FixStartPoint_Label.Visibility = Visibility.Hidden;
                    this.productionBar.FixEndPoint_Bg.Visibility = Visibility.Hidden;
                    this.productionBar.FixEndPoint_Label.Visibility = Visibility.Hidden;
                    this.productionBar.BlockCounter_Bg.Visibility = Visibility.Hidden;
                    this.productionBar.BlockCounter_Label.Visibility = Visibility.Hidden;

                    this.productionBar.SeekBar_Bg.Margin = new Thickness( 0, 0, 0, 0 );
                    this.productionBar.SeekBar_Bg.Visibility = Visibility.Visible;
                    // Here the time label moves to (60,11) so it overlays the seek bar background
                    // instead of its own background.
                    this.productionBar.RecordTime_Label.Margin = new Thickness( 60, 11, 0, 0 );
                    this.productionBar.RecordTime_Label.Visibility = Visibility.Visible;
                    // The slider starts 200 pixels into the seek bar, leaving room for the time
                    // label.
                    this.productionBar.SeekSlider.Margin = new Thickness( 200, 16, 0, 0 );
                    this.productionBar.SeekSlider.Visibility = Visibility.Visible;
                    this.productionBar.Status_Panel.Width = this.productionBar.SeekBar_Bg.Width;
                    this.productionBar.Status_Panel.Height = this.productionBar.SeekBar_Bg.Height;
                    // Anchoring uses the seek bar's height for bottom alignment, because that is
                    // the only background shown.
                    if( App.tbBlockManage.productionBarViewLayout.horizontalViewLayout == false )
                    {
                        this.productionBar.Status_Panel.Margin = new Thickness( ( this.productionBar.ProductionBar_Panel.Margin.Left - this.productionBar.Status_Panel.Width + 1 ), ( this.productionBar.ActualHeight - this.productionBar.SeekBar_Bg.Height ), 0, 0 );
                    }
                    else
                    {
                        this.productionBar.Status_Panel.Margin = new Thickness( ( this.productionBar.ProductionBar_Panel.Width - 1 ), ( this.productionBar.ActualHeight - this.productionBar.SeekBar_Bg.Height ), 0, 0 );
                    }
                    break;

                case 3:
                    //statusPanelのレイアウト
                    this.productionBar.RecordTime_Bg.Visibility = Visibility.Hidden;
                    this.productionBar.LevelMeter_Bg.Visibility = Visibility.Hidden;
                    this.productionBar.LevelMeter.Visibility = Visibility.Hidden;
                    this.productionBar.BlockCounter_Bg.Visibility = Visibility.Hidden;
                    this.productionBar.BlockCounter_Label.Visibility = Visibility.Hidden;

                    // Case 3 uses two rows. The start and end boxes sit on the top row at y 0. The
                    // seek bar row is shifted down 30 from case 2, so the label and slider tops
                    // become 41 and 46 instead of 11 and 16.
                    this.productionBar.FixStartPoint_Bg.Margin = new Thickness( 186, 0, 0, 0 );
                    this.productionBar.FixStartPoint_Bg.Visibility = Visibility.Visible;
                    this.productionBar.FixStartPoint_Label.Margin = new Thickness( 224, 1.5, 0, 0 );
                    this.productionBar.FixStartPoint_Label.Visibility = Visibility.Visible;
                    this.productionBar.FixEndPoint_Bg.Margin = new Thickness( 512, 0, 0, 0 );
                    this.productionBar.FixEndPoint_Bg.Visibility = Visibility.Visible;
                    this.productionBar.FixEndPoint_Label.Margin = new Thickness( 530, 1.5, 0, 0 );
                    this.productionBar.FixEndPoint_Label.Visibility = Visibility.Visible;
                    this.productionBar.SeekBar_Bg.Margin = new Thickness( 0, 30, 0, 0 );
                    this.productionBar.SeekBar_Bg.Visibility = Visibility.Visible;
                    this.productionBar.RecordTime_Label.Margin = new Thickness( 60, 41, 0, 0 );
                    this.productionBar.RecordTime_Label.Visibility = Visibility.Visible;
                    this.productionBar.SeekSlider.Margin = new Thickness( 200, 46, 0, 0 );
                    this.productionBar.SeekSlider.Visibility = Visibility.Visible;
                    this.productionBar.Status_Panel.Width = this.productionBar.SeekBar_Bg.Width;
                    // No single background spans both rows, so the height is fixed at 80 and the
                    // same 80 is used for bottom alignment.
                    this.productionBar.Status_Panel.Height = 80;
                    if( App.tbBlockManage.productionBarViewLayout.horizontalViewLayout == false )
                    {
                        this.productionBar.Status_Panel.Margin = new Thickness( ( this.productionBar.ProductionBar_Panel.Margin.Left - this.productionBar.Status_Panel.Width + 1 ), ( this.productionBar.ActualHeight - 80 ), 0, 0 );
                    }
                    else
                    {
                        this.productionBar.Status_Panel.Margin = new Thickness( ( this.productionBar.ProductionBar_Panel.Width - 1 ), ( this.productionBar.ActualHeight - 80 ), 0, 0 );
                    }
                    break;

                case 4:
                    //statusPanelのレイアウト
                    this.productionBar.RecordTime_Bg.Visibility = Visibility.Hidden;
                    this.productionBar.RecordTime_Label.Visibility = Visibility.Hidden;
                    this.productionBar.SeekBar_Bg.Visibility = Visibility.Hidden;
                    this.productionBar.SeekSlider.Visibility = Visibility.Hidden;
                    this.productionBar.FixStartPoint_Bg.Visibility = Visibility.Hidden;
                    this.productionBar.FixStartPoint_Label.Visibility = Visibility.Hidden;
                    this.productionBar.FixEndPoint_Bg.Visibility = Visibility.Hidden;
                    this.productionBar.FixEndPoint_Label.Visibility = Visibility.Hidden;

                    // The block counter takes the left slot that recording time uses in case 1.
                    // Its label sits at (55,12).
                    this.productionBar.BlockCounter_Bg.Margin = new Thickness( 0, 0, 0, 0 );
                    this.productionBar.BlockCounter_Bg.Visibility = Visibility.Visible;
                    this.productionBar.BlockCounter_Label.Margin = new Thickness( 55, 12, 0, 0 );
                    this.productionBar.BlockCounter_Label.Visibility = Visibility.Visible;
                    // The level meter joins the counter with the same one-pixel overlap and width
                    // arithmetic as case 1.
                    this.productionBar.LevelMeter_Bg.Margin = new Thickness( ( this.productionBar.BlockCounter_Bg.Width - 1 ), 0, 0, 0 );
                    this.productionBar.LevelMeter_Bg.Visibility = Visibility.Visible;
                    this.productionBar.LevelMeter.Margin = new Thickness( ( this.productionBar.LevelMeter_Bg.Margin.Left + 62 ), 12, 0, 0 );
                    this.productionBar.LevelMeter.Visibility = Visibility.Visible;
                    this.productionBar.Status_Panel.Width = this.productionBar.BlockCounter_Bg.Width + this.productionBar.LevelMeter_Bg.Width - 1;
                    this.productionBar.Status_Panel.Height = this.productionBar.LevelMeter_Bg.Height;
                    if( App.tbBlockManage.productionBarViewLayout.horizontalViewLayout == false )
                    {
                        this.productionBar.Status_Panel.Margin = new Thickness( ( this.productionBar.ProductionBar_Panel.Margin.Left - this.productionBar.Status_Panel.Width + 1 ), ( this.productionBar.ActualHeight - this.productionBar.LevelMeter_Bg.Height ), 0, 0 );
                    }
                    else
                    {
                        this.productionBar.Status_Panel.Margin = new Thickness( ( this.productionBar.ProductionBar_Panel.Width - 1 ), ( this.productionBar.ActualHeight - this.productionBar.LevelMeter_Bg.Height ), 0, 0 );
                    }
                    break;
            }
            // The panel is made visible after every flag, including values with no matching case.
            this.productionBar.Status_Panel.Visibility = Visibility.Visible;

        }

        //**************************************************************************************************
        //●制御モード変更処理　End
        //**************************************************************************************************
    }
}
