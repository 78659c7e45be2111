/*
 * Turns mouse, stylus and touch input on the block list into shared steps: a press goes to
 * SingleClick or DoubleClick, a move goes to DragMove, and a release goes to ReleaseUp. Together
 * these keep the selection and start drags of the selected blocks. Drops from outside, the Enter
 * key and focus changes between items are passed to the view model. That view model is reached
 * through a dynamic DataContext, so each vm member is bound at run time and throws there if it is
 * missing. Press handlers set the otherItems and duplicateItem flags, and ReleaseUp reads and
 * clears them, so each gesture depends on a press before its moves and release.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;
using TeachBoardEditor.Model;

namespace TeachBoardEditor.View
{
	/// <summary>
	/// BlockListControl.xaml の相互作用ロジック
	/// </summary>
	public partial class BlockListControl : UserControl
	{

		//+----------------------------------------------

		private dynamic vm => DataContext;

		//+----------------------------------------------
		private bool otherItems;
		/// <summary>
		/// True when a press landed on an item that was already part of a multi-item selection; on
		/// release the selection then shrinks to that item.
		/// </summary>
		private bool duplicateItem;
		/// <summary>
		/// Item whose focus was lost; it is held until focus reaches a different item and is then
		/// reported to the view model.
		/// </summary>
		private ListBoxItem lostItem;
		/// <summary>
		/// Taps counted within the current double-tap window; 1 means a single tap, 2 means a
		/// double tap, and higher counts do nothing.
		/// </summary>
		private int touchCount;
		/// <summary>
		/// Timer that closes the double-tap window by resetting touchCount.
		/// </summary>
		private DispatcherTimer dtTimer;
		/// <summary>
		/// Id of the touch that last started a drag, or -1 for none.
		/// </summary>
		private int touchID;

		//+----------------------------------------------

		public BlockListControl()
		{
			InitializeComponent();
			otherItems = false;
			duplicateItem = false;
			lostItem = null;
			touchCount = 0;
			dtTimer = new DispatcherTimer();
			// The window uses the system double-click time in milliseconds, so a setting of 500
			// gives a second tap up to 500 ms after the previous one to count as a double tap.
			dtTimer.Interval = TimeSpan.FromMilliseconds(System.Windows.Forms.SystemInformation.DoubleClickTime);
			// When the window ends with no new tap, counting starts again from zero; the timer
			// stops itself so it fires only once per window.
			dtTimer.Tick += (s, e) =>
			{
				touchCount = 0;
				dtTimer.Stop();
			};
			// -1 never equals a real touch device id, so the first touch move is always allowed to
			// try a drag.
			this.touchID = -1;
		}

		//+----------------------------------------------
		//■選択アイテムの取得

		/// <summary>
		/// 指定ブロックリストの必要座標上にある、選択アイテムを返す
		/// </summary>
		/// <param name="listbox"></param>
		/// <param name="point"></param>
		/// <returns></returns>
		private ListBoxItem GetSelectionItem(ListBox listbox, Point point)
		{
			// 座標上にある物を取得
			IInputElement element = listbox.InputHitTest(point);

			// それが、ブロックアイテムの型ならば

			return vm.FindTypeItem(element as DependencyObject, typeof(ListBoxItem));
		}

		//+----------------------------------------------
		//■リストにドラッグオーバーした時の動作
		/// <summary>
		/// ブロックリストにドラッグ中にマウスを乗せているとき、ドロップ可否状態の判定
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void ListBox_DragEnter(object sender, DragEventArgs e)
		{

			//ドラッグしてきたアイテムが取得できれば
			if (vm.BlockListItemEnabledCheck(e))
			{
				//ドロップ可能エフェクトを設定
				e.Effects = DragDropEffects.Copy;
			}
			else
			{
				//ドロップ禁止エフェクトを設定
				e.Effects = DragDropEffects.None;
			}
			//イベント終了
			e.Handled = true;
		}

		/// <summary>
		/// Unlike DragEnter, this does not inspect e and only reads vm.ExtDragItemEnabled to choose
		/// the cursor effect.
		/// </summary>
		private void ListBox_DragOver(object sender, DragEventArgs e)
		{

			//ドラッグしてきたアイテムが取得できれば
			if (vm.ExtDragItemEnabled)
			{
				//ドロップ可能エフェクトを設定
				e.Effects = DragDropEffects.Copy;
			}
			else
			{
				//ドロップ禁止エフェクトを設定
				e.Effects = DragDropEffects.None;
			}
			//イベント終了
			e.Handled = true;
		}

		//+----------------------------------------------
		//■リストにドロップした時の動作
		/// <summary>
		/// ブロックリストにドロップしたときの処理
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void ListBox_Drop(object sender, DragEventArgs e)
		{

			//ドラッグしてきたアイテムが取得できれば
			if (vm.ExtDragItemEnabled)
			{

				// Nothing is added when the flag is false, so a drop that DragOver showed as
				// refused is ignored.
				vm.BlockListItemsAdd(e);
			}
		}

		//+----------------------------------------------
		//■リストで、通常ドラッグ動作
		/// <summary>
		/// ブロックリストのアイテムを左クリックで選択した時はそのカーソル位置を保持する。
		/// ドラッグ動作に入った時はそれを開始位置にして、アイテムを相対移動させる
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void BlockList_PreviewMouseDown(object sender, MouseButtonEventArgs e)
		{
			// Mouse events promoted from stylus or touch input carry a StylusDevice; skipping them
			// keeps one press from being handled twice, once here and once by the stylus or touch
			// handlers.
			if (e.StylusDevice != null)
			{
				return;
			}

			// 左クリック
			if (e.ChangedButton == MouseButton.Left)
			{
				// ClickCount follows the system double-click rules, so a count of 2 is a double
				// click and counts of 3 or more are ignored.
				if (e.ClickCount == 1)
				{
					var lbox = sender as ListBox;
					Point mp = e.GetPosition(lbox);

					SingleClick(lbox, mp);
				}
				else if (e.ClickCount == 2)
				{
					var lbox = sender as ListBox;

					Point mp = e.GetPosition(lbox);

					DoubleClick(lbox, mp);
				}
			}
		}
		/// <summary>
		/// ブロックリストのアイテムを左から離したときの振る舞い
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void BlockList_PreviewMouseUp(object sender, MouseButtonEventArgs e)
		{
			if (e.StylusDevice != null)
			{
				return;
			}

			// 左クリック
			if (e.ChangedButton == MouseButton.Left)
			{
				var lbox = sender as ListBox;
				Point mp = e.GetPosition(lbox);

				ReleaseUp(lbox, mp);
			}
		}

		/// <summary>
		/// マウスでアイテム移動ドラッグ
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void BlockList_MouseMove(object sender, MouseEventArgs e)
		{
			if (e.StylusDevice != null)
			{
				return;
			}

			//　左クリックかつドラッグ
			if (e.LeftButton == MouseButtonState.Pressed)
			{
				var lbox = sender as ListBox;
				Point mp = e.GetPosition(lbox);

				DragMove(lbox, mp);

			}
		}

		//+----------------------------------------------
		//■リストで、スタイラスペンドラッグ動作
		/// <summary>
		/// ブロックリストのアイテムを左クリックで選択した時はそのカーソル位置を保持する。
		/// ドラッグ動作に入った時はそれを開始位置にして、アイテムを相対移動させる
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void BlockList_PreviewStylusDown(object sender, StylusDownEventArgs e)
		{
			// Only pen devices are handled here; touch-screen contacts report another device type
			// and go through the touch handlers.
			if (e.StylusDevice.TabletDevice.Type == TabletDeviceType.Stylus)
			{
				if (e.TapCount == 1)
				{
					var lbox = sender as ListBox;
					Point mp = e.GetPosition(lbox);

					SingleClick(lbox, mp);
				}
				else if (e.TapCount == 2)
				{
					var lbox = sender as ListBox;


					Point mp = e.GetPosition(lbox);

					DoubleClick(lbox, mp);
				}
			}
		}

		/// <summary>
		/// ブロックリストのアイテムを左から離したときの振る舞い
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void BlockList_PreviewStylusUp(object sender, StylusEventArgs e)
		{
			if (e.StylusDevice.TabletDevice.Type == TabletDeviceType.Stylus)
			{
				var lbox = sender as ListBox;
				Point mp = e.GetPosition(lbox);

				ReleaseUp(lbox, mp);

			}
		}

		/// <summary>
		/// マウスでアイテム移動ドラッグ
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void BlockList_StylusMove(object sender, StylusEventArgs e)
		{
			if (e.StylusDevice.TabletDevice.Type == TabletDeviceType.Stylus)
			{
				var lbox = sender as ListBox;
				Point mp = e.GetPosition(lbox);

				DragMove(lbox, mp);

			}
		}

		//+----------------------------------------------
		//■リストで、タッチドラッグ動作

		private void BlockList_PreviewTouchDown(object sender, TouchEventArgs e)
		{
			// A new touch may reuse the id of the last one that dragged.
			touchID = -1;
			//Touch count check
			touchCount++;
			// Example with a 500 ms window: a tap at 0 ms gives count 1 and selects; a tap at 300
			// ms gives count 2 and sends the item to the line; a tap at 700 ms gives count 1
			// again, because the timer reset the count at 500 ms.
			if (touchCount == 1)
			{
				var lbox = sender as ListBox;
				Point mpos = e.GetTouchPoint(lbox).Position;

				// Touch forces selection of the touched item, which mouse and stylus presses leave
				// to the ListBox.
				SingleClick(lbox, mpos,true);

			}
			else if (touchCount == 2)
			{
				var lbox = sender as ListBox;

				Point mpos = e.GetTouchPoint(lbox).Position;

				DoubleClick(lbox, mpos);
			}

			//ダブルクリック判定
			if (dtTimer.IsEnabled)
			{
				// Restarting the timer measures each window from the latest tap, not from the
				// first one.
				dtTimer.Stop();
			}
			dtTimer.Start();


		}

		/// <summary>
		/// ブロックリストのアイテムを左から離したときの振る舞い
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void BlockList_PreviewTouchUp(object sender, TouchEventArgs e)
		{

			var lbox = sender as ListBox;
			Point mp = e.GetTouchPoint(lbox).Position;

			ReleaseUp(lbox, mp);

		}

		/// <summary>
		/// マウスでアイテム移動ドラッグ
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void BlockList_TouchMove(object sender, TouchEventArgs e)
		{
			Console.WriteLine("Touch id :{0}", e.TouchDevice.Id);
			// Once a move from a touch has started a drag, later moves from the same touch are
			// ignored so it is not restarted.
			if (touchID != e.TouchDevice.Id)
			{

				var lbox = sender as ListBox;
				Point mp = e.GetTouchPoint(lbox).Position;
				// 移動したならば
				if (DragMove(lbox, mp))
				{
					//現在IDを保存
					touchID = e.TouchDevice.Id;
				}
			}

		}

		//+----------------------------------------------

		//■リストにクリック時の動作
		/// <summary>
		/// 左クリックが押されたときの動作のための
		/// 開始地点を設定したり、単体選択時の処理を決める
		/// </summary>
		/// <param name="lbox"></param>
		/// <param name="dpoint"></param>
		private void SingleClick(ListBox lbox, Point dpoint,bool isfoceselect=false)
		{
			// The start point is recorded before the hit test, so DragMove compares against the
			// latest press even if that press missed every item.
			vm.SetStartPoint(dpoint);

			// 要素反応点取得
			var listBoxItem = GetSelectionItem(lbox, dpoint);

			// 要素が不明なら
			if (listBoxItem == null)
			{
				// A press outside any item blocks DragMove until ReleaseUp clears this flag.
				otherItems = true;
				return;
			}

			//強制選択時、選択値と異なれば選択する
			if (isfoceselect && (vm.BlockListSelectedValue == null || !listBoxItem.Content.Equals(vm.BlockListSelectedValue)))
			{
				// The item is assigned only when it differs from the current value, or when there
				// is no value, which avoids a redundant set when the same item is tapped again.
				vm.BlockListSelectedValue = listBoxItem.Content;
			}

			// With a single selection, duplicateItem is not changed here; ReleaseUp has already
			// cleared it at the end of the previous gesture.
			if (lbox.SelectedItems.Count > 1)
			{
				// もし反応要素が選択アイテムならば
				if ((listBoxItem != null) && (listBoxItem.IsSelected == true))
				{
					duplicateItem = true;
				}
				else
				{
					// 単純に選択してないならば
					duplicateItem = false;
				}
			}
		}

		//■リストにダブルクリック時の動作
		/// <summary>
		/// 左クリックが2回押されたときの動作。
		/// 
		/// </summary>
		/// <param name="lbox"></param>
		/// <param name="dpoint"></param>
		private void DoubleClick(ListBox lbox, Point dpoint)
		{
			// 要素反応点取得
			var listBoxItem = GetSelectionItem(lbox, dpoint);

			// A double press on empty space does nothing.
			if (listBoxItem != null)
			{
				//編集行に追加
				vm.SelectItemToLine();
			}
		}

		//■リストにアイテムEnter時の動作

		private void ListBox_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			ListBox lt = sender as ListBox;
			int selectCount = lt.SelectedItems.Count;
			// With one selected item, the view model's parameterless overload handles the current
			// selection; with several, each item is sent on its own in SelectedItems order.
			if (selectCount == 1)
			{
				switch (e.Key)
				{
					//改行を選択時、エディットラインに送る
					case Key.Return:
						vm.SelectItemToLine();
						break;
				}
			}
			else if (selectCount > 1)
			{
				switch (e.Key)
				{
					//改行を選択時、エディットラインに送る
					case Key.Return:
						foreach (object item in lt.SelectedItems)
						{
							vm.SelectItemToLine(item);
						}
						break;
				}
			}

		}

		//+----------------------------------------------

		//■リストのアイテムのドラッグ時の動作
		/// <summary>
		/// 左クリックを押しながら動く場合は、
		/// Controlドラッグ対象かListドラッグ対象かで識別する
		/// </summary>
		/// <param name="lbox"></param>
		/// <param name="mpoint"></param>
		private bool DragMove(ListBox lbox, Point mpoint)
		{
			// Set when the press missed every item, so moving over the list cannot start a drag.
			if (otherItems == true)
			{
				// そもそも解読できないアイテムを選択してはいない
				return false;
			}

			// ドラッグ移動実行開始候補点を超えているか判定
			if (vm.BlockItemsDragStart(mpoint))
			{
				// All selected blocks are dragged together, not only the one under the pointer,
				// and the view model converts them to blocks.
				var blocks = vm.BlockItemsCasting(lbox.SelectedItems) as IList<Model.ExBlockItem>;

				//アイテムをドラッグ可能にする。
				DragDrop.DoDragDrop(lbox, blocks, DragDropEffects.Move);
				// DoDragDrop returns only after the drag ends, and true tells the touch handler to
				// store the touch id so later moves of that touch do not start a second drag.
				return true;
			}
			return false;
		}

		//+----------------------------------------------

		//■リストのアイテムを離した時の動作
		/// <summary>
		/// 左クリックを離したときは、CTRL補助ドラッグの有無を知る必要がある。
		/// CTRLドラッグしてたら、選択を解除するが、していなければ選択を保持する
		/// </summary>
		/// <param name="lbox"></param>
		/// <param name="upoint"></param>
		private void ReleaseUp(ListBox lbox, Point upoint)
		{
			// Only a press on an already-selected item within a multi-selection reaches this
			// point; clicking one item of a group without dragging then leaves just that item
			// selected.
			if (duplicateItem == true)
			{
				// 要素反応点取得
				var listBoxItem = GetSelectionItem(lbox, upoint);

				//反応点が取得でき、選択状態なら
				if ((listBoxItem != null) && (listBoxItem.IsSelected == true))
				{
					// なぜか残っているアイテムの消去
					lbox.SelectedIndex = -1;
					//選択を残す
					listBoxItem.IsSelected = true;
				}
			}
			// Both flags are cleared on every release so the next gesture starts fresh.
			duplicateItem = false;
			otherItems = false;
		}

		/// <summary>
		/// Records which item lost focus; the view model is called only later, once focus lands on
		/// another item.
		/// </summary>
		private void BlockItem_LostFocus(object sender, RoutedEventArgs e)
		{
			//解読不能な要素を読んでいた場合は、その要素をStringへ変更させる

			// 反応点から対象アイテムを取得
			lostItem = vm.FindTypeItem(e.OriginalSource as DependencyObject, typeof(ListBoxItem));
		}

		private void BlockItem_GotFocus(object sender, RoutedEventArgs e)
		{
			// 反応点から対象アイテムを取得
			ListBoxItem gotitem = vm.FindTypeItem(e.OriginalSource as DependencyObject, typeof(ListBoxItem));

			// If focus returns to the same item, lostItem stays set and nothing is reported.
			if ((gotitem != null) && (lostItem != null))
			{
				//意味なくスコープを広げたが、応答位置から違うアイテムへFocusが移ったらLostFocus()処理をする。
				if (!gotitem.Equals(lostItem))
				{
					//矛盾するアイテムさくじょ
					vm.ListItemLostFocus(lostItem.Content);
					// Cleared after reporting so the same item is not reported twice.
					lostItem = null;
				}
			}
		}

	}
}
