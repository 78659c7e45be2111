namespace TeachBoard.Data
{
    /// <summary>
    /// ヘッダーポインタを定義する構造体
    /// </summary>
    internal struct HeaderPointer
    {
        /// <summary>
        /// 長さを取得する読み取り専用プロパティ
        /// </summary>
        public int Length { get; private set; }

        /// <summary>
        /// 位置を取得する読み取り専用プロパティ
        /// </summary>
        public long Offset { get; private set; }

        /// <summary>
        /// ヘッダーポインタを指定のデータで初期化
        /// </summary>
        /// <param name="length">情報の長さ</param>
        /// <param name="offset">情報の開始位置</param>
        public HeaderPointer(int length, long offset) : this()
        {
            // : this() zero-fills the struct so the setters may run; Offset is a long while Length
            // stays an int.
            this.Length = length;
            this.Offset = offset;
        }

    }//HeaderPointer

}//Data
