/*
 * Marks an insertion point with a red vertical line down the left edge of the adorned element.
 * Small filled triangles cap the line at the top and bottom. It draws purely from the element's
 * rendered height and ignores hit testing, so it never intercepts the mouse.
 */
using System;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace TeachBoardEditor.View
{
	internal class DragItemAdorner : Adorner, IDisposable
	{
		private bool disposed = false;

		public DragItemAdorner(UIElement adornedElement) 
			: base(adornedElement)
		{
			IsHitTestVisible = false;
		}

		private void AdornedElement_MouseLeave(object sender, MouseEventArgs e)
		{
			InvalidateVisual();
		}

		private void AdornedElement_PreviewMouseMove(object sender, MouseEventArgs e)
		{
			InvalidateVisual();
		}

		protected override void OnRender(DrawingContext drawingContext)
		{
			var brush = new SolidColorBrush(Colors.Red);
			var pen = new Pen(brush, 2);
			// At x = 0 the 2 px pen straddles the element's left edge.
			drawingContext.DrawLine(pen, new Point(0, 0), new Point(0, AdornedElement.RenderSize.Height));
			var bottom = AdornedElement.RenderSize.Height;
			var segtopleft = new LineSegment(new Point(-4, 0), true);
			var segtopright = new LineSegment(new Point(4, 0), true);
			var segbottomleft = new LineSegment(new Point(-4, bottom), true);
			var segbottomright = new LineSegment(new Point(4, bottom), true);
			// The top figure runs from (0,4) to (−4,0) and (4,0) and closes into an 8 px wide
			// triangle pointing down.
			var figtop = new PathFigure(new Point(0, 4), new[] { segtopleft, segtopright }, true);
			// The bottom figure mirrors the top one: from (0,h−4) to (−4,h) and (4,h), so it
			// points up into the line.
			var figbottom = new PathFigure(new Point(0, AdornedElement.RenderSize.Height - 4), new[] { segbottomleft, segbottomright }, true);
			var geo = new PathGeometry(new[] { figtop });
			drawingContext.DrawGeometry(brush, null, geo);
			geo = new PathGeometry(new[] { figbottom });
			drawingContext.DrawGeometry(brush, null, geo);
		}

		#region IDisposable

		private void Dispose(bool disposing)
		{
			if (!disposed)
			{
				if (disposing)
				{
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
