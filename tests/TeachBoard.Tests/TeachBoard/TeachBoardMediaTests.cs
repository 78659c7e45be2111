/*
 * Checks the duration figures of the sound helpers and the replay of pen records onto bitmaps. WAV
 * and MP3 bytes come from TeachBoardTestData or are built by hand, and their play times are
 * compared with what was generated. The replay test runs TeachBoardDrawReproducer_DWB over index
 * ranges of one record list and samples single pixels of the solid layer through reflection.
 */
using System.Drawing;
using System.IO;
using System.Reflection;
using TeachBoard.Common.Drawing;
using TeachBoard.Common.Sound;
using TeachBoard.Data;
using TeachBoard.Decode;
using Xunit;

namespace TeachBoard.Tests.Library
{
    /// <summary>Sound facts and drawing replay.</summary>
    public class TeachBoardMediaTests
    {
        [Fact]
        public void WaveFileReaderGivesPlayTime()
        {
            var wh = WaveFileReader.GetWaveHeaderInfo(TeachBoardTestData.Wav(1500, 2));

            Assert.Equal(1500, wh.PlayTimeMs);
            Assert.Equal(2, wh.channel);
            // Bytes that are not a WAV give a play time of 0 rather than an exception.
            Assert.Equal(0, WaveFileReader.GetWaveHeaderInfo(TeachBoardTestData.Jpeg(Color.Red)).PlayTimeMs);
        }

        [Theory]
        [InlineData(1, 64)] // MPEG-1 frames
        [InlineData(1, 16)] // MPEG-2 frames
        [InlineData(2, 16)] // MPEG-2.5 frames (LAME's choice for 16 kbps stereo)
        public void Mp3FromFormatConverterLastsAsLongAsTheWav(int channels, int kbps)
        {
            var mp3 = FormatConverter.WavetoMp3(TeachBoardTestData.Wav(2000, channels), kbps);

            // The first byte must be a frame sync byte, and the duration read back must be within
            // 100 ms below to 250 ms above the 2000 ms WAV.
            Assert.Equal(0xFF, mp3[0]);
            Assert.InRange(Mp3FileReader.GetMp3DurationTime(mp3, mp3.Length), 1900, 2250);
        }

        [Fact]
        public void Mp3LayerIFramesAreWalkedToTheEnd()
        {
            // MPEG-1 Layer I, 384 kbps, 44.1 kHz: 416-byte frames, 420 with the padding slot.
            var ms = new MemoryStream();
            for (int i = 0; i < 100; i++)
            {
                int pad = i % 2;
                // 12 * 384000 / 44100 is 104 in integer arithmetic; adding the padding slot and
                // multiplying by 4 bytes per slot gives 416 or 420 bytes.
                var frame = new byte[(12 * 384000 / 44100 + pad) * 4];
                frame[0] = 0xFF; frame[1] = 0xFF; frame[2] = (byte)(0xC0 | pad << 1);
                ms.Write(frame, 0, frame.Length);
            }
            var mp3 = ms.ToArray();

            // 50 frames of 416 bytes and 50 of 420: 20800 + 21000 = 41800.
            Assert.Equal(41800, mp3.Length);
            // 41800 bytes at 384 kbit/s: about 871 ms, as long as the 100 * 384 samples last.
            Assert.Equal(41800 * 8 / 384.0, Mp3FileReader.GetMp3DurationTime(mp3, mp3.Length), 6);
        }

        private static Color Pixel(DrawableBitmap layer, int x, int y)
            => ((Bitmap)typeof(DrawableBitmap).GetField("bitmap", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(layer)).GetPixel(x, y);

        [Fact]
        public void ReproducerDrawsStrokeAndEraserClearsClippedArea()
        {
            // Device code 9: black medium freehand; 0: nothing; 2: eraser 31 x 19 (top-left at the point).
            var pmd = new[] {
                new PenMoveData(10, 50, 9), new PenMoveData(60, 50, 9), new PenMoveData(110, 50, 9), new PenMoveData(110, 50, 0),
                new PenMoveData(-10, 40, 2), new PenMoveData(-10, 40, 0) };
            using (var drawer = new TeachBoardDrawReproducer_DWB(pmd, new Size(160, 100)))
            using (var solid = new DrawableBitmap(160, 100, 96, false))
            using (var cursor = new DrawableBitmap(160, 100, 96, false))
            using (var middle = new DrawableBitmap(160, 100, 96, false))
            {
                // The stroke runs along y = 50 from x 10 to 110, so (60, 50), (100, 50) and (15,
                // 50) are painted while (60, 70) and (130, 50) stay transparent.
                drawer.DrawingRange(solid, cursor, middle, new[] { 0, 4 });

                Assert.Equal(255, Pixel(solid, 60, 50).A);
                Assert.Equal(Color.Black.ToArgb(), Pixel(solid, 100, 50).ToArgb());
                Assert.Equal(255, Pixel(solid, 15, 50).A);
                Assert.Equal(0, Pixel(solid, 60, 70).A);
                Assert.Equal(0, Pixel(solid, 130, 50).A);

                // The eraser reaches off the left edge: only its part inside the bitmap is cleared.
                drawer.DrawingRange(solid, cursor, middle, new[] { 4, 5 });

                // The eraser at (-10, 40) spans x -10 to 20, so x 15 is cleared and x 25 keeps its
                // ink.
                Assert.Equal(0, Pixel(solid, 15, 50).A);
                Assert.Equal(255, Pixel(solid, 25, 50).A);
            }
        }
    }
}
