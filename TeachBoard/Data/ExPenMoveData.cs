/*
 * A pen sample that pairs an integer position with a command word, cannot be changed from outside,
 * converts to both Point types and compares by value.
 */
using System.Drawing;
using System.Windows;

namespace TeachBoard.Data
{
    /// <summary>
    /// ペン座標の拡張データを定義する構造体
    /// </summary>
    public struct ExPenMoveData
    {
        /// <summary>
        /// ペン座標のX座標を取得する読み取り専用プロパティ
        /// </summary>
        public int X { get; private set; }
        /// <summary>
        /// ペン座標のY座標を取得する読み取り専用プロパティ
        /// </summary>
        public int Y { get; private set; }
        /// <summary>
        /// ペン座標のコマンドデータを取得する読み取り専用プロパティ
        /// </summary>
        /// <remarks>フラグデータ(分類:PI/PS/PC/PK/GD)</remarks>
        public uint Command { get; private set; }

        /// <summary>
        /// 指定されたデータでExPenMoveDataに初期化するコンストラクタ
        /// </summary>
        /// <param name="x">ペン座標のX座標</param>
        /// <param name="y">ペン座標のY座標</param>
        /// <param name="command">コマンドデータ(分類:PI/PS/PC/PK/GD)</param>
        public ExPenMoveData(int x, int y, uint command) : this()
        {
            // Chaining to this() zero-initializes every field, which the struct rules require
            // before the auto-property setters can run. Command carries the flag bytes from
            // DrawResource; for example, PI_CHALK | PS_NORMAL | PC_RED | PK_FREE = 0x04020202.
            this.X = x;
            this.Y = y;
            this.Command = command;
        }

        /// <summary>
        /// ペン座標情報に基づいてPointを取得する
        /// </summary>
        /// <returns>新規Point</returns>
        public System.Drawing.Point GetPoint()
        {
            // Both System.Drawing and System.Windows are imported and each defines a Point type,
            // so the return types are written in full. This one keeps integer coordinates.
            return new System.Drawing.Point(this.X, this.Y);
        }

        /// <summary>
        /// ペン座標情報に基づいてPointを取得する
        /// </summary>
        /// <returns>新規Point</returns>
        public System.Windows.Point GetWinPoint()
        {
            // The WPF Point stores doubles, so the int coordinates widen without loss.
            return new System.Windows.Point(this.X, this.Y);
        }


        /// <summary>
        /// 指定されたオブジェクトが現在のExPenMoveDataと等しいかを判定する
        /// </summary>
        /// <param name="obj">比較対象のオブジェクト</param>
        /// <returns>等しい場合はtrue</returns>
        public override bool Equals(object obj)
        {
            // The exact type check rejects null and every other boxed type, so the unboxing cast
            // below cannot fail.
            if (obj == null || GetType() != obj.GetType())
            {
                return false;
            }
            ExPenMoveData data = (ExPenMoveData)obj;
            if (data.X == this.X &&
                data.Y == this.Y &&
                data.Command == this.Command)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 現在のExPenMoveDataにハッシュコードを返す
        /// </summary>
        /// <returns>ハッシュコード</returns>
        public override int GetHashCode()
        {
            // Combining the three hashes with XOR gives equal values equal hash codes, which keeps
            // it consistent with Equals. For X 3, Y 5 and Command 0 the hash is 3 ^ 5 ^ 0 = 6.
            return this.X.GetHashCode() ^ this.Y.GetHashCode() ^ this.Command.GetHashCode();
        }

    }//ExPenMoveData

}//Data
