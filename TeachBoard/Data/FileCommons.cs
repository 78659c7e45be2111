using System;
using System.Collections.ObjectModel;
using System.Text;

namespace TeachBoard.Data
{
    /// <summary>
    /// ファイル操作に必要な定義をした抽象クラス
    /// </summary>
    public abstract class FileCommons
    {
        #region FileExentionのプロパティ

        /// <summary>
        /// Tchboard対応ファイルの拡張仕様を取得
        /// </summary>
        public static readonly ReadOnlyCollection<string> TB_FILEEXTENSIONS = Array.AsReadOnly(new string[] 
        {
            ".TBO",".TBON",".TBO-L",".TBO-LN",".TBO-M",".TBO-MN",".TBCDN"
        });

        /// <summary>
        /// Tchboardターゲットファイルの拡張仕様を取得
        /// </summary>
        public static readonly ReadOnlyCollection<string> TB_CDFILEEXTENSIONS = Array.AsReadOnly(new string[] 
        {
            ".TBCDN"
        });

        /// <summary>
        /// Tchboardパッケージファイルの拡張仕様を取得
        /// </summary>
        public static readonly ReadOnlyCollection<string> TB_PACKEXTENSIONS = Array.AsReadOnly(new string[] 
        {
            ".TBPK"
        });

        /// <summary>
        /// 登録対象ファイルの拡張仕様を取得
        /// </summary>
        public static readonly ReadOnlyCollection<string> TB_REGISTEXTENSIONS = Array.AsReadOnly(new string[] 
        {
         ".TBO",".TBON",".TBO-L",".TBO-LN",".TBO-M",".TBO-MN",".TBPK"
        });

        /// <summary>
        /// ライト版対象ファイルの拡張仕様を取得
        /// </summary>
        public static readonly ReadOnlyCollection<string> TBL_FILEEXTENSIONS = Array.AsReadOnly(new string[] 
        {
            ".TBO-L",".TBO-LN",".TBO-M",".TBO-MN"
        });

        /// <summary>
        /// ゲスト版対象ファイルの拡張仕様を取得
        /// </summary>
        public static readonly ReadOnlyCollection<string> TBG_FILEEXTENSIONS = Array.AsReadOnly(new string[] 
        {
            ".TBO",".TBON" 
        });

        #endregion

        #region FileFilter文字列リスト

        /// <summary>
        /// Tchboardソフト名
        /// </summary>
        public static readonly string TBNAME = "TeachBoard";

        /// <summary>
        /// FileOpenダイアログ用取得条件
        /// </summary>
        public static readonly string TB_FILTERFILE = "(*.TBO;*.TBON;*.TBO-L;*.TBO-LN;*.TBO-M;*.TBO-MN)|*.TBO;*.TBON;*.TBO-L;*.TBO-LN;*.TBO-M;*.TBO-MN";

        /// <summary>
        /// FileOpenダイアログ用取得条件
        /// </summary>
        public static readonly string TBL_FILTERFILE = "(*.TBO-L;*.TBO-LN;*.TBO-M;*.TBO-MN)|*.TBO-L;*.TBO-LN;*.TBO-M;*.TBO-MN";

        /// <summary>
        /// FileOpenダイアログ用取得条件
        /// </summary>
        public static readonly string TBG_FILTERFILE = "(*.TBO;*.TBON)|*.TBO;*.TBON";

        /// <summary>
        /// FileOpenダイアログ用取得条件
        /// </summary>
        public static readonly string TB_FILTERFILE_CD = "(*.TBO;*.TBON;*.TBO-L;*.TBO-LN;*.TBO-M;*.TBO-MN;*.TBCDN)|*.TBO;*.TBON;*.TBO-L;*.TBO-LN;*.TBO-M;*.TBO-MN;*.TBCDN";

        /// <summary>
        /// FileOpenダイアログ用取得条件
        /// </summary>
        public static readonly string TB_FILTERPACK = "(*.TBPK)|*.TBPK";

        /// <summary>
        /// FileOpenダイアログ用取得条件
        /// </summary>
        public static readonly string TB_FILTERFULL = "(*.TBO;*.TBON;*.TBO-L;*.TBO-LN;*.TBO-M;*.TBO-MN;*.TBPK)|*.TBO;*.TBON;*.TBO-L;*.TBO-LN;*.TBO-M;*.TBO-MN;*.TBPK";

        /// <summary>
        /// FileOpenダイアログ用取得条件
        /// </summary>
        public static readonly string TB_FILTERFULL_CD = "(*.TBO;*.TBON;*.TBO-L;*.TBO-LN;*.TBO-M;*.TBO-MN;*.TBCDN;*.TBPK)|*.TBO;*.TBON;*.TBO-L;*.TBO-LN;*.TBO-M;*.TBO-MN;*.TBCDN;*.TBPK";

        #endregion

        #region 出力用フォルダリスト

        /// <summary>
        /// Tbファイルエンコード指定
        /// </summary>
        internal protected static readonly Encoding TB_ENCODE = Encoding.GetEncoding("Shift-JIS");

        /// <summary>
        /// 背景ファイル(画像)用フォルダ
        /// </summary>
        public static readonly string TB_OUTIMAGE = "BackImageData";

        /// <summary>
        /// ペン描画用フォルダ
        /// </summary>
        public static readonly string TB_OUTDRAW = "PenDrawData";

        /// <summary>
        /// 録音データ
        /// </summary>
        public static readonly string TB_OUTSOUND = "RecVoiceData";

        /// <summary>
        /// 設定情報ＤＢファイル名
        /// </summary>
        public static readonly string TB_OUTSETTING = "SettingsChange";

        /// <summary>
        /// 有効・停止期間情報ＤＢファイル名
        /// </summary>
        public static readonly string TB_OUTPERIOD = "PeriodChange";

        /// <summary>
        /// パスワード情報ＤＢファイル名
        /// </summary>
        public static readonly string TB_OUTPASSWORD = "PasswordsChange";

        #endregion

    }//FileCommons

}//Data
