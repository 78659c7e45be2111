/*
 * Converts WAV audio to MP3 through NAudio's WaveFileReader and the LAME writer from NAudio.Lame,
 * at the bitrate the caller passes. The byte-array overload wraps its input in a MemoryStream and
 * chooses the plain or the progress-reporting stream overload, depending on whether a callback was
 * given. It returns the MP3 bytes through ToArray. The plain overload copies the whole stream in
 * one call; the other copies it in fixed chunks and reports progress after each one.
 */
using System.IO;
using NAudio.Lame;
using NAudio.Wave;

namespace TeachBoard.Common.Sound
{
    /// <summary>
    /// フォーマットを変換するクラス
    /// </summary>
    class FormatConverter
    {
        /// <summary>
        /// プログレスバーに表示する情報を返すデリゲート
        /// </summary>
        /// <param name="position">現在の位置</param>
        /// <param name="length">変換可能な長さ</param>
        public delegate void ProgressDelegate(long position, long length);

        /// <summary>
        /// WAVからMP3に変換を行います。
        /// </summary>
        /// <param name="wav">WAVファイルのバイトデータ</param>
        /// <param name="rate">MP3変換用のビットレート</param>
        /// <param name="callback">プログレスバー用デリゲートコールバック</param>
        /// <returns>MP3ファイルのバイトデータ</returns>
        static public byte[] WavetoMp3(byte[] wav, int rate, ProgressDelegate callback = null)
        {
            // A null callback goes to the overload that never invokes one, because the chunked
            // overload calls callback without checking it for null.
            MemoryStream mp3 = (callback != null) ? WavetoMp3(new MemoryStream(wav), rate, callback) : WavetoMp3(new MemoryStream(wav), rate);
            return mp3.ToArray();
        }

        /// <summary>
        /// WAVからMP3に変換を行います。
        /// </summary>
        /// <param name="wav">WAVファイルのストリーム</param>
        /// <param name="rate">MP3変換用のビットレート</param>
        /// <returns>MP3ファイルのストリーム</returns>
        static public MemoryStream WavetoMp3(MemoryStream wav, int rate)
        {
            using (MemoryStream mp3 = new MemoryStream())
            {
                using (NAudio.Wave.WaveFileReader waveFileReader = new NAudio.Wave.WaveFileReader(wav))
                {
                    using (LameMP3FileWriter writer = new LameMP3FileWriter(mp3, waveFileReader.WaveFormat, rate, null))
                    {
                        // Copies all the decoded WAV data into the writer, which encodes it into
                        // the mp3 stream.
                        waveFileReader.CopyTo(writer);
                        return mp3;
                    }
                }
            }
        }

        /// <summary>
        /// WAVからMP3に変換を行います。
        /// </summary>
        /// <param name="wav">WAVファイルのストリーム</param>
        /// <param name="rate">MP3変換用のビットレート</param>
        /// <param name="callback">プログレスバー用デリゲートコールバック</param>
        /// <returns>MP3ファイルのストリーム</returns>
        static public MemoryStream WavetoMp3(MemoryStream wav, int rate, ProgressDelegate callback)
        {
            using (MemoryStream mp3 = new MemoryStream())
            {
                using (NAudio.Wave.WaveFileReader waveFileReader = new NAudio.Wave.WaveFileReader(wav))
                {
                    using (LameMP3FileWriter writer = new LameMP3FileWriter(mp3, waveFileReader.WaveFormat, rate, null))
                    {
                        byte[] buffer = new byte[16384];
                        long read = 0;
                        // length is the WAV reader's data length in bytes, so the reported
                        // progress climbs to this value. For 40000 bytes the callback sees (16384,
                        // 40000), then (32768, 40000), then (40000, 40000).
                        long length = waveFileReader.Length;
                        int count;
                        while ((count = waveFileReader.Read(buffer, 0, buffer.Length)) > 0)
                        {
                            writer.Write(buffer, 0, count);
                            read += count;
                            callback.Invoke(read, length);
                        }
                        return mp3;
                    }
                }
            }
        }

    }//FormatConverter

}//Common.Sound
