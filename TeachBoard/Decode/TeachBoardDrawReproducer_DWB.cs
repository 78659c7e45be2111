/*
 * Replays recorded pen samples onto three DrawableBitmap layers: a committed-stroke layer, a
 * cursor layer and a provisional layer for shapes still being dragged. Each raw sample's integer
 * command is translated through pmdConverter into a packed command. Its low byte picks the action
 * (erase, freehand, shape or full clear), and its PI-, PC- and PS-masked bits pick the cursor or
 * eraser image, the colour and the thickness. Drawing, DrawingRange and DrawingRangeMilli cut a
 * slice of the sample array and pass it to DrawReproducer. DrawReproducer draws the cursor for the
 * slice's last sample, runs DrawingActLines over every sample, then previews any open shape with
 * DrawingProvLines. The fields pmdPenPrev, pmdActPrev, pmdProvPrev, pmdScope and pmdFreeList carry
 * state between slices, so consecutive forward slices continue one replay, while a backward range
 * or DrawDataInitialize starts again from sample zero.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Windows.Media.Imaging;
using TeachBoard.Data;
using TeachBoard.Common.Drawing;
using TeachBoard.Properties;

namespace TeachBoard.Decode
{
    /// <summary>
    /// SDカードから取得したTeachボードの描画データをビットマップに再現する
    /// </summary>
    public class TeachBoardDrawReproducer_DWB : DrawResource, IDisposable
    {
        /// <summary>
        /// Resolution given to both axes of the bitmap rebuilt by ImageAdjustDPI. It is a public
        /// static field without readonly, so any code can change it and every later call uses the
        /// new value.
        /// </summary>
        public static float DPI_DEFAULT = 96.0f;

        /// <summary>
        /// Sample last drawn on the cursor layer. DrawingCursor compares against it to skip
        /// unchanged samples, and uses its point and command to locate the cursor image it must
        /// replace or clear.
        /// </summary>
        private ExPenMoveData pmdPenPrev;
        /// <summary>
        /// Sample most recently handled by DrawingActLines. It suppresses repeated erase and
        /// freehand samples and is the end point of a committed straight, highlight, dotted, wavy,
        /// double or rectangle shape. Its PI bits also seed the command carried forward in
        /// DrawReproducer.
        /// </summary>
        private ExPenMoveData pmdActPrev;
        /// <summary>
        /// Sample last used for the provisional preview. DrawingProvLines skips identical samples,
        /// and DrawReproducer resets it to a default instance after a shape commits so that the
        /// next preview is not skipped.
        /// </summary>
        private ExPenMoveData pmdProvPrev;

        /// <summary>
        /// Start sample of the shape currently open. A low byte of zero in its Command means no
        /// shape is open. DrawingActLines sets it from a shape sample and resets it to a default
        /// instance once the shape is committed or dropped.
        /// </summary>
        private ExPenMoveData pmdScope;
        /// <summary>
        /// Freehand points waiting to be drawn. Inside a slice the list is flushed when a
        /// non-freehand sample arrives. At the end of a slice it is flushed and then keeps only its
        /// last point, so the next slice's stroke joins on.
        /// </summary>
        private List<ExPenMoveData> pmdFreeList;

        /// <summary>
        /// Full recorded sample array that range requests index into; Dispose sets it to null.
        /// </summary>
        public PenMoveData[] DrawPmd { get; private set; }

        /// <summary>
        /// Length of DrawPmd, captured when the array is set; the range methods clamp and check
        /// indices against it.
        /// </summary>
        public int PmdCount { get; private set; }

        /// <summary>
        /// Canvas size supplied with the samples, exposed read-only.
        /// </summary>
        public Size CanvasSize { get; private set; }

        /// <summary>
        /// pmdデータ変換テーブル
        /// </summary>
        private Dictionary<int, uint> pmdConverter = new Dictionary<int, uint>()
        {
            //消しゴム左下通常消去
            { 0, 0x00000000 },
            { 3, 0x000000FF }, //2.3.3(B) 消しゴム(左下)ｽﾘｰﾌﾞ通常

            { 2, 0x08010001 }, //2.3.1 固定消去ﾓｰﾄﾞ(1辺が長い消しゴム)左下
            { 2200, 0x08000000 }, //2.3.2 固定消去ﾓｰﾄﾞ(ﾌﾟﾗｽﾁｯｸ消しゴム左下)
            { 200, 0x07030001 }, //カーソル消しゴム左下
            { 2201, 0x07000000 }, //カーソル消しゴム左下
            { 2100, 0x0A010001 }, //ペンマーク消しゴム左下
            { 2110, 0x0A000000 }, //ペンマーク消しゴム消しゴムモード(左下)
            { 2101, 0x09030001 }, //歪み小ペンマーク消しゴム左下
            { 2111, 0x09000000 }, //歪み小ペンマーク消しゴム消しゴムモード(左下)
            { 3100, 0x0D010001 }, //歪み大ペンマーク消しゴム左下
            { 3200, 0x0D000000 }, //歪み大ペンマーク消しゴム左下
            { 3101, 0x0C020001 }, //歪み大ペンマーク消しゴム左下
            { 3201, 0x0C000000 }, //歪み大ペンマーク消しゴム左下
            { 3102, 0x0B030001 }, //ペン先強当たり消しゴム左下
            { 3202, 0x0B000000 }, //ペン先強当たり消しゴム左下

            //消しゴム右下
            { -501, 0x02000100 },//2.3.3 消しゴム(左下)ｽﾘｰﾌﾞ最強
            {  -9, 0x02020102 },//固定消去ﾓｰﾄﾞ(1辺が長い消しゴム)右下
            { -10, 0x02030102 },//(黒板ﾓｰﾄﾞ)固定消去ﾓｰﾄﾞ(1辺が長い消しゴム)右下
            { -11, 0x02010102 },//(消しゴムﾓｰﾄﾞ)固定消去ﾓｰﾄﾞ(1辺が長い消しゴム)右下
            {-601, 0x01000100 },//ｶｰｿﾙ消しゴム右下
            {   9, 0x01020102 },//ｶｰｿﾙ消しゴム右下
            {  10, 0x01030102 },//(黒板ﾓｰﾄﾞ)ｶｰｿﾙ消しゴム右下
            {  11, 0x01010102 },//(消しゴムﾓｰﾄﾞ)カーソル消しゴム右下
            { 181, 0x01020109 },//2.3.6 ｶｰｿﾙ(ﾍﾟﾝ/橡)消しゴム右下のﾊﾟﾚｯﾄｽﾞﾙ
            { 681, 0x0102010A },//2.3.7 (黒板ﾓｰﾄﾞ)ｶｰｿﾙ(ﾍﾟﾝ/橡)消しゴム右下のﾊﾟﾚｯﾄｽﾞﾙ
            {-701, 0x04000100 },//2.3.11 ﾌﾟﾗｽﾁｯｸ黒板ｸﾘｱ(消され具合きつめ)
            { 509, 0x04020102 },//右下ﾌﾟﾗｽﾁｯｸ黒板ｸﾘｱ(消され具合きつめ)
            { 510, 0x04030102 },//黒板ﾓｰﾄﾞ右下ﾌﾟﾗｽﾁｯｸ黒板ｸﾘｱ(消され具合きつめ)
            { 511, 0x04010102 },//消しゴムﾓｰﾄﾞ右下ﾌﾟﾗｽﾁｯｸ黒板ｸﾘｱ(消され具合きつめ)
            {-181, 0x03020109 },//2.3.13 (右下)ﾊﾟﾚｯﾄ消しゴム(ﾍﾟﾝ/橡)消しゴム
            {-681, 0x0302010A },//2.3.14 (黒板ﾓｰﾄﾞ)(右下)ﾊﾟﾚｯﾄ消しゴム(ﾍﾟﾝ/橡)消しゴム
            { 581, 0x05020109 },//2.3.17 (右下)歪みﾊﾟﾚｯﾄ消しゴム(ﾍﾟﾝ/橡)消しゴム
            {-581, 0x0502010A },//2.3.18 (黒板ﾓｰﾄﾞ)(右下)歪みﾊﾟﾚｯﾄ消しゴム(ﾍﾟﾝ/橡)消しゴム
            {-136, 0x06020103 },//消しゴム赤(1辺が長い, 右下)
            {-137, 0x06030103 },//消しゴム赤(6角形橡)
            {-138, 0x06010103 },//消しゴム赤(1辺が長い, 消しゴムﾓｰﾄﾞ右下)
            { 136, 0x06020103 },//黒消しゴム(1辺が長い, 右下)
            { 137, 0x06030103 },//黒消しゴム(6角形橡)
            { 138, 0x06010103 },//黒消しゴム(1辺が長い, 消しゴムﾓｰﾄﾞ右下)
            { 536, 0x06020103 },//右下消しゴム黄
            { 537, 0x06030103 },
            { 538, 0x06010103 },
            { 956, 0x06020104 },//青消しゴム大(ﾍﾟﾝﾏｰｸｻｲｽﾞ, 12x12pxl)
            { 906, 0x06020104 },//黒消しゴム大(ﾍﾟﾝﾏｰｸｻｲｽﾞ, 12x12pxl)
            {-906, 0x06020104 },//消しゴム赤大(ﾍﾟﾝﾏｰｸｻｲｽﾞ, 12x12pxl)
            { 957, 0x06030104 },//消しゴム青大(6角形橡ｻｲｽﾞ, 12x12pxl)
            { 907, 0x06030104 },//黒消しゴム大(6角形橡ｻｲｽﾞ, 12x12pxl)
            {-907, 0x06030104 },//消しゴム赤大(6角形橡ｻｲｽﾞ, 12x12pxl)
            { 958, 0x06010104 },//消しゴム青大(消しゴムﾓｰﾄﾞ, 右下, 12x12pxl)
            { 908, 0x06010104 },//黒消しゴム大(消しゴムﾓｰﾄﾞ, 右下, 12x12pxl)
            {-908, 0x06010104 },//消しゴム赤大(消しゴムﾓｰﾄﾞ, 右下, 12x12pxl)
            {-144, 0x06010105 },//消しゴム赤小(1辺が長い, 右下)
            { 144, 0x06010105 },//黒消しゴム小(1辺が長い, 右下)
            { 544, 0x06010105 },//黄消しゴム小(1辺が長い, 右下)
            {-148, 0x06010107 },//消しゴム赤中(1辺が長い, 右下)
            { 148, 0x06010107 },//黒消しゴム中(1辺が長い, 右下)
            { 548, 0x06010107 },//黄消しゴム中(1辺が長い, 右下)
            {-152, 0x06010106 },//消しゴム赤大(1辺が長い, 右下)
            { 152, 0x06010106 },//黒消しゴム大(1辺が長い, 右下)
            { 552, 0x06010106 },//黄消しゴム大(1辺が長い, 右下)
            {-1016, 0x06020108 },//消しゴム赤大(1辺が長い, 12x12pxl)
            { 1016, 0x06020108 },//黒消しゴム大(1辺が長い, 12x12pxl)
            { 1116, 0x06020108 },//黄消しゴム大(1辺が長い, 12x12pxl)
            {-1017, 0x06030108 },//青消しゴム大(6角形橡, 12x12pxl)
            { 1017, 0x06030108 },//黒消しゴム大(6角形橡, 12x12pxl)
            { 1117, 0x06030108 },//黄消しゴム大(6角形橡, 12x12pxl)
            {-1018, 0x06010108 },//青消しゴム小(消しゴムﾓｰﾄﾞ, 右下)
            { 1018, 0x06010108 },//黒消しゴム小(消しゴムﾓｰﾄﾞ, 右下)
            { 1118, 0x06010108 },//黄消しゴム小(消しゴムﾓｰﾄﾞ, 右下)

            //水色ﾍﾟﾝ左下

            {-502, 0x02000200 },//2.3.3 消しゴム水色(左下)ｽﾘｰﾌﾞ最強
            {  -1, 0x02020202 },//2.3.4 水色ペン左下描画
            {  -4, 0x02030202 },//2.3.5 水色ペン左下描画(黒板ﾓｰﾄﾞ)
            {  -5, 0x02010202 },//水色(消しゴムﾓｰﾄﾞ)ペン左下描画
            {-602, 0x01000200 },//水色(ｶｰｿﾙ消しゴムﾓｰﾄﾞ)ペン左下描画
            {   1, 0x01020202 },//水色(ｶｰｿﾙﾓｰﾄﾞ)ペン左下描画
            {   4, 0x01030202 },//水色(ｶｰｿﾙ)(黒板ﾓｰﾄﾞ)ペン左下描画
            {   5, 0x01010202 },//水色(ｶｰｿﾙ消しゴムﾓｰﾄﾞ)ペン左下描画
            { 179, 0x01020209 },//ｶｰｿﾙﾍﾟﾝﾃﾞ空描画(左下)
            { 679, 0x0102020A },//ｶｰｿﾙﾍﾟﾝﾃﾞ空描画(黒板ﾓｰﾄﾞ)(左下)
            {-702, 0x04000200 },//2.3.11 ﾌﾟﾗｽﾁｯｸ黒板ｸﾘｱ(消され具合つよめ)

            { 501, 0x04020202 },//水色ﾌﾟﾗｽﾁｯｸ黒板ｸﾘｱ(左下)
            { 504, 0x04030202 },//黒板ﾓｰﾄﾞ,水色ﾌﾟﾗｽﾁｯｸ黒板ｸﾘｱ(左下)
            { 505, 0x04010202 },//消しゴムﾓｰﾄﾞ水色ﾌﾟﾗｽﾁｯｸ黒板ｸﾘｱ(消され具合つよめ)
            {-179, 0x03020209 },//水色ﾍﾟﾝﾊﾟﾚｯﾄ描画(左下)
            {-679, 0x0302020A },//アシ付き水色ﾍﾟﾝﾊﾟﾚｯﾄ描画(左下)
            { 579, 0x05020209 },//2.3.17 (左下)水色歪みﾊﾟﾚｯﾄ消しゴム(ﾍﾟﾝ/橡)消しゴム
            {-579, 0x0502020A },//2.3.18 水色(黒板ﾓｰﾄﾞ)(左下)ﾊﾟﾚｯﾄ消しゴム(ﾍﾟﾝ/橡)
            {-130, 0x06020203 },//水色消しゴム赤(1辺が長い, 左下)
            {-131, 0x06030203 },//水色消しゴム赤(6角形橡)
            {-132, 0x06010203 },//水色消しゴム赤(1辺が長い, 消しゴムﾓｰﾄﾞ左下)
            { 130, 0x06020203 },//水色黒消しゴム(1辺が長い, 左下)
            { 131, 0x06030203 },//水色黒消しゴム(6角形橡)
            { 132, 0x06010203 },//水色黒消しゴム(1辺が長い, 消しゴムﾓｰﾄﾞ左下)
            { 530, 0x06020203 },//左下水色消しゴム黄
            { 531, 0x06030203 },
            { 532, 0x06010203 },
            { 950, 0x06020204 },//水色青消しゴム大(ﾍﾟﾝﾏｰｸｻｲｽﾞ, 12x12pxl)
            { 900, 0x06020204 },//水色黒消しゴム大(ﾍﾟﾝﾏｰｸｻｲｽﾞ, 12x12pxl)
            {-900, 0x06020204 },//水色消しゴム赤大(ﾍﾟﾝﾏｰｸｻｲｽﾞ, 12x12pxl)
            { 951, 0x06030204 },//水色消しゴム青大(6角形橡ｻｲｽﾞ, 12x12pxl)
            { 901, 0x06030204 },//水色黒消しゴム大(6角形橡ｻｲｽﾞ, 12x12pxl)
            {-901, 0x06030204 },//水色消しゴム赤大(6角形橡ｻｲｽﾞ, 12x12pxl)
            { 952, 0x06010204 },//水色消しゴム青大(消しゴムﾓｰﾄﾞ, 左下, 12x12pxl)
            { 902, 0x06010204 },//水色黒消しゴム大(消しゴムﾓｰﾄﾞ, 左下, 12x12pxl)
            {-902, 0x06010204 },//水色消しゴム赤大(消しゴムﾓｰﾄﾞ, 左下, 12x12pxl)
            {-142, 0x06010205 },//水色消しゴム赤小(1辺が長い, 左下)
            { 142, 0x06010205 },//水色黒消しゴム小(1辺が長い, 左下)
            { 542, 0x06010205 },//水色黄消しゴム小(1辺が長い, 左下)
            {-146, 0x06010207 },//水色消しゴム赤中(1辺が長い, 左下)
            { 146, 0x06010207 },//水色黒消しゴム中(1辺が長い, 左下)
            { 546, 0x06010207 },//水色黄消しゴム中(1辺が長い, 左下)
            {-150, 0x06010206 },//水色消しゴム赤大(1辺が長い, 左下)
            { 150, 0x06010206 },//水色黒消しゴム大(1辺が長い, 左下)
            { 550, 0x06010206 },//水色黄消しゴム大(1辺が長い, 左下)
            {-1010, 0x06020208 },//水色消しゴム赤大(1辺が長い, 12x12pxl)
            { 1010, 0x06020208 },//水色黒消しゴム大(1辺が長い, 12x12pxl)
            { 1110, 0x06020208 },//水色黄消しゴム大(1辺が長い, 12x12pxl)
            {-1011, 0x06030208 },//水色青消しゴム大(6角形橡, 12x12pxl)
            { 1011, 0x06030208 },//水色黒消しゴム大(6角形橡, 12x12pxl)
            { 1111, 0x06030208 },//水色黄消しゴム大(6角形橡, 12x12pxl)
            {-1012, 0x06010208 },//水色青消しゴム小(消しゴムﾓｰﾄﾞ, 左下)
            { 1012, 0x06010208 },//水色黒消しゴム小(消しゴムﾓｰﾄﾞ, 左下)
            { 1112, 0x06010208 },//水色黄消しゴム小(消しゴムﾓｰﾄﾞ, 左下)

            //水色ﾍﾟﾝ右下
            {-503, 0x02000300 },//2.3.3 水色消しゴム水色(左下)ｽﾘｰﾌﾞ最強
            {  -6, 0x02020302 },//2.3.4 水色ペン左下描画
            {  -7, 0x02030302 },//2.3.5 水色ペン左下描画(黒板ﾓｰﾄﾞ)
            {  -8, 0x02010302 },//水色(消しゴムﾓｰﾄﾞ)ペン左下描画
            {-603, 0x01000300 },//水色(ｶｰｿﾙ消しゴムﾓｰﾄﾞ)ペン左下描画
            {   6, 0x01020302 },//水色(ｶｰｿﾙﾓｰﾄﾞ)ペン左下描画
            {   7, 0x01030302 },//水色(ｶｰｿﾙ)(黒板ﾓｰﾄﾞ)ペン左下描画
            {   8, 0x01010302 },//水色(ｶｰｿﾙ消しゴムﾓｰﾄﾞ)ペン左下描画
            { 180, 0x01020309 },//ｶｰｿﾙﾍﾟﾝﾃﾞ空描画(左下)
            { 680, 0x0102030A },//ｶｰｿﾙﾍﾟﾝﾃﾞ空描画(黒板ﾓｰﾄﾞ)(左下)
            {-703, 0x04000300 },//2.3.11 ﾌﾟﾗｽﾁｯｸ黒板ｸﾘｱ(消され具合つよめ)
            { 506, 0x04020302 },//水色ﾌﾟﾗｽﾁｯｸ黒板ｸﾘｱ(左下)
            { 507, 0x04030302 },//黒板ﾓｰﾄﾞ,水色ﾌﾟﾗｽﾁｯｸ黒板ｸﾘｱ(左下)
            { 508, 0x04010302 },//消しゴムﾓｰﾄﾞ水色ﾌﾟﾗｽﾁｯｸ黒板ｸﾘｱ(消され具合つよめ)
            {-180, 0x03020309 },//水色ﾍﾟﾝﾊﾟﾚｯﾄ描画(左下)
            {-680, 0x0302030A },//アシ付き水色ﾍﾟﾝﾊﾟﾚｯﾄ描画(左下)
            { 580, 0x05020309 },//2.3.17 (左下)水色歪みﾊﾟﾚｯﾄ消しゴム(ﾍﾟﾝ/橡)消しゴム
            {-580, 0x0502030A },//2.3.18 水色(黒板ﾓｰﾄﾞ)(左下)ﾊﾟﾚｯﾄ消しゴム(ﾍﾟﾝ/橡)
            {-133, 0x06020303 },//水色消しゴム赤(1辺が長い, 左下)
            {-134, 0x06030303 },//水色消しゴム赤(6角形橡)
            {-135, 0x06010303 },//水色消しゴム赤(1辺が長い, 消しゴムﾓｰﾄﾞ左下)
            { 133, 0x06020303 },//水色黒消しゴム(1辺が長い, 左下)
            { 134, 0x06030303 },//水色黒消しゴム(6角形橡)
            { 135, 0x06010303 },//水色黒消しゴム(1辺が長い, 消しゴムﾓｰﾄﾞ左下)
            { 533, 0x06020303 },//左下水色消しゴム黄
            { 534, 0x06030303 },
            { 535, 0x06010303 },
            { 953, 0x06020304 },//水色青消しゴム大(ﾍﾟﾝﾏｰｸｻｲｽﾞ, 12x12pxl)
            { 903, 0x06020304 },//水色黒消しゴム大(ﾍﾟﾝﾏｰｸｻｲｽﾞ, 12x12pxl)
            {-903, 0x06020304 },//水色消しゴム赤大(ﾍﾟﾝﾏｰｸｻｲｽﾞ, 12x12pxl)
            { 954, 0x06030304 },//水色消しゴム青大(6角形橡ｻｲｽﾞ, 12x12pxl)
            { 904, 0x06030304 },//水色黒消しゴム大(6角形橡ｻｲｽﾞ, 12x12pxl)
            {-904, 0x06030304 },//水色消しゴム赤大(6角形橡ｻｲｽﾞ, 12x12pxl)
            { 955, 0x06010304 },//水色消しゴム青大(消しゴムﾓｰﾄﾞ, 左下, 12x12pxl)
            { 905, 0x06010304 },//水色黒消しゴム大(消しゴムﾓｰﾄﾞ, 左下, 12x12pxl)
            {-905, 0x06010304 },//水色消しゴム赤大(消しゴムﾓｰﾄﾞ, 左下, 12x12pxl)
            {-143, 0x06010305 },//水色消しゴム赤小(1辺が長い, 左下)
            { 143, 0x06010305 },//水色黒消しゴム小(1辺が長い, 左下)
            { 543, 0x06010305 },//水色黄消しゴム小(1辺が長い, 左下)
            {-147, 0x06010307 },//水色消しゴム赤中(1辺が長い, 左下)
            { 147, 0x06010307 },//水色黒消しゴム中(1辺が長い, 左下)
            { 547, 0x06010307 },//水色黄消しゴム中(1辺が長い, 左下)
            {-151, 0x06010306 },//水色消しゴム赤大(1辺が長い, 左下)
            { 151, 0x06010306 },//水色黒消しゴム大(1辺が長い, 左下)
            { 551, 0x06010306 },//水色黄消しゴム大(1辺が長い, 左下)
            {-1013, 0x06020308 },//水色消しゴム赤大(1辺が長い, 12x12pxl)
            { 1013, 0x06020308 },//水色黒消しゴム大(1辺が長い, 12x12pxl)
            { 1113, 0x06020308 },//水色黄消しゴム大(1辺が長い, 12x12pxl)
            {-1014, 0x06030308 },//水色青消しゴム大(6角形橡, 12x12pxl)
            { 1014, 0x06030308 },//水色黒消しゴム大(6角形橡, 12x12pxl)
            { 1114, 0x06030308 },//水色黄消しゴム大(6角形橡, 12x12pxl)
            {-1015, 0x06010308 },//水色青消しゴム小(消しゴムﾓｰﾄﾞ, 左下)
            { 1015, 0x06010308 },//水色黒消しゴム小(消しゴムﾓｰﾄﾞ, 左下)
            { 1115, 0x06010308 },//水色黄消しゴム小(消しゴムﾓｰﾄﾞ, 左下)

            //水色ﾍﾟﾝ左上
            {-504, 0x02000400 },//2.3.3 水色消しゴム水色(右上)ｽﾘｰﾌﾞ最強
            { -12, 0x02020402 },//2.3.4 水色ペン左上描画
            { -13, 0x02030402 },//2.3.5 水色ペン左上描画(黒板ﾓｰﾄﾞ)
            { -14, 0x02010402 },//水色(消しゴムﾓｰﾄﾞ)ペン右上描画
            {-604, 0x01000400 },//水色(ｶｰｿﾙ消しゴムﾓｰﾄﾞ)ペン右上描画
            {  12, 0x01020402 },//水色(ｶｰｿﾙﾓｰﾄﾞ)ペン右上描画
            {  13, 0x01030402 },//水色(ｶｰｿﾙ)(黒板ﾓｰﾄﾞ)ペン右上描画
            {  14, 0x01010402 },//水色(ｶｰｿﾙ消しゴムﾓｰﾄﾞ)ペン右上描画
            { 182, 0x01020409 },//ｶｰｿﾙﾍﾟﾝﾃﾞ空描画(右上)
            { 682, 0x0102040A },//ｶｰｿﾙﾍﾟﾝﾃﾞ空描画(黒板ﾓｰﾄﾞ)(右上)
            {-704, 0x04000400 },//2.3.11 ﾌﾟﾗｽﾁｯｸ黒板ｸﾘｱ(消され具合つよめ)
            { 512, 0x04020402 },//水色ﾌﾟﾗｽﾁｯｸ黒板ｸﾘｱ(右上)
            { 513, 0x04030402 },//黒板ﾓｰﾄﾞ,水色ﾌﾟﾗｽﾁｯｸ黒板ｸﾘｱ(右上)
            { 514, 0x04010402 },//消しゴムﾓｰﾄﾞ,水色ﾌﾟﾗｽﾁｯｸ黒板ｸﾘｱ(右上)
            {-182, 0x03020409 },//水色ﾍﾟﾝﾊﾟﾚｯﾄ描画(右上)
            {-682, 0x0302040A },//アシ付き水色ﾍﾟﾝﾊﾟﾚｯﾄ描画(右上)
            { 582, 0x05020409 },//2.3.17 水色歪みﾊﾟﾚｯﾄ消しゴム(ﾍﾟﾝ/橡)消しゴム(右上)
            {-582, 0x0502040A },//2.3.18 水色(黒板ﾓｰﾄﾞ)(右上)ﾊﾟﾚｯﾄ消しゴム(ﾍﾟﾝ/橡)
            {-139, 0x06020403 },//水色消しゴム赤(1辺が長い, 右上)
            {-140, 0x06030403 },//水色消しゴム赤(6角形橡)
            {-141, 0x06010403 },//水色消しゴム赤(消しゴムﾓｰﾄﾞ右上)
            { 139, 0x06020403 },//水色黒消しゴム(1辺が長い, 右上)
            { 140, 0x06030403 },//水色黒消しゴム(6角形橡, 右上)
            { 141, 0x06010403 },//黒消しゴム(1辺が長い, 消しゴムﾓｰﾄﾞ右上)
            { 539, 0x06020403 },//右上水色消しゴム黄
            { 540, 0x06030403 },
            { 541, 0x06010403 },
            { 959, 0x06020404 },//水色青消しゴム大(ﾍﾟﾝﾏｰｸｻｲｽﾞ, 右上, 12x12pxl)
            { 909, 0x06020404 },//水色黒消しゴム大(ﾍﾟﾝﾏｰｸｻｲｽﾞ, 右上, 12x12pxl)
            {-909, 0x06020404 },//水色消しゴム赤大(ﾍﾟﾝﾏｰｸｻｲｽﾞ, 右上, 12x12pxl)
            { 960, 0x06030404 },//水色消しゴム青大(6角形橡ｻｲｽﾞ, 右上, 12x12pxl)
            { 910, 0x06030404 },//水色黒消しゴム大(6角形橡ｻｲｽﾞ, 右上, 12x12pxl)
            {-910, 0x06030404 },//水色消しゴム赤大(6角形橡ｻｲｽﾞ, 右上, 12x12pxl)
            { 961, 0x06010404 },//水色消しゴム青大(消しゴムﾓｰﾄﾞ, 左下, 右上, 12x12pxl)
            { 911, 0x06010404 },//水色黒消しゴム大(消しゴムﾓｰﾄﾞ, 左下, 右上, 12x12pxl)
            {-911, 0x06010404 },//水色消しゴム赤大(消しゴムﾓｰﾄﾞ, 左下, 右上, 12x12pxl)
            {-145, 0x06010405 },//水色消しゴム赤小(1辺が長い, 右上)
            { 145, 0x06010405 },//水色黒消しゴム小(1辺が長い, 右上)
            { 545, 0x06010405 },//水色黄消しゴム小(1辺が長い, 右上)
            {-149, 0x06010407 },//水色消しゴム赤中(1辺が長い, 右上)
            { 149, 0x06010407 },//水色黒消しゴム中(1辺が長い, 右上)
            { 549, 0x06010407 },//水色黄消しゴム中(1辺が長い, 右上)
            {-153, 0x06010406 },//水色消しゴム赤大(1辺が長い, 右上)
            { 153, 0x06010406 },//水色黒消しゴム大(1辺が長い, 右上)
            { 553, 0x06010406 },//水色黄消しゴム大(1辺が長い, 右上)
            {-1019, 0x06020408 },//水色消しゴム赤大(1辺が長い, 右上, 12x12pxl)
            { 1019, 0x06020408 },//水色黒消しゴム大(1辺が長い, 右上, 12x12pxl)
            { 1119, 0x06020408 },//水色黄消しゴム大(1辺が長い, 右上, 12x12pxl)
            {-1020, 0x06030408 },//水色青消しゴム大(6角形橡, 右上, 12x12pxl)
            { 1020, 0x06030408 },//水色黒消しゴム大(6角形橡, 右上, 12x12pxl)
            { 1120, 0x06030408 },//水色黄消しゴム大(6角形橡, 右上, 12x12pxl)
            {-1021, 0x06010408 },//水色青消しゴム小(消しゴムﾓｰﾄﾞ, 左下, 右上)
            { 1021, 0x06010408 },//水色黒消しゴム小(消しゴムﾓｰﾄﾞ, 左下, 右上)
            { 1121, 0x06010408 },//水色黄消しゴム小(消しゴムﾓｰﾄﾞ, 左下, 右上)

            //水色ﾍﾟﾝ右上
            {-505, 0x02000500 },//2.3.3 水色消しゴム水色(右上)ｽﾘｰﾌﾞ最強
            { -18, 0x02020502 },//2.3.4 水色ペン右上描画
            { -19, 0x02030502 },//2.3.5 水色ペン右上描画(黒板ﾓｰﾄﾞ)
            { -20, 0x02010502 },//水色(消しゴムﾓｰﾄﾞ)ペン右上描画
            {-605, 0x01000500 },//水色(ｶｰｿﾙ消しゴムﾓｰﾄﾞ)ペン右上描画
            {  18, 0x01020502 },//水色(ｶｰｿﾙﾓｰﾄﾞ)ペン右上描画
            {  19, 0x01030502 },//水色(ｶｰｿﾙ)(黒板ﾓｰﾄﾞ)ペン右上描画
            {  20, 0x01010502 },//水色(ｶｰｿﾙ消しゴムﾓｰﾄﾞ)ペン右上描画
            { 184, 0x01020509 },//ｶｰｿﾙﾍﾟﾝﾃﾞ空描画(右上)
            { 684, 0x0102050A },//ｶｰｿﾙﾍﾟﾝﾃﾞ空描画(黒板ﾓｰﾄﾞ)(右上)
            {-705, 0x04000500 },//2.3.11 ﾌﾟﾗｽﾁｯｸ黒板ｸﾘｱ(消され具合つよめ)
            { 518, 0x04020502 },//水色ﾌﾟﾗｽﾁｯｸ黒板ｸﾘｱ(右上)
            { 519, 0x04030502 },//黒板ﾓｰﾄﾞ,水色ﾌﾟﾗｽﾁｯｸ黒板ｸﾘｱ(右上)
            { 520, 0x04010502 },//消しゴムﾓｰﾄﾞ,水色ﾌﾟﾗｽﾁｯｸ黒板ｸﾘｱ(右上)
            {-184, 0x03020509 },//水色ﾍﾟﾝﾊﾟﾚｯﾄ描画(右上)
            {-684, 0x0302050A },//アシ付き水色ﾍﾟﾝﾊﾟﾚｯﾄ描画(右上)
            { 584, 0x05020509 },//2.3.17 水色歪みﾊﾟﾚｯﾄ消しゴム(ﾍﾟﾝ/橡)消しゴム(右上)
            {-584, 0x0502050A },//2.3.18 水色(黒板ﾓｰﾄﾞ)(右上)ﾊﾟﾚｯﾄ消しゴム(ﾍﾟﾝ/橡)
            {-163, 0x06020503 },//水色消しゴム赤(1辺が長い, 右上)
            {-164, 0x06030503 },//水色消しゴム赤(6角形橡)
            {-165, 0x06010503 },//水色消しゴム赤(消しゴムﾓｰﾄﾞ右上)
            { 163, 0x06020503 },//水色黒消しゴム(1辺が長い, 右上)
            { 164, 0x06030503 },//水色黒消しゴム(6角形橡, 右上)
            { 165, 0x06010503 },//黒消しゴム(1辺が長い, 消しゴムﾓｰﾄﾞ右上)
            { 563, 0x06020503 },//右上水色消しゴム黄
            { 564, 0x06030503 },
            { 565, 0x06010503 },
            { 965, 0x06020504 },//水色青消しゴム大(ﾍﾟﾝﾏｰｸｻｲｽﾞ, 右上, 12x12pxl)
            { 915, 0x06020504 },//水色黒消しゴム大(ﾍﾟﾝﾏｰｸｻｲｽﾞ, 右上, 12x12pxl)
            {-915, 0x06020504 },//水色消しゴム赤大(ﾍﾟﾝﾏｰｸｻｲｽﾞ, 右上, 12x12pxl)
            { 966, 0x06030504 },//水色消しゴム青大(6角形橡ｻｲｽﾞ, 右上, 12x12pxl)
            { 916, 0x06030504 },//水色黒消しゴム大(6角形橡ｻｲｽﾞ, 右上, 12x12pxl)
            {-916, 0x06030504 },//水色消しゴム赤大(6角形橡ｻｲｽﾞ, 右上, 12x12pxl)
            { 967, 0x06010504 },//水色消しゴム青大(消しゴムﾓｰﾄﾞ, 左下, 右上, 12x12pxl)
            { 917, 0x06010504 },//水色黒消しゴム大(消しゴムﾓｰﾄﾞ, 左下, 右上, 12x12pxl)
            {-917, 0x06010504 },//水色消しゴム赤大(消しゴムﾓｰﾄﾞ, 左下, 右上, 12x12pxl)
            {-171, 0x06010505 },//水色消しゴム赤小(1辺が長い, 右上)
            { 171, 0x06010505 },//水色黒消しゴム小(1辺が長い, 右上)
            { 571, 0x06010505 },//水色黄消しゴム小(1辺が長い, 右上)
            {-173, 0x06010507 },//水色消しゴム赤中(1辺が長い, 右上)
            { 173, 0x06010507 },//水色黒消しゴム中(1辺が長い, 右上)
            { 573, 0x06010507 },//水色黄消しゴム中(1辺が長い, 右上)
            {-175, 0x06010506 },//水色消しゴム赤大(1辺が長い, 右上)
            { 175, 0x06010506 },//水色黒消しゴム大(1辺が長い, 右上)
            { 575, 0x06010506 },//水色黄消しゴム大(1辺が長い, 右上)
            {-1025, 0x06020508 },//水色消しゴム赤大(1辺が長い, 右上, 12x12pxl)
            { 1025, 0x06020508 },//水色黒消しゴム大(1辺が長い, 右上, 12x12pxl)
            { 1125, 0x06020508 },//水色黄消しゴム大(1辺が長い, 右上, 12x12pxl)
            {-1026, 0x06030508 },//水色青消しゴム大(6角形橡, 右上, 12x12pxl)
            { 1026, 0x06030508 },//水色黒消しゴム大(6角形橡, 右上, 12x12pxl)
            { 1126, 0x06030508 },//水色黄消しゴム大(6角形橡, 右上, 12x12pxl)
            {-1027, 0x06010508 },//水色青消しゴム小(消しゴムﾓｰﾄﾞ, 左下, 右上)
            { 1027, 0x06010508 },//水色黒消しゴム小(消しゴムﾓｰﾄﾞ, 左下, 右上)
            { 1127, 0x06010508 },//水色黄消しゴム小(消しゴムﾓｰﾄﾞ, 左下, 右上)

            //水色ﾍﾟﾝ右上
            {-506, 0x02000600 },//2.3.3 水色消しゴム水色(右上)ｽﾘｰﾌﾞ最強
            { -15, 0x02020602 },//2.3.4 水色ペン左上描画
            { -16, 0x02030602 },//2.3.5 水色ペン左上描画(黒板ﾓｰﾄﾞ)
            { -17, 0x02010602 },//水色(消しゴムﾓｰﾄﾞ)ペン右上描画
            {-606, 0x01000600 },//水色(ｶｰｿﾙ消しゴムﾓｰﾄﾞ)ペン右上描画
            {  15, 0x01020602 },//水色(ｶｰｿﾙﾓｰﾄﾞ)ペン右上描画
            {  16, 0x01030602 },//水色(ｶｰｿﾙ)(黒板ﾓｰﾄﾞ)ペン右上描画
            {  17, 0x01010602 },//水色(ｶｰｿﾙ消しゴムﾓｰﾄﾞ)ペン右上描画
            { 183, 0x01020609 },//ｶｰｿﾙﾍﾟﾝﾃﾞ空描画(右上)
            { 683, 0x0102060A },//ｶｰｿﾙﾍﾟﾝﾃﾞ空描画(黒板ﾓｰﾄﾞ)(右上)
            {-706, 0x04000600 },//2.3.11 ﾌﾟﾗｽﾁｯｸ黒板ｸﾘｱ(消され具合つよめ)
            { 515, 0x04020602 },//水色ﾌﾟﾗｽﾁｯｸ黒板ｸﾘｱ(右上)
            { 516, 0x04030602 },//黒板ﾓｰﾄﾞ,水色ﾌﾟﾗｽﾁｯｸ黒板ｸﾘｱ(右上)
            { 517, 0x04010602 },//黒板ﾓｰﾄﾞ,水色ﾌﾟﾗｽﾁｯｸ黒板ｸﾘｱ(右上)
            {-183, 0x03020609 },//水色ﾍﾟﾝﾊﾟﾚｯﾄ描画(右上)
            {-683, 0x0302060A },//アシ付き水色ﾍﾟﾝﾊﾟﾚｯﾄ描画(右上)
            { 583, 0x05020609 },//2.3.17 水色歪みﾊﾟﾚｯﾄ消しゴム(ﾍﾟﾝ/橡)消しゴム(右上)
            {-583, 0x0502060A },//2.3.18 水色(黒板ﾓｰﾄﾞ)(右上)ﾊﾟﾚｯﾄ消しゴム(ﾍﾟﾝ/橡)
            {-160, 0x06020603 },//水色消しゴム赤(1辺が長い, 右上)
            {-161, 0x06030603 },//水色消しゴム赤(6角形橡)
            {-162, 0x06010603 },//水色消しゴム赤(消しゴムﾓｰﾄﾞ右下)
            { 160, 0x06020603 },//水色黒消しゴム(1辺が長い, 右上)
            { 161, 0x06030603 },//水色黒消しゴム(6角形橡, 右上)
            { 162, 0x06010603 },//黒消しゴム(1辺が長い, 消しゴムﾓｰﾄﾞ右下)
            { 560, 0x06020603 },//右上水色消しゴム黄
            { 561, 0x06030603 },
            { 562, 0x06010603 },
            { 962, 0x06020604 },//水色青消しゴム大(ﾍﾟﾝﾏｰｸｻｲｽﾞ, 左下, 右上, 12x12pxl)
            { 912, 0x06020604 },//水色黒消しゴム大(ﾍﾟﾝﾏｰｸｻｲｽﾞ, 左下, 右上, 12x12pxl)
            {-912, 0x06020604 },//水色消しゴム赤大(ﾍﾟﾝﾏｰｸｻｲｽﾞ, 左下, 右上, 12x12pxl)
            { 963, 0x06030604 },//水色消しゴム青大(6角形橡ｻｲｽﾞ, 左下, 右上, 12x12pxl)
            { 913, 0x06030604 },//水色黒消しゴム大(6角形橡ｻｲｽﾞ, 左下, 右上, 12x12pxl)
            {-913, 0x06030604 },//水色消しゴム赤大(6角形橡ｻｲｽﾞ, 左下, 右上, 12x12pxl)
            { 964, 0x06010604 },//水色消しゴム青大(消しゴムﾓｰﾄﾞ, 左下, 右上, 12x12pxl)
            { 914, 0x06010604 },//水色黒消しゴム大(消しゴムﾓｰﾄﾞ, 左下, 右上, 12x12pxl)
            {-914, 0x06010604 },//水色消しゴム赤大(消しゴムﾓｰﾄﾞ, 左下, 右上, 12x12pxl)
            {-170, 0x06010605 },//水色消しゴム赤小(1辺が長い, 右上)
            { 170, 0x06010605 },//水色黒消しゴム小(1辺が長い, 右上)
            { 570, 0x06010605 },//水色黄消しゴム小(1辺が長い, 右上)
            {-172, 0x06010607 },//水色消しゴム赤中(1辺が長い, 右上)
            { 172, 0x06010607 },//水色黒消しゴム中(1辺が長い, 右上)
            { 572, 0x06010607 },//水色黄消しゴム中(1辺が長い, 右上)
            {-174, 0x06010606 },//水色消しゴム赤大(1辺が長い, 右上)
            { 174, 0x06010606 },//水色黒消しゴム大(1辺が長い, 右上)
            { 574, 0x06010606 },//水色黄消しゴム大(1辺が長い, 右上)
            {-1022, 0x06020608 },//水色消しゴム赤大(1辺が長い, 右上, 12x12pxl)
            { 1022, 0x06020608 },//水色黒消しゴム大(1辺が長い, 右上, 12x12pxl)
            { 1122, 0x06020608 },//水色黄消しゴム大(1辺が長い, 右上, 12x12pxl)
            {-1023, 0x06030608 },//水色青消しゴム大(6角形橡, 右上, 12x12pxl)
            { 1023, 0x06030608 },//水色黒消しゴム大(6角形橡, 右上, 12x12pxl)
            { 1123, 0x06030608 },//水色黄消しゴム大(6角形橡, 右上, 12x12pxl)
            {-1024, 0x06010608 },//水色そ消しゴム小(消しゴムﾓｰﾄﾞ, 左下, 右上)
            { 1024, 0x06010608 },//水色黒消しゴム小(消しゴムﾓｰﾄﾞ, 左下, 右上)
            { 1124, 0x06010608 },//水色黄消しゴム小(消しゴムﾓｰﾄﾞ, 左下, 右上)

            {-507, 0x02000700 },
            { -21, 0x02020702 },
            { -22, 0x02030702 },
            { -23, 0x02010702 },
            {-607, 0x01000700 },
            {  21, 0x01020702 },
            {  22, 0x01030702 },
            {  23, 0x01010702 },
            { 185, 0x01020709 },
            { 685, 0x0102070A },
            {-707, 0x04000700 },
            { 521, 0x04020702 },
            { 522, 0x04030702 },
            { 523, 0x04010702 },
            {-185, 0x03020709 },
            {-685, 0x0302070A },
            { 585, 0x05020709 },
            {-585, 0x0502070A },
            {-166, 0x06020703 },
            { 166, 0x06020703 },
            { 566, 0x06020703 },
            {-167, 0x06030703 },
            { 167, 0x06030703 },
            { 567, 0x06030703 },
            {-168, 0x06010703 },
            { 168, 0x06010703 },
            { 568, 0x06010703 },
            { 968, 0x06020704 },
            { 918, 0x06020704 },
            {-918, 0x06020704 },
            { 969, 0x06030704 },
            { 919, 0x06030704 },
            {-919, 0x06030704 },
            { 970, 0x06010704 },
            { 920, 0x06010704 },
            {-920, 0x06010704 },
            {-176, 0x06010705 },
            { 176, 0x06010705 },
            { 576, 0x06010705 },
            {-177, 0x06010707 },
            { 177, 0x06010707 },
            { 577, 0x06010707 },
            {-178, 0x06010706 },
            { 178, 0x06010706 },
            { 578, 0x06010706 },
            {-1028, 0x06020708 },
            { 1028, 0x06020708 },
            { 1128, 0x06020708 },
            {-1029, 0x06030708 },
            { 1029, 0x06030708 },
            { 1129, 0x06030708 },
            {-1030, 0x06010708 },
            { 1030, 0x06010708 },
            { 1130, 0x06010708 },
        };
        
        /// <summary>
        /// シナリオのPenMoveData配列を指定して、リプレイ再生を行うためのクラスを作成
        /// </summary>
        /// <param name="pmd">描画を再現したいPenMoveData配列</param>
        public TeachBoardDrawReproducer_DWB(PenMoveData[] pmd, Size size)
        {
            // The array is kept by reference, not copied, so later changes the caller makes to its
            // elements affect the replay.
            this.DrawPmd = pmd;
            this.CanvasSize = size;
            // Reading pmd.Length means a null array throws a NullReferenceException here, before
            // replay state is created.
            this.PmdCount = pmd.Length;

            // The cursor sprite sheet is loaded once here and owned by this instance. Dispose
            // releases it, and ResettingDrawData keeps using the same sheet.
            cursorsBitmap = Properties.Resources.CursorImage;
            // Replay state must exist before the first DrawReproducer call, since every drawing
            // path reads and compares the state fields.
            DrawDataInitialize();
        }

        /// <summary>
        /// Swaps in a new sample array and size and resets replay state, without reloading the
        /// sprite sheet. The layer bitmaps are not cleared here, so the caller must clear its
        /// layers if old strokes should disappear.
        /// </summary>
        public void ResettingDrawData(PenMoveData[] pmd, Size size)
        {
            DrawPmd = pmd;
            CanvasSize = size;
            PmdCount = pmd.Length;
            // Without this reset, an open shape, pending freehand points and previous-sample
            // fields from the old array would carry into the new replay.
            DrawDataInitialize();
        }

        /// <summary>
        /// 指定されたビットマップを96dpiに変更する
        /// </summary>
        /// <param name="img"></param>
        /// <returns></returns>
        private BitmapSource ImageAdjustDPI(BitmapSource img)
        {
            // Rebuilds the image with the same pixel size, format and pixels, but with DPI_DEFAULT
            // as the resolution on both axes.
            var width = img.PixelWidth;
            var height = img.PixelHeight;
            var stride = width * img.Format.BitsPerPixel;
            var pixels = new byte[stride * height];

            // The whole image is copied into the buffer and handed to BitmapSource.Create with the
            // same stride, so rows are laid out identically on both sides; no palette is passed.
            img.CopyPixels(pixels, stride, 0);
            return BitmapSource.Create(width, height, DPI_DEFAULT, DPI_DEFAULT, img.Format, null, pixels, stride);
        }

        /// <summary>
        /// Pmdの描画に使用する状態保持データの初期化
        /// </summary>
        public void DrawDataInitialize()
        {
            // Called by the constructor, by ResettingDrawData and by a backward seek in
            // DrawingRange. After it runs, the next slice is handled as the start of a replay,
            // with no cursor to replace, no open shape and no pending freehand points.
            pmdPenPrev = new ExPenMoveData();
            pmdActPrev = new ExPenMoveData();
            pmdProvPrev = new ExPenMoveData();

            // Putting pmdScope back to a default instance is what DrawReproducer tests with Equals
            // to decide that no shape preview is needed.
            pmdScope = new ExPenMoveData();
            // A fresh list drops any freehand point carried over from an earlier slice, so the
            // next stroke does not join onto it.
            pmdFreeList = new List<ExPenMoveData>();
        }

        /// <summary>
        /// Replays the whole recording. The end index is exclusive in DrawingRange, so with
        /// PmdCount 5 the range {0, 4} draws samples 0 to 3. With PmdCount 1 or 0 nothing is drawn,
        /// because the bounds are then equal or out of range.
        /// </summary>
        public void Drawing(
              DrawableBitmap solidlineBitmap
            , DrawableBitmap cursorBitmap
            , DrawableBitmap middlelineBitmap)
        {
            var range = new int[] { 0, (PmdCount - 1) };

            // isprogress is true, so a shape still open after the last drawn sample is shown on
            // the provisional layer.
            DrawingRange(solidlineBitmap, cursorBitmap, middlelineBitmap, range, true);
        }

        /// <summary>
        /// Converts a time range in milliseconds to sample indices, at one sample per 10 ms, and
        /// then delegates to DrawingRange.
        /// </summary>
        public void DrawingRangeMilli(
                  DrawableBitmap solidlineBitmap
                , DrawableBitmap cursorBitmap
                , DrawableBitmap middlelineBitmap
                , int[] millis
                , bool isprogress = true)
        {
            // Integer division truncates, so {1500, 3209} becomes {150, 320}. millis must hold at
            // least two elements.
            var range = new int[] { millis[0] / 10, millis[1] / 10 };
            // Indices past the end are pulled back to the last sample: with PmdCount 200, {150,
            // 320} becomes {150, 199}. If both indices clamp to the same value, DrawingRange draws
            // nothing.
            if (!(range[0] < PmdCount)) range[0] = PmdCount - 1;
            if (!(range[1] < PmdCount)) range[1] = PmdCount - 1;

            // A new array is passed, so the in-place change DrawingRange can make to its start
            // index never reaches the caller's millis array.
            DrawingRange(solidlineBitmap, cursorBitmap, middlelineBitmap, range, isprogress);
        }


        /// <summary>
        /// Draws samples from range[0] up to, but not including, range[1], continuing from the
        /// state left by the previous call. Consecutive forward calls such as {100, 150} and then
        /// {150, 200} draw 50 samples each and join without a gap. An end before the start restarts
        /// from sample zero.
        /// </summary>
        public void DrawingRange(
                  DrawableBitmap solidlineBitmap
                , DrawableBitmap cursorBitmap
                , DrawableBitmap middlelineBitmap
                , int[] range
                , bool isprogress = true)
        {
            // Both indices must be below PmdCount and must differ; otherwise the call does
            // nothing. An equal start and end is therefore a no-op, not a single sample.
            if(range[0] < PmdCount && range[1] < PmdCount && !(range[0] == range[1]))
            {
                // A start after the end is a backward seek. The state built up to the later point
                // cannot be rolled back, so everything is cleared and replayed from the beginning.
                // For example, {150, 80} becomes {0, 80} and redraws samples 0 to 79.
                if(range[0] > range[1])
                {
                    DrawDataInitialize();

                    // All three layers are cleared on this path, so all three must be non-null
                    // here, even though DrawReproducer tolerates null cursor and provisional
                    // layers.
                    solidlineBitmap.Clear();
                    cursorBitmap.Clear();
                    middlelineBitmap.Clear();
                    // The caller's array is modified in place, because arrays are reference types;
                    // a caller that reuses the array sees start 0 afterwards.
                    range[0] = 0;

                    // Forcing the preview on means a shape still open at range[1] is shown after
                    // the full redraw, whatever the caller asked for.
                    isprogress = true;
                }


                // Skip and Take copy the half-open slice into a new array of range[1] minus
                // range[0] samples, so DrawReproducer works on its own array.
                var drawData = DrawPmd.Skip(range[0]).Take(range[1] - range[0]).ToArray();
                // Guards DrawReproducer, whose calls to Last need at least one sample.
                if (drawData.Length > 0)
                {
                    DrawReproducer(
                          solidlineBitmap
                        , cursorBitmap
                        , middlelineBitmap
                        , drawData
                        , isprogress);
                }
            }
        }

        /// <summary>
        /// Pmd再生処理を行う
        /// </summary>
        private void DrawReproducer(
                  DrawableBitmap solidlineBitmap
                , DrawableBitmap cursorBitmap
                , DrawableBitmap middlelineBitmap
                , PenMoveData[] drawData
                , bool isprogress)
        {
            // Seeds the carried command with only the PI-masked part of the last handled sample's
            // command. A leading sample whose raw command is not in pmdConverter therefore
            // inherits just those bits.
            uint lastCommand = (this.pmdActPrev.Command & PI_MASK);

            // Each raw command found in pmdConverter replaces the carried command, and unknown
            // ones reuse it. ToList forces the lambda to run in sample order, which the
            // carry-forward depends on. For example, raw commands 1, 999, 2 give the packed value
            // for 1, the same value again because 999 is not in the table, and then the value for
            // 2.
            var _exdraws = drawData.Select((data) => {
                if (pmdConverter.ContainsKey(data.Command))
                {
                    lastCommand = pmdConverter[data.Command];
                }
                return new ExPenMoveData(data.X, data.Y, lastCommand);
            }).ToList();

            //カーソル描画
            if (cursorBitmap != null)
            {
                // Only the slice's last sample moves the cursor, so intermediate positions never
                // appear on the cursor layer. A null cursor layer skips this step.
                DrawingCursor(cursorBitmap, _exdraws.Last());
            }

            //確定線描画
            bool scope;
            // Every sample is processed in order here. scope comes back true if a shape was
            // committed or dropped during the slice.
            DrawingActLines(solidlineBitmap, _exdraws, out scope);

            // A committed shape now sits on the solid layer, so its preview must go. pmdProvPrev
            // is reset so the next preview is drawn even if it lands on the same sample.
            if (scope && middlelineBitmap != null)
            {
                pmdProvPrev = new ExPenMoveData();
                middlelineBitmap.Clear();
            }

            // A preview is drawn only while a shape is still open after the slice and the caller
            // asked for progress. With isprogress false, an open shape shows nothing until it
            // commits in a later slice.
            if ((isprogress && !pmdScope.Equals(new ExPenMoveData())) && (middlelineBitmap != null))
            {
                //仮図形描画
                DrawingProvLines(middlelineBitmap, _exdraws.Last());
            }

        }

        /// <summary>
        /// カーソル描画
        /// </summary>
        protected internal bool DrawingCursor(
             DrawableBitmap cursorBitmap
           , ExPenMoveData exdraw)
        {
            // An unchanged sample needs no redraw; false reports that nothing was done.
            if (this.pmdPenPrev.Equals(exdraw))
            {
                return false;
            }

            // Both rectangles are regions of the sprite sheet; an empty size means that command
            // has no cursor image.
            Rectangle clip = GetCursorClip(exdraw.Command);
            Rectangle prev = GetCursorClip(pmdPenPrev.Command);

            if (!clip.Size.IsEmpty)
            {
                if (!prev.Size.IsEmpty)
                {
                    // Both cursors have images, so RedrawImage receives the previous cursor's area
                    // (previous point, previous clip size) together with the new point and the new
                    // clip.
                    cursorBitmap.RedrawImage(exdraw.GetPoint(), new Rectangle(pmdPenPrev.GetPoint(), prev.Size), cursorsBitmap, clip);
                }
                else
                {
                    // There is no previous cursor image to deal with, so the new one is only
                    // drawn.
                    cursorBitmap.DrawImage(exdraw.GetPoint(), cursorsBitmap, clip);
                }
            }
            else
            {
                if (!prev.Size.IsEmpty)
                {
                    // The new sample has no cursor image, so only the previous cursor's area is
                    // cleared, leaving no cursor on the layer.
                    cursorBitmap.ClearRect(new Rectangle(pmdPenPrev.GetPoint(), prev.Size));
                }
            }
            

            // Recorded even when neither sample had an image, so the next call compares against
            // this sample.
            this.pmdPenPrev = exdraw;


            return true;
        }

        /// <summary>
        /// 確定線描画
        /// </summary>
        protected internal bool DrawingActLines(
             DrawableBitmap solidlineBitmap
           , List<ExPenMoveData> exdraws
           , out bool scope)
        {
            // ret becomes true only when an erase or a shape is drawn; freehand strokes and the
            // 0xFF full clear leave it false.
            bool ret = false;
            scope = false;

            foreach(var exdraw in exdraws)
            {
                //通常消しゴム
                switch(exdraw.Command & 0xFF)
                {
                    //消しゴム
                    case 0x01:
                        // Repeated identical erase samples are skipped, so the same area is not
                        // cleared again.
                        if (!pmdActPrev.Equals(exdraw))
                        {
                            DrawingErase(solidlineBitmap, exdraw);
                            ret = true;
                        }
                        break;
                    //フリーハンド
                    case 0x02:
                        // Freehand points are only collected here; they are drawn once the stroke
                        // is interrupted or the slice ends.
                        if(!pmdActPrev.Equals(exdraw))
                        {
                            pmdFreeList.Add(exdraw);
                        }
                        break;
                    //直線
                    //ハイライト
                    //点線
                    //波線
                    //二重線
                    //矩形線
                    //円
                    case 0x03: case 0x04:
                    case 0x05: case 0x06:
                    case 0x07: case 0x08:
                    case 0x0A:
                        // Only the first sample of a shape is kept as its start; later samples of
                        // the same type just move pmdActPrev, which becomes the end point. If
                        // another shape is still open, this sample cannot open a new one, because
                        // the commit below runs after this switch. The following sample of the new
                        // type becomes the start instead.
                        if((pmdScope.Command & 0xFF) == 0)
                        {
                            pmdScope = exdraw;
                        }

                        break;
                    //消し具合消去
                    case 0xFF:
                        // Clears the whole committed layer at once. Pending freehand points are
                        // still drawn afterwards by the block below, so they survive the clear.
                        solidlineBitmap.Clear();
                        break;
                }


                //フリーハンド
                if ((exdraw.Command & 0xFF) != 0x02 && pmdFreeList.Count > 0)
                {
                    // Two points make one segment and more make a curve. A single point, such as
                    // one carried from the previous slice, is dropped without drawing.
                    if (pmdFreeList.Count == 2)
                    {
                        DrawingFree(solidlineBitmap, pmdFreeList[0], pmdFreeList[1]);
                    }
                    else if (pmdFreeList.Count  > 2)
                    {
                        DrawingFreeCurve(solidlineBitmap, pmdFreeList.ToArray());
                    }

                    pmdFreeList.Clear();
                }


                //スコープ描画
                if((pmdScope.Command & 0xFF) != 0 && !((exdraw.Command & 0xFF) == (pmdScope.Command & 0xFF)))
                {
                    // The open shape ends when a sample of any other type arrives, including
                    // erase, freehand and unlisted low bytes. It is drawn from its start to
                    // pmdActPrev, which still holds the sample before this one, because pmdActPrev
                    // is only updated at the end of the loop body.
                    switch (pmdScope.Command & 0xFF)
                    {
                        //直線
                        case 0x03:
                            // Committed shapes go to the solid layer, so they persist across later
                            // slices, unlike the provisional layer, which is cleared on every
                            // preview.
                            DrawingStraight(solidlineBitmap, pmdScope, pmdActPrev);
                            ret = true;
                            break;
                        //ハイライト
                        case 0x04:
                            DrawingHighlight(solidlineBitmap, pmdScope, pmdActPrev);
                            ret = true;
                            break;
                        //点線
                        case 0x05:
                            DrawingDotted(solidlineBitmap, pmdScope, pmdActPrev);
                            ret = true;
                            break;
                        //波線
                        case 0x06:
                            DrawingWavy(solidlineBitmap, pmdScope, pmdActPrev);
                            ret = true;
                            break;
                        //二重線
                        case 0x07:
                            DrawingDouble(solidlineBitmap, pmdScope, pmdActPrev);
                            ret = true;
                            break;
                        //四角
                        case 0x08:
                            DrawingRectangle(solidlineBitmap, pmdScope, pmdActPrev);
                            ret = true;
                            break;
                        //円
                        case 0x0A:
                            // A circle is committed only when the closing sample has low byte
                            // 0x09, and it then ends at that sample rather than at pmdActPrev.
                            // When any other type closes it, the circle is dropped without
                            // drawing.
                            if ((exdraw.Command & 0xFF) == 0x09)
                            {
                                DrawingCircle(solidlineBitmap, pmdScope, exdraw);
                                ret = true;
                            }

                            break;
                    }

                    //描画した場合、Scopeを初期化
                    pmdScope = new ExPenMoveData();
                    // scope is set whether or not anything was drawn, so DrawReproducer clears the
                    // preview of a dropped circle too.
                    scope = true;
                }


                // Updated last, so the commit above can still use the previous sample as a shape's
                // end point.
                pmdActPrev = exdraw;
            }




            // Flushing at the end of the slice keeps a stroke in progress visible. For example,
            // pending A, B, C gives the curve A-B-C and leaves [C]; if the next slice adds D and
            // E, the curve C-D-E is drawn, joining at C.
            if (pmdFreeList.Count > 0)
            {
                if(pmdFreeList.Count == 2)
                {
                    DrawingFree(solidlineBitmap, pmdFreeList[0], pmdFreeList[1]);
                }
                else if(pmdFreeList.Count >= 3)
                {
                    DrawingFreeCurve(solidlineBitmap, pmdFreeList.ToArray());
                }

                var last = pmdFreeList[pmdFreeList.Count - 1];
                pmdFreeList.Clear();

                // The list leaves this block with exactly one point, which the next slice connects
                // to unless a non-freehand sample or DrawDataInitialize discards it first.
                pmdFreeList.Add(last);
            }


            return ret;
        }

        /// <summary>
        /// Redraws the preview of the open shape from pmdScope to the given sample. DrawReproducer
        /// calls it only while a shape is open after the slice, and the sample's low byte then
        /// matches the shape's, since any other type would have closed it.
        /// </summary>
        protected internal bool DrawingProvLines(
              DrawableBitmap middlelineBitmap
            , ExPenMoveData exdraw)
        {
            // Same sample as the last preview: the layer already shows it, so nothing is cleared
            // or drawn.
            if(pmdProvPrev.Equals(exdraw))
            {
                return false;
            }

            bool ret = false;
            // The layer is cleared before drawing, so it holds at most one preview; for a low byte
            // with no case, the layer is left empty.
            middlelineBitmap.Clear();

            switch(exdraw.Command & 0xFF)
            {
                //直線
                case 0x03:
                    DrawingStraight(middlelineBitmap, pmdScope, exdraw);
                    ret = true;
                    break;
                //ハイライト
                case 0x04:
                    DrawingHighlight(middlelineBitmap, pmdScope, exdraw);
                    ret = true;
                    break;
                //点線
                case 0x05:
                    DrawingDotted(middlelineBitmap, pmdScope, exdraw);
                    ret = true;
                    break;
                //波線
                case 0x06:
                    DrawingWavy(middlelineBitmap, pmdScope, exdraw);
                    ret = true;
                    break;
                //二重線
                case 0x07:
                    DrawingDouble(middlelineBitmap, pmdScope, exdraw);
                    ret = true;
                    break;
                //四角
                case 0x08:
                    DrawingRectangle(middlelineBitmap, pmdScope, exdraw);
                    ret = true;
                    break;
                //円
                case 0x0A:
                    // Unlike the commit in DrawingActLines, the preview draws a circle to the
                    // current sample without waiting for a 0x09 sample.
                    DrawingCircle(middlelineBitmap, pmdScope, exdraw);
                    ret = true;
                    break;
                default:
                    break;
            }

            // Recorded even when nothing was drawn, so the same sample is skipped next time.
            pmdProvPrev = exdraw;

            return ret;
        }

        /// <summary>
        /// Chooses the cursor image's region in the sprite sheet from the command's PI bits. Any
        /// other PI value returns Rectangle.Empty, which DrawingCursor treats as no cursor.
        /// </summary>
        private Rectangle GetCursorClip(uint command)
        {
            Rectangle ret = Rectangle.Empty;
            switch (command & PI_MASK)
            {
                //黒ペン左下通常描画
                case PI_CURSOR:
                    // Pen-type tools use 32x32 cells. The first value is the tool's column, and
                    // GetCripPoint supplies the row for the colour. For example, PI_CHALK with
                    // PC_BLUE gives (64, 32, 32, 32).
                    ret = new Rectangle(32, GetCripPoint(command), 32, 32);
                    break;
                //黒ペン左下通常描画
                case PI_MAGIC:
                    ret = new Rectangle(0, GetCripPoint(command), 32, 32);
                    break;
                //黒ペン右下通常描画
                case PI_RINGMAGIC:
                    ret = new Rectangle(96, GetCripPoint(command), 32, 32);
                    break;
                //黒ペン右下通常描画
                case PI_CHALK:
                    ret = new Rectangle(64, GetCripPoint(command), 32, 32);
                    break;
                //黒ペン左上通常描画
                case PI_RINGCHALK:
                    ret = new Rectangle(128, GetCripPoint(command), 32, 32);
                    break;
                //黒ペン右上通常描画
                case PI_RULER:
                    ret = new Rectangle(160, GetCripPoint(command), 32, 32);
                    break;
                //消しゴム左下複写消去
                case PI_ERASER_M:
                    // Eraser images start at Y 224, just below the lowest pen row (192 plus 32),
                    // and each has its own size. These sizes are separate from GetEraserSize, so
                    // changing one does not change the area that is cleared.
                    ret = new Rectangle(0, 224, 62, 36);
                    break;
                //消しゴム左下複写消去
                case PI_ERASER_S:
                    ret = new Rectangle(124, 224, 31, 19);
                    break;
                //消しゴム右下
                case PI_RAFEL_M:
                    ret = new Rectangle(62, 224, 62, 38);
                    break;
                //消しゴム右下
                case PI_RAFEL_S:
                    ret = new Rectangle(155, 224, 31, 19);
                    break;
                // The three mini erasers share row 243, just under the small erasers' 19-pixel
                // height, with widths 16, 8 and 4 placed side by side from X 124.
                case PI_MINIERASER_L:
                    ret = new Rectangle(124, 243, 16, 16);
                    break;
                case PI_MINIERASER_M:
                    ret = new Rectangle(140, 243, 8, 8);
                    break;
                case PI_MINIERASER_S:
                    ret = new Rectangle(148, 243, 4, 4);
                    break;
            }

            return ret;
        }

        /// <summary>
        /// 配置データから描画する配置データスタートポジション(X)を取得
        /// </summary>
        /// <returns></returns>
        private int GetCripPoint(uint command)
        {
            // Returns the sprite-sheet row for the colour in the command's PC bits; GetCursorClip
            // uses it as the rectangle's Y coordinate. Rows are multiples of 32 from 0 to 192, one
            // per colour.
            int ret = -1;
            switch (command & PC_MASK)
            {
                //黒ペン
                case PC_BLACK:
                    ret = 64;
                    break;
                //赤ペン
                case PC_RED:
                    ret = 0;
                    break;
                //青ペン
                case PC_BLUE:
                    ret = 32;
                    break;
                //緑ペン
                case PC_GREEN:
                    ret = 96;
                    break;
                //白ペン
                case PC_WHITE:
                    ret = 160;
                    break;
                //黄ペン
                case PC_YELLOW:
                    ret = 128;
                    break;
                //ピンクペン
                case PC_PINK:
                    ret = 192;
                    break;
                //黒ペン
                default:
                    // Unlisted colours fall back to row 64, the same row as PC_BLACK, so the
                    // initial -1 is never returned.
                    ret = 64;
                    break;
            }

            return ret;
        }

            /// <summary>
            /// 消しゴムのDrawingImageSizeを取得
            /// </summary>
            /// <param name="type"></param>
            /// <returns></returns>
        private Size GetEraserSize(uint type)
        {
            // Gives the area DrawingErase clears for each eraser kind: the two M kinds share 62x38
            // and the two S kinds share 31x19.
            Size ret;
            switch (type & PI_MASK)
            {
                    //消しゴム左下通常消去
                case PI_ERASER_M: case PI_RAFEL_M:
                    ret = new Size(62, 38);
                    break;
                case PI_ERASER_S: case PI_RAFEL_S:
                    ret = new Size(31, 19);
                    break;
                case PI_MINIERASER_L:
                    ret = new Size(16, 16);
                    break;
                case PI_MINIERASER_M:
                    ret = new Size(8, 8);
                    break;
                case PI_MINIERASER_S:
                    ret = new Size(4, 4);
                    break;
                default:
                    // A command without an eraser PI value yields Size.Empty, so DrawingErase
                    // passes a zero-sized rectangle.
                    ret = Size.Empty;
                    break;
            }

            return ret;
        }

        /// <summary>
        /// Maps the PC bits to a drawing colour. Unlisted values draw black, in step with
        /// GetCripPoint's fallback to the black row.
        /// </summary>
        private Color GetBrusheColor(uint type)
        {
            Color ret;
            switch (type & PC_MASK)
            {
                //黒
                case PC_BLACK:
                    ret = Color.Black;
                    break;
                //赤
                case PC_RED:
                    ret = Color.Red;
                    break;
                //青
                case PC_BLUE:
                    ret = Color.Blue;
                    break;
                //緑
                case PC_GREEN:
                    ret = Color.Green;
                    break;
                //白
                case PC_WHITE:
                    ret = Color.White;
                    break;
                //黄
                case PC_YELLOW:
                    ret = Color.Yellow;
                    break;
                //ピンク
                case PC_PINK:
                    // Pink is given as opaque ARGB with red 255, green 29 and blue 255.
                    ret = Color.FromArgb(255, 255, 29, 255);
                    break;
                default:
                    ret = Color.Black;
                    break;
            }

            return ret;
        }


        /// <summary>
        /// Maps the PS bits to a base thickness in pixels: 2, 4 or 8, with 4 when no size value
        /// matches. Highlight and circle drawing scale this value further.
        /// </summary>
        private int GetPenThickness(uint type)
        {
            int ret;
            switch (type & PS_MASK)
            {
                //小(2px)
                case PS_SMALL:
                    ret = 2;
                    break;
                //中(4px)
                case PS_NORMAL:
                    ret = 4;
                    break;
                //大(8px)
                case PS_LARGE:
                    ret = 8;
                    break;
                //指定なし
                default:
                    ret = 4;
                    break;
            }

            return ret;
        }

        /// <summary>
        /// Clears an eraser-sized rectangle whose top-left corner is the sample point, since
        /// Rectangle(Point, Size) takes the location as the upper-left corner.
        /// </summary>
        private void DrawingErase(
              DrawableBitmap dbmp
            , ExPenMoveData expmd)
        {
            Rectangle clipRect = new Rectangle(
                  expmd.GetPoint()
                , this.GetEraserSize(expmd.Command));

            dbmp.ClearRectWritePixels(clipRect);
        }

        private void DrawingFree(
              DrawableBitmap dbmp
            , ExPenMoveData expmdStart
            , ExPenMoveData expmdEnd)
        {
            // Colour and thickness come from the end sample, so when the pen changes partway
            // through, each segment takes the later sample's style.
            dbmp.DrawFree((PointF)expmdStart.GetPoint(), (PointF)expmdEnd.GetPoint(), GetBrusheColor(expmdEnd.Command), GetPenThickness(expmdEnd.Command));
        }

        /// <summary>
        /// Draws all pending points as one curve, in order, with colour and thickness taken from
        /// the last point alone. Callers pass at least three points, so Last always has an element.
        /// </summary>
        private void DrawingFreeCurve(
            DrawableBitmap dbmp
            , ExPenMoveData[] expmdRange)
        {
            var _pointfs = new List<PointF>();
            foreach (var expmd in expmdRange) {
                _pointfs.Add((PointF)expmd.GetPoint());
            }
            dbmp.DrawFreeCurve(_pointfs.ToArray(), GetBrusheColor(expmdRange.Last().Command), GetPenThickness(expmdRange.Last().Command));
        }

        //直線
        private void DrawingStraight(
             DrawableBitmap dbmp
           , ExPenMoveData expmdStart
           , ExPenMoveData expmdEnd)
        {
            // Same pattern as the other shape helpers: both points are converted to PointF and the
            // style comes from the end sample. For a committed shape the end is pmdActPrev; for a
            // preview it is the current sample.
            dbmp.DrawStraight((PointF)expmdStart.GetPoint(), (PointF)expmdEnd.GetPoint(), GetBrusheColor(expmdEnd.Command), GetPenThickness(expmdEnd.Command));
        }

        //ハイライト
        private void DrawingHighlight(
            DrawableBitmap dbmp
          , ExPenMoveData expmdStart
          , ExPenMoveData expmdEnd)
        {
            // Highlight width is six times the pen thickness: 12, 24 or 48 pixels for small,
            // normal and large.
            dbmp.DrawHighlight((PointF)expmdStart.GetPoint(), (PointF)expmdEnd.GetPoint(), GetBrusheColor(expmdEnd.Command), GetPenThickness(expmdEnd.Command) * 6);
        }

        //点線
        private void DrawingDotted(
              DrawableBitmap dbmp
            , ExPenMoveData expmdStart
            , ExPenMoveData expmdEnd)
        {
            dbmp.DrawDotted((PointF)expmdStart.GetPoint(), (PointF)expmdEnd.GetPoint(), GetBrusheColor(expmdEnd.Command), GetPenThickness(expmdEnd.Command));
        }

        //波線
        private void DrawingWavy(
                 DrawableBitmap dbmp
               , ExPenMoveData expmdStart
               , ExPenMoveData expmdEnd)
        {
            dbmp.DrawWavy((PointF)expmdStart.GetPoint(), (PointF)expmdEnd.GetPoint(), GetBrusheColor(expmdEnd.Command), GetPenThickness(expmdEnd.Command));
        }

        //二重線
        private void DrawingDouble(
                 DrawableBitmap dbmp
               , ExPenMoveData expmdStart
               , ExPenMoveData expmdEnd)
        {
            dbmp.DrawDouble((PointF)expmdStart.GetPoint(), (PointF)expmdEnd.GetPoint(), GetBrusheColor(expmdEnd.Command), GetPenThickness(expmdEnd.Command));
        }

        //矩形
        private void DrawingRectangle(
                 DrawableBitmap dbmp
               , ExPenMoveData expmdStart
               , ExPenMoveData expmdEnd)
        {
            dbmp.DrawRectangle((PointF)expmdStart.GetPoint(), (PointF)expmdEnd.GetPoint(), GetBrusheColor(expmdEnd.Command), GetPenThickness(expmdEnd.Command));
        }

        //円
        private void DrawingCircle(
                 DrawableBitmap dbmp
               , ExPenMoveData expmdStart
               , ExPenMoveData expmdEnd)
        {
            // The circle gets half the pen thickness by integer division: 1, 2 or 4 pixels for
            // small, normal and large.
            dbmp.DrawCircle((PointF)expmdStart.GetPoint(), (PointF)expmdEnd.GetPoint(), GetBrusheColor(expmdEnd.Command), GetPenThickness(expmdEnd.Command) / 2);
        }

        #region IDisposableの実装
        /// <summary>
        /// Makes repeated Dispose calls no-ops.
        /// </summary>
        private bool disposed = false;
        /// <summary>
        /// Sprite sheet that GetCursorClip's rectangles index into; it is assigned in the
        /// constructor and released by Dispose.
        /// </summary>
        private Bitmap cursorsBitmap;

        /// <summary>
        /// Only the disposing path releases anything; with false, this method just sets the flag.
        /// The drawing methods do not check disposed, so callers must stop drawing after Dispose,
        /// when DrawPmd is null and the sprite sheet has been released.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    // Dispose managed resources.
                    DrawPmd = null;
                    cursorsBitmap.Dispose();
                }
                disposed = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            // Tells the runtime that cleanup has already run, so no finalizer needs to run for
            // this instance.
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
