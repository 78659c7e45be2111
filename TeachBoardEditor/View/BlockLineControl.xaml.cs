/*
 * Handles selection and drag and drop for one line of block items shown in a ListBox, and hands
 * the item logic to the DataContext, whose members are resolved only at run time. Mouse, stylus
 * and touch handlers each turn their position into ListBox coordinates and call the same three
 * steps. PushDown records the press and whether it hit an item. DragMove starts a Move drag of the
 * selected items. ReleaseUp narrows a multi-selection and clears the flags. While a drag is over
 * the line, a box adorner follows the cursor and an item adorner marks the item under it. The drop
 * handler adds or replaces items at the hit index.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows;
using System.Windows.Input;
using TeachBoardEditor.ViewModel;

namespace TeachBoardEditor.View
{
    public partial class BlockLineControl : UserControl
    {
        // dynamic return Model class DataContext return function
        dynamic vm {  get { return this.DataContext; } }

        // DragItems Layer
        private AdornerLayer boxLayer { get; set; }
        /// <summary>
        /// Layer that holds itemAdorner, the marker on the ListBoxItem under the drag; it is kept
        /// so the adorner can be removed from the same layer later.
        /// </summary>
        private AdornerLayer itemLayer { get; set; }

        // DragItems Adorer (move BlockItem Visual)
        private DragBoxAdorner boxAdorner { get; set; }
        private DragItemAdorner itemAdorner { get; set; }

        /// <summary>
        /// Index in blockLine.Items of the item that itemAdorner marks, or -1 when no item is
        /// marked.
        /// </summary>
        private int lineIndex { get; set; }
        /// <summary>
        /// True while a press that began on a ListBoxItem is in progress; DragMove starts a drag
        /// only while it is set, and LineBox_Drop reads it to choose between replacing and adding.
        /// </summary>
        private bool innerItems { get; set; }
        /// <summary>
        /// Set when a press lands on an item that is already part of a multi-selection, so that
        /// ReleaseUp can narrow the selection to that item.
        /// </summary>
        private bool duplicateItem { get; set; }

        /// <summary>
        /// Id of the touch device that last started a drag, or -1 when there is none.
        /// </summary>
        private int touchID { get; set; }

        public BlockLineControl()
        {
            InitializeComponent();
            // -1 means no item is marked and no touch has started a drag.
            lineIndex = -1;
            innerItems = false;
            duplicateItem = false;
            touchID = -1;
        }

        /// <summary>
        /// Hit-tests the ListBox at a point in its own coordinates and asks the view model's
        /// FindTypeItem for the ListBoxItem that holds the hit element; callers treat a null result
        /// as a point over no item.
        /// </summary>
        private ListBoxItem GetSelectionItem(ListBox listbox, Point point)
        {
            var element = listbox.InputHitTest(point);
            return vm.FindTypeItem(element as DependencyObject, typeof(ListBoxItem));
        }

        /// <summary>
        /// Runs as the drag enters each item. The adorner is rebuilt only when the item differs
        /// from the one last marked, so re-entering the same item keeps its marker.
        /// </summary>
        private void LineBoxItem_DragEnter(object sender, DragEventArgs e)
        {
            var target = sender as ListBoxItem;
            var targetIndex = blockLine.Items.IndexOf(target.Content);
            if (targetIndex != lineIndex)
            {
                // The previous marker is removed first, so at most one item is marked at a time.
                ItemAdornerInit();     //not insert drag

                itemLayer = AdornerLayer.GetAdornerLayer(blockLine);
                itemAdorner = new DragItemAdorner(target);
                itemLayer.Add(itemAdorner);

                lineIndex = targetIndex;
            }
        }

        private void LineBoxItem_DragOver(object sender, DragEventArgs e)
        {
            return;
        }

        /// <summary>
        /// Drag and drop after Adorner box initialization
        /// </summary>
        private void BoxAdornerInit()
        {
            // The adorner is taken off its layer before it is disposed, and both fields are set to
            // null so that LineBox_DragEnter's null check builds a fresh one on the next entry.
            if (boxLayer != null)
            {
                boxLayer.Remove(boxAdorner);
                boxLayer = null;
            }
            if (boxAdorner != null)
            {
                boxAdorner.Dispose();
                boxAdorner = null;
            }
        }

        /// <summary>
        /// Drag and drop after Adorner item initialization
        /// </summary>
        private void ItemAdornerInit()
        {
            // Same teardown as BoxAdornerInit, applied to the item marker.
            if (itemLayer != null)
            {
                itemLayer.Remove(itemAdorner);
                itemLayer = null;
            }
            if (itemAdorner != null)
            {
                itemAdorner.Dispose();
                itemAdorner = null;
            }
        }

        /// <summary>
        /// Asks the view model whether the dragged data may land on this line. If so, the effect is
        /// Move, and when no box adorner exists a DragBoxAdorner is created at the entry point,
        /// carrying the item the view model extracts from the drag data. Marking the event handled
        /// stops it routing further.
        /// </summary>
        private void LineBox_DragEnter(object sender, DragEventArgs e)
        {
            if (vm.BlockLineDragItemEnabledCheck(e))
            {
                e.Effects = DragDropEffects.Move;

                // Box move adorner display
                if (boxLayer == null && boxAdorner == null)
                {
                    var lbox = sender as ListBox;
                    var dragItem = vm.GetBlockLineDragItem(e);      // Casting DragItem

                    boxLayer = AdornerLayer.GetAdornerLayer(lbox);
                    boxAdorner = new DragBoxAdorner(lbox, e.GetPosition(lbox), dragItem);
                    boxLayer.Add(boxAdorner);
                }
            }
            else
            {
                e.Effects = DragDropEffects.None;
            }
            e.Handled = true;
        }

        /// <summary>
        /// Leaving the line removes both adorners and forgets the marked item, so the next entry
        /// starts fresh.
        /// </summary>
        private void LineBox_DragLeave(object sender, DragEventArgs e)
        {
            BoxAdornerInit();   // Drag and drop after Adorner box initialization
            ItemAdornerInit();  // Drag and drop after Adorner item initialization

            lineIndex = -1;
        }

        /// <summary>
        /// The effect here follows the view model's IntDragItemEnabled flag, not the check made in
        /// LineBox_DragEnter. While a box adorner exists, it is moved to the cursor position
        /// relative to the ListBox.
        /// </summary>
        private void LineBox_PreviewDragOver(object sender, DragEventArgs e)
        {
            if (vm.IntDragItemEnabled)  // Included Item drag
            {
                e.Effects = DragDropEffects.Move;
            }
            else
            {
                e.Effects = DragDropEffects.None;
            }

            if (boxLayer != null && boxAdorner != null)
            {
                boxAdorner.CursorMove(e.GetPosition(sender as ListBox));
            }
            e.Handled = true;
        }

        /// <summary>
        /// Acts only when IntDragItemEnabled is set. The item under the drop point gives the target
        /// index, or -1 when the drop is over empty space. Adorners and lineIndex are cleared in
        /// either case.
        /// </summary>
        private void LineBox_Drop(object sender, DragEventArgs e)
        {
            if (vm.IntDragItemEnabled)  // Included Item drop
            {
                var lbox = sender as ListBox;
                var lineItem = GetSelectionItem(lbox, e.GetPosition(lbox));
                var targetIndex = -1;
                if (lineItem != null)
                {
					targetIndex = lbox.Items.IndexOf(lineItem.Content);
                }

                // DoDragDrop blocks until the drop finishes, so a drag this control started still
                // has innerItems set here and its items are replaced; a drag from elsewhere finds
                // it false and its items are added.
                if (!innerItems)
                {
                    vm.BlockLineDropItemsAdd(e, targetIndex);
                }
                else
                {
                    vm.BlockLineDropItemsReplace(e, targetIndex);
                }

                innerItems = false;
                duplicateItem = false;
            }

            BoxAdornerInit();   // Drag and drop after Adorner box initialization
            ItemAdornerInit();  // Drag and drop after Adorner item initialization

            lineIndex = -1;
        }

        /// <summary>
        /// Mouse events raised by a stylus or touch carry a StylusDevice and are skipped, since the
        /// stylus and touch handlers already process that input; only the left button is used.
        /// </summary>
        private void BlockLine_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.StylusDevice == null)
            {
                if (e.ChangedButton == MouseButton.Left)
                {
                    var lbox = sender as ListBox;
                    var p = e.GetPosition(lbox);
                    this.PushDown(lbox, p);
                }
            }
        }
        private void BlockLine_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (e.StylusDevice == null)
            {
                if (e.ChangedButton == MouseButton.Left)
                {
                    var lbox = sender as ListBox;
                    var p = e.GetPosition(lbox);
                    this.ReleaseUp(lbox, p);
                }
            }
        }
        private void BlockLine_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.StylusDevice == null)
            {
                if (e.LeftButton == MouseButtonState.Pressed)
                {
                    var lbox = sender as ListBox;
                    var p = e.GetPosition(lbox);
                    this.DragMove(lbox, p);
                }
            }
        }

        /// <summary>
        /// Only pen input (TabletDeviceType.Stylus) is handled here; touch screens report
        /// TabletDeviceType.Touch and are left to the touch handlers.
        /// </summary>
        private void BlockLine_PreviewStylusDown(object sender, StylusDownEventArgs e)
        {
            if (e.StylusDevice.TabletDevice.Type == TabletDeviceType.Stylus)
            {
                var lbox = sender as ListBox;
                var p = e.GetPosition(lbox);
                this.PushDown(lbox, p);
            }
        }
        private void BlockLine_PreviewStylusUp(object sender, StylusEventArgs e)
        {
            if (e.StylusDevice.TabletDevice.Type == TabletDeviceType.Stylus)
            {
                var lbox = sender as ListBox;
                var p = e.GetPosition(lbox);
                this.ReleaseUp(lbox, p);
            }
        }
        private void BlockLine_StylusMove(object sender, StylusEventArgs e)
        {
            if (e.StylusDevice.TabletDevice.Type == TabletDeviceType.Stylus)
            {
                var lbox = sender as ListBox;
                var p = e.GetPosition(lbox);
                this.DragMove(lbox, p);
            }
        }

        /// <summary>
        /// Touch passes isfoceselect as true, so PushDown selects the touched item itself.
        /// </summary>
        private void BlockLine_PreviewTouchDown(object sender, TouchEventArgs e)
        {
            var lbox = sender as ListBox;
            var p = e.GetTouchPoint(lbox).Position;
            // A new touch may reuse the id of the last one that dragged.
            touchID = -1;
            this.PushDown(lbox, p, true);
        }
        private void BlockLine_PreviewTouchUp(object sender, TouchEventArgs e)
        {
            var lbox = sender as ListBox;
            var p = e.GetTouchPoint(lbox).Position;
            this.ReleaseUp(lbox, p);
        }
        private void BlockLine_TouchMove(object sender, TouchEventArgs e)
        {
            Console.WriteLine("Touch id :{0}", e.TouchDevice.Id);
            // Each touch starts at most one drag: once DragMove has started one for an id, further
            // moves from that same id are ignored until the next touch down.
            if (touchID != e.TouchDevice.Id)
            {
                var lbox = sender as ListBox;
                var p = e.GetTouchPoint(lbox).Position;
                // DragMove returns true only after a drag has started and DoDragDrop has returned,
                // so only then is this touch id recorded as spent.
                if(this.DragMove(lbox, p))
                    touchID = e.TouchDevice.Id;
            }
        }

        /// <summary>
        /// Hands the press point to the view model through SetStartPoint, then hit-tests for an
        /// item. A press outside every item clears innerItems, so no drag can start from it. With
        /// isfoceselect set, the touched item becomes the selected value unless it already is.
        /// </summary>
        private void PushDown(ListBox lbox, Point dpoint, bool isfoceselect = false)
        {
            vm.SetStartPoint(dpoint);

            var dragSource = GetSelectionItem(lbox, dpoint);
            if (dragSource == null)
                innerItems = false;
            else
            {
                if (isfoceselect && (vm.BlockLineSelectedValue == null || !dragSource.Content.Equals(vm.BlockLineSelectedValue)))
                    vm.BlockLineSelectedValue = dragSource.Content;

                innerItems = true;
                // With several items selected, duplicateItem records whether the press hit one of
                // them; with one or none selected it keeps its value, which the last ReleaseUp
                // cleared.
                if (lbox.SelectedItems.Count > 1)
                {
                    if (dragSource != null && dragSource.IsSelected)
                    {
                        duplicateItem = true;
                    }
                    else
                    {
                        duplicateItem = false;
                    }
                }
            }
        }
        /// <summary>
        /// Narrows a multi-selection on release. Example: A, B and C are selected, and a press and
        /// release both land on B. Then duplicateItem is true, and the selection is cleared and set
        /// back to B alone.
        /// </summary>
        private void ReleaseUp(ListBox lbox, Point upoint)
        {
            #region SelectedItem instance once reset
            if (duplicateItem)
            {
                var dragSource = GetSelectionItem(lbox, upoint);
                if (dragSource != null && dragSource.IsSelected)
                {
                    // SelectedIndex = -1 deselects every item before the released item is selected
                    // again.
                    lbox.SelectedIndex = -1;
                    dragSource.IsSelected = true;
                }
            }
            #endregion

            duplicateItem = false;
            innerItems = false;
        }
        /// <summary>
        /// Returns false and does nothing unless the press hit an item. Otherwise it asks the view
        /// model whether a drag should begin at this point. If so, it passes the view model's
        /// converted selection to DoDragDrop with Move, which blocks until the drop ends.
        /// </summary>
        private bool DragMove(ListBox lbox, Point mpoint)
        {
            // Check if innerItems is true
            if (innerItems == false)
            {
                return false;
            }
            else
            {
                if (vm.BlockItemsDragStart(mpoint))
                {
                    var selecteditems = vm.BlockItemsCasting(lbox.SelectedItems);
                    DragDrop.DoDragDrop(lbox, selecteditems, DragDropEffects.Move);
                    // A drag that ended outside the line never reached LineBox_Drop, and its
                    // mouse-up was taken by the drag loop, so the flag is cleared here.
                    innerItems = false;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Delete passes the converted selected items to the view model's LineItemsDelete; other
        /// keys are left unhandled.
        /// </summary>
        private void LineBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Delete)
            {
                var lbox = sender as ListBox;
                var selecteditems = vm.BlockItemsCasting(lbox.SelectedItems);

                vm.LineItemsDelete(selecteditems);
            }
        }
    }
}
