using System;
using System.Collections.ObjectModel;

namespace TeachBoard.Data
{
    /// <summary>
    /// ヘッダーコードの概要定義を行う抽象クラス
    /// </summary>
    public abstract class HeaderCode
    {
        /// <summary>
        /// パスワード登録時の最大数
        /// </summary>
        protected internal const int PASSWORDS_MAX = 8;
        /// <summary>
        /// 一般情報の情報数
        /// </summary>
        protected internal const int USUALLY_NUMBER = 100;
        /// <summary>
        /// 領域情報の情報数
        /// </summary>
        protected internal const int ADDRESS_NUMBER = 200;
        /// <summary>
        /// 一時停止情報の情報数
        /// </summary>
        protected internal const int PAUSE_NUMBER = 300;

        #region System情報

        /// <summary>
        /// システム名
        /// </summary>
        protected internal static readonly string TB_SYSTEM = "TeachBoard";

        /// <summary>
        /// エディション情報
        /// </summary>
        protected internal static readonly ReadOnlyCollection<string> TB_EDITIONS = Array.AsReadOnly(new string[]
        {
            "00","01","02","03","04","05"
        });

        /// <summary>
        /// プレイヤー情報
        /// </summary>
        protected internal static readonly ReadOnlyCollection<string> TB_PLAYERIDS = Array.AsReadOnly(new string[]
        {
            "TAP","TBP","TCP","TDP"
        });

        /// <summary>
        /// データ情報
        /// </summary>
        protected internal static readonly ReadOnlyCollection<string> TB_DATAIDS = Array.AsReadOnly(new string[]
        {
            "TAD","TBD","TCD","TDD"
        });

        /// <summary>
        /// ループ再生情報のＩＤ
        /// </summary>
        protected internal static readonly string TB_LOOPPLAYBACK = "lpf";
        /// <summary>
        /// スピード再生情報のＩＤ
        /// </summary>
        protected internal static readonly string TB_SPEEDPLAYBACK = "qsf";
        /// <summary>
        /// 終了画面表示情報のＩＤ
        /// </summary>
        protected internal static readonly string TB_ENDSCREEN = "pcg";
        /// <summary>
        /// 基準色情報のＩＤ
        /// </summary>
        protected internal static readonly string TB_REFERENCECOLOR = "ulc";
        /// <summary>
        /// パスワード情報のＩＤ
        /// </summary>
        protected internal static readonly string TB_PASSWORD = "ppw";
        /// <summary>
        /// 停止日時情報のＩＤ
        /// </summary>
        protected internal static readonly string TB_UNUSEDPERIOD = "ld0";
        /// <summary>
        /// 出力日時情報のＩＤ
        /// </summary>
        protected internal static readonly string TB_VALIDITYPERIOD = "ld1";
        /// <summary>
        /// チャプター情報のＩＤ
        /// </summary>
        protected internal static readonly string TB_CHAPTER = "cl";
        /// <summary>
        /// ２択問題情報のＩＤ
        /// </summary>
        protected internal static readonly string TB_QUESTIONMODE = "bus";

        /// <summary>
        /// データのEOF表示
        /// </summary>
        internal static readonly byte TB_EOF = 0;
        /// <summary>
        /// 言語一覧情報
        /// </summary>
        internal static readonly string TB_LANGUAGE = "[Langauge]" + Environment.NewLine +
                                                     "ID0=0x09" + Environment.NewLine +
                                                     "Filename0=ENGLISH" + Environment.NewLine +
                                                     "ID1=0x11" + Environment.NewLine +
                                                     "Filename1=TURKISH" + Environment.NewLine;
        /// <summary>
        /// 参考HP用リンクファイル情報ヘッダー
        /// </summary>
        internal static readonly byte[] TB_REFERURL = new byte[] 
        {
            0xD, 0xA, 0xD, 0xA, 0xD, 0xA, 0x0, 0xD, 
            0xA, 0x0, 0xD, 0xA, 0x53, 0xD, 0xA, 0x54,
            0xD, 0xA,  0xD, 0xA,  0xD, 0xA, 0x0
        };
        /// <summary>
        /// 参考HP用リンクURL情報の色指定情報
        /// </summary>
        internal static readonly string TB_URLCOLOR = "[LinkUrl]" + Environment.NewLine + 
                                                     "Color=16711680" + Environment.NewLine +
                                                     "[PrivateUrl]" + Environment.NewLine +
                                                     "Color=32768" + Environment.NewLine;
        #endregion
    }//HeaderCode

}//Data
