/*
 * Loads uncompressed WAVE files into one shared header struct and sample array, writes them back
 * as a canonical 44-byte-header WAVE file, and splices, trims or joins both WAVE files and the
 * program's DrawData files at the edit points held in fixStartPoint and fixEndPoint. Each
 * successful WaveFileLoad replaces waveFileHeader and one of the two sample arrays, and
 * WavFileSave writes whatever they then hold. For that reason WaveDataCombine, WaveDataAppend and
 * WaveDataInsert load their files in a set order and save with the header of the file loaded last.
 * The getters and setters read and change that same struct between a load and a save. DrawData
 * files are handled as raw bytes: a 32-bit count of the 4-byte values that follow, then 12-byte
 * slots of three such values. WAVE concatenation and trimming go through NAudio's WaveFileReader
 * and WaveFileWriter rather than the shared state.
 */
using System;
using System.Windows;
using System.IO;
using System.Text;
using System.Linq;
using System.Collections.Generic;
using NAudio.Wave;

/**
 * @file      TB_BlockEdit.cs 
 * @brief     ブロック編集のモジュール
 * @date      R4.2.21
 * @since     V1.0.0
 * @version   1.0.1
 *
 * ブロック編集のモジュール
 */
namespace TB3_Class
{
    /// <summary>
    /// One instance holds one loaded WAVE file at a time, and each load replaces the previous
    /// header and samples. The localizer made in the constructor reports every error code, E0 to
    /// E20, used below.
    /// </summary>
    public class TB_BlockEdit    // 編集クラス
    {
        #region 定数宣言
        private const UInt16 WAV_MONORAL = 1;
        /// <summary>
        /// isStereo compares the header's channel count with this value, so only exactly two
        /// channels count as stereo.
        /// </summary>
        private const UInt16 WAV_STEREO = 2;
        #endregion

        #region
        /// <summary>
        /// DrawDataCombine and the WaveData methods multiply this value as seconds. DrawDataReplace
        /// and DrawDataInsert divide it by 10 per slot, which treats it as milliseconds. A caller
        /// must set it in the unit of the method it calls.
        /// </summary>
        private double fixStartPointProperty;		// 確定ポイント開始時間のプロパティ
        /// <summary>
        /// Only DrawDataReplace reads this, in milliseconds, and an end equal to the start makes
        /// that method insert instead of replace.
        /// </summary>
        private double fixEndPointProperty;		    // 確定ポイント終了時間のプロパティ
        private byte fixModeProperty;		        // 確定時のモードのプロパティ
        #endregion

        #region 構造体宣言
        /// <summary>
        /// Mirrors the canonical 44-byte WAVE header field by field in file order:
        /// 4+4+4+4+4+2+2+4+4+2+2+4+4 bytes. WavHeaderWrite writes exactly these fields in this
        /// order, so the two must change together.
        /// </summary>
        struct tagWaveFileHeader    // ヘッダーチャンク
        {
            public byte[] hdrRiff;             // RIFFチャンク"RIFF"
            /// <summary>
            /// Recomputed on every save from sizeOfData, so the value read on load has no effect on
            /// the output.
            /// </summary>
            public uint sizeOfFile;           // ファイルサイズ-8byte
            public byte[] hdrWave;             // WAVEチャンク"WAVE"
            public byte[] fmtID;               // フォーマットチャンク"fmt "
            /// <summary>
            /// Written as 16 on save. A longer fmt chunk in the loaded file is skipped past on
            /// load, and its extra bytes are not kept.
            /// </summary>
            public uint sizeOfFmt;            // フォーマットサイズ. 16 （固定）
        // フォーマットチャンク内容
            public UInt16   formatTag;          // 1=不圧縮
            public UInt16   channels;           // 1=モノラル、2=ステレオ
            public uint     samplesPerSec;      // サンプリングレート
            public uint     bytesPerSec;        // SamplingRate×Channel×BitPerSample÷8
            public UInt16   blockAlign;         // ブロック単位（１サンプル分のサイズ）＝Channel×BitPerSample÷8
            public UInt16   bitsPerSample;      // サンプリングごとのビット数
        // データ
            public byte[] dataID;              // データチャンク"data"
            /// <summary>
            /// Byte count of the sample data. The splice methods set it to the new length before
            /// saving, because WavFileSave writes it into both this field and sizeOfFile.
            /// </summary>
            public uint sizeOfData;           // 波形データのバイト数
        }

        /// <summary>
        /// ID and size of whichever chunk WaveFileLoad is looking at while it walks the chunk list.
        /// </summary>
        struct tagChank         // LISTチャンク
        {
            public byte[] hdrFmtData;
            public uint sizeOfFmtData;
        }
        #endregion

        #region 変数宣言
        /// <summary>
        /// Shared by every load, save, getter and setter. Its contents describe the file loaded
        /// last, plus any values set since then.
        /// </summary>
        private tagWaveFileHeader waveFileHeader;		// タグ用
        /// <summary>
        /// Filled by WaveFileLoad with the raw data bytes when bitsPerSample is anything but 16.
        /// </summary>
        private byte[] wave8bitData = null;	        // 音声データ取得用
        /// <summary>
        /// Filled when bitsPerSample is 16, with the samples of all channels in file order. The
        /// splice methods read and replace only this array.
        /// </summary>
        private Int16[] wave16bitData;		        // 音声データ取得用
        private TB_Localize tbLocalize;                     // メッセージ制御用（ローカライズ対応）
        #endregion

        #region プロパティー
        public double fixStartPoint		// ブロック編集　確定ポイント開始時間
        {
            set { fixStartPointProperty = value; }
            get { return fixStartPointProperty; }
        }
        public double fixEndPoint		// ブロック編集　確定ポイント終了時間
        {
            set { fixEndPointProperty = value; }
            get { return fixEndPointProperty; }
        }
        public byte fixMode		// 確定モード（上書き、追記、挿入）
        {
            set { fixModeProperty = value; }
            get { return fixModeProperty; }
        }
        #endregion

        #region WAVEファイルの編集処理に使用するメソッド
        // コンストラクタ
        public TB_BlockEdit()
        {
            // Created before WaveProcessInitialize so that every later method can report errors
            // through it. The destructor releases it.
            tbLocalize = new TB_Localize("3001");  // メッセージローカライズ用（ローカライズ対応）
            WaveProcessInitialize();
            return;
        }

        // デストラクタ
        ~TB_BlockEdit()
        {
            // This runs only on finalization, so the localizer is released when the garbage
            // collector collects the instance, not when an edit ends.
            tbLocalize.Dispoase();
        }

        // WAVEファイル編集に使用する変数の初期化
        private void WaveProcessInitialize()
        {	
            // Gives each 4-byte ID array its length. WaveFileLoad reads exactly Length bytes into
            // each array, and WavHeaderWrite writes each one whole.
            waveFileHeader = new tagWaveFileHeader();
            waveFileHeader.hdrRiff = new byte[4];
            waveFileHeader.hdrWave = new byte[4];
            waveFileHeader.fmtID = new byte[4];
            waveFileHeader.sizeOfFmt = 0x0010;
            waveFileHeader.dataID = new byte[4];
            return;
        }

        // (1)WAVEファイル読み込み
        public Boolean WaveFileLoad(string fileName)
        {
            // Reused for every chunk header read during the scan. After the loop it holds the data
            // chunk's ID and size.
            tagChank tagData;
            // Stream offset of the fmt chunk body. Adding the chunk size to it moves past the
            // whole body, even when the body is longer than the 16 bytes parsed.
            long lStart = -1;

            // File.OpenRead sits outside the try blocks, so a missing or locked file throws to the
            // caller instead of returning false.
            using (BinaryReader binaryReader = new BinaryReader(File.OpenRead(fileName)))
            {
                // Fewer than 12 bytes cannot hold "RIFF", the size field and "WAVE", so such a
                // file is rejected before any read.
                if ((int)binaryReader.BaseStream.Length < 12)
	            {
                    binaryReader.Close();
                    binaryReader.Dispose();

                    // 「E0:WAVEファイルの読み込みでエラーが発生しました」
                    tbLocalize.MessageSearch("E", 0);
                    return false;
	            }
                try
                {
                    // ヘッダーチャンク
                    // "RIFF"
                    waveFileHeader.hdrRiff = binaryReader.ReadBytes(waveFileHeader.hdrRiff.Length);
                    string strData = Encoding.UTF8.GetString(waveFileHeader.hdrRiff);

                    // A wrong RIFF or WAVE tag returns false without showing a message, unlike the
                    // length check and the read errors.
                    if (strData != "RIFF")
                    {// "RIFF" でない
                        binaryReader.Close();
                        binaryReader.Dispose();
                        return false;
                    }

                    // ファイルサイズ-8 は使用しない
                    waveFileHeader.sizeOfFile = binaryReader.ReadUInt32();

                    // "WAVE"
                    waveFileHeader.hdrWave = binaryReader.ReadBytes(waveFileHeader.hdrWave.Length);
                    strData = Encoding.UTF8.GetString(waveFileHeader.hdrWave);
                    if (strData != "WAVE")
                    {// "WAVE" でない
                        binaryReader.Close();
                        binaryReader.Dispose();
                        return false;
                    }

                    // RIFFﾁｬﾝｸ検出
                    tagData = new tagChank();
                    tagData.hdrFmtData = new byte[4];
                    // Reads chunk headers until it finds "data". A file with no data chunk reads
                    // past its end, and ReadUInt32 then throws EndOfStreamException, which is
                    // reported as E1.
                    while (true)
                    {
                        tagData.hdrFmtData = binaryReader.ReadBytes(tagData.hdrFmtData.Length);
                        strData = Encoding.UTF8.GetString(tagData.hdrFmtData);
                        tagData.sizeOfFmtData = binaryReader.ReadUInt32();
                        if (strData == "fmt ")
                        {
                            Array.Copy(tagData.hdrFmtData, waveFileHeader.fmtID, waveFileHeader.fmtID.Length);
                            lStart = binaryReader.BaseStream.Position;
                            waveFileHeader.formatTag = binaryReader.ReadUInt16();
                            waveFileHeader.channels = binaryReader.ReadUInt16();
                            waveFileHeader.samplesPerSec = binaryReader.ReadUInt32();
                            waveFileHeader.bytesPerSec = binaryReader.ReadUInt32();
                            waveFileHeader.blockAlign = binaryReader.ReadUInt16();
                            waveFileHeader.bitsPerSample = binaryReader.ReadUInt16();
                            lStart += tagData.sizeOfFmtData;
                            // Jumping to the chunk's end instead of relying on the 16 bytes just
                            // read keeps the scan aligned for fmt chunks with extra bytes.
                            binaryReader.BaseStream.Position = lStart;
                        }
                        else if (strData == "data")
                            break;
                        else
                        {
                            // 飛ばしてcontinue（奇数サイズのチャンクはパディングの1バイトも飛ばす）
                            binaryReader.BaseStream.Position += tagData.sizeOfFmtData + (tagData.sizeOfFmtData & 1);
                        }
                    }

                    lStart = binaryReader.BaseStream.Position;
                    Array.Copy(tagData.hdrFmtData, waveFileHeader.dataID, waveFileHeader.dataID.Length);
                    // The stream now sits at the first sample byte. The next line divides by
                    // bitsPerSample / 8, which is 0 below 8 bits. That DivideByZeroException is a
                    // SystemException and is reported as E2.
                    waveFileHeader.sizeOfData = tagData.sizeOfFmtData;

                    // 音声データ取得
                    int nSampleCount = (int)(waveFileHeader.sizeOfData / (waveFileHeader.bitsPerSample / 8));
                    // Anything other than 16 bits is read as single bytes, all sizeOfData of them,
                    // so 24- and 32-bit samples are kept whole.
                    if (is16bitsPerSample())
                    {
                        // For 16-bit data nSampleCount is sizeOfData / 2. For example, 88200 bytes
                        // give 44100 values, and stereo channels stay interleaved as stored.
                        // BinaryReader reads them little-endian, which is how WAVE stores them.
                        wave16bitData = new Int16[nSampleCount];
                        for (int i = 0; i < nSampleCount; i++)
                        {
                            wave16bitData[i] = binaryReader.ReadInt16();
                        }
                    }
                    else
                    {
                        wave8bitData = new byte[nSampleCount];
                        wave8bitData = binaryReader.ReadBytes((int)waveFileHeader.sizeOfData);
                    }

                    binaryReader.Close();
                    binaryReader.Dispose();
                }
                catch (EndOfStreamException)
                {
                    // A file cut short anywhere after its first 12 bytes, including in the
                    // samples, ends up here.
                    binaryReader.Close();
                    binaryReader.Dispose();

                    // 「E1:WAVEファイルの読み込みでエラーが発生しました」
                    tbLocalize.MessageSearch("E", 1);
                    return false;
                }
                catch (SystemException)
                {
                    // Other runtime failures are reported as E2, such as the division above or
                    // running out of memory on a huge data size.
                    binaryReader.Close();
                    binaryReader.Dispose();

                    // 「E2:WAVEファイルの読み込みでエラーが発生しました」
                    tbLocalize.MessageSearch("E", 2);
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Reflects the channel count from the file loaded last or from the last setChannels call.
        /// </summary>
        public Boolean isStereo()
        {
            Boolean ret = false;	//戻り値
            try
            {
                if (waveFileHeader.channels == WAV_STEREO)
                {
                    ret = true;
                }
            }
            catch (SystemException e)
            {
                System.Windows.MessageBox.Show(e.Message);
            }
            return ret;
        }

        /// <summary>
        /// Decides which of the two sample arrays WaveFileLoad fills and WavFileSave writes. Every
        /// other bit depth, including 8, 24 and 32, gives false.
        /// </summary>
        public Boolean is16bitsPerSample()
        {
            bool ret = false;	//戻り値
            try
            {
                if (waveFileHeader.bitsPerSample == 16)
                {
                    ret = true;
                }
            }
            catch (SystemException)
            {
                // 「E3:bitsPerSampleの取得時、例外が発生しました」
                tbLocalize.MessageSearch("E", 3);
            }
            return ret;
        }
        //ヘッダーチャンク内フォーマットチャンク内容の取得
        public UInt16 getFormatTag() {
            // Each getter below returns the shared header field as it was loaded or set. The 0 in
            // each catch is returned only if reading the field throws.
            UInt16 fT;

            try
            {
                fT = waveFileHeader.formatTag;
            }
            catch (SystemException)
            {
                tbLocalize.MessageSearch("E", 4);	// 「E4:formatTagの取得時、例外が発生しました」
                fT = 0;
            }

            return fT;

        }

        /// <summary>
        /// The setters change only the shared header, so they take effect on the next WavFileSave.
        /// They do not convert the samples or recompute bytesPerSec and blockAlign to match.
        /// </summary>
        public void	setFormatTag(UInt16 formatTag) 
        {
            try
            {
                waveFileHeader.formatTag = formatTag;
            }
            catch (SystemException)
            {
                tbLocalize.MessageSearch("E", 5);	// 「E5:formatTagの設定時、例外が発生しました」
            }

            return;
        }

        public UInt16 getChannels()
        {
            UInt16 ch;

            try
            {
                ch = waveFileHeader.channels;
            }
            catch (SystemException)
            {
                tbLocalize.MessageSearch("E", 6);	// 「E6:channelsの取得時、例外が発生しました」
                ch = 0;
            }

            return ch;
        }

        public void	setChannels(UInt16 channels) 
        {
            try
            {
                waveFileHeader.channels = channels;
            }
            catch (SystemException)
            {
                tbLocalize.MessageSearch("E", 7);   // 「E7:channelsの設定時、例外が発生しました」
            }

            return;
        }

        public uint getSamplesPerSec() 
        {
            uint sPS;

            try
            {
                sPS = waveFileHeader.samplesPerSec;
            }
            catch (SystemException)
            {
                tbLocalize.MessageSearch("E", 8);	// 「E8:samplesPerSecの取得時、例外が発生しました」
                sPS = 0;
            }

            return sPS;
        }

        public void	setSamplesPerSec(uint samplesPerSec) 
        {

            try
            {
                waveFileHeader.samplesPerSec = samplesPerSec;
            }
            catch (SystemException)
            {
                tbLocalize.MessageSearch("E", 9);   // 「E9:samplesPerSecの設定時、例外が発生しました」
            }

            return;
        }

        public uint getBytesPerSec()
        {
            uint bPS;

            try
            {
                bPS = waveFileHeader.bytesPerSec;
            }
            catch (SystemException)
            {
                tbLocalize.MessageSearch("E", 10);	// 「E10:bytesPerSecの取得時、例外が発生しました」
                bPS = 0;
            }

            return bPS;
        }

        public void	setBytesPerSec(uint bytesPerSec) 
        {
            try
            {
                waveFileHeader.bytesPerSec = bytesPerSec;
            }
            catch (SystemException)
            {
                tbLocalize.MessageSearch("E", 11);  // 「E11:bytesPerSecの設定時、例外が発生しました」
            }

            return;
        }

        /// <summary>
        /// WaveDataCombine and WaveDataInsert use this to round byte offsets down to whole sample
        /// frames. A value of 0 would make their % operations throw DivideByZeroException, which
        /// those methods do not catch.
        /// </summary>
        public UInt16 getBlockAlign() 
        {
            UInt16 bA;

            try
            {
                bA = waveFileHeader.blockAlign;
            }
            catch (SystemException)
            {
                tbLocalize.MessageSearch("E", 12);  // 「E12:blockAlignの取得時、例外が発生しました」
                bA = 0;
            }

            return bA;
        }
        public void	setBlockAlign(UInt16 blockAlign) 
        {
            try
            {
                waveFileHeader.blockAlign = blockAlign;
            }
            catch (SystemException)
            {
                tbLocalize.MessageSearch("E", 13);  // 「E13:blockAlignの設定時、例外が発生しました」
            }

            return;
        }
        public UInt16 getBitsPerSample()
        {
            UInt16 bPS;

            try
            {
                bPS = waveFileHeader.bitsPerSample;
            }
            catch (SystemException)
            {
                tbLocalize.MessageSearch("E", 14);  // 「E14:bitsPerSampleの取得時、例外が発生しました」
                bPS = 0;
            }

            return bPS;
        }

        public void	setBitsPerSample(UInt16 bitsPerSample) 
        {
            try
            {
                waveFileHeader.bitsPerSample = bitsPerSample;
            }
            catch (SystemException)
            {
                tbLocalize.MessageSearch("E", 15);  // 「E15:bitsPerSampleの設定時、例外が発生しました」
            }

            return; 
        }
        // ヘッダー設定 ***
        private Boolean WavHeaderWrite(BinaryWriter binaryWriter)
        {
            try
            {
                // Writes the chunk IDs kept by the last WaveFileLoad, so a load must come before a
                // save.
                binaryWriter.Write(waveFileHeader.hdrRiff, 0, waveFileHeader.hdrRiff.Length);
                // The RIFF size counts the 36 header bytes after this field plus the data. For
                // example, 88200 data bytes give 88236.
                waveFileHeader.sizeOfFile = waveFileHeader.sizeOfData + 44 - 8;
                binaryWriter.Write(waveFileHeader.sizeOfFile);
                binaryWriter.Write(waveFileHeader.hdrWave, 0, waveFileHeader.hdrWave.Length);
                binaryWriter.Write(waveFileHeader.fmtID, 0, waveFileHeader.fmtID.Length);
                // Set to 16 because only the 16 base fmt bytes are written, whatever size the
                // loaded fmt chunk had.
                waveFileHeader.sizeOfFmt = 16;
                binaryWriter.Write(waveFileHeader.sizeOfFmt);
                binaryWriter.Write(waveFileHeader.formatTag);
                binaryWriter.Write(waveFileHeader.channels);
                binaryWriter.Write(waveFileHeader.samplesPerSec);
                binaryWriter.Write(waveFileHeader.bytesPerSec);
                binaryWriter.Write(waveFileHeader.blockAlign);
                binaryWriter.Write(waveFileHeader.bitsPerSample);
                binaryWriter.Write(waveFileHeader.dataID, 0, waveFileHeader.dataID.Length);
                binaryWriter.Write(waveFileHeader.sizeOfData);
            }
            catch (SystemException)
            {
                tbLocalize.MessageSearch("E", 16);  // 「E16:ヘッダーの設定時に例外が発生しました」
                return false;
            }
            return true;
        }

        // (5)WAVファイルの生成
        public Boolean WavFileSave(string outputFileName)
        {
            // FileMode.Create replaces any existing output file. BinaryWriter writes every field
            // little-endian, matching the layout WaveFileLoad reads.
            using (BinaryWriter binaryWriter = new BinaryWriter(File.Open(outputFileName, FileMode.Create)))
            {
                try
                {
                    // After a header failure E16 has already been shown. Only the catch below
                    // deletes the output file.
                    if(!WavHeaderWrite(binaryWriter))
                    {
                        binaryWriter.Flush();
                        binaryWriter.Close();
                        binaryWriter.Dispose();
                        return false;
                    }
                    //音声データ書き込み
                    if (is16bitsPerSample())
                    {
                        // The number of samples written comes from the array length, so the splice
                        // methods keep sizeOfData equal to length times 2.
                        for (int i = 0; i < wave16bitData.Length; i++)
                        {
                            binaryWriter.Write(wave16bitData[i]);
                        }
                    }
                    else
                    {
                        binaryWriter.Write(wave8bitData);
                    }

                    binaryWriter.Flush();
                    binaryWriter.Close();
                    binaryWriter.Dispose();
                }
                catch (SystemException)
                {
                    // Any failure while writing, a null sample array included, closes the writer,
                    // deletes the output and reports E17.
                    binaryWriter.Close();
                    binaryWriter.Dispose();
                    File.Delete(outputFileName);

                    // 「E17:WAVファイルの生成時に例外が発生しました」
                    tbLocalize.MessageSearch("E", 17);
                    return false;
                }
            }
            return true;
        }
        #endregion

        #region DrawData-WAVの加工に使用するメソッド

        // DrawData並び合わせ
        // 引数: 挿入先 DrawData.WAVファイル, 挿入元 DrawData.WAVファイル, 出力先のファイル名
        public Boolean DrawDataCombine(string inputFileName, string combineFileName, string outputFileName)
        {
            // The fraction of fixStartPoint in hundredths, rounded so that 2.57 (0.5699... in
            // binary) gives 57.
            int nDotPos = (int)System.Math.Round((fixStartPointProperty - System.Math.Truncate(fixStartPointProperty)) * 100);
            // Byte offset into the drawing data: each 1/100-second slot is 3 values of 4 bytes.
            // Example: fixStartPoint 2.57 gives nDotPos 57, slot 257, offset 257*12 = 3084 bytes.
            int nTimePos = ((int)fixStartPointProperty * 100 + nDotPos) * 4 * 3;

            // The input reader opens outside any try, so a missing input file throws to the
            // caller. The output file is created at once.
            var binaryReader = new BinaryReader(File.OpenRead(inputFileName));
            var              binaryWriter = new BinaryWriter(File.Open(outputFileName, FileMode.Create));

            // This count is written back unchanged as a placeholder and overwritten once the
            // combined length is known.
            int fileLength = binaryReader.ReadInt32();

            // ***** inputFileの書き込み処理　ここから *****
            try
            {
                binaryWriter.Write(fileLength);

                // Copies the drawing data before the start point. ReadBytes stops early if the
                // input is shorter than nTimePos.
                byte[] byData = binaryReader.ReadBytes(nTimePos);
                binaryWriter.Write(byData);
            }
            catch (System.Exception)
            {
                binaryReader.Close();
                binaryReader.Dispose();
                binaryWriter.Close();
                binaryWriter.Dispose();
                File.Delete(outputFileName);

                // 「E18:DrawData処理中にエラーが発生しました」
                tbLocalize.MessageSearch("E", 18);
                return false;
            }
            binaryReader.Close();
            binaryReader.Dispose();

            // ***** combineFileの書き込み処理　ここから *****
            using (binaryReader = new BinaryReader(File.OpenRead(combineFileName)))
            {
                try
                {
                    fileLength = binaryReader.ReadInt32();
                    // Appends everything after the combine file's 4-byte count. The output is
                    // therefore the input's first nTimePos bytes followed by every slot of the
                    // combine file, and the input after the start point is not carried over.
                    binaryReader.BaseStream.CopyTo(binaryWriter.BaseStream, 4096);
                    binaryReader.Close();
                    binaryReader.Dispose();

                    // outputFileの先頭4バイト書き換え
                    fileLength += nTimePos / 4;
                    // The count becomes the combine file's count plus the values taken from the
                    // input. For example, nTimePos 3084 adds 771.
                    binaryWriter.Seek(0, SeekOrigin.Begin);
                    binaryWriter.Write(fileLength);
                }
                catch (System.Exception)
                {
                    binaryReader.Close();
                    binaryReader.Dispose();
                    binaryWriter.Close();
                    binaryWriter.Dispose();
                    File.Delete(outputFileName);

                    // 「E19:DrawData処理中にエラーが発生しました」
                    tbLocalize.MessageSearch("E", 19);
                    return false;
                }
            }
            binaryWriter.Close();
            binaryWriter.Dispose();
            return true;
        }

        // DrawData置き換え
        // 引数: 置換先（ベース） DrawData.WAVファイル, 置換元（編集） DrawData.WAVファイル, 出力先のファイル名
        public Boolean DrawDataReplace(string baseFile, string modifyFile, string replaceFile)
        {
            try
            {
                // 開始ポイントと終了ポイントが同じなら挿入
                if (fixStartPoint == fixEndPoint)
                {
                    // Equal points leave no range to replace, so the call becomes a plain insert
                    // at the start point, with the same files and error handling.
                    return DrawDataInsert(baseFile, modifyFile, replaceFile);
                }

                // Both buffers start empty, so a start of 0, or an end past the data, leaves that
                // side out of the output.
                byte[] FRONT_PART_BUFFER = new byte[] { };    // バッファー(置換前半部分)
                byte[] BACK_PART_BUFFER = new byte[] { };     // バッファー(置換後半部分)
                int FRONT_POSITION = 0;   // 置換前半必要サイズ
                int BACK_POSITION = 0;    // 置換後半先頭位置

                // のファイル読み込み（データ部分のみ）
                using (var baseMemory = new MemoryStream(File.ReadAllBytes(baseFile)))
                using (var baseReader = new BinaryReader(baseMemory))
                {
                    // Skips the base file's count, so every position below is measured from the
                    // first slot.
                    baseReader.ReadInt32();
                    // A start of 0 writes neither a front part nor the zero slot after it.
                    if (fixStartPoint > 0)
                    {
                        // Here fixStartPoint is taken in milliseconds: one 10 ms slot holds 12
                        // bytes. Example: 2505 ms gives 250 whole slots, so 3000 bytes.
                        FRONT_POSITION = (int)(fixStartPoint / 10) * 3 * 4;
                        FRONT_PART_BUFFER = FRONT_PART_BUFFER.Concat(baseReader.ReadBytes(FRONT_POSITION)).ToArray();
                        // One zero-filled 12-byte slot follows the front part, and another opens
                        // the back part, so one sits at each seam.
                        FRONT_PART_BUFFER = FRONT_PART_BUFFER.Concat(new byte[12]).ToArray();
                    }

                    // For example, an end of 5000 ms gives 500 slots, so the back part starts 6000
                    // bytes into the data. If that offset is not below the base file's length, no
                    // back part is written.
                    BACK_POSITION = (int)(fixEndPoint / 10) * 3 * 4;
                    if (BACK_POSITION < baseMemory.Length)
                    {
                        BACK_PART_BUFFER = BACK_PART_BUFFER.Concat(new byte[12]).ToArray();
                        // The extra 4 skips the count field at the start of the file.
                        baseReader.BaseStream.Seek(4 + BACK_POSITION, SeekOrigin.Begin);
                        BACK_PART_BUFFER = BACK_PART_BUFFER.Concat(baseReader.ReadBytes((int)(baseMemory.Length - BACK_POSITION))).ToArray();
                    }
                }

                // のファイル読み込み（データ部分のみ）
                byte[] MODIFY_FILE = File.ReadAllBytes(modifyFile);

                // ファイル作成
                using (var replaceStream = new FileStream(replaceFile, FileMode.Create, FileAccess.Write))
                using (var replaceWriter = new BinaryWriter(replaceStream))
                {
                    // The sum includes the modify file's 4-byte count, so subtracting 4 leaves the
                    // data bytes, and dividing by 4 gives the value count. Example: 3012 front
                    // bytes + 2412 back bytes + 400 modify bytes gives (5824 - 4) / 4 = 1455.
                    int fileLength = (FRONT_PART_BUFFER.Length + BACK_PART_BUFFER.Length + MODIFY_FILE.Length -4) / 4;
                    replaceWriter.Write(fileLength);
                    replaceWriter.Write(FRONT_PART_BUFFER);
                    replaceWriter.Write(MODIFY_FILE, 4, MODIFY_FILE.Length - 4); // int型(4Byte)を除いてコピー
                    replaceWriter.Write(BACK_PART_BUFFER);
                }
                return true;
            }
            catch (Exception e)
            {
                Console.WriteLine(e);

                // 「E20:DrawData処理中にエラーが発生しました」
                tbLocalize.MessageSearch("E", 20);

                // On any failure E20 is shown and the partial output is deleted. File.Delete does
                // nothing if the file was never created.
                File.Delete(replaceFile);
                return false;
            }
        }

        // DrawData挿入
        // 引数: 挿入先ベース DrawData.WAVファイル, 挿入元 DrawData.WAVファイル, 出力先のファイル名
        public Boolean DrawDataInsert(string baseFile, string infixFile, string insertFile)
        {
            try
            {
                byte[] FRONT_PART_BUFFER = new byte[] { };    // バッファー(置換前半部分)
                byte[] BACK_PART_BUFFER = new byte[] { };     // バッファー(置換後半部分)
                int FRONT_POSITION = 0;   // 置換前半必要サイズ

                // のファイル読み込み（データ部分のみ）
                using (var baseMemory = new MemoryStream(File.ReadAllBytes(baseFile)))
                using (var baseReader = new BinaryReader(baseMemory))
                {
                    baseReader.ReadInt32();
                    if (fixStartPoint > 0)
                    {
                        // Uses the same millisecond-to-slot rule as DrawDataReplace. For example,
                        // 1000 ms gives 100 slots, a 1200-byte front part.
                        FRONT_POSITION = (int)(fixStartPoint / 10) * 3 * 4;
                        FRONT_PART_BUFFER = FRONT_PART_BUFFER.Concat(baseReader.ReadBytes(FRONT_POSITION)).ToArray();
                        FRONT_PART_BUFFER = FRONT_PART_BUFFER.Concat(new byte[12]).ToArray();
                    }
                    // The back part starts where the front part ends, so the whole base survives
                    // around the inserted data. With a start of 0 the output is the infix data,
                    // one zero slot, then the entire base.
                    if(FRONT_POSITION < baseMemory.Length)
                    {
                        BACK_PART_BUFFER = BACK_PART_BUFFER.Concat(new byte[12]).ToArray();
                        baseReader.BaseStream.Seek(4 + FRONT_POSITION, SeekOrigin.Begin);
                        BACK_PART_BUFFER = BACK_PART_BUFFER.Concat(baseReader.ReadBytes((int)(baseMemory.Length - FRONT_POSITION))).ToArray();
                    }
                }

                // の絵ファイル読み込み（データ部分のみ）
                byte[] INFIX_FILE = File.ReadAllBytes(infixFile);

                // ファイル作成
                using (var insertStream = new FileStream(insertFile, FileMode.Create, FileAccess.Write))
                using (var insertWriter = new BinaryWriter(insertStream))
                {
                    // Counts 4-byte values as DrawDataReplace does: every byte written after the
                    // count, divided by 4.
                    int fileLength = (FRONT_PART_BUFFER.Length + BACK_PART_BUFFER.Length + INFIX_FILE.Length - 4) / 4;
                    insertWriter.Write(fileLength);
                    insertWriter.Write(FRONT_PART_BUFFER);

                    insertWriter.Write(INFIX_FILE, 4, INFIX_FILE.Length - 4); // int型(4Byte)を除いてコピー
                    insertWriter.Write(BACK_PART_BUFFER);
                }
                return true;
            }
            catch (Exception e)
            {
                Console.WriteLine(e);

                // 「E20:DrawData処理中にエラーが発生しました」
                tbLocalize.MessageSearch("E", 20);

                // Reports the same E20 as DrawDataReplace, so the message alone does not say which
                // method failed.
                File.Delete(insertFile);
                return false;
            }
        }

        // DrawDataトリム
        // 引数: トリム元（ベース） DrawData.WAVファイル, トリム先（編集） DrawData.WAVファイル, トリム時間, <False前/True後>
        public Boolean DrawDataTrim(string baseFile, string trimFile, double time, Boolean side)
        {
            try
            {
                int FRONT_POSITION = 0;
                int BACK_POSITION = 0;

                // のファイル読み込み（データ部分のみ）
                byte[] TRIM_FILE;
                using (var baseMemory = new MemoryStream(File.ReadAllBytes(baseFile)))
                using (var baseReader = new BinaryReader(baseMemory))
                {
                    // Total length in milliseconds from the slot count. For example, 4 + 12000
                    // bytes make 1000 slots, which is 10000 ms.
                    long wFileSize = (baseMemory.Length - 4) / 12 * 10;
                    // Returns true without writing trimFile when the part to keep would be shorter
                    // than 100 ms. For side false this also covers a time up to 100 ms past the
                    // end.
                    if ((side == true && time < 100) || (side == false && Math.Abs(time - wFileSize) < 100)) // トリム量が100以下
                    {
                        return true;    // 実行しない
                    }

                    // side true keeps the data from the start up to time, and side false keeps it
                    // from time to the end. For example, side false with time 3000 ms on 12000
                    // data bytes keeps bytes 3600 to 12000, which is 8400 bytes with a count of
                    // 2100.
                    FRONT_POSITION = side ? 0 : (int)(time / 10) * 3 * 4;
                    BACK_POSITION = side ? (int)(time / 10) * 3 * 4 : (int)baseMemory.Length - 4;

                    // Seek is relative to the position after the count, so FRONT_POSITION counts
                    // from the first slot.
                    baseReader.ReadInt32();
                    baseReader.BaseStream.Seek(FRONT_POSITION, SeekOrigin.Current);
                    TRIM_FILE = baseReader.ReadBytes(BACK_POSITION- FRONT_POSITION);
                }

                // ファイル作成
                using (var trimStream = new FileStream(trimFile, FileMode.Create, FileAccess.Write))
                using (var trimWriter = new BinaryWriter(trimStream))
                {
                    // The count written is the kept byte length divided by 4, matching the rule
                    // used by the other DrawData methods.
                    trimWriter.Write(TRIM_FILE.Length / 4);
                    trimWriter.Write(TRIM_FILE);
                }
                return true;
            }
            catch (Exception e)
            {
                Console.WriteLine(e);

                // 「E20:DrawData処理中にエラーが発生しました」
                tbLocalize.MessageSearch("E", 20);

                File.Delete(trimFile);
                return false;
            }
        }

        // DrawData結合
        // 引数: 結合された DrawData.WAVファイル, 結合元 DrawData.WAVファイル郡
        public Boolean DrawDataConcatenate(string outputFile, IEnumerable<string> sourceFiles)
        {
            try
            {
                int BUFFER_SIZE = 0;    // バッファー
                List<byte[]> BUFFER = new List<byte[]>();

                // ファイル作成
                foreach (var sourceFile in sourceFiles)
                {
                    // Every source stays in memory until all of them are read, so the total count
                    // is known before the output's first 4 bytes are written.
                    byte[] readFile = File.ReadAllBytes(sourceFile);
                    // Each source adds its data bytes divided by 4. The count stored in each
                    // source is dropped and never read.
                    BUFFER_SIZE += (readFile.Length - 4) / 4;
                    BUFFER.Add(readFile);
                }

                using (var  outputStream = new FileStream(outputFile, FileMode.Create))
                using (var outputWriter = new BinaryWriter(outputStream))
                {
                    // With no sources the output holds only a count of 0.
                    outputWriter.Write(BUFFER_SIZE);
                    foreach (var t in BUFFER)
                    {
                        outputWriter.Write(t, 4, t.Length - 4); // int型(4Byte)を除いてコピー
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                Console.WriteLine(e);

                // 「E19:DrawData処理中にエラーが発生しました」
                tbLocalize.MessageSearch("E", 19);

                // Reports E19, the same code as DrawDataCombine, then deletes the partial output.
                File.Delete(outputFile);
                return false;
            }
        }

        // WAVEファイル結合
        //      inputFileName:〇 combineFileName:× outputFileName:○  挿入 
        //      取得位置の算出 00:00:00.000
        public Boolean WaveDataCombine(string inputFileName, string combineFileName, string outputFileName)
        {
            uint nTimeDot;
            uint nTimePos;
Int16[] sdst;

            // The input is loaded first only so the start point can be converted using its bytes
            // per second and block size.
            if(!WaveFileLoad(inputFileName))
            {
               return false;
            }

            nTimeDot = (uint)(fixStartPointProperty - Math.Truncate(fixStartPointProperty)) * (getBytesPerSec() / 100);
            // Here fixStartPoint counts seconds and is multiplied by bytesPerSec. For example,
            // 2.0001 s at 176400 bytes/s gives 352817, which the rounding below lowers to 352816
            // with blockAlign 4.
            nTimePos = (uint)(fixStartPointProperty * getBytesPerSec()) + nTimeDot;
            // Rounded down to a whole sample block, so the cut never splits a sample or a channel
            // pair.
            nTimePos -= nTimePos % getBlockAlign();

 
            // Loading the combine file gives its sample count for sizing the result. nTimePos is
            // in bytes, so nTimePos / 2 turns it into 16-bit values.
            if (WaveFileLoad(combineFileName))
            {
                sdst = new Int16[(nTimePos / 2) + wave16bitData.Length];
                // The input is reloaded because loading the combine file replaced wave16bitData.
                if(!WaveFileLoad(inputFileName))
                {
                   return false;
                }
                // Buffer.BlockCopy counts bytes, so this copies the input samples before the start
                // point.
                Buffer.BlockCopy(wave16bitData, 0, sdst, 0, (int)(nTimePos));
                // Reloading the combine file restores both its samples and its header, and that
                // header is the one saved.
                if(!WaveFileLoad(combineFileName))
               {
                   return false;
               }
                // The combine file's data follows the input's front part. The input after the
                // start point is not carried over, and only wave16bitData is used, so both files
                // need 16-bit samples.
                Buffer.BlockCopy(wave16bitData, 0, sdst, (int)(nTimePos), (int)waveFileHeader.sizeOfData);
                // The saved length is the input bytes kept plus the combine file's data bytes.
                waveFileHeader.sizeOfData = nTimePos + waveFileHeader.sizeOfData;
                wave16bitData = sdst;
                if(!WavFileSave(outputFileName))
                {
                   return false;
                }
            }
            else
            {
                return false;
            }

            return true;
        }

        // 下手なやり方
        public Boolean WaveDataAppend(string inputFileName, string appendFileName, string outputFileName)
        {
            Int16[] scon = null;
            Int16[] sdst;

            // WAV読み込み
            if (WaveFileLoad(appendFileName))
            {
                // 変数に入っている現在のWAVデータを移し代える
                scon = wave16bitData;
                // 変数に入っているデータサイズを移し変える
                uint appendDataSize = waveFileHeader.sizeOfData;

                // Loading the input last makes its header, including its format, the one written
                // to the output.
                if (WaveFileLoad(inputFileName))
                {
                    // 入っているwaveデータにappendの音声を入っているす
                    sdst = new Int16[wave16bitData.Length + scon.Length];

                    // The input's byte length is its value count times 2, and the appended bytes
                    // start right after it.
                    Buffer.BlockCopy(wave16bitData, 0, sdst, 0, wave16bitData.Length * 2);
                    Buffer.BlockCopy(scon, 0, sdst, wave16bitData.Length * 2, (int)appendDataSize);

                    // For example, 1000 input bytes plus 600 appended bytes gives a sizeOfData of
                    // 1600.
                    waveFileHeader.sizeOfData += appendDataSize;
                    wave16bitData = sdst;  // データ最後方に ?
                    if (!WavFileSave(outputFileName))
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
            return true;
        }

        // 下手なやり方
        public Boolean WaveDataInsert(string inputFileName, string insertFileName, string outputFileName)
        {
            Int16[] scon = null;
            Int16[] sdst;

            // WAV読み込み
            if (WaveFileLoad(insertFileName))
            {
                // 変数に入っている現在のWAVデータを移し代える
                scon = wave16bitData;

                if (WaveFileLoad(inputFileName))
                {
                    // The start point is converted with the input's bytes per second, in seconds
                    // as in WaveDataCombine.
                    uint nTimeDot = (uint)(fixStartPointProperty - Math.Truncate(fixStartPointProperty)) 
                                            * (getBytesPerSec() / 100);
                    uint nTimePos = (uint)(fixStartPointProperty * getBytesPerSec()) + nTimeDot;
                    // Both points are rounded down to a whole sample block, so neither the
                    // inserted data nor the rest of the input is shifted off the samples.
                    nTimePos -= nTimePos % getBlockAlign();
                    // nEndPos uses the same expression and rounding as nTimePos, so the input is
                    // split at a single point and all of its data is kept.
                    uint nEndPos = (uint)(fixStartPointProperty * getBytesPerSec()) + nTimeDot;
                    nEndPos -= nEndPos % getBlockAlign();

                    // Sized in 16-bit values: nTimePos / 2 for the front, every inserted value,
                    // and the input values from nEndPos on. For example, 4000 bytes, 1000 inserted
                    // values and 5000 input values give 2000 + 1000 + 3000 = 6000.
                    sdst = new Int16[(nTimePos / 2) + scon.Length + (wave16bitData.Length - (nEndPos / 2))];

                    // 入っているwaveデータの前半部分と、appendの音声を使う
                    Buffer.BlockCopy(wave16bitData, 0, sdst, 0, (int)nTimePos);
                    Buffer.BlockCopy(scon, 0, sdst, (int)nTimePos, scon.Length * 2);
                    // These offsets are bytes. The rest of the input starts at nEndPos and lands
                    // after the front and the inserted bytes.
                    Buffer.BlockCopy(wave16bitData, (int)nEndPos, sdst, (int)nTimePos + scon.Length * 2, (int)(waveFileHeader.sizeOfData - nEndPos));

                    // New data length: front bytes, inserted bytes, then the input bytes from
                    // nEndPos on.
                    waveFileHeader.sizeOfData = (uint)((nTimePos) + (scon.Length * 2) + (waveFileHeader.sizeOfData - nEndPos));
                    wave16bitData = sdst;  // データ最後方に ?
                    if (!WavFileSave(outputFileName))
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
            return true;
        }

        // WAVE結合
        // 引数: [出力先]結合された,[入力]waveFileはのファイル郡
        public Boolean WaveFileConcatenate(string outputFile, IEnumerable<string> sourceFiles)
        {
            byte[] BUFFER = new byte[1024]; // バッファー
            WaveFileWriter waveFileWriter = null;

            try
            {
                // The first source's format sets the output format. A later source with a
                // different WaveFormat throws, and the catch deletes the output.
                foreach (var sourceFile in sourceFiles)
                {
                    using (WaveFileReader waveFileReader = new WaveFileReader(sourceFile))
                    {
                        if (waveFileWriter == null)
                        {
                            waveFileWriter = new WaveFileWriter(outputFile, waveFileReader.WaveFormat);
                        }
                        else if (!waveFileReader.WaveFormat.Equals(waveFileWriter.WaveFormat))
                        {
                            throw new InvalidOperationException("Can't concatenate WAV Files that don't share the same format");
                        }
                        int read;
                        // Copies each source's sample data through the 1024-byte buffer until Read
                        // returns 0.
                        while ((read = waveFileReader.Read(BUFFER, 0, BUFFER.Length)) > 0)
                        {
                            waveFileWriter.Write(BUFFER, 0, read);
                        }
                    }
                }
                // With no sources no writer is created, so no output file exists, yet true is
                // returned.
                return true;
            }
            catch (Exception e)
            {
                // トレースログ出力
                Console.WriteLine(e);
                // The writer is closed before the output is deleted, because an open file cannot
                // be deleted; the finally block then finds it null.
                if (waveFileWriter != null)
                {
                    waveFileWriter.Close();
                    waveFileWriter.Dispose();
                    waveFileWriter = null;
                }
                File.Delete(outputFile);
                return false;
            }
            finally
            {
                // On success the writer is closed here after the last source. After the catch it
                // is already null, so it is not closed twice.
                if (waveFileWriter != null)
                {
                    waveFileWriter.Close();
                    waveFileWriter.Dispose();
                }
            }
        }

        // WAVEトリム
        // 引数: トリム元（ベース） WAVEFILE, トリム先（編集） WAVEFILE, <False前/True後>
        public Boolean WavFileTrim(string baseFile, string trimFile, double time, Boolean side)
        {
            // The writer is created before the length check, so trimFile exists even when no trim
            // is done.
            using (WaveFileReader waveFileReader = new WaveFileReader(baseFile))
            using (WaveFileWriter waveFileWriter = new WaveFileWriter(trimFile, waveFileReader.WaveFormat))
            {
                // Returns true without copying when the part to keep would be at most 50 ms long.
                // side true keeps the front up to time, and side false keeps everything from time
                // to the end.
                if ((side == true && time <= 50) || (side == false && Math.Abs(time - waveFileReader.TotalTime.TotalMilliseconds) <= 50)) // トリム量が50以下
                {
                    return true;    // 実行しない
                }

                // Bytes per second. The offset is time(ms) * bytes/s / 1000, so no fraction of a byte
                // per millisecond is lost. Example: 50000 ms at 88200 bytes/s gives 4410000 bytes.
                int BYTES_PER_SECOND = waveFileReader.WaveFormat.AverageBytesPerSecond;

                int FRONT_POSITION = side ? 0 : (int)((long)(time) * BYTES_PER_SECOND / 1000);
                // Rounded down to whole sample frames, so the kept part starts on a frame
                // boundary.
                FRONT_POSITION -= FRONT_POSITION % waveFileReader.WaveFormat.BlockAlign;

                int BACK_POSITION;
                if (side)
                {
                    BACK_POSITION = (int)((long)(time) * BYTES_PER_SECOND / 1000);
                    BACK_POSITION -= BACK_POSITION % waveFileReader.WaveFormat.BlockAlign;
                }
                else
                {
                    // reader.Length is the data length in bytes, so side false keeps every byte
                    // after the cut.
                    BACK_POSITION = (int)waveFileReader.Length;
                }

                try
                {
                    TrimWavFile(waveFileReader, waveFileWriter, FRONT_POSITION, BACK_POSITION);
                    return true;
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                    // A copy failure returns false without a localized message, and trimFile is
                    // left as written so far.
                    return false;
                }
            }
        }

        /// <summary>
        /// Copies the data bytes from startPosition up to endPosition into the writer. Both
        /// positions are byte offsets into the sample data, not into the file.
        /// </summary>
        private void TrimWavFile(WaveFileReader reader, WaveFileWriter writer, int startPosition, int endPosition)
        {
            reader.Position = startPosition;
            byte[] BUFFER = new byte[1024]; // バッファー

            // If a Read returns 0 before endPosition (the end lies past the data), the loop stops
            // there.
            while (reader.Position < endPosition)
            {
                int BYTES_REMAINING = (int)(endPosition - reader.Position);

                if (BYTES_REMAINING > 0)
                {
                    // The last piece is cut to BYTES_REMAINING, so no byte at or past endPosition
                    // is copied.
                    int BYTES_TO_READ = Math.Min(BYTES_REMAINING, BUFFER.Length);

                    int BYTES_READ = reader.Read(BUFFER, 0, BYTES_TO_READ);
                    if (BYTES_READ > 0)
                    {
                        writer.Write(BUFFER, 0, BYTES_READ);
                    }
                    else
                    {
                        break;
                    }
                }
            }
        }
        #endregion
    }
}
