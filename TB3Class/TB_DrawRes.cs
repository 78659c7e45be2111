/*
 * Defines the bit layout of a packed 32-bit drawing code shared by drawing classes. The top byte
 * holds the tool (PI), the next byte the size (PS), the third byte the color (PC) and the low byte
 * the stroke kind (PK). Each field is read by ANDing a code with its mask, and a code is built by
 * ORing one value from each group. For example, PI_CHALK | PS_NORMAL | PC_RED | PK_FREE gives
 * 0x04020202, and 0x04020202 & PI_MASK gives back 0x04000000.
 */
namespace TB3_Class {
    /// <summary>
    /// Abstract and holding only constants, so it is meant as a base class through which subclasses
    /// and the assembly reach these protected internal values without qualification. The byte-sized
    /// MAX values are bounds for a field after it is shifted down to one byte: PI_MAX 0x0E, PS_MAX
    /// 0x04 and PC_MAX 0x08 each sit one above the highest code in their group (0x0D, 0x03, 0x07).
    /// The integer pen-movement limits and PX_DIFF are plain ints, not masks, and are not part of
    /// the packed layout.
    /// </summary>
    public abstract class TB_DrawRes {
        #region "型定義など"
        /// <summary>PIビットマスク定義</summary>
        protected internal const uint PI_NOTHING    = 0x00000000;
        /// <summary>カーソル</summary>
        protected internal const uint PI_CURSOR     = 0x01000000;
        /// <summary>魔法のチョーク</summary>
        protected internal const uint PI_MAGIC      = 0x02000000;
        /// <summary>魔法の丸チョーク</summary>
        protected internal const uint PI_RINGMAGIC  = 0x03000000;
        /// <summary>普通のチョーク</summary>
        protected internal const uint PI_CHALK      = 0x04000000;
        /// <summary>普通の丸チョーク</summary>
        protected internal const uint PI_RINGCHALK  = 0x05000000;
        /// <summary>定規コンパス</summary>
        protected internal const uint PI_RULER      = 0x06000000;
        /// <summary>黒板消し大</summary>
        protected internal const uint PI_ERASER_M   = 0x07000000;
        /// <summary>黒板消し小</summary>
        protected internal const uint PI_ERASER_S   = 0x08000000;
        /// <summary>まとめる大</summary>
        protected internal const uint PI_RAFEL_M    = 0x09000000;
        /// <summary>まとめる小</summary>
        protected internal const uint PI_RAFEL_S    = 0x0A000000;
        /// <summary>ミニ消し大</summary>
        protected internal const uint PI_MINIERASER_L  = 0x0B000000;
        /// <summary>ミニ消し中</summary>
        protected internal const uint PI_MINIERASER_M = 0x0C000000;
        /// <summary>ミニ消し小</summary>
        protected internal const uint PI_MINIERASER_S = 0x0D000000;
        /// <summary>マスク</summary>
        protected internal const uint PI_MASK       = 0xFF000000;
        /// <summary>値域</summary>
        protected internal const byte PI_MAX        = 0x0E;
        /// <summary>PSビットマスク定義</summary>
        protected internal const uint PS_NOTHING    = 0x00000000;
        /// <summary>小</summary>
        protected internal const uint PS_SMALL      = 0x00010000;
        /// <summary>中</summary>
        protected internal const uint PS_NORMAL     = 0x00020000;
        /// <summary>大</summary>
        protected internal const uint PS_LARGE      = 0x00030000;
        /// <summary>マスク</summary>
        protected internal const uint PS_MASK       = 0x00FF0000;
        /// <summary>値域</summary>
        protected internal const byte PS_MAX        = 0x04;
        /// <summary>PCビットマスク定義</summary>
        protected internal const uint PC_NOTHING    = 0x00000000;
        /// <summary>黒</summary>
        protected internal const uint PC_BLACK      = 0x00000100;
        /// <summary>赤</summary>
        protected internal const uint PC_RED        = 0x00000200;
        /// <summary>青</summary>
        protected internal const uint PC_BLUE       = 0x00000300;
        /// <summary>緑</summary>
        protected internal const uint PC_GREEN      = 0x00000400;
        /// <summary>白</summary>
        protected internal const uint PC_WHITE      = 0x00000500;
        /// <summary>黄</summary>
        protected internal const uint PC_YELLOW     = 0x00000600;
        /// <summary>桃</summary>
        protected internal const uint PC_PINK       = 0x00000700;
        /// <summary>マスク</summary>
        protected internal const uint PC_MASK       = 0x0000FF00;
        /// <summary>値域</summary>
        protected internal const byte PC_MAX        = 0x08;
        /// <summary>PKビットマスク定義</summary>
        protected internal const uint PK_NOTHING    = 0x00000000;
        /// <summary>消しゴム</summary>
        protected internal const uint PK_ERASE      = 0x00000001;
        /// <summary>フリーライン</summary>
        protected internal const uint PK_FREE       = 0x00000002;
        /// <summary>直線</summary>
        protected internal const uint PK_STRAIGHT   = 0x00000003;
        /// <summary>ハイライト</summary>
        protected internal const uint PK_HIGHLIGHT  = 0x00000004;
        /// <summary>点線</summary>
        protected internal const uint PK_DOTTED     = 0x00000005;
        /// <summary>波線</summary>
        protected internal const uint PK_WAVY       = 0x00000006;
        /// <summary>二重線</summary>
        protected internal const uint PK_DOUBLE     = 0x00000007;
        /// <summary>矩形</summary>
        protected internal const uint PK_RECTANGLE  = 0x00000008;
        /// <summary>コンパス</summary>
        protected internal const uint PK_CIRCLE     = 0x00000009;
        /// <summary>Ｒ線</summary>
        protected internal const uint PK_RADIUS     = 0x0000000A;
        /// <summary>クリア</summary>
        protected internal const uint PK_CLEAR      = 0x000000FF;
        /// <summary>
        /// PK_CLEAR and PK_MASK share the value 0xFF, so the clear code fills the whole low byte. A
        /// check such as (code &amp; PK_MASK) == PK_CLEAR therefore needs every low bit set, and
        /// any ordinary stroke kind from PK_ERASE to PK_RADIUS (0x01 to 0x0A) fails it. Because
        /// 0xFF is far above PK_MAX (0x0C), a range check against PK_MAX will reject the clear
        /// code. It has to be handled before such a check if it must get through.
        /// </summary>
        protected internal const uint PK_MASK       = 0x000000FF;
        /// <summary>値域</summary>
        protected internal const byte PK_MAX        = 0x0C;
        /// <summary>ペン移動上限</summary>
        protected internal const int PMD_MAX        = 3202;
        /// <summary>ペン移動下限</summary>
        protected internal const int PMD_MIN        = -1030;
        /// <summary>移動分解能補正係数</summary>
        protected internal const int PX_DIFF        = 20;
        #endregion
    }
}
