using System.Windows.Media;

namespace TeachBoard.Data
{
    /// <summary>
    /// 参考HPのリンク情報を管理するクラス
    /// </summary>
    public class ReferencedLink
    {
        /// <summary>
        /// 参考HPのタイトルを取得する読み取り専用プロパティ
        /// </summary>
        public string Title { get; private set; }
        /// <summary>
        /// 参考HPのアドレスを取得する読み取り専用プロパティ
        /// </summary>
        public string Address { get; private set; }
        /// <summary>
        /// 参考HPの表示色を取得する読み取り専用プロパティ
        /// </summary>
        public Color Color { get; private set; }

        /// <summary>
        /// 参考HPのリンク情報を指定のデータで初期化
        /// </summary>
        /// <param name="title">参考HPのタイトル</param>
        /// <param name="address">参考HPのアドレス</param>
        /// <param name="color">参考HPの表示色</param>
        public ReferencedLink(string title, string address, Color color)
        {
            // Values are stored as given with no null or format check and cannot change later,
            // since the setters are private; Color is a struct and is copied.
            this.Title = title;
            this.Address = address;
            this.Color = color;
        }

    }//ReferencedLink

}//Data
