using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text;
using System.Threading;
using TeachBoard.Common.Sound;
using TeachBoard.Data;
using TeachBoard.Encode;
using Xunit;

// The test classes run one at a time: libgdiplus and the LAME library are native code that two
// tests must not drive at once, and the environment and temp folders are shared by the process.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TeachBoard.Tests.Library
{
    /// <summary>Test data made in code (WAV, JPEG, .pmd, content files) and a temp folder.</summary>
    internal sealed class TeachBoardTestData : IDisposable
    {
        public string Dir { get; } = Path.Combine(Path.GetTempPath(), "tbtest_" + Guid.NewGuid().ToString("N"));

        public TeachBoardTestData() { Directory.CreateDirectory(Dir); }

        public void Dispose() { try { Directory.Delete(Dir, true); } catch (IOException) { } }

        public string Write(string name, byte[] data)
        {
            var path = Path.Combine(Dir, name);
            File.WriteAllBytes(path, data);
            return path;
        }

        /// <summary>16-bit PCM sine tone.</summary>
        public static byte[] Wav(int millis, int channels, int rate = 44100)
        {
            int frames = rate * millis / 1000;
            var ms = new MemoryStream();
            var w = new BinaryWriter(ms);
            w.Write(Encoding.ASCII.GetBytes("RIFF")); w.Write(36 + frames * channels * 2);
            w.Write(Encoding.ASCII.GetBytes("WAVEfmt ")); w.Write(16); w.Write((short)1); w.Write((short)channels);
            w.Write(rate); w.Write(rate * channels * 2); w.Write((short)(channels * 2)); w.Write((short)16);
            w.Write(Encoding.ASCII.GetBytes("data")); w.Write(frames * channels * 2);
            for (int i = 0; i < frames; i++)
                for (int c = 0; c < channels; c++)
                    w.Write((short)(8000 * Math.Sin(2 * Math.PI * 440 * i / rate)));
            return ms.ToArray();
        }

        public static byte[] Jpeg(Color color)
        {
            using (var bmp = new Bitmap(32, 24))
            using (var g = Graphics.FromImage(bmp))
            using (var ms = new MemoryStream())
            {
                g.Clear(color);
                bmp.Save(ms, ImageFormat.Jpeg);
                return ms.ToArray();
            }
        }

        /// <summary>TB3 .pmd: Int32 3*N, then N records of X, Y, Command.</summary>
        public static byte[] Pmd(params int[][] records)
        {
            var ms = new MemoryStream();
            var w = new BinaryWriter(ms);
            w.Write(records.Length * 3);
            foreach (var r in records) { w.Write(r[0]); w.Write(r[1]); w.Write(r[2]); }
            return ms.ToArray();
        }

        public byte[] JpegA = Jpeg(Color.Red), JpegB = Jpeg(Color.Blue);
        public byte[] PmdA = Pmd(new[] { 10, 10, 9 }, new[] { 20, 20, 9 }), PmdB = Pmd(new[] { 5, 6, 0 });
        public byte[] WavA = Wav(1000, 1);
        public byte[] Mp3B = FormatConverter.WavetoMp3(Wav(500, 1), 64);

        /// <summary>
        /// Encodes block 100 (jpg + pmd + wav, chapter "Intro") and pause block 301 (jpg + pmd +
        /// mp3) with password "abc" (or the one given), as the editor does, and returns the completion.
        /// </summary>
        public EncodeCompletionEventArgs Encode(List<EncodeState> states = null, bool missingSound = false, string password = "abc")
        {
            string a = Write("a.jpg", JpegA), ap = Write("a.pmd", PmdA), aw = Write("a.wav", WavA);
            string b = Write("b.jpg", JpegB), bp = Write("b.pmd", PmdB), bm = Write("b.mp3", Mp3B);
            if (missingSound) File.Delete(aw);

            return WithUiContext(pump =>
            {
                using (var conv = new TeachBoardFileConverter(Path.Combine(Dir, "lesson"), ConvertType.TBOLN, password))
                {
                    conv.AddResource(a, ap, aw, "Intro");
                    conv.AddResource(b, bp, bm, "", true);
                    EncodeCompletionEventArgs done = null;
                    conv.EncodeElapsed += (s, e) => states?.Add(e.State);
                    conv.EncodeCompletion += (s, e) => done = e;
                    conv.Convert();
                    pump.RunUntil(() => done != null);
                    return done;
                }
            });
        }

        /// <summary>Runs body with a SynchronizationContext that the body pumps, as a UI thread would.</summary>
        public static T WithUiContext<T>(Func<PumpContext, T> body)
        {
            var old = SynchronizationContext.Current;
            var pump = new PumpContext();
            SynchronizationContext.SetSynchronizationContext(pump);
            try { return body(pump); }
            finally { SynchronizationContext.SetSynchronizationContext(old); }
        }

        internal sealed class PumpContext : SynchronizationContext
        {
            private readonly BlockingCollection<Tuple<SendOrPostCallback, object>> queue = new BlockingCollection<Tuple<SendOrPostCallback, object>>();

            public override void Post(SendOrPostCallback d, object state) => queue.Add(Tuple.Create(d, state));

            public void RunUntil(Func<bool> done)
            {
                var limit = DateTime.UtcNow.AddSeconds(60);
                while (!done())
                {
                    if (DateTime.UtcNow > limit) throw new TimeoutException("no completion event");
                    if (queue.TryTake(out var work, 100)) work.Item1(work.Item2);
                }
            }
        }
    }
}
