/*
 * Handles the production bar's drawing-tool pickers (shape, eraser, pen size, pen color and guide
 * grid), the top menu, window construction, loading and the optional update check. Clicks on tool
 * buttons, preview images or list boxes all reach DrawingTool_PreviewMouseLeftButtonUp, which
 * picks a tool by the first nine characters of the sender's name. In the row layout a click
 * toggles between a collapsed preview image and an open list; in the column layout it keeps the
 * paired shape and eraser lists in step. The chosen indices go into the
 * *SelectComboBoxIndexProperty fields through ListBoxSelectIndexConvert. DrawingToolVisible later
 * reads those fields to show the controls that fit columnViewLayout and to refresh the previews,
 * so the handler's index rules and the converter's rules must agree.
 */
using System;
using System.Threading.Tasks;

using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using TB3_System.Models;
using TB3_System.ViewModels;

using TB3_Class;

namespace TB3_System
{
    /// <summary>
    /// MainWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class MainWindow : Window
    {
        private void DrawingTool_PreviewMouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Only Button, Image and ListBox senders give a name; they are matched by short class
            // name, so a subclass with another type name matches none of the three branches.
            string senderName = null;
            if (sender.GetType().Name.Equals("Button"))
            {
                senderName = (sender as Button).Name.ToString();
            }
            else if (sender.GetType().Name.Equals("Image"))
            {
                senderName = (sender as Image).Name.ToString();
            }
            else if (sender.GetType().Name.Equals("ListBox"))
            {
                var listBox = sender as ListBox;
                // A list release with no selected entry returns before any visibility or stored
                // index changes.
                if (listBox.SelectedIndex < 0) return;
                senderName = listBox.Name.ToString();
            }

            // The tool is picked from the name's first nine characters, so every sender name must
            // be at least nine long. For example, "ShapeListBox04_01" gives "ShapeList",
            // "EraserListBox04" gives "EraserLis" and "GuideGridListBox" gives "GuideGrid", each
            // of which holds one tool keyword.
            var senderNameType = senderName.Substring(0, 9);

            if (senderNameType.Contains("Shape"))
            {
                // Row layout, collapsed state: the preview image is showing, so this click opens
                // the list by hiding the preview and its border. The delete button Button108 is
                // shown only while an eraser index is stored.
                if (productionBar.ShapeComboBox_SelectImage.IsVisible)
                {
                    productionBar.ShapeComboBox_SelectImage.Visibility = System.Windows.Visibility.Hidden;
                    productionBar.ShapeComboBox_SelectImageBorder.Visibility = System.Windows.Visibility.Hidden;
                    productionBar.ShapeListBox01.Visibility = System.Windows.Visibility.Visible;
                    if (eraserSelectComboBoxIndexProperty > -1)
                    {
                        productionBar.Button108.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        productionBar.Button108.Visibility = Visibility.Hidden;
                    }
                }
                else if (productionBar.ShapeComboBoxPullDownButton.IsVisible)
                {
                    if (sender.GetType().Name.Equals("ListBox"))
                    {
                        // The preview image name is "Shape01_" plus the index as four zero-padded
                        // digits; index 5 looks up "Shape01_0005". An element with that name must
                        // exist, or reading Source fails.
                        var shapeImage = (Image)productionBar.FindName("Shape01_" + string.Format("{0:D4}", (sender as ListBox).SelectedIndex));
                        productionBar.ShapeComboBox_SelectImage.Source = shapeImage.Source;
                    }

                    // In ShapeListBox01, indices 3 through 10 count as shapes and are converted.
                    // Any other index is stored unchanged as the eraser index. Either way the
                    // other field is set to -1, so at most one of the two is selected.
                    if (productionBar.ShapeListBox01.SelectedIndex >= 3 && productionBar.ShapeListBox01.SelectedIndex <= 10)
                    {
                        // In the row layout the converter turns a shape index into Items.Count -
                        // index - 1. With 11 items, index 3 gives 7 and index 10 gives 0.
                        shapeSelectComboBoxIndexProperty = ListBoxSelectIndexConvert(productionBar.ShapeListBox01);
                        eraserSelectComboBoxIndexProperty = -1;
                        productionBar.Button108.Visibility = Visibility.Hidden;
                    }
                    else
                    {
                        shapeSelectComboBoxIndexProperty = -1;
                        eraserSelectComboBoxIndexProperty = productionBar.ShapeListBox01.SelectedIndex;
                        productionBar.Button108.Visibility = Visibility.Visible;
                    }

                    productionBar.ShapeListBox01.Visibility = System.Windows.Visibility.Hidden;
                    productionBar.ShapeComboBox_SelectImage.Visibility = System.Windows.Visibility.Visible;
                    productionBar.ShapeComboBox_SelectImageBorder.Visibility = Visibility.Visible;
                }
                else
                {
                    // Neither preview nor pull-down button is visible, which is the column layout
                    // that DrawingToolVisible sets up. A shape click here clears the eraser list
                    // first.
                    productionBar.EraserListBox04.SelectedIndex = -1;

                    // The other shape list is cleared before the conversion, because
                    // ListBoxSelectIndexConvert decides which column list is active from whether
                    // ShapeListBox04_01 has a selection.
                    if (senderName.Equals("ShapeListBox04_01"))
                    {
                        productionBar.ShapeListBox04_02.SelectedIndex = -1;
                        eraserSelectComboBoxIndexProperty = -1;
                        productionBar.Button108.Visibility = Visibility.Hidden;
                        shapeSelectComboBoxIndexProperty = ListBoxSelectIndexConvert(productionBar.ShapeListBox04_01);
                        // ShapeListBox01 is mirrored so the row-layout preview matches.
                        // ShapeListBox04_01 entry 0 maps to row index 7, and ShapeListBox04_02
                        // entry 0 maps to row index 3 below.
                        productionBar.ShapeListBox01.SelectedIndex = 7 + productionBar.ShapeListBox04_01.SelectedIndex;
                    }
                    else
                    {
                        productionBar.ShapeListBox04_01.SelectedIndex = -1;
                        eraserSelectComboBoxIndexProperty = -1;
                        productionBar.Button108.Visibility = Visibility.Hidden;
                        // With ShapeListBox04_01 already cleared, the converter's second-list
                        // formula applies. With four items in each list, entry 0 here stores 4 - 0
                        // + 4 - 1 = 7.
                        shapeSelectComboBoxIndexProperty = ListBoxSelectIndexConvert(productionBar.ShapeListBox04_02);
                        productionBar.ShapeListBox01.SelectedIndex = 3 + productionBar.ShapeListBox04_02.SelectedIndex;
                    }
                }
            }
            else if (senderNameType.Contains("Eraser"))
            {
                // An eraser click clears both column shape lists, keeps Button108 visible and
                // mirrors the stored eraser index into ShapeListBox01. In the column layout the
                // converter returns the eraser list's index unchanged; in the row layout it
                // reverses it.
                productionBar.ShapeListBox04_01.SelectedIndex = -1;
                productionBar.ShapeListBox04_02.SelectedIndex = -1;
                productionBar.Button108.Visibility = Visibility.Visible;
                shapeSelectComboBoxIndexProperty = -1;
                eraserSelectComboBoxIndexProperty = ListBoxSelectIndexConvert(productionBar.EraserListBox04);
                productionBar.ShapeListBox01.SelectedIndex = eraserSelectComboBoxIndexProperty;
            }
            else if (senderNameType.Contains("PenSize"))
            {
                // Pen size follows the same open or close toggle as the shape picker, without the
                // shape and eraser split.
                if (productionBar.PenSizeComboBox_SelectImage.IsVisible)
                {
                    productionBar.PenSizeComboBox_SelectImage.Visibility = System.Windows.Visibility.Hidden;
                    productionBar.PenSizeComboBox_SelectImageBorder.Visibility = System.Windows.Visibility.Hidden;
                    productionBar.PenSizeListBox.Visibility = System.Windows.Visibility.Visible;
                }
                else if (productionBar.PenSizeComboBoxPullDownButton.IsVisible)
                {
                    if (sender.GetType().Name.Equals("ListBox"))
                    {
                        // Pen size image names have no underscore; index 2 looks up "PenSize0002".
                        var penSizeImage = (Image)productionBar.FindName("PenSize" + string.Format("{0:D4}", (sender as ListBox).SelectedIndex));
                        productionBar.PenSizeComboBox_SelectImage.Source = penSizeImage.Source;
                    }

                    productionBar.PenSizeListBox.Visibility = System.Windows.Visibility.Hidden;
                    productionBar.PenSizeComboBox_SelectImage.Visibility = System.Windows.Visibility.Visible;
                    productionBar.PenSizeComboBox_SelectImageBorder.Visibility = Visibility.Visible;
                }
                // Pen size stores the raw list index, unlike pen color and guide grid, which go
                // through the converter.
                penSizeSelectComboBoxIndexProperty = productionBar.PenSizeListBox.SelectedIndex;
            }
            else if (senderNameType.Contains("PenColor"))
            {
                if (productionBar.PenColorComboBox_SelectImage.IsVisible)
                {
                    productionBar.PenColorComboBox_SelectImage.Visibility = System.Windows.Visibility.Hidden;
                    productionBar.PenColorComboBox_SelectImageBorder.Visibility = System.Windows.Visibility.Hidden;
                    productionBar.PenColorListBox.Visibility = System.Windows.Visibility.Visible;
                }
                else if (productionBar.PenColorComboBoxPullDownButton.IsVisible)
                {
                    if (sender.GetType().Name.Equals("ListBox"))
                    {
                        var penColorImage = (Image)productionBar.FindName("PenColor" + string.Format("{0:D4}", (sender as ListBox).SelectedIndex));
                        productionBar.PenColorComboBox_SelectImage.Source = penColorImage.Source;
                    }

                    productionBar.PenColorListBox.Visibility = System.Windows.Visibility.Hidden;
                    productionBar.PenColorComboBox_SelectImage.Visibility = System.Windows.Visibility.Visible;
                    productionBar.PenColorComboBox_SelectImageBorder.Visibility = Visibility.Visible;
                }
                // Pen color goes through the converter's reversing rule in both layouts. With
                // seven entries, index 0 stores 6 and index 6 stores 0.
                penColorSelectComboBoxIndexProperty = ListBoxSelectIndexConvert(productionBar.PenColorListBox);
            }
            else if (senderNameType.Contains("GuideGrid"))
            {
                if (productionBar.GuideGridComboBox_SelectImage.IsVisible)
                {
                    productionBar.GuideGridComboBox_SelectImage.Visibility = System.Windows.Visibility.Hidden;
                    productionBar.GuideGridComboBox_SelectImageBorder.Visibility = System.Windows.Visibility.Hidden;
                    productionBar.GuideGridListBox.Visibility = System.Windows.Visibility.Visible;
                }
                else if (productionBar.GuideGridComboBoxPullDownButton.IsVisible)
                {
                    if (sender.GetType().Name.Equals("ListBox"))
                    {
                        var guideGridImage = (Image)productionBar.FindName("GuideGrid" + string.Format("{0:D4}", (sender as ListBox).SelectedIndex));
                        productionBar.GuideGridComboBox_SelectImage.Source = guideGridImage.Source;
                    }

                    productionBar.GuideGridListBox.Visibility = System.Windows.Visibility.Hidden;
                    productionBar.GuideGridComboBox_SelectImage.Visibility = System.Windows.Visibility.Visible;
                    productionBar.GuideGridComboBox_SelectImageBorder.Visibility = Visibility.Visible;
                }
                // Guide grid is reversed the same way. With three entries, index 0 stores 2.
                guideGridSelectComboBoxIndexProperty = ListBoxSelectIndexConvert(productionBar.GuideGridListBox);
            }
        }

        /// <summary>
        /// Maps a list's selected position to a stored index. The rule depends on columnViewLayout
        /// and on the list's name, so renaming a list changes which formula applies.
        /// </summary>
        public int ListBoxSelectIndexConvert(ListBox listBox)
        {
            if (!App.tbBlockManage.productionBarViewLayout.columnViewLayout)
            {
                if (listBox.Name.Contains("Shape"))
                {
                    if (listBox.SelectedIndex >= 3 && listBox.SelectedIndex <= 10)
                    {
                        // Row layout shape entries 3 through 10 are reversed as Items.Count -
                        // SelectedIndex - 1. Entries outside that range are returned unchanged on
                        // the next line.
                        return -(listBox.SelectedIndex - listBox.Items.Count) - 1;
                    }
                    return listBox.SelectedIndex;
                }
                // Every list without "Shape" in its name is reversed in the row layout,
                // EraserListBox04 included.
                return -(listBox.SelectedIndex - listBox.Items.Count) - 1;
            }

            if (App.tbBlockManage.productionBarViewLayout.columnViewLayout)
            {
                if (listBox.Name.Contains("Shape"))
                {
                    // どちらが選択されている？
                    if (productionBar.ShapeListBox04_01.SelectedIndex > -1)
                    {
                        // The first column list maps onto 0 to Items.Count - 1 in reverse. With
                        // four items, entry 0 gives 3 and entry 3 gives 0.
                        return -(listBox.SelectedIndex - productionBar.ShapeListBox04_01.Items.Count) - 1;
                    }
                    // The second column list is reversed and then offset by the first list's
                    // count. With four items in each, entry 0 gives 7 and entry 3 gives 4, so the
                    // two lists together cover 0 to 7 without overlap.
                    return -(listBox.SelectedIndex - productionBar.ShapeListBox04_02.Items.Count) + productionBar.ShapeListBox04_01.Items.Count - 1;
                }
                else if (listBox.Name.Equals("EraserListBox04"))
                {
                    // In the column layout the eraser list's position is stored unchanged, and
                    // DrawingToolVisible writes it straight back into EraserListBox04.
                    return listBox.SelectedIndex;
                }
                return -(listBox.SelectedIndex - listBox.Items.Count) - 1;
            }

            return -1;
        }

        /// <summary>
        /// Shows the drawing tools (true) or hides them (false) for the current layout. It rebuilds
        /// list selections and preview images from the stored index fields, so those fields must be
        /// set before it is called.
        /// </summary>
        private void DrawingToolVisible(bool visibleFlag)
        {
            if (visibleFlag)
            {
                // Row layout: all list boxes are hidden first, and only the collapsed previews are
                // shown later.
                if (!App.tbBlockManage.productionBarViewLayout.columnViewLayout)
                {
                    productionBar.ShapeListBox01.Visibility = System.Windows.Visibility.Hidden;
                    productionBar.ShapeListBox04_01.Visibility = System.Windows.Visibility.Hidden;
                    productionBar.ShapeListBox04_02.Visibility = System.Windows.Visibility.Hidden;
                    productionBar.EraserListBox04.Visibility = System.Windows.Visibility.Hidden;
                    productionBar.PenSizeListBox.Visibility = System.Windows.Visibility.Hidden;
                    productionBar.PenColorListBox.Visibility = System.Windows.Visibility.Hidden;
                    productionBar.GuideGridListBox.Visibility = System.Windows.Visibility.Hidden;

                    // Makes sure at most one of the two column shape lists keeps a selection.
                    if (productionBar.ShapeListBox04_01.SelectedIndex > -1)
                    {
                        productionBar.ShapeListBox04_02.SelectedIndex = -1;
                    }
                    else
                    {
                        productionBar.ShapeListBox04_01.SelectedIndex = -1;
                    }
                    // A stored eraser moves ShapeListBox01 to that index so the shape preview
                    // shows the eraser. Button108 stays hidden in NoneImportMode.
                    if (eraserSelectComboBoxIndexProperty > -1)
                    {
                        productionBar.ShapeListBox01.SelectedIndex = eraserSelectComboBoxIndexProperty;

                        if (controlModeStatusFlag != ControlMode.NoneImportMode)
                            productionBar.Button108.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        productionBar.Button108.Visibility = Visibility.Hidden;
                    }

                    // All four previews are reloaded from their lists' current indices. Each list
                    // therefore needs a selection with a matching named image; index -1 would
                    // format as "-0001".
                    var shapeImage = (Image)productionBar.FindName("Shape01_" + string.Format("{0:D4}", productionBar.ShapeListBox01.SelectedIndex));
                    productionBar.ShapeComboBox_SelectImage.Source = shapeImage.Source;
                    shapeImage = (Image)productionBar.FindName("PenSize" + string.Format("{0:D4}", productionBar.PenSizeListBox.SelectedIndex));
                    productionBar.PenSizeComboBox_SelectImage.Source = shapeImage.Source;
                    shapeImage = (Image)productionBar.FindName("PenColor" + string.Format("{0:D4}", productionBar.PenColorListBox.SelectedIndex));
                    productionBar.PenColorComboBox_SelectImage.Source = shapeImage.Source;
                    shapeImage = (Image)productionBar.FindName("GuideGrid" + string.Format("{0:D4}", productionBar.GuideGridListBox.SelectedIndex));
                    productionBar.GuideGridComboBox_SelectImage.Source = shapeImage.Source;

                    // The pickers are shown only in record, presentation, member-edit and
                    // play-select modes. In any other mode the previews are refreshed but their
                    // visibility is left unchanged.
                    if ((controlModeStatusFlag == ControlMode.RecordMode) || (controlModeStatusFlag == ControlMode.PresentationMode) || (controlModeStatusFlag == ControlMode.MemberEditMode) || (controlModeStatusFlag == ControlMode.PlaySelectMode))
                    {
                        productionBar.ShapeComboBoxPullDownButton.Visibility = Visibility.Visible;
                        productionBar.ShapeComboBox_SelectImageBorder.Visibility = Visibility.Visible;
                        productionBar.ShapeComboBox_SelectImage.Visibility = Visibility.Visible;
                        productionBar.PenSizeComboBoxPullDownButton.Visibility = Visibility.Visible;
                        productionBar.PenSizeComboBox_SelectImageBorder.Visibility = Visibility.Visible;
                        productionBar.PenSizeComboBox_SelectImage.Visibility = Visibility.Visible;
                        productionBar.PenColorComboBoxPullDownButton.Visibility = Visibility.Visible;
                        productionBar.PenColorComboBox_SelectImageBorder.Visibility = Visibility.Visible;
                        productionBar.PenColorComboBox_SelectImage.Visibility = Visibility.Visible;
                        productionBar.GuideGridComboBoxPullDownButton.Visibility = Visibility.Visible;
                        productionBar.GuideGridComboBox_SelectImageBorder.Visibility = Visibility.Visible;
                        productionBar.GuideGridComboBox_SelectImage.Visibility = Visibility.Visible;
                    }
                }
                else
                {
                    // Column layout: every row-layout preview, pull-down button and ShapeListBox01
                    // is hidden so only the side-by-side lists can show.
                    productionBar.ShapeComboBoxPullDownButton.Visibility = System.Windows.Visibility.Hidden;
                    productionBar.ShapeComboBox_SelectImageBorder.Visibility = System.Windows.Visibility.Hidden;
                    productionBar.ShapeComboBox_SelectImage.Visibility = System.Windows.Visibility.Hidden;
                    productionBar.ShapeListBox01.Visibility = Visibility.Hidden;

                    productionBar.PenSizeComboBoxPullDownButton.Visibility = System.Windows.Visibility.Hidden;
                    productionBar.PenSizeComboBox_SelectImageBorder.Visibility = System.Windows.Visibility.Hidden;
                    productionBar.PenSizeComboBox_SelectImage.Visibility = System.Windows.Visibility.Hidden;
                    productionBar.PenColorComboBoxPullDownButton.Visibility = System.Windows.Visibility.Hidden;
                    productionBar.PenColorComboBox_SelectImageBorder.Visibility = System.Windows.Visibility.Hidden;
                    productionBar.PenColorComboBox_SelectImage.Visibility = System.Windows.Visibility.Hidden;
                    productionBar.GuideGridComboBoxPullDownButton.Visibility = System.Windows.Visibility.Hidden;
                    productionBar.GuideGridComboBox_SelectImageBorder.Visibility = System.Windows.Visibility.Hidden;
                    productionBar.GuideGridComboBox_SelectImage.Visibility = System.Windows.Visibility.Hidden;

                    // A stored shape clears the eraser list. Otherwise both shape lists are
                    // cleared and the eraser list is set back from the stored eraser index.
                    if (shapeSelectComboBoxIndexProperty > -1)
                    {
                        productionBar.EraserListBox04.SelectedIndex = -1;
                        productionBar.Button108.Visibility = Visibility.Hidden;
                    }
                    else
                    {
                        productionBar.ShapeListBox04_01.SelectedIndex = -1;
                        productionBar.ShapeListBox04_02.SelectedIndex = -1;
                        productionBar.EraserListBox04.SelectedIndex = eraserSelectComboBoxIndexProperty;

                        if(controlModeStatusFlag != ControlMode.NoneImportMode)
                            productionBar.Button108.Visibility = Visibility.Visible;
                    }

                    // The shape preview is refreshed even in the column layout, so it is current
                    // if the layout switches back.
                    var shapeImage = (Image)productionBar.FindName("Shape01_" + string.Format("{0:D4}", productionBar.ShapeListBox01.SelectedIndex));
                    productionBar.ShapeComboBox_SelectImage.Source = shapeImage.Source;

                    // As in the row layout, the lists appear only in the four listed modes.
                    if ((controlModeStatusFlag == ControlMode.RecordMode) || (controlModeStatusFlag == ControlMode.PresentationMode) || (controlModeStatusFlag == ControlMode.MemberEditMode) || (controlModeStatusFlag == ControlMode.PlaySelectMode))
                    {
                        productionBar.ShapeListBox04_01.Visibility = System.Windows.Visibility.Visible;
                        productionBar.ShapeListBox04_02.Visibility = System.Windows.Visibility.Visible;
                        productionBar.EraserListBox04.Visibility = System.Windows.Visibility.Visible;
                        productionBar.PenSizeListBox.Visibility = System.Windows.Visibility.Visible;
                        productionBar.PenColorListBox.Visibility = System.Windows.Visibility.Visible;
                        productionBar.GuideGridListBox.Visibility = System.Windows.Visibility.Visible;
                    }
                }
            }
            else
            {
                // Hiding always closes the size, color and grid lists, then hides the
                // layout-specific controls. Selections and stored indices are left as they are, so
                // showing the tools again restores them.
                productionBar.PenSizeListBox.Visibility = System.Windows.Visibility.Hidden;
                productionBar.PenColorListBox.Visibility = System.Windows.Visibility.Hidden;
                productionBar.GuideGridListBox.Visibility = System.Windows.Visibility.Hidden;

                if (!App.tbBlockManage.productionBarViewLayout.columnViewLayout)
                {
                    productionBar.ShapeComboBoxPullDownButton.Visibility = System.Windows.Visibility.Hidden;
                    productionBar.ShapeComboBox_SelectImageBorder.Visibility = System.Windows.Visibility.Hidden;
                    productionBar.ShapeComboBox_SelectImage.Visibility = System.Windows.Visibility.Hidden;
                    productionBar.ShapeListBox01.Visibility = Visibility.Hidden;
                    productionBar.Button108.Visibility = Visibility.Hidden;

                    productionBar.PenSizeComboBoxPullDownButton.Visibility = System.Windows.Visibility.Hidden;
                    productionBar.PenSizeComboBox_SelectImageBorder.Visibility = System.Windows.Visibility.Hidden;
                    productionBar.PenSizeComboBox_SelectImage.Visibility = System.Windows.Visibility.Hidden;
                    productionBar.PenColorComboBoxPullDownButton.Visibility = System.Windows.Visibility.Hidden;
                    productionBar.PenColorComboBox_SelectImageBorder.Visibility = System.Windows.Visibility.Hidden;
                    productionBar.PenColorComboBox_SelectImage.Visibility = System.Windows.Visibility.Hidden;
                    productionBar.GuideGridComboBoxPullDownButton.Visibility = System.Windows.Visibility.Hidden;
                    productionBar.GuideGridComboBox_SelectImageBorder.Visibility = System.Windows.Visibility.Hidden;
                    productionBar.GuideGridComboBox_SelectImage.Visibility = System.Windows.Visibility.Hidden;
                }
                else
                {
                    productionBar.ShapeListBox04_01.Visibility = System.Windows.Visibility.Hidden;
                    productionBar.ShapeListBox04_02.Visibility = System.Windows.Visibility.Hidden;
                    productionBar.EraserListBox04.Visibility = System.Windows.Visibility.Hidden;
                    productionBar.Button108.Visibility = System.Windows.Visibility.Hidden;
                }
            }
        }

        /// <summary>
        /// Loads fourteen menu images from System\Data under the application base directory and
        /// wires up the top menu. Each call adds the Click handlers again, so it should run only
        /// once per window.
        /// </summary>
        private void TopMenuWindowInitialize()
        {
            Image000_0001 = App.tbBlockManage.tbImage.Load2(AppDomain.CurrentDomain.BaseDirectory + @"System\Data\000_0001.TB3_IMG");
            Image000_0002 = App.tbBlockManage.tbImage.Load2(AppDomain.CurrentDomain.BaseDirectory + @"System\Data\000_0002.TB3_IMG");
            Image000_0003 = App.tbBlockManage.tbImage.Load2(AppDomain.CurrentDomain.BaseDirectory + @"System\Data\000_0003.TB3_IMG");
            Image000_0004 = App.tbBlockManage.tbImage.Load2(AppDomain.CurrentDomain.BaseDirectory + @"System\Data\000_0004.TB3_IMG");
            Image000_0005 = App.tbBlockManage.tbImage.Load2(AppDomain.CurrentDomain.BaseDirectory + @"System\Data\000_0005.TB3_IMG");
            Image000_0006 = App.tbBlockManage.tbImage.Load2(AppDomain.CurrentDomain.BaseDirectory + @"System\Data\000_0006.TB3_IMG");
            Image000_0007 = App.tbBlockManage.tbImage.Load2(AppDomain.CurrentDomain.BaseDirectory + @"System\Data\000_0007.TB3_IMG");
            Image000_0008 = App.tbBlockManage.tbImage.Load2(AppDomain.CurrentDomain.BaseDirectory + @"System\Data\000_0008.TB3_IMG");
            Image000_0009 = App.tbBlockManage.tbImage.Load2(AppDomain.CurrentDomain.BaseDirectory + @"System\Data\000_0009.TB3_IMG");
            Image000_0010 = App.tbBlockManage.tbImage.Load2(AppDomain.CurrentDomain.BaseDirectory + @"System\Data\000_0010.TB3_IMG");
            Image000_0011 = App.tbBlockManage.tbImage.Load2(AppDomain.CurrentDomain.BaseDirectory + @"System\Data\000_0011.TB3_IMG");
            Image000_0012 = App.tbBlockManage.tbImage.Load2(AppDomain.CurrentDomain.BaseDirectory + @"System\Data\000_0012.TB3_IMG");
            Image000_0013 = App.tbBlockManage.tbImage.Load2(AppDomain.CurrentDomain.BaseDirectory + @"System\Data\000_0013.TB3_IMG");
            Image000_0014 = App.tbBlockManage.tbImage.Load2(AppDomain.CurrentDomain.BaseDirectory + @"System\Data\000_0014.TB3_IMG");

            // Replaces the window's DataContext with an anonymous object whose property names are
            // what the bindings resolve against. Its properties are read-only copies of the field
            // references, so later reassigning the Image000_* fields does not update it.
            this.DataContext = new
            {
                TopMenuNormalModeOnImageSource = Image000_0001,
                TopMenuRecordModeOnImageSource = Image000_0002,
                TopMenuPresenModeOnImageSource = Image000_0003,
                TopMenuEditOffImageSource = Image000_0004,
                TopMenuSettingOffImageSource = Image000_0005,

                TopMenuNormalModeOffImageSource = Image000_0006,
                TopMenuRecordModeOffImageSource = Image000_0007,
                TopMenuPresenModeOffImageSource = Image000_0008,
                TopMenuEditOnImageSource = Image000_0009,
                TopMenuSettingOnImageSource = Image000_0010,

                TopMenuNormalModeOnBackgroundImageSource = Image000_0011,
                TopMenuRecordModeOnBackgroundImageSource = Image000_0012,
                TopMenuPresenModeOnBackgroundImageSource = Image000_0013,
                TopMenuMenuBackgroundImageSource = Image000_0014
            };

            // Minimize and close are wired unconditionally, while the mode buttons below depend on
            // function flags.
            TopMenu_MinimizeButton.Click += MainWindowMinimize_Click;
            TopMenu_CloseButton.Click += AppExit_Click;

            // The label uses localized font, size and message entry 0. Each button below uses the
            // same entry number for all three lookups, from 1 to 5.
            TopMenu_ProductionModeLabel.FontFamily = new System.Windows.Media.FontFamily(tbLocalize.FontNameGet(0));
            TopMenu_ProductionModeLabel.FontSize = tbLocalize.FontSizeGet(0);
            TopMenu_ProductionModeLabel.Content = tbLocalize.StatusAndControlMessageSearch(@"C", 0, null);

            // Each mode button is configured, wired and made visible only when its entry in
            // mainFunctionFlagList is ON_FUNCTION. Otherwise it keeps whatever state it already
            // had.
            if (App.tbBase.mainFunctionFlagList[(int)MainFunctionFlag.NormalMode] == (int)FunctionFlag.ON_FUNCTION)
            {
                TopMenu_NormalModeButton.FontFamily = new System.Windows.Media.FontFamily(tbLocalize.FontNameGet(1));
                TopMenu_NormalModeButton.FontSize = tbLocalize.FontSizeGet(1);
                TopMenu_NormalModeButton.Content = tbLocalize.StatusAndControlMessageSearch(@"C", 1, null);
                TopMenu_NormalModeButton.Click += NormalModeButton_Click;
                TopMenu_NormalModeButton.Visibility = System.Windows.Visibility.Visible;
            }
            if (App.tbBase.mainFunctionFlagList[(int)MainFunctionFlag.RecordMode] == (int)FunctionFlag.ON_FUNCTION)
            {
                TopMenu_RecordModeButton.FontFamily = new System.Windows.Media.FontFamily(tbLocalize.FontNameGet(2));
                TopMenu_RecordModeButton.FontSize = tbLocalize.FontSizeGet(2);
                TopMenu_RecordModeButton.Content = tbLocalize.StatusAndControlMessageSearch(@"C", 2, null);
                TopMenu_RecordModeButton.Click += RecordModeButton_Click;
                TopMenu_RecordModeButton.Visibility = System.Windows.Visibility.Visible;
            }
            if (App.tbBase.mainFunctionFlagList[(int)MainFunctionFlag.PresenMode] == (int)FunctionFlag.ON_FUNCTION)
            {
                TopMenu_PresenModeButton.FontFamily = new System.Windows.Media.FontFamily(tbLocalize.FontNameGet(3));
                TopMenu_PresenModeButton.FontSize = tbLocalize.FontSizeGet(3);
                TopMenu_PresenModeButton.Content = tbLocalize.StatusAndControlMessageSearch(@"C", 3, null);
                TopMenu_PresenModeButton.Click += PresenModeButton_Click;
                TopMenu_PresenModeButton.Visibility = System.Windows.Visibility.Visible;
            }
            if (App.tbBase.mainFunctionFlagList[(int)MainFunctionFlag.Editmode] == (int)FunctionFlag.ON_FUNCTION)
            {
                TopMenu_EditButton.FontFamily = new System.Windows.Media.FontFamily(tbLocalize.FontNameGet(4));
                TopMenu_EditButton.FontSize = tbLocalize.FontSizeGet(4);
                TopMenu_EditButton.Content = "     " + tbLocalize.StatusAndControlMessageSearch(@"C", 4, null);
                TopMenu_EditButton.Click += EditButton_Click;
                TopMenu_EditButton.Visibility = System.Windows.Visibility.Visible;
            }
            if (App.tbBase.mainFunctionFlagList[(int)MainFunctionFlag.Setting] == (int)FunctionFlag.ON_FUNCTION)
            {
                TopMenu_SettingButton.FontFamily = new System.Windows.Media.FontFamily(tbLocalize.FontNameGet(5));
                TopMenu_SettingButton.FontSize = tbLocalize.FontSizeGet(5);
                TopMenu_SettingButton.Content = "    " + tbLocalize.StatusAndControlMessageSearch(@"C", 5, null);
                TopMenu_SettingButton.Click += SettingButton_Click;
                TopMenu_SettingButton.Visibility = System.Windows.Visibility.Visible;
            }
        }

        /// <summary>
        /// The stack state starts at Standby.
        /// </summary>
        ProductTypes stackState = ProductTypes.Standby;

        /// <summary>
        /// Reverses indices 0 through 10, so 0 maps to 10 and 10 maps to 0.
        /// </summary>
        Dictionary<int, int> DrawingShapeTable = new System.Collections.Generic.Dictionary<int, int>()
        {
            { 0, 10 },
            { 1, 8 },
            { 2, 9 },
            { 3, 7 },
            { 4, 6 },
            { 5, 5 },
            { 6, 4 },
            { 7, 3 },
            { 8, 2 },
            { 9, 1 },
            { 10, 0 }
        };
        /// <summary>
        /// Identity mapping for sizes 0 through 2.
        /// </summary>
        Dictionary<int, int> DrawingSizeTable = new System.Collections.Generic.Dictionary<int, int>()
        {
            { 0, 0 },
            { 1, 1 },
            { 2, 2 },
        };
        /// <summary>
        /// Reverses indices 0 through 6, so 0 maps to 6 and 6 maps to 0.
        /// </summary>
        Dictionary<int, int> DrawingColorTable = new System.Collections.Generic.Dictionary<int, int>()
        {
            { 0, 6 },
            { 1, 5 },
            { 2, 4 },
            { 3, 3 },
            { 4, 2 },
            { 5, 1 },
            { 6, 0 },
        };
        /// <summary>
        /// Rotates three indices: 0 maps to 1, 1 maps to 2 and 2 maps to 0.
        /// </summary>
        Dictionary<int, int> DrawingGuideTable = new System.Collections.Generic.Dictionary<int, int>()
        {
            { 0, 1 },
            { 1, 2 },
            { 2, 0 },
        };

        string productName = "";
        int deviceId = -1;

        //----------------------------------------------------------------------
        public MainWindow()
        {
            // Named elements such as PenCanvas and the draw layers exist only after
            // InitializeComponent, so every line below must come after it.
            InitializeComponent();

            // Press-and-hold on the pen canvas follows the PressAndHoldEnabled user setting.
            System.Windows.Input.Stylus.SetIsPressAndHoldEnabled(this.PenCanvas, TB3_System.Properties.Settings.Default.PressAndHoldEnabled);

            // The localizer must exist before TopMenuWindowInitialize reads fonts and messages
            // from it.
            tbLocalize = new TB_Localize("1000");

            // LineDrawLayer
            RenderOptions.SetBitmapScalingMode(LineDrawLayer, BitmapScalingMode.NearestNeighbor);
            // Nearest-neighbor scaling and aliased edges keep line, auxiliary and cursor pixels
            // hard-edged instead of smoothed.
            RenderOptions.SetBitmapScalingMode(AuxLineDrawLayer, BitmapScalingMode.NearestNeighbor);
            RenderOptions.SetBitmapScalingMode(CursorDrawLayer, BitmapScalingMode.NearestNeighbor);
            RenderOptions.SetBitmapScalingMode(PenCanvas, BitmapScalingMode.NearestNeighbor);

            RenderOptions.SetEdgeMode(LineDrawLayer, EdgeMode.Aliased);
            RenderOptions.SetEdgeMode(AuxLineDrawLayer, EdgeMode.Aliased);
            RenderOptions.SetEdgeMode(CursorDrawLayer, EdgeMode.Aliased);

            // PenCanvas

            BitmapCache cache = new BitmapCache() { RenderAtScale = 1d, SnapsToDevicePixels = false, EnableClearType = false };

            // One BitmapCache instance is shared by all four layers and renders at scale 1 without
            // ClearType.
            LineDrawLayer.CacheMode = cache;
            AuxLineDrawLayer.CacheMode = cache;
            CursorDrawLayer.CacheMode = cache;
            PenCanvas.CacheMode = cache;

            // These four calls freeze the same shared cache object, so it cannot be changed
            // afterwards through any of the layers.
            LineDrawLayer.CacheMode.Freeze();
            AuxLineDrawLayer.CacheMode.Freeze();
            CursorDrawLayer.CacheMode.Freeze();
            PenCanvas.CacheMode.Freeze();

            this.Loaded += MainWindow_Loaded;
            this.Closed += MainWindow_Closed;

            // A left press anywhere on the window reaches windowDragMove.
            this.MouseLeftButtonDown += new MouseButtonEventHandler(windowDragMove);
        }

        ~MainWindow()
        {
            // Runs on the garbage collector's finalizer thread whenever the window is finalized,
            // not when it is closed.
            tbLocalize.Dispoase();
        }

        //----------------------------------------------------------------------
        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // If initialization fails, system data is deleted, the error is logged and the window
            // closes. The return skips the update check.
            if (TB3_System_Initialize() == false)
            {
                App.tbBase.SystemDataDelete("");
                App.tbBase.LogFile("error.");
                Console.WriteLine("error.");
                Close();
                return;
            }

            if (TB3_System.Properties.Settings.Default.CheckUpdate == true)
            {
                // The update check runs only when the CheckUpdate user setting is true, and it
                // passes the edition version.
                CheckUpdate(editionVersion);
            }
        }

        private void CheckUpdate(string sysver)
        {
            // The UI scheduler is captured on the calling thread so the continuation can create
            // and show the dialog on the WPF thread.
            var ui = TaskScheduler.FromCurrentSynchronizationContext();

            Task.Run(() =>
            {
                try
                {
                    // ログファイルの削除
                    SystemUpdater.DeleteUpdateLog();

                    // アップデートのチェック
                    return SystemUpdater.UpdateCheck(sysver);
                }
                catch (Exception)
                {
                    // Any exception from deleting the log or checking for updates becomes false,
                    // so reading update.Result in the continuation does not rethrow it.
                    return false;
                }
            })
            .ContinueWith(update =>
            {
                // アップデートのチェック
                if (update.Result)
                {
                    // ダイアログ表示
                    UpdateViewModel vm = new UpdateViewModel(true, editionVersion);

                    var updateWindow = new UpdateWindow(vm);
                    updateWindow.Owner = this;
                    // ShowDialog blocks the continuation until the dialog closes, and only then is
                    // vm.IsUpdate read.
                    updateWindow.ShowDialog();

                    // このタスク実行中にExitメソッドが呼ばれる場合は
                    //  適切なアプリケーションの終了処理がされないので
                    if (vm.IsUpdate)
                    {
                        Close();
                    }
                }

            }, ui);
        }
    }
}
