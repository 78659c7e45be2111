namespace TeachBoard.Data
{
    /// <summary>
    /// ペン座標情報を管理する構造体
    /// </summary>
    public struct PenMoveData
    {
        /// <summary>
        /// ペン座標のX座標情報
        /// </summary>
        public int X { get; private set; }
        /// <summary>
        /// ペン座標のY座標情報
        /// </summary>
        public int Y { get; private set; }
        /// <summary>
        /// ペン座標のコマンドデータ
        /// </summary>
        public int Command { get; private set; }

        /// <summary>
        /// ペン座標データで初期化
        /// </summary>
        /// <param name="x">ペン座標からX座標</param>
        /// <param name="y">ペン座標からY座標</param>
        /// <param name="command">ペン座標からコマンドデータ</param>
        public PenMoveData(int x, int y, int command) : this()
        {
            // Unlike ExPenMoveData, Command is a signed int here; : this() zero-fills the struct
            // so the auto-property setters may run.
            this.X = x;
            this.Y = y;
            this.Command = command;
        }
    }//PenMoveData

}//Data
