/*
 * Plays an item's sound through a WPF MediaPlayer and replays the item's drawing data onto three
 * bitmaps in step with the sound position. Open disposes the old bitmaps, builds new ones sized to
 * the item's image, and opens the sound. When the media opens, a DispatcherTimer starts. Each tick
 * draws the millisecond range between the previous and the current position. The State setter
 * plays or pauses the MediaPlayer, so state and playback change together. FullDrawing is a
 * separate static path that renders a whole item into one frozen image.
 */
using System;
using System.Drawing;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Diagnostics;

using TeachBoard.Common.Drawing;
using TeachBoard.Decode;
using TeachBoard.Data;
using TeachBoardEditor.Model;

using Size = System.Drawing.Size;

namespace TeachBoardEditor.ViewModel
{
	class ResourcePlayer : IDisposable
	{
		public ExBlockItem Resource { get; private set; }
		public DrawableBitmap ActualBitmap { get; private set; }
		public DrawableBitmap InterimBitmap { get; private set; }
		public DrawableBitmap CursorBitmap { get; private set; }

		public bool isPlaying
		{
			get
			{
				if (State == PlayState.Playing) return true;
				return false;
			}
		}

		PlayState _state;
		public PlayState State
		{
			get { return _state; }
			// Only Playing and Pause act on the MediaPlayer. None and End just record the state,
			// so End leaves the player where it stopped.
			private set
			{
				switch (value)
				{
					case PlayState.Playing:
						soundPlayer.Play();
						break;
					case PlayState.Pause:
						soundPlayer.Pause();
						break;
				}

				_state = value;
			}
		}

		bool _seeking;
		public bool Seeking
		{
			get { return _seeking; }
			set { _seeking = value; }
		}

		public TimeSpan Current
		{
			get
			{
				if (soundPlayer != null) return soundPlayer.Position;
				return TimeSpan.Zero;
			}
		}
		public TimeSpan Duration
		{
			get
			{
				// NaturalDuration has no TimeSpan until the media has opened, so reading this
				// earlier can throw.
				if (soundPlayer != null) return soundPlayer.NaturalDuration.TimeSpan;
				return TimeSpan.Zero;
			}
		}

		MediaPlayer soundPlayer;
		DispatcherTimer updateTimer;
		TeachBoardDrawReproducer_DWB tbDrawer;

		/// <summary>
		/// Millisecond bounds of the last drawn range. drawStart is where the next tick resumes.
		/// </summary>
		int drawStart;
		int drawEnd;

		public event EventHandler<PlayerOpenedEventArgs> ResouceOpened;
		public event EventHandler<PlayerFailedEventArgs> ResouceFailed;
		public event EventHandler<DrawingEventArgs> DrawingUpdate;
		public event EventHandler<PlayerEndedEventArgs> ResouceEnded;

		protected virtual void OnResouceOpened(PlayerOpenedEventArgs e)
		{
			ResouceOpened?.Invoke(this, e);
		}
		protected virtual void OnResouceFailed(PlayerFailedEventArgs e)
		{
			ResouceFailed?.Invoke(this, e);
		}
		protected virtual void OnDrawingUpdate(DrawingEventArgs e)
		{
			DrawingUpdate?.Invoke(this, e);
		}
		protected virtual void OnResouceEnded(PlayerEndedEventArgs e)
		{
			ResouceEnded?.Invoke(this, e);
		}

		public ResourcePlayer()
		{
			// Assigned before soundPlayer exists. This works because the setter touches the player
			// only for Playing and Pause.
			State = PlayState.None;

			soundPlayer = new MediaPlayer();
			soundPlayer.MediaOpened += player_MediaOpened;
			soundPlayer.MediaEnded += player_MediaEnded;
			soundPlayer.MediaFailed += soundPlayer_MediaFailed;

			updateTimer = new DispatcherTimer();
			updateTimer.Interval = TimeSpan.FromMilliseconds(NormalMillis);
			updateTimer.Tick += updateTimer_Tick;
		}

		private void soundPlayer_MediaFailed(object sender, ExceptionEventArgs e)
		{
			Console.WriteLine(e.ErrorException);

			// GetBaseException unwraps to the innermost exception. If that is not a COMException,
			// the code stays 0 and the failure counts as supported.
			var ex = e.ErrorException.GetBaseException() as System.Runtime.InteropServices.COMException;

			bool unsupported = false;
			var code = ex != null ? unchecked((uint)ex.ErrorCode) : 0u;
			// Only this one COM error code marks the media as unsupported. Every other failure is
			// reported with false.
			if (code == 0xc00d11ba)
			{
				unsupported = true;
			}

			State = PlayState.End;
			OnResouceFailed(new PlayerFailedEventArgs(unsupported));
		}

		private void player_MediaOpened(object sender, EventArgs e)
		{
			var player = sender as MediaPlayer;
			OnResouceOpened(new PlayerOpenedEventArgs(player.NaturalDuration.TimeSpan));

			// The timer starts as soon as the media opens, even before Play. While the position
			// stays at 0 it draws nothing, because drawEnd equals drawStart.
			if (!updateTimer.IsEnabled)
			{
				updateTimer.Start();
			}
		}
		private void player_MediaEnded(object sender, EventArgs e)
		{
			if (updateTimer.IsEnabled)
			{
				updateTimer.Stop();
			}
			State = PlayState.End;

			OnResouceEnded(new PlayerEndedEventArgs());
		}

		public void Open(ExBlockItem item)
		{
			// Playback is paused, the old source closed and the timer stopped before anything is
			// replaced. This keeps ticks from drawing the old item onto new bitmaps.
			if (State == PlayState.Playing)
			{
				State = PlayState.Pause;
			}
			if (soundPlayer.Source != null)
			{
				soundPlayer.Close();
			}
			if (updateTimer.IsEnabled)
			{
				updateTimer.Stop();
			}

			Resource = item;

			// Bitmaps and drawer are prepared before the sound opens, because MediaOpened, which
			// fires later, starts the timer that draws onto them.
			DrawingPrepare();
			soundPlayer.Open(new Uri(item.SoundPath));
		}

		/// <summary>
		/// 描画プレイヤーを初期化し、必要なビットマップを初期化します。
		/// </summary>
		void DrawingPrepare()
		{
			var drawdata = TeachBoardFileReader.GetDrawingResource(Resource.DrawPath);
			// The image is loaded only for its pixel size, which all three bitmaps and the drawer
			// take.
			var image = TeachBoardEditor.Model.ImageExchanger.GetBitmap(Resource.ImagePath);
			var size = new Size(image.PixelWidth, image.PixelHeight);

			// The drawer is created once and then reset with new data on each later Open.
			if (tbDrawer == null) tbDrawer = new TeachBoardDrawReproducer_DWB(drawdata, size);
			else tbDrawer.ResettingDrawData(drawdata, size);

			// All three bitmaps are created together, so checking ActualBitmap covers the other
			// two.
			if (ActualBitmap != null)
			{
				ActualBitmap.Dispose();
				InterimBitmap.Dispose();
				CursorBitmap.Dispose();
			}

			ActualBitmap = new DrawableBitmap(size.Width, size.Height, TeachBoardDrawReproducer.DPI_DEFAULT, false);
			InterimBitmap = new DrawableBitmap(size.Width, size.Height, TeachBoardDrawReproducer.DPI_DEFAULT, false);
			CursorBitmap = new DrawableBitmap(size.Width, size.Height, TeachBoardDrawReproducer.DPI_DEFAULT, false);
			DrawBitmapsClrar();

			// Resetting both bounds to 0 makes the next tick draw from the start of the drawing
			// data.
			drawStart = 0;
			drawEnd = 0;
		}
		void DrawBitmapsClrar()
		{
			ActualBitmap.Clear();
			InterimBitmap.Clear();
			CursorBitmap.Clear();
		}

		public void Play()
		{
			if (soundPlayer.Source != null && State != PlayState.Playing)
			{
				if (State == PlayState.End)
				{
					// Replaying after End rewinds the sound to zero and clears the bitmaps first.
					soundPlayer.Position = TimeSpan.Zero;
					DrawBitmapsClrar();
				}

				if (!updateTimer.IsEnabled)
				{
					updateTimer.Start();
				}

				State = PlayState.Playing;
			}

		}

		public void Pause()
		{
			// Ignored when no source is open, or when the player is already paused or has ended.
			if (soundPlayer.Source != null && State != PlayState.Pause && State != PlayState.End)
			{
				State = PlayState.Pause;
			}
		}

		/// <summary>
		/// NaN, the default, keeps the current position. From None or End the state becomes Pause,
		/// which also calls Pause on the player, so the sound holds at the chosen position.
		/// </summary>
		public void SpecifyDraw(double milli = double.NaN)
		{
			if (!double.IsNaN(milli))
			{
				soundPlayer.Position = TimeSpan.FromMilliseconds(milli);
			}

			if (State == PlayState.None || State == PlayState.End)
			{
				State = PlayState.Pause;
			}
		}

		void updateTimer_Tick(object sender, EventArgs e)
		{
			RangeDrawing();
		}
		void RangeDrawing()
		{
			// The position is floored to whole milliseconds, so 1234.7 becomes 1234. The range is
			// drawn only when this changed, and drawStart then moves up so that ticks never redraw
			// a span. Seeking is passed negated as the last argument.
			drawEnd = (int)Math.Floor(soundPlayer.Position.TotalMilliseconds);
			if (drawEnd != drawStart)
			{
				tbDrawer.DrawingRangeMilli(ActualBitmap, CursorBitmap, InterimBitmap, new int[] { drawStart, drawEnd }, !Seeking);
				drawStart = drawEnd;
			}
		}

		/// <summary>
		/// 指定リソースを全描画した結果を単なる<see cref="BitmapSource"/>として返します。
		/// </summary>
		/// <param name="item">描画するコンテンツ</param>
		/// <returns></returns>
		public static BitmapSource FullDrawing(ExBlockItem item)
		{
			// Uses its own drawer and bitmaps, independent of any player instance, and draws all
			// of the data in one call.
			Stopwatch stopwatch = new Stopwatch();
			stopwatch.Start();

			var drawData = TeachBoardFileReader.GetDrawingResource(item.DrawPath);
			var image = TeachBoardEditor.Model.ImageExchanger.GetBitmap(item.ImagePath);
			var size = new Size(image.PixelWidth, image.PixelHeight);

			TeachBoardDrawReproducer_DWB tbDrawer = new TeachBoardDrawReproducer_DWB(drawData, size);
			var actual = new DrawableBitmap(size.Width, size.Height, TeachBoardDrawReproducer.DPI_DEFAULT, false);
			var interim = new DrawableBitmap(size.Width, size.Height, TeachBoardDrawReproducer.DPI_DEFAULT, false);
			var cursor = new DrawableBitmap(size.Width, size.Height, TeachBoardDrawReproducer.DPI_DEFAULT, false);

			RenderTargetBitmap renderer = new RenderTargetBitmap(
				size.Width,
				size.Height,
				TeachBoardDrawReproducer.DPI_DEFAULT,
				TeachBoardDrawReproducer.DPI_DEFAULT,
				PixelFormats.Pbgra32);

			tbDrawer.Drawing(actual, cursor, interim);

			DrawingVisual drawingVisual = new DrawingVisual();
			using (DrawingContext cont = drawingVisual.RenderOpen())
			{
				Rect rect = new Rect(0, 0, renderer.Width, renderer.Height);

				// Layers are drawn actual, then interim, then cursor, so the cursor ends up on
				// top.
				cont.DrawImage(actual.DrawingBitmap, rect);
				cont.DrawImage(interim.DrawingBitmap, rect);
				cont.DrawImage(cursor.DrawingBitmap, rect);
			}
			renderer.Render(drawingVisual);

			// Freezing makes the result immutable and usable from other threads after the
			// temporaries are disposed.
			renderer.Freeze();

			actual.Dispose();
			interim.Dispose();
			cursor.Dispose();

			tbDrawer.Dispose();

			stopwatch.Stop();

			return renderer;
		}

		#region IDisposable

		bool disposed = false;

		const int NormalMillis = 10;
		const int SeekingMillis = 100;

		private void Dispose(bool disposing)
		{
			// A second call returns at once.
			if (disposed) return;

			if (disposing)
			{
				//メディアプレイヤーを含むリソースを解放
				if (updateTimer.IsEnabled)
				{
					updateTimer.Stop();
				}
				Resource = null;
				soundPlayer.Close();
				// After disposal Current and Duration return TimeSpan.Zero, because they check
				// soundPlayer for null.
				soundPlayer = null;

				if (tbDrawer != null) tbDrawer.Dispose();
				if (ActualBitmap != null)
				{
					ActualBitmap.Dispose();
					InterimBitmap.Dispose();
					CursorBitmap.Dispose();
				}
			}

			disposed = true;
		}

		public void Dispose()
		{
			Dispose(true);

			GC.SuppressFinalize(this);
		}

		#endregion
	}
}
