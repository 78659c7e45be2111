/*
 * Draws a floating preview of a dragged block's thumbnail above the cursor, on the adorned
 * element's adorner layer. The owner passes each new cursor position to CursorMove, which asks the
 * layer to update. OnRender then draws the image enlarged inside a bordered box. Hit testing is
 * off, so the mouse still reaches the elements beneath.
 */
using System;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

using TeachBoardEditor.Model;

namespace TeachBoardEditor.View
{
	internal class DragBoxAdorner : Adorner, IDisposable
	{
		private Point cursorPoint;
		private BitmapImage thumbImage;
		private bool disposed = false;

		public DragBoxAdorner(UIElement adornedElement, Point point, object dragItem) 
			: base(adornedElement)
		{
			cursorPoint = point;
			// dragItem must be an ExBlockItem; anything else throws here.
			thumbImage = (dragItem as ExBlockItem).ThumbImage;
			Opacity = 0.8;
			IsHitTestVisible = false;
		}

		public void CursorMove(Point point)
		{
			cursorPoint = point;
			UpdatePosition();
		}

		private void AdornedElement_MouseLeave(object sender, MouseEventArgs e)
		{
			InvalidateVisual();
		}

		private void AdornedElement_PreviewMouseMove(object sender, MouseEventArgs e)
		{
			cursorPoint = e.GetPosition(AdornedElement);
			InvalidateVisual();
		}

		private void UpdatePosition()
		{
			// Before the adorner is added to a layer, Parent is not an AdornerLayer and nothing is
			// updated.
			if (Parent is AdornerLayer adonerLayer)
			{
				adonerLayer.Update(AdornedElement);
			}
		}

		protected override void OnRender(DrawingContext drawingContext)
		{
			if (thumbImage != null)
			{
				var width = thumbImage.Width * 1.5;
				var height = thumbImage.Height * 1.5;
				// For a 40×20 thumbnail the size becomes 60×30 and the rectangle's corner is
				// (x−30, y−34). The image is centred on the cursor, with its bottom edge 4 px
				// above it.
				Rect position = new Rect(cursorPoint.X - width / 2, cursorPoint.Y - (height + 4), width, height);
				// The box reaches 10 px past the image on every side.
				drawingContext.DrawRectangle(new SolidColorBrush(Colors.AliceBlue), new Pen(new SolidColorBrush(Colors.Blue), 1), new Rect(position.X - 10, position.Y - 10, position.Width + 20, position.Height + 20));
				drawingContext.DrawImage(thumbImage, position);
			}
		}

		#region IDisposable

		private void Dispose(bool disposing)
		{
			if (!disposed)
			{
				if (disposing)
				{
					thumbImage = null;

					AdornedElement.PreviewMouseMove -= AdornedElement_PreviewMouseMove;
					AdornedElement.MouseLeave -= AdornedElement_MouseLeave;
				}
				disposed = true;   // 二重に呼ばれるのを防ぐ
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		#endregion IDisposable
	}
}
