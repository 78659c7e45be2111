/*
 * Wraps one block read through a TBOBlockReader as a displayable item. It takes the block's name
 * from the background file name and its play time from the drawing duration. It decodes the
 * background image and renders the drawing data into one bitmap of the same pixel size. All of
 * this runs once in the constructor, in a fixed order, because the drawing is rendered at the
 * resolution measured from the background. Both bitmaps are frozen, so an item built on a worker
 * thread can be bound from the UI thread.
 */
namespace TB3_System.ViewModels
{
    using LORSARIX;
    using System;
    using System.IO;
    using System.Linq;
    using System.Windows;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using TeachBoard.Common.Drawing;
    using TeachBoard.Decode;
    using TeachBoardEditor.ViewModel;

    internal class BlockItemMain : ViewModelBase
    {
        /// <summary>
        /// Thumbnail size in pixels, exposed as doubles through ThumbWidth and ThumbHeight for
        /// binding.
        /// </summary>
        protected internal static readonly int THUMB_WIDTH = 120;

        protected internal static readonly int THUMB_HEIGHT = 90;

        private string _blockName;
        private BitmapSource _backImage;
        private BitmapSource _drawImage;

        public double ThumbWidth
        {
            get
            {
                return THUMB_WIDTH;
            }
        }

        public double ThumbHeight
        {
            get
            {
                return THUMB_HEIGHT;
            }
        }

        public string BlockName
        {
            get { return this._blockName; }
            set
            {
                this._blockName = value;
                RaisePropertyChanged("BlockName");
            }
        }

        public BitmapSource BackImage
        {
            get { return this._backImage; }
            private set
            {
                this._backImage = value;
                RaisePropertyChanged("BackImage");
            }
        }

        public BitmapSource DrawImage
        {
            get { return this._drawImage; }
            private set
            {
                this._drawImage = value;
                RaisePropertyChanged("DrawImage");
            }
        }

        public Size BlockResolution { get; private set; }

        public Size ActualResolution { get; private set; }

        public TimeSpan PlayTime { get; private set; }

        public TBOBlockReader BlockData { get; private set; }

        public BlockItemMain(TBOBlockReader tboreader)
        {
            this.BlockData = tboreader;
            // The name is the background path without folder or extension, e.g. a path ending in
            // "lesson1.png" gives "lesson1".
            this.BlockName = Path.GetFileNameWithoutExtension(tboreader.BackgroundPath);
            this.SetBlockProperty(tboreader);
        }

        private void SetBlockProperty(TBOBlockReader tboreader)
        {
            this.PlayTime = tboreader.GetDrawingDuration();

            var img = new WriteableBitmap(BitmapFrame.Create(tboreader.GetBackgroundResource()));
            img.Freeze();
            this.BackImage = img;

            // This must be set before ReadDrawImage runs, because that method sizes its render
            // target and its three layers from this value.
            this.BlockResolution = new Size(this.BackImage.PixelWidth, this.BackImage.PixelHeight);

            this.DrawImage = ReadDrawImage(tboreader);
        }

        private BitmapSource ReadDrawImage(TBOBlockReader blkreader)
        {
            var blkSize = new System.Drawing.Size((int)this.BlockResolution.Width, (int)this.BlockResolution.Height);

            // At 96 DPI the render target's size in device-independent units equals its pixel
            // size, so layers drawn into a rect with the same numbers fill it exactly.
            var renderTarget = new RenderTargetBitmap(blkSize.Width, blkSize.Height, 96, 96, PixelFormats.Pbgra32);

            try
            {
                using (var repro = new TeachBoardDrawReproducer_DWB(blkreader.GetDrawingResource().ToArray(), blkSize))
                {
                    var d = new DrawableBitmap(blkSize.Width, blkSize.Height, 96, false);
                    var c = new DrawableBitmap(blkSize.Width, blkSize.Height, 96, false);
                    var r = new DrawableBitmap(blkSize.Width, blkSize.Height, 96, false);
                    // The reproducer fills three layer bitmaps, passed here as d, r, c. Below they
                    // are stacked as d, c, r, each later layer drawn over the earlier ones.
                    repro.Drawing(d, r, c);

                    var canvas = new DrawingVisual();
                    using (DrawingContext dc = canvas.RenderOpen())
                    {
                        Rect rect = new Rect(0, 0, blkSize.Width, blkSize.Height);
                        dc.DrawImage(d.DrawingBitmap, rect);
                        dc.DrawImage(c.DrawingBitmap, rect);
                        dc.DrawImage(r.DrawingBitmap, rect);
                    }

                    renderTarget.Render(canvas);
                    renderTarget.Freeze();

                    return renderTarget;
                }
            }
            catch (Exception e)
            {
                // Errors are logged and passed on, so the constructor fails and no item is created
                // for this block.
                Console.WriteLine(e);
                throw e;
            }
        }
    }
}
