namespace TeachBoard.Data
{
    /// <summary>
    /// 再生コマ情報を管理するクラス
    /// </summary>
    public class UsuallySequence
    {
        /// <summary>
        /// コマ番号を取得する読み取り専用プロパティ
        /// </summary>
        public int Number { get; private set; }

        /// <summary>
        /// 背景ファイル名を取得する読み取り専用プロパティ
        /// </summary>
        /// <remarks>フォルダ:BackImageData</remarks>
        public string BackgroundName { get; private set; }
        /// <summary>
        /// 描画ファイル名を取得する読み取り専用プロパティ
        /// </summary>
        /// <remarks>フォルダ:PenDrawData</remarks>
        public string DrawingName { get; private set; }
        /// <summary>
        /// 音声ファイル名を取得する読み取り専用プロパティ
        /// </summary>
        /// <remarks>フォルダ:RecVoiceData</remarks>
        public string SoundName { get; private set; }

        /// <summary>
        /// 再生コマ情報を指定データで初期化
        /// </summary>
        /// <param name="number">コマ番号</param>
        /// <param name="bgname">背景ファイル名(フォルダ:BackImageData)</param>
        /// <param name="dwname">描画ファイル名(フォルダ:PenDrawData)</param>
        /// <param name="sdname">音声ファイル名(フォルダ:RecVoiceData)</param>
        public UsuallySequence(int number, string bgname, string dwname, string sdname)
        {
            // All values are stored unchecked; per the remarks the names refer to files in the
            // BackImageData, PenDrawData and RecVoiceData folders, and Number is not checked for
            // range or uniqueness.
            this.Number = number;
            this.BackgroundName = bgname;
            this.DrawingName = dwname;
            this.SoundName = sdname;
        }
    }//UsuallySequence

}//Data
