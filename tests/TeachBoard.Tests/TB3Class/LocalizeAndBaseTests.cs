/*
 * Checks two TB3_Class helpers against the files shipped beside the tests. LocalizeTests loads
 * sections of the language file through TB_Localize and looks entries up by type letter or
 * MessageTypes and number. They also check that missing entries, sections and cultures give empty
 * or default results instead of exceptions. BaseTests drives TB_Base's cleanup of the Temp and
 * System folders and its log, and a per-test Dispose removes what the tests made and puts back the
 * shipped icon.
 */
using System;
using System.IO;
using TB3_Class;
using Xunit;

namespace TeachBoard.Tests.TB3Class
{
    // TB_Localize reads <output>/Language/en-US.lng, shipped by TB3Class.csproj.
    public class LocalizeTests
    {
        [Fact]
        public void FindsTextsOfTheShippedLanguageFile()
        {
            // the main window's section, as MainWindow.DrawingTools.cs loads it
            TB_Localize main = new TB_Localize("1000");
            // Entry 0 of type C must exist with non-empty text; null goes to the optional third
            // parameter, which the T 47 call leaves out.
            Assert.NotEqual("", main.StatusAndControlMessageSearch("C", 0, null));
            Assert.NotEqual("", main.StatusAndControlMessageSearch("T", 47));
            // Font 0 of this section is 14 points; an unknown font index gets the 12.0 default in
            // the next test.
            Assert.Equal(14.0, main.FontSizeGet(0));

            // the editor's chapter dialog reads D0, D1, D2 until the first default result (Multilanguage.GetAllLangMessage)
            TB_Localize editor = new TB_Localize();
            Assert.True(editor.Load("5010", 1033));
            for (int i = 0; i < 3; i++)
            {
                MessageResult found = editor.MessageSearch(MessageTypes.Dialog, i, string.Empty);
                Assert.False(found.Equals(default(MessageResult)));
                Assert.False(string.IsNullOrEmpty(found.MessageBody));
            }
            // Index 3 is the first Dialog entry missing from section 5010, so the search gives
            // default(MessageResult), the value that ends the dialog's reading loop.
            Assert.True(editor.MessageSearch(MessageTypes.Dialog, 3, string.Empty).Equals(default(MessageResult)));
        }

        [Fact]
        public void MissingEntriesSectionsAndCulturesAreReportedNotThrown()
        {
            TB_Localize tbLocalize = new TB_Localize("1000");
            // Unknown numbers give an empty text, the Segoe UI font name and a 12-point size
            // rather than throwing.
            Assert.Equal("", tbLocalize.StatusAndControlMessageSearch("C", 999));
            Assert.Equal("Segoe UI", tbLocalize.FontNameGet(99));
            Assert.Equal(12.0, tbLocalize.FontSizeGet(99));

            // a section that does not exist
            Assert.False(tbLocalize.Load("9999", 1033));
            // After the failed Load, section 1000 is no longer searched: entry C 0, found before,
            // now gives an empty text.
            Assert.Equal("", tbLocalize.StatusAndControlMessageSearch("C", 0));

            // a culture without a file (ja-JP) falls back to en-US
            Assert.True(tbLocalize.Load("3003", 1041));
            // {0} takes the inserted file name (TB_Decode E4)
            Assert.Contains("lesson.TBO-L", tbLocalize.MessageSearch(MessageTypes.Error, 4, "lesson.TBO-L").MessageBody);
        }
    }

    // shares the System folder beside the tests with the pictures test: not run at the same time
    [Collection("System folder")]
    public class BaseTests : IDisposable
    {
        /// <summary>
        /// Fixed folders under the test output, the same ones TB_Base clears, so each test writes
        /// its input straight into them.
        /// </summary>
        private readonly string tempFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Temp");
        private readonly string systemFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "System");
        private readonly byte[] shippedIcon;    // TB3_System's own app.ico, copied beside the tests

        public BaseTests()
        {
            string icon = Path.Combine(systemFolder, "app.ico");
            // Kept in memory because the failed-start test overwrites app.ico and SystemDataDelete
            // removes it; null when no icon was shipped, and then Dispose writes none back.
            shippedIcon = File.Exists(icon) ? File.ReadAllBytes(icon) : null;
        }

        public void Dispose()
        {
            // Runs after every test: the whole Temp tree goes, but in System only the names these
            // tests create are deleted. Data and System are removed only when left empty, so other
            // shipped content survives.
            if (Directory.Exists(tempFolder)) Directory.Delete(tempFolder, true);
            foreach (string name in new[] { "ai", "app.ico", "TB3_System.log", Path.Combine("Data", "tb3class-test.TB3_IMG") })
            {
                File.Delete(Path.Combine(systemFolder, name));
            }
            foreach (string folder in new[] { Path.Combine(systemFolder, "Data"), systemFolder })
            {
                if (Directory.Exists(folder) && Directory.GetFileSystemEntries(folder).Length == 0) Directory.Delete(folder);
            }
            if (shippedIcon != null) File.WriteAllBytes(Path.Combine(systemFolder, "app.ico"), shippedIcon);
        }

        [Fact]
        public void TemporaryDataDeleteKeepsOnlyTheNamedFile()
        {
            Directory.CreateDirectory(Path.Combine(tempFolder, "sub"));
            File.WriteAllText(Path.Combine(tempFolder, "em.png"), "keep");
            File.WriteAllText(Path.Combine(tempFolder, "Init.CLD"), "x");
            File.WriteAllText(Path.Combine(tempFolder, "sub", "DD.PMD"), "x");

            TB_Base tbBase = new TB_Base();
            // as TB_Decode passes it after a failed extraction (BaseDirectory + @"Temp\em.png")
            Assert.True(tbBase.TemporaryDataDelete(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"Temp\em.png")));
            Assert.Equal(new[] { Path.Combine(tempFolder, "em.png") }, Directory.GetFileSystemEntries(tempFolder));

            // "" = all temporary data (content import)
            Assert.True(tbBase.TemporaryDataDelete(""));
            // Temp itself still exists afterwards but holds nothing.
            Assert.Empty(Directory.GetFileSystemEntries(tempFolder));
        }

        [Fact]
        public void FailedStartDeletesSystemStateAndLogs()
        {
            Directory.CreateDirectory(Path.Combine(systemFolder, "Data"));
            // Removing any old log first makes the line count below exactly the two lines this
            // test writes.
            File.Delete(Path.Combine(systemFolder, "TB3_System.log"));
            File.WriteAllText(Path.Combine(systemFolder, "ai"), "x");
            File.WriteAllText(Path.Combine(systemFolder, "app.ico"), "x");
            File.WriteAllText(Path.Combine(systemFolder, "Data", "tb3class-test.TB3_IMG"), "ui image");

            // MainWindow.DrawingTools.cs when TB3_System_Initialize fails
            TB_Base tbBase = new TB_Base();
            Assert.True(tbBase.SystemDataDelete(""));
            tbBase.LogFile("error.");
            tbBase.LogFile("second");

            Assert.False(File.Exists(Path.Combine(systemFolder, "ai")));
            Assert.False(File.Exists(Path.Combine(systemFolder, "app.ico")));
            // SystemDataDelete removes ai and app.ico from System but leaves the image file in the
            // Data folder.
            Assert.True(File.Exists(Path.Combine(systemFolder, "Data", "tb3class-test.TB3_IMG")));
            string[] log = File.ReadAllLines(Path.Combine(systemFolder, "TB3_System.log"));
            Assert.Equal(2, log.Length);
            // Each LogFile call appends one line, and the message follows some prefix and a single
            // space.
            Assert.EndsWith(" error.", log[0]);
        }
    }
}
