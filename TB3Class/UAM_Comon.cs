using System;

namespace TB3_Class
{
    /// <summary>
    /// Licensing settings, fixed except the server address, which the TB_LICENSE_SERVER environment
    /// variable can set. The class is abstract and internal, so it is only reached through its
    /// static members within this assembly.
    /// </summary>
    abstract class UAM_Comon
    {
        #region <コモンメンバ>

        /// <summary>
        /// サーバアドレスの設定（環境変数。ベースURL、未設定なら URL_SERVER_DEFAULT）
        /// </summary>
        public static readonly String URL_SERVER_SETTING = "TB_LICENSE_SERVER";

        /// <summary>
        /// サーバアドレス（既定）
        /// </summary>
        public static readonly String URL_SERVER_DEFAULT = "http://license-server.example/";

        /// <summary>
        /// サーバアドレス（呼ばれるたびに設定を読む）
        /// </summary>
        public static String URL_SERVER
        {
            get
            {
                String url = Environment.GetEnvironmentVariable(URL_SERVER_SETTING);
                if (String.IsNullOrWhiteSpace(url))
                {
                    return URL_SERVER_DEFAULT;
                }
                url = url.Trim();
                return url.EndsWith("/") ? url : url + "/";
            }
        }

        /// <summary>
        /// 登録プログラムのURL
        /// </summary>
        public static String URL_REGISTER { get { return URL_SERVER + "php/tblicense_register.php"; } }

        /// <summary>
        /// 登録完了プログラムのURL
        /// </summary>
        public static String URL_CONFIRM { get { return URL_SERVER + "php/tblicense_confirmation.php"; } }

        /// <summary>
        /// 解除プログラムのURL
        /// </summary>
        public static String URL_RELEASE { get { return URL_SERVER + "php/tblicense_release.php"; } }

        /// <summary>
        /// Request名
        /// </summary>
        public static readonly String UPLOAD_NAME = "license";

        /// <summary>
        /// ライセンスファイル（不可視デフォルト）
        /// </summary>
        public static readonly String LICENSE_FILENAME = "Q";

        /// <summary>
        /// ライセンスファイル格納先
        /// </summary>
        public static readonly String LICENSE_FOLDER = "TBS-K";

        /// <summary>
        /// ライセンスファイルのデフォルトエンコードシステム
        /// </summary>
        public static readonly String LICENSE_ENCODE = "Shift_JIS";

        /// <summary>
        /// urimailtoのTO
        /// </summary>
        public static readonly String MAILTO_ADDRESS = "info@license-vendor.example";

        /// <summary>
        /// urimailtoのSub
        /// </summary>
        public static readonly String MAILTO_SUBJECT = "TeachBoard Office User registration";

        /// <summary>
        /// urimailtoのBody
        /// </summary>
        public static readonly String MAILTO_BODY = "Please just send a message %0APlease just send a message.%0A%0ALicense Number: ";

        /// <summary>
        /// ライセンスキーの桁数
        /// </summary>
        public static readonly Int32 LICENCE_KEYNUM = 16;

        /// <summary>
        /// ライセンス日付の桁数
        /// </summary>
        public static readonly Int32 LICENCE_DATENUM = 8;

        /// <summary>
        /// ライセンスタイプの桁数
        /// </summary>
        public static readonly Int32 LICENCE_TYPENUM = 1;

        /// <summary>
        /// 単体ライセンスの数
        /// </summary>
        public static readonly Int32 LICENCE_SINGLE = 2;
        #endregion
    }
}
