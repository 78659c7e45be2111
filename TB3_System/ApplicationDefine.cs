namespace TB3_System
{
    /// <summary>
    /// 制作バーの定数
    /// </summary>
    public static class ApplicationDefine
    {
        // 1列/4列切り替えボタンの名前（ProductionBar_ViewModeChange は sender の Name で判定する）
        public const string PRODUCTION_BAR_BUTTON_ID_0101 = "Mode01_Button";
        public const string PRODUCTION_BAR_BUTTON_ID_0401 = "Mode04_Button";

        // 制作バーの表示状態（productionBarStatusFlag）。0 は初期配置前の状態で、1列表示から配置する
        public const byte PRODUCTION_BAR_STATUS_FLAG_0001_ON = 0;  // 1列表示を閉じた状態（初期配置）
        public const byte PRODUCTION_BAR_STATUS_FLAG_01_ON = 1;    // 1列表示
        public const byte PRODUCTION_BAR_STATUS_FLAG_0002_ON = 2;  // 4列表示を閉じた状態
        public const byte PRODUCTION_BAR_STATUS_FLAG_04_ON = 4;    // 4列表示

        // 機能フラグ（productionModeFunctionFlagList の値）
        public const int PRODUCTION_FUNCTION_FLAG_ON = 1;

        // productionModeFunctionFlagList の位置
        public enum PRODUCTION_FUNCTION_FLAG_POSITION
        {
            BLOCK_FILE_SAVE_VISIBLE = 7,    // やり直し（Button156）
        }

        // ステータスパネルの表示（StatusPanel_ModeChange の case）
        public const byte STATUS_PANEL_MODE_PART = 2;     // シークバーと時間
        public const byte STATUS_PANEL_MODE_NOMAL = 4;    // ブロック数とレベルメーター
    }

    /// <summary>
    /// 制御モード（controlModeStatusFlag の値 = ProductionBar_Mode00NN の番号）。
    /// 描画ツールを表示するモード
    /// </summary>
    public static class ControlMode
    {
        public const byte NoneImportMode = 0;     // Mode0000 取込なし
        public const byte PlaySelectMode = 1;     // Mode0001 スタンバイ
        public const byte RecordMode = 2;         // Mode0002 録画
        public const byte MemberEditMode = 4;     // Mode0004 保存待ち
        public const byte PresentationMode = 7;   // Mode0007 プレゼンテーションのスタンバイ
    }

    /// <summary>
    /// トップメニューの機能（mainFunctionFlagList の位置。メニューの並び C1～C5）
    /// </summary>
    public enum MainFunctionFlag
    {
        NormalMode = 0,
        RecordMode = 1,
        PresenMode = 2,
        Editmode = 3,
        Setting = 4,
    }

    /// <summary>
    /// 機能フラグの値
    /// </summary>
    public enum FunctionFlag
    {
        OFF_FUNCTION = 0,
        ON_FUNCTION = 1,
    }
}
