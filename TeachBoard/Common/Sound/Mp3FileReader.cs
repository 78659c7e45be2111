/*
 * Estimates MP3 play time by walking the frame headers in a byte array. Each pass reads the
 * version, layer, bitrate, sampling and padding bits of a standard MPEG audio frame header and
 * looks up the bitrate and sample count in the static tables. It then works out the frame length
 * and skips to the next frame. The averaged bitrate turns the given size into a duration. Any
 * failure during the walk, such as an out-of-range index or running past the end of the data, ends
 * in NaN.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;


namespace TeachBoard.Common.Sound
{
    /// <summary>
    /// MP3の情報を得るクラス
    /// </summary>
    public class Mp3FileReader
    {
        /// <summary>
        /// Holds the raw bit-field values of the frame header being parsed; the one instance is
        /// overwritten on every pass.
        /// </summary>
        public struct MP3_INFO
        {
            public int Id;
            public int Layer;
            public int Rate;
            public int Sampling;
            public int Padding;
        }

        /// <summary>
        /// バイト配列をBig Endianに変換するメソッド
        /// </summary>
        private byte[] Reverse(byte[] bytes)
        {
            if (BitConverter.IsLittleEndian)
            {
                return (bytes.Reverse()).ToArray();
            }
            else
            {
                return (bytes);
            }
        }

        /// <summary>
        /// ビットレートを得るための定数
        /// </summary>
        private readonly static short[,,] Exc_Bitrate = {
            { {8,16,24,32,40,48,56,64,80,96,112,128,144,160}, {8,16,24,32,40,48,56,64,80,96,112,128,144,160}, {32, 48, 56, 64, 80, 96, 112, 128, 144, 160, 176, 192, 224, 256 } },
            { {32,40,48,56,64,80,96,112,128,160,192,224,256,320}, {32,48,56,64,80,96,112,128,160,192,224,256,320,384}, {32, 64, 96, 128, 160, 192, 224, 256, 288, 320, 352, 384, 416, 448} }
        };

        /// <summary>
        /// 変更値を得るための定数
        /// </summary>
        private readonly static int[,] Exc_Sampling = 
        {
            { 22050,24000,16000 }, { 44100, 48000, 32000 }   
        };

        /// <summary>
        /// 変更値を得るための定数
        /// </summary>
        private readonly static int[,] Exc_SampleNum =
        {
            {576,1152,384},{1152,1152,384}
        };

        /// <summary>
        /// MP3ストリームから再生時間を得ます。
        /// </summary>
        public static double GetMp3DurationTime(byte[] mp3Data, int mp3size)
        {
            List<int> Rates = new List<int>();
            int rate;
            int FrameSize;
            int WorkByte;
            int SamplingRate;
            MP3_INFO header;
            try
            {
                header = new MP3_INFO();
                // filesize counts down the bytes not yet walked, starting from mp3size rather than
                // the array length. Reading starts at byte 0, so the data must begin with a frame
                // header.
                int filesize = mp3size;
                using (MemoryStream mp3 = new MemoryStream(mp3Data))
                {
                    using (BinaryReader mp3r = new BinaryReader(mp3))
                    {
                        do {
                            // Skips the first header byte; only the second and third bytes carry
                            // the fields read below.
                            mp3r.ReadByte();

                            WorkByte = (mp3r.ReadByte());
                            header.Id = (WorkByte & 0x18) / 8;
                            // Version value 1 is reserved in MPEG headers; 2 (MPEG-2) and 3
                            // (MPEG-1) index the tables through Id - 2, and 0 (MPEG-2.5) uses the
                            // MPEG-2 row at half the sampling rate.
                            if (header.Id == 1)
                            {
                                throw(new FormatException());
                            }

                            header.Layer = (WorkByte & 0x06) / 2;

                            WorkByte = (mp3r.ReadByte());
                            header.Rate = (WorkByte & 0xf0) / 16;
                            header.Sampling = (WorkByte & 0x0c) / 4;
                            header.Padding = (WorkByte & 0x02) / 2;

                            // A rate or layer index outside the tables throws, and the method
                            // then returns NaN.
                            int ver = (header.Id == 0) ? 0 : header.Id - 2;
                            rate = Exc_Bitrate[ver, header.Layer - 1, header.Rate - 1];
                            Rates.Add(rate);

                            SamplingRate = Exc_Sampling[ver, header.Sampling] / ((header.Id == 0) ? 2 : 1);
                            // Samples per frame times bits per second, divided by eight and by the
                            // sampling rate, gives bytes. For MPEG-1 Layer III (Id 3, Layer 1) at
                            // 128 and 44100 Hz this is 1152 * 128000 / 8 / 44100 = 417 after
                            // integer division, plus padding.
                            FrameSize = ((Exc_SampleNum[ver, header.Layer - 1] * rate * 1000) / 8 / (SamplingRate)) + header.Padding;

                            // Layer I counts four-byte slots: 12 * bitrate / sampling rate slots plus
                            // the padding slot.
                            if (header.Layer == 3)
                            {
                                FrameSize = (12 * rate * 1000 / SamplingRate + header.Padding) * 4;
                            }

                            // Three header bytes have already been read, so the rest of the frame
                            // is skipped, including the fourth header byte.
                            mp3r.ReadBytes(FrameSize - 3);
                            filesize = filesize - FrameSize;
                        } while ((0 < (filesize - 4)));
                    }
                }

                // Bytes times eight, divided by the average bitrate in kilobits per second, gives
                // milliseconds. For example, 16000 bytes at an average of 128 gives 128000 / 128 =
                // 1000.
                return (mp3size * 8) / (Rates.Average());
            }
            catch (Exception exc)
            {
                Console.WriteLine(exc);
                return double.NaN;
            }

        }//GetMp3DurationTime

    }//Mp3FileReader

}//Common.Sound
