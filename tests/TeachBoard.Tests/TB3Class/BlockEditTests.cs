/*
 * Tests TB_BlockEdit's trimming, joining, replacing, inserting and combining of voice WAV and
 * drawing PMD files in a temp folder. The helpers write WAVs whose 16-bit samples hold their own
 * index and PMDs whose X is the slot number, so each cut position can be read back from the
 * output. The expected bytes are built from the inputs with LINQ and compared whole. Trim, replace
 * and insert take milliseconds, while the combine and wave insert tests set fixStartPoint in
 * seconds.
 */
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
        /// <summary>
        /// The folder is unique per test instance and ends with the separator because file names
        /// are appended directly.
        /// </summary>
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
            // For 8000 ms at 44100 Hz mono this is 352800 samples. The cast to short wraps every
            // 65536 samples, which still tells cut points apart within the short ranges used.
            int samples = format.SampleRate * milliseconds / 1000 * format.Channels;
            // Two bytes per sample, so this overload suits 16-bit formats only; the 24-bit test
            // writes its bytes through the other overload.
            byte[] data = new byte[samples * 2];
            for (int i = 0; i < samples; i++)
            {
                BitConverter.GetBytes((short)i).CopyTo(data, i * 2);
            }
            return WriteWav(fileName, data, format);
        }

        private byte[] WriteWav(string fileName, byte[] data, WaveFormat format)
        {
            using (WaveFileWriter writer = new WaveFileWriter(path + fileName, format))
            {
                writer.Write(data, 0, data.Length);
            }
            return data;
        }

        private static byte[] WavData(string fileName)
        {
            // reader.Length is the length of the data chunk only, so the header is excluded and
            // the bytes compare directly with the raw samples.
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
            // The header is the count of 4-byte values (slots * 3), then X = slot number, Y = 7
            // and command 1 for each slot.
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
            // The header must equal the number of 4-byte values after it; for 500 slots the file
            // is 6004 bytes and the count 1500.
            Assert.Equal((bytes.Length - 4) / 4, BitConverter.ToInt32(bytes, 0));
            return Enumerable.Range(0, (bytes.Length - 4) / 12).Select(i => BitConverter.ToInt32(bytes, 4 + i * 12)).ToArray();
        }

        [Fact]
        public void DeleteRangeCutsVoiceAndDrawingAtTheSameMillisecond()
        {
            // a block of 8 s; the range 2000..5000 ms is deleted
            byte[] voice = WriteWav("VD3.WAV", 8000, new WaveFormat(44100, 1));
            // 800 slots of 10 ms match the 8000 ms voice.
            WritePmd("DD3.PMD", 800);
            TB_BlockEdit tbBlockEdit = new TB_BlockEdit();
            tbBlockEdit.fixStartPoint = 2000;
            tbBlockEdit.fixEndPoint = 5000;

            // true keeps the part before 2000 ms, and the false call below keeps the part from
            // 5000 ms on.
            Assert.True(tbBlockEdit.DrawDataTrim(path + "DD3.PMD", path + "DD1.PMD", tbBlockEdit.fixStartPoint, true));
            Assert.True(tbBlockEdit.DrawDataTrim(path + "DD3.PMD", path + "DD2.PMD", tbBlockEdit.fixEndPoint, false));
            Assert.True(tbBlockEdit.DrawDataConcatenate(path + "DDC.PMD", new[] { path + "DD1.PMD", path + "DD2.PMD" }));
            Assert.True(tbBlockEdit.WavFileTrim(path + "VD3.WAV", path + "VD1.WAV", tbBlockEdit.fixStartPoint, true));
            Assert.True(tbBlockEdit.WavFileTrim(path + "VD3.WAV", path + "VD2.WAV", tbBlockEdit.fixEndPoint, false));
            Assert.True(tbBlockEdit.WaveFileConcatenate(path + "VDC.WAV", new[] { path + "VD1.WAV", path + "VD2.WAV" }));

            // 5 s of each remain, joined where the range was
            int[] x = PmdX(path + "DDC.PMD");
            // 200 slots before the cut plus 300 after it.
            Assert.Equal(500, x.Length);
            Assert.Equal(199, x[199]);
            // The slot right after 199 is slot 500, where 5000 ms begins.
            Assert.Equal(500, x[200]);

            byte[] joined = WavData(path + "VDC.WAV");
            // At 44100 Hz mono 16-bit one second is 88200 bytes, so 2000 ms is 176400 bytes.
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

            // The call runs on a task with a 20 s limit so that a hang fails the test instead of
            // blocking it. An end of 3000 ms lies past the 1000 ms of audio.
            Task<bool> trim = Task.Run(() => tbBlockEdit.WavFileTrim(path + "VD3.WAV", path + "VD1.WAV", 3000, true));
            Assert.True(await Task.WhenAny(trim, Task.Delay(20000)) == trim, "WavFileTrim did not return");
            Assert.True(await trim);
            // The whole voice is kept unchanged.
            Assert.Equal(voice, WavData(path + "VD1.WAV"));
        }

        [Fact]
        public void ConcatenatingDifferentFormatsFailsAndLeavesNoOutput()
        {
            // an imported stereo 48 kHz VD.WAV after a 44.1 kHz mono recording
            WriteWav("VD1.WAV", 500, new WaveFormat(44100, 1));
            WriteWav("VD.WAV", 500, new WaveFormat(48000, 2));
            TB_BlockEdit tbBlockEdit = new TB_BlockEdit();

            // 44.1 kHz mono followed by 48 kHz stereo cannot be joined, and no output file is
            // left.
            Assert.False(tbBlockEdit.WaveFileConcatenate(path + "VD2.WAV", new[] { path + "VD1.WAV", path + "VD.WAV" }));
            Assert.False(File.Exists(path + "VD2.WAV"));
        }

        // base DD3 of 8 s and an edit DD of 1 s; the base is cut at whole 10 ms slots
        [Theory]
        [InlineData(false, 2005, 5005)]
        [InlineData(true, 2005, 2005)]
        public void DrawDataReplaceAndInsertCutAtWholeSlots(bool insert, double start, double end)
        {
            WritePmd("DD3.PMD", 800);
            WritePmd("DD.PMD", 100);
            TB_BlockEdit tbBlockEdit = new TB_BlockEdit();
            // Both cases start at 2005 ms, which cuts the base at slot 200. Replace resumes at
            // slot (int)(5005 / 10) = 500, while insert (end = start) resumes at slot 200,
            // dropping nothing of the base.
            tbBlockEdit.fixStartPoint = start;
            tbBlockEdit.fixEndPoint = end;

            Assert.True(insert ? tbBlockEdit.DrawDataInsert(path + "DD3.PMD", path + "DD.PMD", path + "DDC.PMD")
                : tbBlockEdit.DrawDataReplace(path + "DD3.PMD", path + "DD.PMD", path + "DDC.PMD"));

            byte[] baseData = File.ReadAllBytes(path + "DD3.PMD").Skip(4).ToArray();
            // The result is the base up to the start slot, a 12-byte zero slot, the edit's slots,
            // another zero slot, then the base from the end slot; for replace that is 200 + 1 +
            // 100 + 1 + 300 = 602 slots.
            byte[] expected = baseData.Take(200 * 12).Concat(new byte[12])
                .Concat(File.ReadAllBytes(path + "DD.PMD").Skip(4)).Concat(new byte[12])
                .Concat(baseData.Skip((int)(end / 10) * 12)).ToArray();
            Assert.Equal(expected, File.ReadAllBytes(path + "DDC.PMD").Skip(4).ToArray());
        }

        // the input's slots before the start (2.57 s: 257 slots), then all of the combine file
        [Fact]
        public void DrawDataCombineCutsAtTheStartSecond()
        {
            WritePmd("DD3.PMD", 800);
            WritePmd("DD.PMD", 100);
            TB_BlockEdit tbBlockEdit = new TB_BlockEdit();
            tbBlockEdit.fixStartPoint = 2.57;

            Assert.True(tbBlockEdit.DrawDataCombine(path + "DD3.PMD", path + "DD.PMD", path + "DDC.PMD"));
            // Here the start is in seconds: 2.57 s is 257 slots of the input, followed by all 100
            // slots of the combine file.
            Assert.Equal(Enumerable.Range(0, 257).Concat(Enumerable.Range(0, 100)).ToArray(), PmdX(path + "DDC.PMD"));
        }

        [Fact]
        public void DrawDataCombineFailureKeepsTheCombineFile()
        {
            // a combine file too short to hold its count
            WritePmd("DD3.PMD", 800);
            // Two bytes cannot hold the 4-byte count.
            File.WriteAllBytes(path + "DD.PMD", new byte[2]);
            TB_BlockEdit tbBlockEdit = new TB_BlockEdit();
            tbBlockEdit.fixStartPoint = 2.0;

            Assert.False(tbBlockEdit.DrawDataCombine(path + "DD3.PMD", path + "DD.PMD", path + "DDC.PMD"));
            // The combine input survives the failure and no output is written.
            Assert.True(File.Exists(path + "DD.PMD"));
            Assert.False(File.Exists(path + "DDC.PMD"));
        }

        [Fact]
        public void WaveFileLoadAndSaveKeepAllSamplesOfWideFormats()
        {
            int bits = 24;
            byte[] voice = new byte[44100 * bits / 8];
            // The seed makes the random 24-bit samples repeatable, one second of mono at 3 bytes
            // each.
            new Random(bits).NextBytes(voice);
            WriteWav("VD.WAV", voice, new WaveFormat(44100, bits, 1));
            TB_BlockEdit tbBlockEdit = new TB_BlockEdit();

            Assert.True(tbBlockEdit.WaveFileLoad(path + "VD.WAV"));
            Assert.True(tbBlockEdit.WavFileSave(path + "VD1.WAV"));
            Assert.Equal(voice, WavData(path + "VD1.WAV"));
        }

        // start 2.005 s: 353682 bytes into 44.1 kHz stereo; the cut falls on the sample pair before
        [Fact]
        public void WaveDataCombineCutsAtAWholeSample()
        {
            int channels = 2;
            byte[] voice = WriteWav("VD3.WAV", 4000, new WaveFormat(44100, channels));
            // The combine voice is the first 176400 bytes of the base, one second of 16-bit
            // stereo, with each byte inverted so it differs from the base.
            byte[] combine = WriteWav("VD.WAV", voice.Take(88200 * channels).Select(b => (byte)~b).ToArray(), new WaveFormat(44100, channels));
            TB_BlockEdit tbBlockEdit = new TB_BlockEdit();
            tbBlockEdit.fixStartPoint = 2.005;

            Assert.True(tbBlockEdit.WaveDataCombine(path + "VD3.WAV", path + "VD.WAV", path + "VDC.WAV"));
            // 88420 whole frames of 2 bytes times 2 channels give 353680 bytes.
            int cut = 88420 * 2 * channels;
            // Combine keeps the base only up to the cut, then all of the combine voice; the rest
            // of the base is dropped.
            Assert.Equal(voice.Take(cut).Concat(combine).ToArray(), WavData(path + "VDC.WAV"));
        }

        [Fact]
        public void WaveDataInsertCutsAtAWholeSample()
        {
            int channels = 2;
            byte[] voice = WriteWav("VD3.WAV", 4000, new WaveFormat(44100, channels));
            byte[] insert = WriteWav("VD.WAV", voice.Take(88200 * channels).Select(b => (byte)~b).ToArray(), new WaveFormat(44100, channels));
            TB_BlockEdit tbBlockEdit = new TB_BlockEdit();
            tbBlockEdit.fixStartPoint = 2.005;

            Assert.True(tbBlockEdit.WaveDataInsert(path + "VD3.WAV", path + "VD.WAV", path + "VDC.WAV"));
            int cut = 88420 * 2 * channels;
            // Insert puts the new voice at the cut and keeps the rest of the base after it.
            Assert.Equal(voice.Take(cut).Concat(insert).Concat(voice.Skip(cut)).ToArray(), WavData(path + "VDC.WAV"));
        }

        [Fact]
        public void DrawDataErrorsReturnFalseAndRemoveTheOutput()
        {
            TB_BlockEdit tbBlockEdit = new TB_BlockEdit();
            // A missing input makes each call return false without leaving an output file.
            Assert.False(tbBlockEdit.DrawDataTrim(path + "missing.PMD", path + "DD1.PMD", 2000, true));
            Assert.False(tbBlockEdit.DrawDataConcatenate(path + "DDC.PMD", new[] { path + "missing.PMD" }));
            Assert.False(File.Exists(path + "DD1.PMD"));
            Assert.False(File.Exists(path + "DDC.PMD"));
        }
    }
}
