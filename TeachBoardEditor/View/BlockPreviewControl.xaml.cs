/*
 * Code-behind for a preview control with a seek slider. After loading, it hooks the slider thumb
 * so a drag can begin on entering it, and reports each thumb drag start and end to the data
 * context.
 */
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Controls;
using System.Windows.Input;

namespace TeachBoardEditor.View
{
	/// <summary>
	/// BlockPreviewControl.xaml の相互作用ロジック
	/// </summary>
	public partial class BlockPreviewControl : UserControl
	{
		/// <summary>
		/// Late-bound, so the data context needs SeekingStarted and SeekingCompleted only at run
		/// time.
		/// </summary>
		private dynamic vm { get { return DataContext; } }

		public BlockPreviewControl()
		{
			InitializeComponent();
		}

		private void BlockPreview_Loaded(object sender, RoutedEventArgs e)
		{
			var track = seekBar.Template.FindName("PART_Track", seekBar) as Track;
			track.Thumb.MouseEnter += SeekSlider_ThumbMouseEnter;
		}

		private void SeekSlider_ThumbMouseEnter(object sender, MouseEventArgs e)
		{
			// Captured being null means no drag is in progress, so an active drag is never
			// restarted.
			if (e.LeftButton == MouseButtonState.Pressed
				&& e.MouseDevice.Captured == null)
			{
				// A synthetic left-button-down makes the thumb begin dragging as if it had been
				// clicked.
				var m = new MouseButtonEventArgs(e.MouseDevice, e.Timestamp, MouseButton.Left);
				m.RoutedEvent = UIElement.MouseLeftButtonDownEvent;
				(sender as Thumb).RaiseEvent(m);
			}
		}
		private void SeekSlider_ThumbDragStarted(object sender, DragStartedEventArgs e)
		{
			vm.SeekingStarted();
		}

		private void SeekSlider_ThumbDragCompleted(object sender, DragCompletedEventArgs e)
		{
			vm.SeekingCompleted();
		}
	}
}
