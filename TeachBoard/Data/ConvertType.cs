namespace TeachBoard.Data
{
    /// <summary>
    /// 出力形式 (TBO-LN: MP3 64 kbps, TBO-MN: MP3 16 kbps)
    /// </summary>
    public enum ConvertType
    {
        TBOLN,
        TBOMN
    }//ConvertType

    /// <summary>
    /// サウンド形式
    /// </summary>
    public enum SoundTypes
    {
        Wave,
        Mp3
    }//SoundTypes

    /// <summary>
    /// ファイル選択画面のフィルタ (FileCommons TB_FILTERFILE, TBL_FILTERFILE, TBG_FILTERFILE, TB_FILTERPACK, TB_FILTERFULL)
    /// </summary>
    public enum FilterTypes
    {
        Contents,
        LContents,
        GContents,
        Package,
        Full
    }//FilterTypes

}//Data
