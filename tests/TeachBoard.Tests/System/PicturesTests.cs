using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace TeachBoard.Tests.TB3System
{
    // TB3_System loads its top-menu and production-bar pictures from System\Data beside the exe
    // (TopMenuWindowInitialize, ProductionBarUILoading) and its icon from System\app.ico. Every
    // name the code loads must ship (copied beside the exe, and so beside the tests) as an image
    // that an ordinary image reader opens.
    [Collection("System folder")]
    public class PicturesTests
    {
        [Fact]
        public void EveryPictureTheProgramLoadsShipsBesideTheExe()
        {
            // (the test host under Mono gives the base directory without its closing separator)
            string root = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/', '\\') + Path.DirectorySeparatorChar;
            string source = root;
            while (!Directory.Exists(Path.Combine(source, "TB3_System")))
            {
                source = Path.GetDirectoryName(source.TrimEnd(Path.DirectorySeparatorChar));
            }
            string[] names = Directory.GetFiles(Path.Combine(source, "TB3_System"), "MainWindow*.cs")
                .SelectMany(file => Regex.Matches(File.ReadAllText(file), @"System\\+Data\\+(\d{3}_\d{4})\.TB3_IMG").Cast<Match>())
                .Select(match => match.Groups[1].Value)
                .Distinct()
                .ToArray();
            Assert.Equal(93, names.Length);

            foreach (string name in names)
            {
                // the same relative path the program builds, read as a stream like TB_Image.Load2
                using (FileStream stream = File.OpenRead(root + "System\\Data\\" + name + ".TB3_IMG"))
                using (System.Drawing.Image image = System.Drawing.Image.FromStream(stream))
                {
                    Assert.True(image.Width > 0 && image.Height > 0, name);
                }
            }
            using (FileStream stream = File.OpenRead(root + "System\\app.ico"))
            using (System.Drawing.Icon icon = new System.Drawing.Icon(stream))
            {
                Assert.Equal(32, icon.Width);
            }
        }
    }
}
