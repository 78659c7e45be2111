using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using NAudio.Wave;

namespace TB3_Class {
    /// <summary>
    /// Value equality over X, Y and Command; Equals and GetHashCode are overridden together, so
    /// equal values hash the same.
    /// </summary>
    public struct ExPenMoveData {
        public int X { get; private set; }
        public int Y { get; private set; }
        public uint Command { get; private set; }

        public ExPenMoveData(int x, int y, uint command) : this() {
            X = x;
            Y = y;
            Command = command;
        }

        public System.Drawing.Point GetPoint() {
            return new System.Drawing.Point(X, Y);
        }

        public override bool Equals(Object obj) {
            // obj が null か、型が違う場合は、等価性はありえません。
            if (obj == null || this.GetType() != obj.GetType()) {
                return false;
            }

            // obj を目的の型にキャストし、メンバの等価性を確認します。
            ExPenMoveData target = (ExPenMoveData)obj;
            if (target.X == this.X && target.Y == this.Y && target.Command == this.Command) {
                return true;
            }
            return false;
        }

        /// <summary>
        /// XOR gives swapped coordinates with the same command equal hashes, e.g. (3, 5) and (5,
        /// 3); they still compare unequal.
        /// </summary>
        public override int GetHashCode() {
            return this.X.GetHashCode() ^ this.Y.GetHashCode() ^ this.Command.GetHashCode();
        }

    }


    /// <summary>
    /// Unlike ExPenMoveData, Command is signed, and equality is the default field-by-field
    /// comparison of ValueType.
    /// </summary>
    public struct PenMoveData {
        public int X { get; private set; }
        public int Y { get; private set; }
        public int Command { get; private set; }

        public PenMoveData(int x, int y, int command) : this() {
            X = x;
            Y = y;
            Command = command;
        }
    }


    public class TB_Decode {
        private int blockDataConvertTotalCountProperty;
        private int blockDataExtractCountProperty;
        private List<string> sequenceDataListProperty;
        private FileStream tbContentsStream;
        private StreamReader headerStream;
        private BinaryReader binaryReader;
        private BinaryWriter binaryWriter;
        private bool speedChangeFlag;
        private long sequenceDataPosition;
        private long blockDataPosition;
        private int dataSize;
        private FileStream blockDataSaveStream;
        private TB_Sequence tbSequence;
        private long blockDataStreamPosition;
        private bool passwordCheckFlag;
        private bool periodCheckFlag;
        private string contentsFileName = "";

        public static TB_Base tbBase;
        private TB_Localize tbLocalize;


        public int blockDataConvertTotalCount {
            get { return blockDataConvertTotalCountProperty; }
            set { blockDataConvertTotalCountProperty = value; }
        }

        public int blockDataExtractCount {
            get { return blockDataExtractCountProperty; }
            set { blockDataExtractCountProperty = value; }
        }

        public List<string> sequenceDataList {
            get { return sequenceDataListProperty; }
            set { sequenceDataListProperty = value; }
        }

       

        public TB_Decode() {
            // tbBase is static, so each new TB_Decode replaces the instance that every other
            // instance uses.
            tbBase = new TB_Base();
            tbLocalize = new TB_Localize("3003");
        }

        ~TB_Decode() {
            if (sequenceDataList != null) {
                sequenceDataList = null;
            }
            tbLocalize.Dispoase();
        }

        //contentsファイルデータ分解
        public bool TbContentsDataExpand(byte flag, bool extractFlag, byte versionFlag, string fileName, string blockDataName, string workPath, string blockDataStorePath) {
            //ファイル検査
            contentsFileName = fileName;
            // The header is walked three times (Speed, Init, Block), each from a fresh open,
            // because TbContentsHeaderSeek closes the streams it is given. flag 0 extracts CG,
            // draw and voice for every block, and 1 only CG. 2 extracts draw and voice for the
            // single page named by blockDataName; any other value extracts draw and voice for
            // every block. Returns false on failure.
            using (tbContentsStream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.None))
                using (headerStream = new StreamReader(tbContentsStream, Encoding.GetEncoding("shift_jis"))) {
                try {
                    speedChangeFlag = false;
                    passwordCheckFlag = false;
                    periodCheckFlag = false;
                    if (!TbContentsHeaderSeek("Speed")) {
                        headerStream.Close();
                        headerStream.Dispose();
                        tbContentsStream.Close();
                        tbContentsStream.Dispose();
                        return false;
                    }
                    // A using on an assigned field disposes the stream it first opened, not the
                    // one TbContentsHeaderSeek later stored in tbContentsStream. Closing
                    // binaryReader releases that second FileShare.None handle before the next
                    // open.
                    if (binaryReader != null) {
                        binaryReader.Close();
                        binaryReader.Dispose();
                    }
                } catch (Exception) {
                    tbLocalize.MessageSearch("E", 0, null);
                    return false;
                }
            }
            //パスワードまたはゲーム期間制限がかかっているかチェック
            if (passwordCheckFlag || periodCheckFlag) {
                tbLocalize.MessageSearch("E", 1, null);
                return false;
            }
            //contentsからinitシーケンスデータを取得
            using (tbContentsStream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.None))
                using (headerStream = new StreamReader(tbContentsStream, Encoding.GetEncoding("shift_jis"))) {
                try {
                    if (!TbContentsHeaderSeek("Init")) {
                        headerStream.Close();
                        headerStream.Dispose();
                        tbContentsStream.Close();
                        tbContentsStream.Dispose();
                        return false;
                    }
                    if (binaryReader != null) {
                        binaryReader.Close();
                        binaryReader.Dispose();
                    }
                } catch (Exception) {
                    tbLocalize.MessageSearch("E", 0, null);
                    return false;
                }
            }
            FileStream contentsStream = null;
            // With flag 2, Init.CLD is not written here, so it must already be in workPath. Only a
            // flag 1 call leaves it there, since the other flags delete it at the end.
            if (flag != 2) {
                using (tbContentsStream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.None))
                    using (headerStream = new StreamReader(tbContentsStream, Encoding.GetEncoding("shift_jis")))
                        using (contentsStream = new FileStream(workPath + "Init.CLD", FileMode.Create, FileAccess.Write, FileShare.None))
                            using (StreamWriter streamWriter = new StreamWriter(contentsStream, Encoding.GetEncoding("shift_jis"))) {
                    try {
                        headerStream.BaseStream.Seek(sequenceDataPosition, System.IO.SeekOrigin.Begin);
                        // The last byte of the Init section is not copied; the block below appends
                        // a single zero byte in its place. For dataSize 1200, 1199 bytes of text
                        // are written, then the zero byte.
                        byte[] bytedata = new byte[dataSize - 1];
                        headerStream.BaseStream.Read(bytedata, 0, dataSize - 1);
                        streamWriter.Write(headerStream.CurrentEncoding.GetString(bytedata));

                    } catch (Exception) {
                        tbLocalize.MessageSearch("E", 2, null);
                        return false;
                    }
                }
                using (contentsStream = new FileStream(workPath + "Init.CLD", FileMode.Open, FileAccess.ReadWrite, FileShare.None))
                    using (binaryWriter = new BinaryWriter(contentsStream)) {
                    try {
                        binaryWriter.BaseStream.Seek(0, System.IO.SeekOrigin.End);
                        byte lastData = 0;
                        binaryWriter.Write(lastData);
                    } catch (Exception) {
                        tbLocalize.MessageSearch("E", 2, null);
                        return false;
                    }
                }
            }
            sequenceDataListProperty = new List<string>();
            tbSequence = new TB_Sequence(sequenceDataListProperty);
            if (flag == 0 & extractFlag == true) {
                File.Copy(workPath + "Init.CLD", blockDataStorePath + "Init.CLD", true);
            }
            if (!tbSequence.SequenceFileLoad(workPath + "Init.CLD")) {
                return false;
            }
            //contentsからblockシーケンスデータ取得
            tbContentsStream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.None);
            using (headerStream = new StreamReader(tbContentsStream, Encoding.GetEncoding("shift_jis"))) {
                try {
                    if (!TbContentsHeaderSeek("Block")) {
                        headerStream.Close();
                        headerStream.Dispose();
                        tbContentsStream.Close();
                        tbContentsStream.Dispose();
                        return false;
                    }
                } catch (Exception) {
                    tbLocalize.MessageSearch("E", 0, null);
                    return false;
                }
            }
            // tbContentsStream now refers to the stream opened inside TbContentsHeaderSeek,
            // because that method reassigns the field. Closing it frees the file for the reopen
            // below.
            tbContentsStream.Close();
            tbContentsStream.Dispose();
            using (tbContentsStream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.None))
                using (binaryReader = new BinaryReader(tbContentsStream)) {
                try {
                    binaryReader.BaseStream.Seek(blockDataPosition, System.IO.SeekOrigin.Begin);
                    bool cgExtractFlag = false;
                    bool restExtractFlag = false;
                    switch (flag) {
                        case 0:
                            cgExtractFlag = true;
                            restExtractFlag = true;
                            break;
                        case 1:
                            cgExtractFlag = true;
                            break;
                        default:
                            restExtractFlag = true;
                            break;
                    }
                    blockDataStreamPosition = blockDataPosition;
                    if (flag == 2) {
                        int pageIndex = tbSequence.sequenceData.IndexOf(Path.GetFileName(blockDataName));
                        // The entry before the page name holds the page's file number after one
                        // leading character, and that many whole blocks are skipped. A page name
                        // missing from the list gives index -1, and the access at -2 throws into
                        // the catch below.
                        int fileNumber = int.Parse(tbSequence.sequenceData[pageIndex - 1].Substring(1));
                        // Each block is three length-prefixed parts (CG, draw, voice), with two
                        // more after the voice when speedChangeFlag is set. This skip must match
                        // the way TbVoiceDataExtract steps over them.
                        for (int i = 0; i < fileNumber; i++) {
                            int skipSize = binaryReader.ReadInt32();
                            binaryReader.BaseStream.Seek(skipSize, System.IO.SeekOrigin.Current);
                            skipSize = binaryReader.ReadInt32();
                            binaryReader.BaseStream.Seek(skipSize, System.IO.SeekOrigin.Current);
                            skipSize = binaryReader.ReadInt32();
                            binaryReader.BaseStream.Seek(skipSize, System.IO.SeekOrigin.Current);
                            if (speedChangeFlag) {
                                skipSize = binaryReader.ReadInt32();
                                binaryReader.BaseStream.Seek(skipSize, System.IO.SeekOrigin.Current);
                                skipSize = binaryReader.ReadInt32();
                                binaryReader.BaseStream.Seek(skipSize, System.IO.SeekOrigin.Current);
                            }
                        }
                        if (!TbCgDataExtract(false, blockDataName)) {
                            binaryReader.Close();
                            binaryReader.Dispose();
                            tbContentsStream.Close();
                            tbContentsStream.Dispose();
                            return false;
                        }
                        string versionName = "";
                        // versionFlag 2 selects the .PMD name; any other value selects .TB3DD.
                        if (versionFlag != 2) {
                            versionName = ".TB3DD";
                        } else {
                            versionName = ".PMD";
                        }
                        if (!TbDrawDataExtract(restExtractFlag, blockDataStorePath + "DD" + versionName)) {
                            binaryReader.Close();
                            binaryReader.Dispose();
                            tbContentsStream.Close();
                            tbContentsStream.Dispose();
                            return false;
                        }
                        if (!TbVoiceDataExtract(restExtractFlag, workPath + "temp.mp3", blockDataStorePath + "VD.WAV")) {
                            binaryReader.Close();
                            binaryReader.Dispose();
                            tbContentsStream.Close();
                            tbContentsStream.Dispose();
                            return false;
                        }

                    } else {
                        // The sequence list holds four entries per block: a leading entry, then
                        // the CG, draw and voice file names. 40 entries give 10 blocks. A count
                        // that is not a multiple of four makes the last group index past the end
                        // and throws into the catch below.
                        blockDataConvertTotalCountProperty = tbSequence.sequenceData.Count / 4;
                        blockDataExtractCountProperty = 0;
                        bool exitFlag = false;
                        int i = 0;
                        while (i < tbSequence.sequenceData.Count) {
                            // Lets the UI process messages, so progress through
                            // blockDataExtractCount can be shown while the loop runs.
                            Application.DoEvents();
                            string saveFileName = "";
                            if (extractFlag == true || flag == 0) {
                                saveFileName = blockDataStorePath;
                            } else {
                                saveFileName = workPath;
                            }
                            //CG部分
                            if (!TbCgDataExtract(cgExtractFlag, saveFileName + SequenceFileName(tbSequence.sequenceData[i + 1]))) {
                                exitFlag = true;
                                break;
                            }
                            //描画部分
                            if (!TbDrawDataExtract(restExtractFlag, saveFileName + SequenceFileName(tbSequence.sequenceData[i + 2]))) {
                                exitFlag = true;
                                break;
                            }
                            //音声部分
                            string voiceFileName = SequenceFileName(tbSequence.sequenceData[i + 3]);
                            // The MP3 goes to workPath and becomes a WAV with the same base name
                            // in the save folder.
                            if (!TbVoiceDataExtract(restExtractFlag, workPath + voiceFileName, saveFileName + Path.GetFileNameWithoutExtension(voiceFileName) + ".WAV")) {
                                exitFlag = true;
                                break;
                            }
                            i += 4;
                            blockDataExtractCountProperty += 1;
                        }
                        if (exitFlag) {
                            binaryReader.Close();
                            binaryReader.Dispose();
                            tbContentsStream.Close();
                            tbContentsStream.Dispose();
                            return false;
                        }
                    }
                } catch (Exception) {
                    tbLocalize.MessageSearch("E", 3, null);
                    return false;
                }
            }
            // Only flag 0 leaves sequenceDataList filled for the caller.
            if (flag != 0) {
                sequenceDataList.Clear();
                sequenceDataList = null;
            }
            // Flag 1 keeps Init.CLD in workPath, where a later flag 2 call loads it.
            if (flag != 1) {
                File.Delete(workPath + "Init.CLD");
                File.Delete(blockDataStorePath + "Init.CLD");
            }
            return true;
        }

        //ヘッダー部分捨て
        private bool TbContentsHeaderSeek(string headerName) {
            // Walks the header section by section and keeps the absolute byte offset in
            // byteLength. It returns early once headerName names the section wanted. The fixed
            // prefix is 10 + 2 + 3 + 3 = 18 characters before the first 4-byte size.
            long byteLength = 0;
            char[] headerText;

            //先頭の "TBIndexFile" 捨て
            headerText = new char[10];
            headerStream.Read(headerText, 0, 10);
            byteLength += 10;
            if (headerName.Equals(new string(headerText))) {
                return true;
            }

            //尻尾の2記号捨て
            headerText = new char[2];
            headerStream.Read(headerText, 0, 2);
            byteLength += 2;
            // These two characters are the file version; "04" and "05" add the lpf and qsf entries
            // further on.
            string fileVersionNumber = new string(headerText);
            //バージョン捨て
            headerText = new char[3];
            headerStream.Read(headerText, 0, 3);
            byteLength += 3;
            string bufferHeaderName = new string(headerText);
            if (!bufferHeaderName.Equals("TAP") && !bufferHeaderName.Equals("TBP") && !bufferHeaderName.Equals("TCP") && !bufferHeaderName.Equals("TDP")) {
                tbLocalize.MessageSearch("E", 4, Path.GetFileName(contentsFileName));
                headerStream.Close();
                headerStream.Dispose();
                tbContentsStream.Close();
                tbContentsStream.Dispose();
                return false;
            }
            //ファイル種別捨て
            headerText = new char[3];
            headerStream.Read(headerText, 0, 3);
            byteLength += 3;
            bufferHeaderName = new string(headerText);
            if (!bufferHeaderName.Equals("TAD") && !bufferHeaderName.Equals("TBD") && !bufferHeaderName.Equals("TCD") && !bufferHeaderName.Equals("TDD")) {
                tbLocalize.MessageSearch("E", 4, Path.GetFileName(contentsFileName));
                headerStream.Close();
                headerStream.Dispose();
                tbContentsStream.Close();
                tbContentsStream.Dispose();
                return false;
            }
            // The header is read through a StreamReader, whose buffering leaves the base stream
            // position unreliable. So the file is closed and reopened with a BinaryReader,
            // positioned by byteLength. byteLength adds one per char read, which holds only while
            // these header characters are single-byte in shift_jis.
            headerStream.Close();
            headerStream.Dispose();
            tbContentsStream.Close();
            tbContentsStream.Dispose();
            //ここから先はByteデータ書き込みで
            using (tbContentsStream = new FileStream(contentsFileName, FileMode.Open, FileAccess.Read, FileShare.None))
            using (binaryReader = new BinaryReader(tbContentsStream)) {
                try {
                    tbContentsStream.Position = byteLength;
                    //言語部分
                    dataSize = binaryReader.ReadInt32();
                    byteLength += 4;
                    if (headerName.Equals("LANGAUGE")) {
                        return true;
                    }
                    tbContentsStream.Seek(dataSize, System.IO.SeekOrigin.Current);
                    byteLength += dataSize;
                    //ファイル番号と保存怨念一覧部分
                    dataSize = binaryReader.ReadInt32();
                    byteLength += 4;
                    if (headerName.Equals("PAEF")) {
                        return true;
                    }
                    binaryReader.BaseStream.Seek(dataSize, System.IO.SeekOrigin.Current);
                    byteLength += dataSize;
                    //画面ページ名一覧部分
                    dataSize = binaryReader.ReadInt32();
                    byteLength += 4;
                    if (headerName.Equals("PCLA")) {
                        return true;
                    }
                    binaryReader.BaseStream.Seek(dataSize, System.IO.SeekOrigin.Current);
                    byteLength += dataSize;
                    //ページ怨念番号部分
                    dataSize = binaryReader.ReadInt32();
                    byteLength += 4;
                    if (headerName.Equals("PCLPM")) {
                        return true;
                    }
                    binaryReader.BaseStream.Seek(dataSize, System.IO.SeekOrigin.Current);
                    byteLength += dataSize;
                    //ENGLISHテキスト部分
                    dataSize = binaryReader.ReadInt32();
                    byteLength += 4;
                    if (headerName.Equals("ENGLISH")) {
                        return true;
                    }
                    binaryReader.BaseStream.Seek(dataSize, System.IO.SeekOrigin.Current);
                    byteLength += dataSize;
                    //TURKISHテキスト部分
                    dataSize = binaryReader.ReadInt32();
                    byteLength += 4;
                    if (headerName.Equals("TURKISH")) {
                        return true;
                    }
                    binaryReader.BaseStream.Seek(dataSize, System.IO.SeekOrigin.Current);
                    byteLength += dataSize;
                    if (fileVersionNumber.Equals("04") || fileVersionNumber.Equals("05")) {
                        //文字リソース部分１(lpf)
                        binaryReader.BaseStream.Seek(3, System.IO.SeekOrigin.Current);
                        if (headerName.Equals("lpf")) {
                            return true;
                        }
                        binaryReader.BaseStream.Seek(1, System.IO.SeekOrigin.Current);
                        byteLength += 4;
                        //文字リソース部分２(qsf)
                        binaryReader.BaseStream.Seek(3, System.IO.SeekOrigin.Current);
                        if (headerName.Equals("qsf")) {
                            return true;
                        }
                        binaryReader.BaseStream.Seek(1, System.IO.SeekOrigin.Current);
                        byteLength += 4;
                    }
                    //htxリソース(まずは頭３バイト捨て)
                    binaryReader.BaseStream.Seek(3, System.IO.SeekOrigin.Current);
                    byteLength += 3;
                    //1バイトフラグ確認(falgdataがある場合は場合は0xFF、ない場合は0x00)
                    dataSize = 0;
                    byte flagData = binaryReader.ReadByte();
                    byteLength += 1;
                    // A 4-byte size and its payload follow only when the flag byte is not 0xFF;
                    // with 0xFF the entry ends at the flag.
                    if (flagData != 0xFF) {
                        dataSize = binaryReader.ReadInt32();
                        byteLength += 4;
                    }
                    if (headerName.Equals("pcg") && flagData != 0xFF) {
                        return true;
                    }
                    if (flagData != 0xFF && dataSize > 0) {
                        binaryReader.BaseStream.Seek(dataSize, System.IO.SeekOrigin.Current);
                        byteLength += dataSize;
                    }
                    //２つめのhtxリソース
                    binaryReader.BaseStream.Seek(3, System.IO.SeekOrigin.Current);
                    byteLength += 3;
                    dataSize = binaryReader.ReadInt32();
                    byteLength += 4;
                    if (headerName.Equals("ulc") && dataSize > 0) {
                        return true;
                    }
                    if (dataSize > 0) {
                        binaryReader.BaseStream.Seek(dataSize, System.IO.SeekOrigin.Current);
                    }
                    byteLength += dataSize;
                    //3つめのhtxリソース(パスワードチェック)
                    binaryReader.BaseStream.Seek(3, System.IO.SeekOrigin.Current);
                    byteLength += 3;
                    dataSize = binaryReader.ReadInt32();
                    byteLength += 4;
                    // Any positive size here marks a password entry, and TbContentsDataExpand then
                    // refuses the file.
                    if (dataSize > 0) {
                        passwordCheckFlag = true;
                    }
                    if (dataSize > 0) {
                        binaryReader.BaseStream.Seek(dataSize, System.IO.SeekOrigin.Current);
                    }
                    byteLength += dataSize;
                    //4つめのhtxリソース
                    binaryReader.BaseStream.Seek(3, System.IO.SeekOrigin.Current);
                    byteLength += 3;
                    dataSize = binaryReader.ReadInt32();
                    byteLength += 4;
                    if (headerName.Equals("ld0") && dataSize > 0) {
                        return true;
                    }
                    if (dataSize > 0) {
                        binaryReader.BaseStream.Seek(dataSize, System.IO.SeekOrigin.Current);
                    }
                    byteLength += dataSize;
                    //5つめのhtxリソース(ゲーム日付期限)
                    binaryReader.BaseStream.Seek(3, System.IO.SeekOrigin.Current);
                    byteLength += 3;
                    dataSize = binaryReader.ReadInt32();
                    byteLength += 4;
                    // Any positive size here marks a date limit, which also makes
                    // TbContentsDataExpand refuse the file.
                    if (dataSize > 0) {
                        periodCheckFlag = true;
                    }
                    if (headerName.Equals("ld1") && dataSize > 0) {
                        return true;
                    }
                    if (dataSize > 0) {
                        binaryReader.BaseStream.Seek(dataSize, System.IO.SeekOrigin.Current);
                    }
                    byteLength += dataSize;
                    //htxリソース終わり部分
                    binaryReader.BaseStream.Seek(2, System.IO.SeekOrigin.Current);
                    byteLength += 2;
                    dataSize = binaryReader.ReadInt32();
                    byteLength += 4;
                    if (headerName.Equals("cl") && dataSize > 0) {
                        return true;
                    }
                    if (dataSize > 0) {
                        binaryReader.BaseStream.Seek(dataSize, System.IO.SeekOrigin.Current);
                    }
                    byteLength += dataSize;
                } catch (Exception) {
                    tbLocalize.MessageSearch("E", 0, null);
                    return false;
                }
            }
            //まずは空データ捨て
            using (tbContentsStream = new FileStream(contentsFileName, FileMode.Open, FileAccess.Read, FileShare.None))
            using (headerStream = new StreamReader(tbContentsStream, Encoding.GetEncoding("shift_jis"))) {
                try {
                    tbContentsStream.Position = byteLength;
                    // Three characters are read as a possible "bus" tag. If they are not "bus",
                    // the reader steps back 3 bytes and reads the same bytes as the Init size.
                    headerText = new char[3];
                    headerStream.Read(headerText, 0, 3);
                    byteLength += 3;
                } catch (Exception) {
                    tbLocalize.MessageSearch("E", 0, null);
                    return false;
                }
            }
            //サイズ取得
            tbContentsStream = new FileStream(contentsFileName, FileMode.Open, FileAccess.Read, FileShare.None);
            // This reader and its stream stay open on return, and the file is held with
            // FileShare.None. Callers must close binaryReader or tbContentsStream before they open
            // the file again.
            binaryReader = new BinaryReader(tbContentsStream);
            try {
                tbContentsStream.Position = byteLength;
                bufferHeaderName = new string(headerText);
                if (bufferHeaderName.Equals("bus")) {
                    dataSize = binaryReader.ReadInt32();
                    byteLength += 4;
                    if (dataSize > 0) {
                        binaryReader.BaseStream.Seek(dataSize, System.IO.SeekOrigin.Current);
                        byteLength += dataSize;
                    }
                } else {
                    binaryReader.BaseStream.Seek(-3, System.IO.SeekOrigin.Current);
                    byteLength -= 3;
                }
                dataSize = binaryReader.ReadInt32();
                byteLength += 4;
                if (headerName.Equals("Init") && dataSize > 0) {
                    // sequenceDataPosition points at the first byte after the Init size, where the
                    // Init sequence text begins.
                    sequenceDataPosition = byteLength;
                    return true;
                }
                if (dataSize > 0) {
                    binaryReader.BaseStream.Seek(dataSize, System.IO.SeekOrigin.Current);
                    byteLength += dataSize;
                }
                // One signed byte follows the Init section; 1 means each block carries two extra
                // parts after the voice. Block data begins right after this byte.
                sbyte scriptFlag = binaryReader.ReadSByte();
                byteLength += 1;
                if (headerName.Equals("Speed")) {
                    if (scriptFlag == 1) {
                        speedChangeFlag = true;
                    }
                    return true;
                }
                if (headerName.Equals("Block")) {
                    blockDataPosition = byteLength;
                }
            } catch (Exception) {
                tbLocalize.MessageSearch("E", 0, null);
                return false;
            }
            return true;
        }



        //CG部分の書き出し
        private bool TbCgDataExtract(bool flag, string fileName) {
            // When flag is false the part is skipped without writing. Either way the reader moves
            // past the 4-byte size and the part: a part of size 1000 advances
            // blockDataStreamPosition by 1004.
            if (flag) {
                blockDataSaveStream = new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.None);
                binaryWriter = new BinaryWriter(blockDataSaveStream);
            }
            try {
                dataSize = binaryReader.ReadInt32();
                if (flag) {
                    StreamCopy(dataSize);
                    binaryWriter.Close();
                    binaryWriter.Dispose();
                    blockDataSaveStream.Close();
                    blockDataSaveStream.Dispose();
                } else {
                    binaryReader.BaseStream.Seek(dataSize, System.IO.SeekOrigin.Current);
                }
                blockDataStreamPosition += 4 + dataSize;
            } catch (Exception) {
                if (binaryWriter != null) {
                    binaryWriter.Close();
                    binaryWriter.Dispose();
                    blockDataSaveStream.Close();
                    blockDataSaveStream.Dispose();
                }
                tbBase.TemporaryDataDelete(System.AppDomain.CurrentDomain.BaseDirectory + @"Temp\em.png");
                tbLocalize.MessageSearch("E", 5, null);
                return false;
            }
            return true;
        }


        //描画データの書き出し
        private bool TbDrawDataExtract(bool flag, string fileName) {
            // Same layout as the CG part: a 4-byte size then the data, written to fileName only
            // when flag is set.
            if (flag) {
                blockDataSaveStream = new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.None);
                binaryWriter = new BinaryWriter(blockDataSaveStream);
            }
            try {
                dataSize = binaryReader.ReadInt32();
                if (flag) {
                    StreamCopy(dataSize);
                    binaryWriter.Close();
                    binaryWriter.Dispose();
                    blockDataSaveStream.Close();
                    blockDataSaveStream.Dispose();
                } else {
                    binaryReader.BaseStream.Seek(dataSize, System.IO.SeekOrigin.Current);
                }
                blockDataStreamPosition += 4 + dataSize;
            } catch (Exception) {
                if (binaryWriter != null) {
                    binaryWriter.Close();
                    binaryWriter.Dispose();
                    blockDataSaveStream.Close();
                    blockDataSaveStream.Dispose();
                }
                tbBase.TemporaryDataDelete(System.AppDomain.CurrentDomain.BaseDirectory + @"Temp\em.png");
                tbLocalize.MessageSearch("E", 6, null);
                return false;
            }
            return true;
        }

        //音声部分の書き出し
        private bool TbVoiceDataExtract(bool flag, string mp3FileName, string wavFileName) {
            // The two speed parts after the voice are always skipped, never written. The MP3 file
            // is closed before Mp3ToWav opens it and is deleted after conversion.
            if (flag) {
                blockDataSaveStream = new FileStream(mp3FileName, FileMode.Create, FileAccess.Write, FileShare.None);
                binaryWriter = new BinaryWriter(blockDataSaveStream);
            }
            try {
                dataSize = binaryReader.ReadInt32();
                if (flag) {
                    StreamCopy(dataSize);
                } else {
                    binaryReader.BaseStream.Seek(dataSize, System.IO.SeekOrigin.Current);
                }
                blockDataStreamPosition += 4 + dataSize;
                if (speedChangeFlag) {
                    dataSize = binaryReader.ReadInt32();
                    binaryReader.BaseStream.Seek(dataSize, System.IO.SeekOrigin.Current);
                    blockDataStreamPosition += 4 + dataSize;
                    dataSize = binaryReader.ReadInt32();
                    binaryReader.BaseStream.Seek(dataSize, System.IO.SeekOrigin.Current);
                    blockDataStreamPosition += 4 + dataSize;
                }
                if (flag) {
                    binaryWriter.Close();
                    binaryWriter.Dispose();
                    blockDataSaveStream.Close();
                    blockDataSaveStream.Dispose();
                }
                if (flag) {
                    Mp3ToWav(mp3FileName, wavFileName);
                    File.Delete(mp3FileName);
                }
            } catch (Exception) {
                if (binaryWriter != null) {
                    binaryWriter.Close();
                    binaryWriter.Dispose();
                    blockDataSaveStream.Close();
                    blockDataSaveStream.Dispose();
                }
                tbBase.TemporaryDataDelete(System.AppDomain.CurrentDomain.BaseDirectory + @"Temp\em.png");
                tbLocalize.MessageSearch("E", 7, null);
                return false;
            }
            return true;
        }

        //シーケンスデータのファイル名はフォルダを含まない名前のみ
        private static string SequenceFileName(string name) {
            // Names from the sequence data are joined to output folders, so a name with a
            // directory part, an empty name, "." or ".." is refused. The exception ends the
            // extraction through the caller's catch.
            if (string.IsNullOrEmpty(name) || name != Path.GetFileName(name) || name == "." || name == "..") {
                throw new InvalidDataException();
            }
            return name;
        }

        //一般用のストリームコピー
        private void StreamCopy(int dataSize) {
            // The whole part is read into one buffer of dataSize bytes; a negative size throws at
            // allocation, and the caller's catch reports it.
            byte[] buf = new byte[dataSize];
            binaryReader.Read(buf, 0, dataSize);
            binaryWriter.Write(buf, 0, dataSize);
        }

        //Mp3からWAVに変換
        public static void Mp3ToWav(string mp3FileName, string waveFileName) {
            using (Mp3FileReader reader = new Mp3FileReader(mp3FileName)) {
                // Output is 44.1 kHz mono, and WaveFormat with these arguments is 16-bit PCM. A
                // stream already in that format is written directly; any other goes through the
                // Media Foundation resampler.
                WaveFormat targetFormat = new WaveFormat(44100, 1);
                if (targetFormat.Equals(reader.WaveFormat)) {
                    WaveFileWriter.CreateWaveFile(waveFileName, reader);
                    return;
                }
                using (MediaFoundationResampler resampler = new MediaFoundationResampler(reader, targetFormat)) {
                    WaveFileWriter.CreateWaveFile(waveFileName, resampler);
                    return;
                }
            }
        }
    }
}
