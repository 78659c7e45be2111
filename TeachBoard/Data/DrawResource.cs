namespace TeachBoard.Data
{
    /// <summary>
    /// ペン描画変数を定義した抽象クラス
    /// </summary>
    public abstract class DrawResource
    {
        /// <summary>
        /// ペンマーク(無)
        /// </summary>
        protected internal const uint PI_NOTHING = 0x00000000;
        /// <summary>
        /// ペンマーク(カーソル)
        /// </summary>
        protected internal const uint PI_CURSOR = 0x01000000;
        /// <summary>
        /// ペンマーク(黒板消し:マグネット)
        /// </summary>
        protected internal const uint PI_MAGIC = 0x02000000;
        /// <summary>
        /// ペンマーク(同心円状の黒板消し:マグネット)
        /// </summary>
        protected internal const uint PI_RINGMAGIC = 0x03000000;
        /// <summary>
        /// ペンマーク(チョーク)
        /// </summary>
        protected internal const uint PI_CHALK = 0x04000000;
        /// <summary>
        /// ペンマーク(同心円状のチョーク)
        /// </summary>
        protected internal const uint PI_RINGCHALK = 0x05000000;
        /// <summary>
        /// ペンマーク(直線ガイド:30cm)
        /// </summary>
        protected internal const uint PI_RULER = 0x06000000;
        /// <summary>
        /// ペンマーク(黒板消し:中)
        /// </summary>
        protected internal const uint PI_ERASER_M = 0x07000000;
        /// <summary>
        /// ペンマーク(黒板消し:小)
        /// </summary>
        protected internal const uint PI_ERASER_S = 0x08000000;
        /// <summary>
        /// ペンマーク(まめ黒板消し:中)
        /// </summary>
        protected internal const uint PI_RAFEL_M = 0x09000000;
        /// <summary>
        /// ペンマーク(まめ黒板消し:小)
        /// </summary>
        protected internal const uint PI_RAFEL_S = 0x0A000000;
        /// <summary>
        /// ペンマーク(ミニ黒板消し:大)
        /// </summary>
        protected internal const uint PI_MINIERASER_L = 0x0B000000;
        /// <summary>
        /// ペンマーク(ミニ黒板消し:中)
        /// </summary>
        protected internal const uint PI_MINIERASER_M = 0x0C000000;
        /// <summary>
        /// ペンマーク(ミニ黒板消し:小)
        /// </summary>
        protected internal const uint PI_MINIERASER_S = 0x0D000000;
        /// <summary>
        /// ペンマーク(マスク)
        /// </summary>
        protected internal const uint PI_MASK = 0xFF000000;
        /// <summary>
        /// ペンマーク数
        /// </summary>
        protected internal const byte PI_MAX = 0x0E;

        /// <summary>
        /// ペンの太さ(無)
        /// </summary>
        protected internal const uint PS_NOTHING = 00000000;
        /// <summary>
        /// ペンの太さ(小)
        /// </summary>
        protected internal const uint PS_SMALL = 0x00010000;
        /// <summary>
        /// ペンの太さ(中)
        /// </summary>
        protected internal const uint PS_NORMAL = 0x00020000;
        /// <summary>
        /// ペンの太さ(大)
        /// </summary>
        protected internal const uint PS_LARGE = 0x00030000;
        /// <summary>
        /// ペンの太さ(マスク)
        /// </summary>
        protected internal const uint PS_MASK = 0x00FF0000;
        /// <summary>
        /// ペンの太さ数
        /// </summary>
        protected internal const byte PS_MAX = 0x04;

        /// <summary>
        /// ペンの色(無)
        /// </summary>
        protected internal const uint PC_NOTHING = 0x00000000;
        /// <summary>
        /// ペンの色(黒)
        /// </summary>
        protected internal const uint PC_BLACK = 0x00000100;
        /// <summary>
        /// ペンの色(赤)
        /// </summary>
        protected internal const uint PC_RED = 0x00000200;
        /// <summary>
        /// ペンの色(青)
        /// </summary>
        protected internal const uint PC_BLUE = 0x00000300;
        /// <summary>
        /// ペンの色(緑)
        /// </summary>
        protected internal const uint PC_GREEN = 0x00000400;
        /// <summary>
        /// ペンの色(白)
        /// </summary>
        protected internal const uint PC_WHITE = 0x00000500;
        /// <summary>
        /// ペンの色(黄)
        /// </summary>
        protected internal const uint PC_YELLOW = 0x00000600;
        /// <summary>
        /// ペンの色(桃)
        /// </summary>
        protected internal const uint PC_PINK = 0x00000700;
        /// <summary>
        /// ペンの色(マスク)
        /// </summary>
        protected internal const uint PC_MASK = 0x0000FF00;
        /// <summary>
        /// ペンの色数
        /// </summary>
        protected internal const byte PC_MAX = 0x08;

        /// <summary>
        /// ペン動作(無)
        /// </summary>
        protected internal const uint PK_NOTHING = 0x00000000;
        /// <summary>
        /// ペン動作(消去)
        /// </summary>
        protected internal const uint PK_ERASE = 0x00000001;
        /// <summary>
        /// ペン動作(フリー)
        /// </summary>
        protected internal const uint PK_FREE = 0x00000002;
        /// <summary>
        /// ペン動作(直線)
        /// </summary>
        protected internal const uint PK_STRAIGHT = 0x00000003;
        /// <summary>
        /// ペン動作(蛍光pen)
        /// </summary>
        protected internal const uint PK_HIGHLIGHT = 0x00000004;
        /// <summary>
        /// ペン動作(矢印線:点線)
        /// </summary>
        protected internal const uint PK_DOTTED = 0x00000005;
        /// <summary>
        /// ペン動作(矢印線:波線)
        /// </summary>
        protected internal const uint PK_WAVY = 0x00000006;
        /// <summary>
        /// ペン動作(矢印線:両矢印)
        /// </summary>
        protected internal const uint PK_DOUBLE = 0x00000007;
        /// <summary>
        /// ペン動作(多角形)
        /// </summary>
        protected internal const uint PK_RECTANGLE = 0x00000008;
        /// <summary>
        /// ペン動作(楕円)
        /// </summary>
        protected internal const uint PK_CIRCLE = 0x00000009;
        /// <summary>
        /// ペン動作(同心円)
        /// </summary>
        protected internal const uint PK_RADIUS = 0x0000000A;
        /// <summary>
        /// ペン動作(全消去)
        /// </summary>
        protected internal const uint PK_CLEAR = 0x000000FF;
        /// <summary>
        /// ペン動作数(マスク)
        /// </summary>
        protected internal const uint PK_MASK = 0x000000FF;
        /// <summary>
        /// ペン動作数
        /// </summary>
        protected internal const byte PK_MAX = 0x0C;

        /// <summary>
        /// ペン座標の最大移動値[X軸/Y軸]
        /// </summary>
        protected internal const int PMD_MAX = 3202;
        /// <summary>
        /// ペン座標の最小移動値[X軸/Y軸]
        /// </summary>
        protected internal const int PMD_MIN = -1030;
        /// <summary>
        /// ドラッグ判別となる移動値
        /// </summary>
        protected internal const int PX_DIFF = 20;

    }//DrawResource

}//Data
