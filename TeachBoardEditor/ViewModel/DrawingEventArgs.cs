/*
 * Event data that carries a rendered bitmap, set once at construction.
 */
using System.Windows.Media.Imaging;

namespace TeachBoardEditor.ViewModel {
    public class DrawingEventArgs {
        public RenderTargetBitmap DrawnBitmap { get; private set; }

        public DrawingEventArgs(RenderTargetBitmap bitmap) {
            DrawnBitmap = bitmap;
        }
    }
}
