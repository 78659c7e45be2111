using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using NAudio.Wave;
using TB3_Class;
using Xunit;

namespace TeachBoard.Tests.TB3Class
{
    // Block editing as 008 does it (MainWindow.Production.cs): VD*.WAV recorded at 44.1 kHz mono
    // 16 bit, DD*.PMD = int count of 4-byte values + one 12-byte slot (X, Y, command) per 10 ms.
    public class BlockEditTests : IDisposable
    {
        private readonly string path = Path.Combine(Path.GetTempPath(), "tb3class-edit-" + Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;

        public BlockEditTests()
        {
            Directory.CreateDirectory(path);
        }

        public void Dispose()
        {
            Directory.Delete(path, true);
        }

        // WAV of the given length; every sample holds its index, so a cut shows where it was made
        private byte[] WriteWav(string fileName, int milliseconds, WaveFormat format)
        {
            int samples = format.SampleRate * milliseconds / 1000 * format.Channels;
            byte[] data = new byte[samples * 2];
            for (int i = 0; i < samples; i++)
            {
                BitConverter.GetBytes((short)i).CopyTo(data, i * 2);
            }
            using (WaveFileWriter writer = new WaveFileWriter(path + fileName, format))
            {
                writer.Write(data, 0, data.Length);
            }
            return data;
        }

        private static byte[] WavData(string fileName)
        {
            using (WaveFileReader reader = new WaveFileReader(fileName))
            {
                byte[] data = new byte[reader.Length];
                reader.Read(data, 0, data.Length);
                return data;
            }
        }

        // PMD with one slot per 10 ms, X = slot number
        private void WritePmd(string fileName, int slots)
        {
            using (BinaryWriter writer = new BinaryWriter(File.Create(path + fileName)))
            {
                writer.Write(slots * 3);
                for (int i = 0; i < slots; i++)
                {
                    writer.Write(i);
                    writer.Write(7);
                    writer.Write(1);
                }
            }
        }

        private static int[] PmdX(string fileName)
        {
            byte[] bytes = File.ReadAllBytes(fileName);
            Assert.Equal((bytes.Length - 4) / 4, BitConverter.ToInt32(bytes, 0));
            return Enumerable.Range(0, (bytes.Length - 4) / 12).Select(i => BitConverter.ToInt32(bytes, 4 + i * 12)).ToArray();
        }

        [Fact]
        public void DeleteRangeCutsVoiceAndDrawingAtTheSameMillisecond()
        {
            // a block of 8 s; the range 2000..5000 ms is deleted
            byte[] voice = WriteWav("VD3.WAV", 8000, new WaveFormat(44100, 1));
            WritePmd("DD3.PMD", 800);
            TB_BlockEdit tbBlockEdit = new TB_BlockEdit();
            tbBlockEdit.fixStartPoint = 2000;
            tbBlockEdit.fixEndPoint = 5000;

            Assert.True(tbBlockEdit.DrawDataTrim(path + "DD3.PMD", path + "DD1.PMD", tbBlockEdit.fixStartPoint, true));
            Assert.True(tbBlockEdit.DrawDataTrim(path + "DD3.PMD", path + "DD2.PMD", tbBlockEdit.fixEndPoint, false));
            Assert.True(tbBlockEdit.DrawDataConcatenate(path + "DDC.PMD", new[] { path + "DD1.PMD", path + "DD2.PMD" }));
            Assert.True(tbBlockEdit.WavFileTrim(path + "VD3.WAV", path + "VD1.WAV", tbBlockEdit.fixStartPoint, true));
            Assert.True(tbBlockEdit.WavFileTrim(path + "VD3.WAV", path + "VD2.WAV", tbBlockEdit.fixEndPoint, false));
            Assert.True(tbBlockEdit.WaveFileConcatenate(path + "VDC.WAV", new[] { path + "VD1.WAV", path + "VD2.WAV" }));

            // 5 s of each remain, joined where the range was
            int[] x = PmdX(path + "DDC.PMD");
            Assert.Equal(500, x.Length);
            Assert.Equal(199, x[199]);
            Assert.Equal(500, x[200]);

            byte[] joined = WavData(path + "VDC.WAV");
            int cut = 88200 * 2;            // bytes of 2000 ms
            int resume = 88200 * 5;         // bytes of 5000 ms
            Assert.Equal(voice.Take(cut).Concat(voice.Skip(resume)).ToArray(), joined);
        }

        [Fact]
        public async Task TrimEndPastTheDataKeepsAllAndReturns()
        {
            // fixEndPoint = SeekSlider.Maximum - 1 can lie past the audio
            byte[] voice = WriteWav("VD3.WAV", 1000, new WaveFormat(44100, 1));
            TB_BlockEdit tbBlockEdit = new TB_BlockEdit();

            Task<bool> trim = Task.Run(() => tbBlockEdit.WavFileTrim(path + "VD3.WAV", path + "VD1.WAV", 3000, true));
            Assert.True(await Task.WhenAny(trim, Task.Delay(20000)) == trim, "WavFileTrim did not return");
            Assert.True(await trim);
            Assert.Equal(voice, WavData(path + "VD1.WAV"));
        }

        [Fact]
        public void ConcatenatingDifferentFormatsFailsAndLeavesNoOutput()
        {
            // an imported stereo 48 kHz VD.WAV after a 44.1 kHz mono recording
            WriteWav("VD1.WAV", 500, new WaveFormat(44100, 1));
            WriteWav("VD.WAV", 500, new WaveFormat(48000, 2));
            TB_BlockEdit tbBlockEdit = new TB_BlockEdit();

            Assert.False(tbBlockEdit.WaveFileConcatenate(path + "VD2.WAV", new[] { path + "VD1.WAV", path + "VD.WAV" }));
            Assert.False(File.Exists(path + "VD2.WAV"));
        }

        [Fact]
        public void DrawDataErrorsReturnFalseAndRemoveTheOutput()
        {
            TB_BlockEdit tbBlockEdit = new TB_BlockEdit();
            Assert.False(tbBlockEdit.DrawDataTrim(path + "missing.PMD", path + "DD1.PMD", 2000, true));
            Assert.False(tbBlockEdit.DrawDataConcatenate(path + "DDC.PMD", new[] { path + "missing.PMD" }));
            Assert.False(File.Exists(path + "DD1.PMD"));
            Assert.False(File.Exists(path + "DDC.PMD"));
        }
    }
}
