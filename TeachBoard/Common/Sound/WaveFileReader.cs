/*
 * Reads the RIFF header and fmt fields of a WAV byte array into a WaveHeaderObj. It then scans
 * byte by byte for the "data" tag, reads the chunk size and works out the play time in
 * milliseconds. There is no exception handling, so data too short for the fixed fields throws to
 * the caller.
 */
using System;
using System.IO;
using System.Text;


namespace TeachBoard.Common.Sound
{
    /// <summary>
    /// WAVの情報を得るクラス
    /// </summary>
    public class WaveFileReader
    {
        /// <summary>
        /// WAVストリームから再生時間を得ます。
        /// </summary>
        public static WaveHeaderObj GetWaveHeaderInfo(byte[] waveData)
        {
            WaveHeaderObj wh = new WaveHeaderObj();
            using (MemoryStream waveStrm = new MemoryStream(waveData))
            {
                using (BinaryReader bin = new BinaryReader(waveStrm))
                {
                    //ヘッダ-取得
                    wh.riffHeader = Encoding.ASCII.GetString(bin.ReadBytes(4));
                    wh.fileSize = BitConverter.ToInt32(bin.ReadBytes(4), 0);
                    wh.waveHeader = Encoding.ASCII.GetString(bin.ReadBytes(4));
                    wh.fmtChank = Encoding.ASCII.GetString(bin.ReadBytes(4));
                    // The tags are compared without regard to case, and the fmt tag is trimmed so
                    // that its trailing space still matches. Any mismatch returns a new
                    // WaveHeaderObj with nothing set here.
                    if (wh.riffHeader.ToUpper() == "RIFF" && wh.waveHeader.ToUpper() == "WAVE" && wh.fmtChank.ToLower().Trim() == "fmt")
                    {
                        // fmtチャンク取得
                        wh.fmtChankSize = BitConverter.ToInt32(bin.ReadBytes(4), 0);
                        // This field and those after it are read at fixed offsets 20 to 35, the
                        // layout of a 16-byte fmt chunk. Any extra fmt bytes are passed over by
                        // the tag scan below.
                        wh.formatID = BitConverter.ToInt16(bin.ReadBytes(2), 0);
                        wh.channel = BitConverter.ToInt16(bin.ReadBytes(2), 0);
                        wh.sampleRate = BitConverter.ToInt32(bin.ReadBytes(4), 0);
                        wh.bytePerSec = BitConverter.ToInt32(bin.ReadBytes(4), 0);
                        wh.blockSize = BitConverter.ToInt16(bin.ReadBytes(2), 0);
                        wh.bitPerSample = BitConverter.ToInt16(bin.ReadBytes(2), 0);

                        //ヘッダdataチャンク待ち

                        bool bdata = false;
                        int listenstep = 0;
                        string chank = "";
                        // listenstep counts how many letters of "data" have matched so far.
                        // Reaching the final "a" at step 3 sets bdata.
                        for (var i = 0; i < bin.BaseStream.Length; i++)
                        {
                            // Once the stream runs out, ReadBytes returns an empty array and the
                            // step resets. If no tag is found, wh is returned with no data size or
                            // play time assigned here.
                            chank = Encoding.ASCII.GetString(bin.ReadBytes(1));

                            switch (listenstep)
                            {
                                case 1:
                                    listenstep = (chank.ToLower() == "a") ? ++listenstep : (chank.ToUpper() == "d") ? 1 : 0;
                                    break;
                                case 2:
                                    listenstep = (chank.ToLower() == "t") ? ++listenstep : (chank.ToUpper() == "d") ? 1 : 0;
                                    break;
                                case 3:
                                    if (chank.ToLower() == "a")
                                    {
                                        bdata = true;
                                    }
                                    else
                                    {
                                        listenstep = (chank.ToUpper() == "d") ? 1 : 0;
                                    }
                                    break;
                                default:
                                    listenstep = (chank.ToLower() == "d") ? 1 : 0;
                                    break;
                            }

                            if (bdata)
                            {
                                //dataチャンク取得
                                wh.dataChank = "data";
                                // The four bytes right after the tag hold the size of the data
                                // chunk.
                                wh.dataChankSize = BitConverter.ToInt32(bin.ReadBytes(4), 0);

                                //再生時間計算
                                int period1s = wh.sampleRate * wh.blockSize;
                                // sampleRate times blockSize gives bytes per second. For 44100 Hz
                                // and a 4-byte block, 1764000 data bytes give 1764000 / 176400 *
                                // 1000 = 10000 ms.
                                wh.PlayTimeMs = (int)(((double)wh.dataChankSize / (double)period1s) * 1000);
                                break;
                            }

                        }//next i

                        return wh;
                    }
                    else
                    {
                        return new WaveHeaderObj();
                    }
                }
            }
        }
    }
}
