namespace TB3_Class
{
    // TB_Sequence のエラーメッセージ番号（言語ファイルのセクション 3008 の E 番号）
    public enum EnumMessage
    {
        PARAMETER_FILE_LOAD_FAIL = 0,
        PARAMETER_FILE_SAVE_FAIL = 1,
        NOT_FOUND_PARAMETER_FILE = 2,
    }
}
