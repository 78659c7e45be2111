using System;
using NAudio.Wave;

namespace TB3_Class
{
    /**
     * 音声データの再生に関するライブラリ
     */
    public class TB_SoundPlay
    {
        /// <summary>
        /// 再生装置。再生していない間は null なので、null でなければ再生中（一時停止を含む）
        /// </summary>
        public IWavePlayer wavePlayer { get; private set; }

        private WaveFileReader waveReader;      //再生中の音声ファイル
        private int startPositionMilli;         //再生を始めた位置（ms）

        /// <summary>
        /// 再生が最後まで進んだか、Stop で止められた後に呼ばれる
        /// </summary>
        public event EventHandler PlaybackEnded;

        /// <summary>
        /// 音声ファイルの長さ（ms）。開いていない時は 0
        /// </summary>
        public int TotalMilli
        {
            get { return waveReader == null ? 0 : (int)waveReader.TotalTime.TotalMilliseconds; }
        }

        /// <summary>
        /// 再生位置（ms）。開始位置に、出力装置が実際に鳴らしたバイト数を足す
        /// </summary>
        public int PositionMilli
        {
            get
            {
                var position = wavePlayer as IWavePosition;
                if (position == null) return startPositionMilli;
                return startPositionMilli + (int)(position.GetPosition() * 1000 / position.OutputWaveFormat.AverageBytesPerSecond);
            }
        }

        public bool IsPaused
        {
            get { return wavePlayer != null && wavePlayer.PlaybackState == PlaybackState.Paused; }
        }

        /// <summary>
        /// WAVファイルを指定位置から再生する
        /// </summary>
        /// <param name="fileName">WAVファイル</param>
        /// <param name="startMilli">開始位置（ms）</param>
        public bool Play(string fileName, int startMilli)
        {
            Stop();
            try
            {
                waveReader = new WaveFileReader(fileName);
                // The start is aligned to whole sample frames, so the reader never splits a frame.
                long start = (long)startMilli * waveReader.WaveFormat.AverageBytesPerSecond / 1000;
                start -= start % waveReader.WaveFormat.BlockAlign;
                waveReader.Position = Math.Min(start, waveReader.Length);
                startPositionMilli = startMilli;

                var player = new WaveOutEvent();
                player.PlaybackStopped += wavePlayer_PlaybackStopped;
                player.Init(waveReader);
                wavePlayer = player;
                wavePlayer.Play();
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                Stop();
                return false;
            }
            return true;
        }

        public void Pause()
        {
            if (wavePlayer != null && wavePlayer.PlaybackState == PlaybackState.Playing)
            {
                wavePlayer.Pause();
            }
        }

        public void Resume()
        {
            if (IsPaused)
            {
                wavePlayer.Play();
            }
        }

        /// <summary>
        /// 再生停止＆メモリ開放
        /// </summary>
        public void Stop()
        {
            if (wavePlayer != null)
            {
                // Unhooked first: a stop asked for here is not an end of playback.
                wavePlayer.PlaybackStopped -= wavePlayer_PlaybackStopped;
                wavePlayer.Stop();
                wavePlayer.Dispose();
                wavePlayer = null;
            }
            if (waveReader != null)
            {
                waveReader.Dispose();
                waveReader = null;
            }
        }

        /// <summary>
        /// 最後まで再生した（または出力装置が止まった）時の処理
        /// </summary>
        private void wavePlayer_PlaybackStopped(object sender, StoppedEventArgs e)
        {
            // The event is posted to the UI thread: one that a player raised before Stop or a new
            // Play replaced it arrives late and belongs to no current playback.
            if (!ReferenceEquals(sender, wavePlayer))
            {
                return;
            }
            if (e.Exception != null)
            {
                Console.WriteLine(e.Exception);
            }
            // The position is kept at the end, so a last redraw reaches the end of the block.
            startPositionMilli = TotalMilli;
            wavePlayer.PlaybackStopped -= wavePlayer_PlaybackStopped;
            wavePlayer.Dispose();
            wavePlayer = null;
            waveReader.Dispose();
            waveReader = null;
            PlaybackEnded?.Invoke(this, EventArgs.Empty);
        }
    }
}
