using System;
using System.IO;
using System.Text;
using TB3_Class;
using TeachBoard.Data;
using TeachBoard.Encode;
using TeachBoard.Tests.Library;
using Xunit;

namespace TeachBoard.Tests.TB3Class
{
    public class DecodeTests
    {
        // Import as 008 does it (MainWindow.Recording.cs, first pass, flag 1): backgrounds and Init.CLD
        // into the work folder; drawings and voices are skipped (voice needs Windows' ACM codec).
        [Fact]
        public void ExpandWritesBackgroundsAndInitCldOfAnEncodedFile()
        {
            using (var d = new TeachBoardTestData())
            {
                string file = d.Encode(password: "").OutcomePath;
                string work = Directory.CreateDirectory(Path.Combine(d.Dir, "work")).FullName + Path.DirectorySeparatorChar;
                string store = Directory.CreateDirectory(Path.Combine(d.Dir, "store")).FullName + Path.DirectorySeparatorChar;

                Assert.True(new TB_Decode().TbContentsDataExpand(1, false, 2, file, null, work, store));

                Assert.Equal(d.JpegA, File.ReadAllBytes(work + "a.jpg"));
                Assert.Equal(d.JpegB, File.ReadAllBytes(work + "b.jpg"));
                // The encoder's sequence text, then the 0 byte TB_Decode appends
                string nl = Environment.NewLine;
                Assert.Equal(Encoding.ASCII.GetBytes("100" + nl + "a.jpg" + nl + "a.pmd" + nl + "a.mp3" + nl +
                    "301" + nl + "b.jpg" + nl + "b.pmd" + nl + "b.mp3" + nl + "\0"), File.ReadAllBytes(work + "Init.CLD"));
            }
        }

        // The Init section's size counts Shift-JIS bytes, so double-byte names are read up to the
        // section's end and no further.
        [Fact]
        public void ExpandWritesInitCldOfJapaneseNamesByteForByte()
        {
            using (var d = new TeachBoardTestData())
            {
                string jpg = d.Write("板書.jpg", d.JpegA), pmd = d.Write("板書.pmd", d.PmdA), mp3 = d.Write("板書.mp3", d.Mp3B);
                string file = TeachBoardTestData.WithUiContext(pump =>
                {
                    using (var conv = new TeachBoardFileConverter(Path.Combine(d.Dir, "lesson"), ConvertType.TBOLN, ""))
                    {
                        conv.AddResource(jpg, pmd, mp3);
                        EncodeCompletionEventArgs done = null;
                        conv.EncodeCompletion += (s, e) => done = e;
                        conv.Convert();
                        pump.RunUntil(() => done != null);
                        return done.OutcomePath;
                    }
                });
                string work = Directory.CreateDirectory(Path.Combine(d.Dir, "work")).FullName + Path.DirectorySeparatorChar;
                string store = Directory.CreateDirectory(Path.Combine(d.Dir, "store")).FullName + Path.DirectorySeparatorChar;

                Assert.True(new TB_Decode().TbContentsDataExpand(1, false, 2, file, null, work, store));

                Assert.Equal(d.JpegA, File.ReadAllBytes(work + "板書.jpg"));
                string nl = Environment.NewLine;
                Assert.Equal(Encoding.GetEncoding("shift_jis").GetBytes("100" + nl + "板書.jpg" + nl + "板書.pmd" + nl + "板書.mp3" + nl + "\0"),
                    File.ReadAllBytes(work + "Init.CLD"));
            }
        }

        // A full extraction (flag 0, extract) that stopped midway left Init.CLD in the store folder;
        // the next one copies over it and goes on to the blocks.
        [Fact]
        public void FullExtractionCopiesOverAnInitCldLeftInTheStore()
        {
            using (var d = new TeachBoardTestData())
            {
                string file = d.Encode(password: "").OutcomePath;
                string work = Directory.CreateDirectory(Path.Combine(d.Dir, "work")).FullName + Path.DirectorySeparatorChar;
                string store = Directory.CreateDirectory(Path.Combine(d.Dir, "store")).FullName + Path.DirectorySeparatorChar;
                File.WriteAllText(store + "Init.CLD", "100");

                // The result is not checked: the voices need Windows' ACM codec.
                new TB_Decode().TbContentsDataExpand(0, true, 2, file, null, work, store);

                Assert.Equal(d.JpegA, File.ReadAllBytes(store + "a.jpg"));
            }
        }
    }
}
