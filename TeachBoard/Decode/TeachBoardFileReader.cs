using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TeachBoard.Data;
using TeachBoard.Message;
using static TeachBoard.Encode.TeachBoardFileConverter;

namespace TeachBoard.Decode
{
    /// <summary>
    /// TBO形式のファイルを読み込むクラス
    /// </summary>
    /// <remarks>
    /// Reads the layout that TeachBoardFileConverter writes and TeachBoardFileEditor rewrites. Each
    /// HeaderPointer holds the offset of the first data byte after a section's Int32 size, and the
    /// size as stored. A file that cannot be read raises TeachBoardDecodeException with the
    /// FileRead01 (cannot open), FileRead02 (not a TeachBoard file) or FileRead03 (damaged or
    /// truncated) message.
    /// </remarks>
    public class TeachBoardFileReader : HeaderCode
    {
        private byte[] rawData;
        private int position;

        /// <summary>
        /// 読み込んだファイルのパス
        /// </summary>
        public string ReadPath { get; private set; }

        /// <summary>
        /// ファイル全体のストリーム。呼ぶたびに同じデータの新しいストリームを返します。
        /// </summary>
        public MemoryStream RawStream { get { return new MemoryStream(rawData, 0, rawData.Length, false, true); } }

        /// <summary>
        /// ファイルの長さ
        /// </summary>
        public long Length { get { return rawData.Length; } }

        /// <summary>
        /// エディション
        /// </summary>
        public SystemEditionTypes SystemEdition { get; private set; }

        /// <summary>
        /// パスワードの有無
        /// </summary>
        public bool PasswordProtected { get { return tbPasswords.Length > 0; } }

        /// <summary>
        /// 有効期間の有無
        /// </summary>
        public bool ValidityPeriod { get { return tbValidityPeriod.Length > 0; } }

        /// <summary>
        /// スピード再生データの有無 (ブロックごとに2つの追加データ)
        /// </summary>
        public bool FastFacts { get; private set; }

        /// <summary>
        /// ブロック順序 (ファイル順)
        /// </summary>
        public UsuallySequence[] BlockSequences { get; private set; }

        internal HeaderPointer tbTurkishHelp;
        internal HeaderPointer tbReferenceColor;
        internal HeaderPointer tbPasswords;
        internal HeaderPointer tbUnusedPeriod;
        internal HeaderPointer tbValidityPeriod;
        internal HeaderPointer tbBlockSequence;

        /// <summary>
        /// TBO形式のファイルを読み込みます。
        /// </summary>
        /// <param name="path">ファイルパス</param>
        public TeachBoardFileReader(string path)
        {
            ReadPath = path;
            try
            {
                rawData = File.ReadAllBytes(path);
            }
            catch (Exception e)
            {
                throw new TeachBoardDecodeException(ResourcesMessage.MultilingualMessage("FileRead", 1), e);
            }

            try
            {
                HeaderReading();
            }
            catch (TeachBoardDecodeException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw Damaged(e);
            }
        }

        //ヘッダー読み込み
        private void HeaderReading()
        {
            var encode = FileCommons.TB_ENCODE;
            position = 0;

            if (rawData.Length < TB_SYSTEM.Length + 8 || ReadText(TB_SYSTEM.Length) != TB_SYSTEM)
            {
                throw NotContents();
            }
            int edition = TB_EDITIONS.IndexOf(ReadText(2));
            if (edition < 0 || !TB_PLAYERIDS.Contains(ReadText(3)) || !TB_DATAIDS.Contains(ReadText(3)))
            {
                throw NotContents();
            }
            // Editions 04 and 05 carry the loop and speed playback flags (8 bytes).
            SystemEdition = (edition >= 4) ? SystemEditionTypes.SchoolSet : SystemEditionTypes.Standard;

            ReadBlock(); // 言語一覧
            ReadBlock(); // ファイル一覧
            ReadBlock(); // 参考HPリンク
            ReadBlock(); // ページ番号
            ReadBlock(); // ENGLISH
            tbTurkishHelp = ReadBlock(); // TURKISH

            if (SystemEdition == SystemEditionTypes.SchoolSet)
            {
                ReadId(TB_LOOPPLAYBACK);
                Skip(1);
                ReadId(TB_SPEEDPLAYBACK);
                Skip(1);
            }

            ReadId(TB_ENDSCREEN); // 0xFF: 終了画面なし
            if (ReadBytes(1)[0] != 0xFF)
            {
                ReadBlock();
            }

            ReadId(TB_REFERENCECOLOR);
            tbReferenceColor = ReadBlock();
            ReadId(TB_PASSWORD);
            tbPasswords = ReadBlock();
            ReadId(TB_UNUSEDPERIOD);
            tbUnusedPeriod = ReadBlock();
            ReadId(TB_VALIDITYPERIOD);
            tbValidityPeriod = ReadBlock();
            ReadId(TB_CHAPTER);
            ReadBlock();

            // ２択問題 (任意)
            if (position + TB_QUESTIONMODE.Length <= rawData.Length && encode.GetString(rawData, position, TB_QUESTIONMODE.Length) == TB_QUESTIONMODE)
            {
                position += TB_QUESTIONMODE.Length;
                ReadBlock();
            }

            // The stored size counts the text and its 0x00 terminator.
            tbBlockSequence = ReadBlock();
            if (tbBlockSequence.Length < 1)
            {
                throw Damaged(null);
            }
            FastFacts = ReadBytes(1)[0] == 1;

            // Files written on Windows end the lines with CRLF, under Mono with LF.
            string text = encode.GetString(rawData, (int)tbBlockSequence.Offset, tbBlockSequence.Length - 1);
            var lines = text.Split(new string[] { "\r\n", "\n" }, StringSplitOptions.None).ToList();
            if (lines.Count > 0 && lines[lines.Count - 1].Length == 0)
            {
                lines.RemoveAt(lines.Count - 1);
            }
            if (lines.Count % 4 != 0)
            {
                throw Damaged(null);
            }

            var sequences = new List<UsuallySequence>();
            for (int i = 0; i < lines.Count; i += 4)
            {
                sequences.Add(new UsuallySequence(int.Parse(lines[i]), lines[i + 1], lines[i + 2], lines[i + 3]));
            }
            BlockSequences = sequences.ToArray();

            // ブロックデータ: 画像, 描画, 音声 (+ スピード再生データ2つ)
            int chunks = FastFacts ? 5 : 3;
            for (int i = 0; i < BlockSequences.Length * chunks; i++)
            {
                ReadBlock();
            }
        }

        //ID確認
        private void ReadId(string id)
        {
            if (ReadText(id.Length) != id)
            {
                throw Damaged(null);
            }
        }

        private string ReadText(int length)
        {
            return FileCommons.TB_ENCODE.GetString(ReadBytes(length));
        }

        private byte[] ReadBytes(int length)
        {
            byte[] ret = new byte[length];
            Array.Copy(rawData, Skip(length), ret, 0, length);
            return ret;
        }

        //範囲確認して読み飛ばす (開始位置を返す)
        private int Skip(int length)
        {
            if (length < 0 || length > rawData.Length - position)
            {
                throw Damaged(null);
            }

            position += length;
            return position - length;
        }

        //Int32サイズ付きブロック
        private HeaderPointer ReadBlock()
        {
            int size = BitConverter.ToInt32(ReadBytes(4), 0);
            return new HeaderPointer(size, Skip(size));
        }

        private static TeachBoardDecodeException NotContents()
        {
            return new TeachBoardDecodeException(ResourcesMessage.MultilingualMessage("FileRead", 2));
        }

        private static TeachBoardDecodeException Damaged(Exception inner)
        {
            return new TeachBoardDecodeException(ResourcesMessage.MultilingualMessage("FileRead", 3), inner);
        }

        /// <summary>
        /// 描画ファイル(.pmd)を読み込みます。
        /// </summary>
        /// <param name="pmdPath">描画ファイルのパス</param>
        /// <returns>ペン座標データ</returns>
        /// <remarks>
        /// The file is an Int32 header (3 times the record count) followed by records of Int32 X,
        /// Y and Command, one per 10 ms. The count is taken from the file length, as TB3 does.
        /// </remarks>
        public static PenMoveData[] GetDrawingResource(string pmdPath)
        {
            byte[] data;
            try
            {
                data = File.ReadAllBytes(pmdPath);
            }
            catch (Exception e)
            {
                throw new TeachBoardDecodeException(ResourcesMessage.MultilingualMessage("FileRead", 1), e);
            }
            if (data.Length < 4)
            {
                throw Damaged(null);
            }

            var ret = new PenMoveData[(data.Length - 4) / 12];
            for (int i = 0; i < ret.Length; i++)
            {
                int p = 4 + i * 12;
                ret[i] = new PenMoveData(BitConverter.ToInt32(data, p), BitConverter.ToInt32(data, p + 4), BitConverter.ToInt32(data, p + 8));
            }

            return ret;
        }
    }//TeachBoardFileReader

}//Decode
