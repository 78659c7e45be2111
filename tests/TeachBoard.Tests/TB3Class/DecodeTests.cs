using System;
using System.IO;
using System.Text;
using TB3_Class;
using TeachBoard.Tests.Library;
using Xunit;

namespace TeachBoard.Tests.TB3Class
{
    public class DecodeTests
    {
        // Import as 008 does it (MainWindow.6.xaml.cs, first pass, flag 1): backgrounds and Init.CLD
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
    }
}
