/*
 * Re-encodes image data into the format of a WPF BitmapEncoder the caller supplies. The byte-array
 * overload wraps its input in a MemoryStream, calls the stream overload and returns the bytes
 * through ToArray. The stream overload decodes one frame, saves it through the encoder and returns
 * the output stream.
 */
using System.IO;
using System.Windows.Media.Imaging;

namespace TeachBoard.Common.Image
{
    /// <summary>
    /// 画像ファイルの形式を変換するクラス
    /// </summary>
    class ImageEncoder
    {
        /// <summary>
        /// 指定したフォーマットと画質でバイト配列を返します
        /// </summary>
        /// <param name="data">変換する画像データ</param>
        /// <param name="encoder">出力に使用するエンコーダー</param>
        /// <returns>出力用画像データ</returns>
        static public byte[] EncodeImage(byte[] data, BitmapEncoder encoder)
        {
            MemoryStream ms = EncodeImage(new MemoryStream(data), encoder);
            return ms.ToArray();
        }

        /// <summary>
        /// 指定したフォーマットと画質でメモリストリームを返します
        /// </summary>
        /// <param name="data">変換する画像データ</param>
        /// <param name="encoder">出力に使用するエンコーダー</param>
        /// <returns>出力用画像データ</returns>
        static public MemoryStream EncodeImage(MemoryStream data, BitmapEncoder encoder)
        {
            using (MemoryStream memory = new MemoryStream())
            {
                // The decoded frame is added to the caller's encoder, so an encoder reused across
                // calls would still hold the frames from earlier images.
                encoder.Frames.Add(BitmapFrame.Create(data));
                encoder.Save(memory);

                return memory;
            }
        }


    }//ImageEncoder

}//Common.Image
