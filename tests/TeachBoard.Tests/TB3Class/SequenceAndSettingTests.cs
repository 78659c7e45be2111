/*
 * Round-trips TB_Sequence block lists through sequence files and TB_Setting values through the
 * current user's registry. SequenceTests write and read a temporary .CLD file, one of them laid
 * out as TB_Decode writes it, and check that loading and finalizing change a caller's list only by
 * filling it. SettingTests save under a fresh key and read back with a second TB_Setting, so
 * values must come from the registry. They then check the fallbacks once TbRegistryAllDelete has
 * removed the key.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using Microsoft.Win32;
using TB3_Class;
using Xunit;

namespace TeachBoard.Tests.TB3Class
{
    public class SequenceTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets its own file name and
        /// Dispose removes only that file.
        /// </summary>
        private readonly string fileName = Path.Combine(Path.GetTempPath(), "tb3class-seq-" + Guid.NewGuid().ToString("N") + ".CLD");
        /// <summary>
        /// One block is four lines: the block number, then the image, drawing and sound file names;
        /// the Japanese names check that the text encoding survives a save and a load.
        /// </summary>
        private static readonly string[] Block = { "B001", "画像01.jpg", "画像01.PMD", "画像01.mp3" };

        public void Dispose()
        {
            File.Delete(fileName);
        }

        [Fact]
        public void SaveThenLoadKeepsJapaneseNames()
        {
            List<string> saved = new List<string>(Block);
            saved.AddRange(new[] { "B002", "板書.jpg", "板書.PMD", "板書.mp3" });
            Assert.True(new TB_Sequence(saved).SequenceDataCreate(fileName));

            List<string> loaded = new List<string>();
            Assert.True(new TB_Sequence(loaded).SequenceFileLoad(fileName));
            Assert.Equal(saved, loaded);
        }

        [Fact]
        public void LoadsInitCldAsTbDecodeWritesIt()
        {
            // TB_Decode writes Init.CLD in Shift-JIS, then one 0 byte
            byte[] text = Encoding.GetEncoding("shift_jis").GetBytes(string.Join("\r\n", Block) + "\r\n");
            File.WriteAllBytes(fileName, text);
            // The trailing 0 byte must not become an extra entry: the load gives exactly the four
            // lines of Block.
            using (FileStream stream = new FileStream(fileName, FileMode.Append)) { stream.WriteByte(0); }

            List<string> loaded = new List<string>();
            Assert.True(new TB_Sequence(loaded).SequenceFileLoad(fileName));
            Assert.Equal(Block, loaded);
        }

        // The list is the caller's; the finalizer, run here directly, leaves it as it is
        [Fact]
        public void FinalizerLeavesTheCallersList()
        {
            List<string> list = new List<string>(Block);
            TB_Sequence tbSequence = new TB_Sequence(list);
            // DeclaredOnly picks TB_Sequence's own Finalize; SuppressFinalize then keeps the
            // garbage collector from running it a second time.
            typeof(TB_Sequence).GetMethod("Finalize", BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly).Invoke(tbSequence, null);
            GC.SuppressFinalize(tbSequence);
            Assert.Equal(Block, list);
        }

        [Fact]
        public void MissingFileFailsAndLeavesTheListAsItWas()
        {
            List<string> list = new List<string> { "kept" };
            // This instance never writes its file, so the load fails before it touches the list.
            Assert.False(new TB_Sequence(list).SequenceFileLoad(fileName));
            Assert.Equal(new[] { "kept" }, list);
        }
    }

    // Mono keeps HKCU in files (~/.mono/registry); the programs use the key "TeachBoard", the
    // tests a key of their own.
    public class SettingTests : IDisposable
    {
        /// <summary>
        /// A fresh key per test keeps tests apart from each other and from the programs' own
        /// settings.
        /// </summary>
        private readonly string key = "TeachBoardTest" + Guid.NewGuid().ToString("N");

        public void Dispose()
        {
            // The exception is swallowed because a test may already have removed the key with
            // TbRegistryAllDelete.
            try { Registry.CurrentUser.DeleteSubKeyTree("Software\\" + key); } catch (Exception) { }
        }

        [Fact]
        public void WritesSettingsAndReadsThemBack()
        {
            TB_Setting tbSetting = new TB_Setting(key);
            Assert.True(tbSetting.PenSettingSave(true, 3, 1, 6));
            Assert.True(tbSetting.BlockSequentialNumberSave(true, 42));
            Assert.True(tbSetting.StorePathNameSave(true, @"C:\Blocks\", @"C:\Contents\"));
            Assert.True(tbSetting.ProductionBarViewLayoutSave(true, false, true));
            Assert.True(tbSetting.ProductionBarCursorVisibleStatusSave(true, false));

            // A second instance reads the values back, so they cannot come from anything held in
            // the first.
            TB_Setting reread = new TB_Setting(key);
            // Each variable starts at a value different from the saved one, so a load that did not
            // write it fails the asserts below.
            int shape = -1, size = -1, color = -1, number = -1;
            string blocks = null, contents = null;
            bool horizontal = true, column = false, cursor = true;
            Assert.True(reread.PenSettingLoad(true, ref shape, ref size, ref color));
            Assert.True(reread.BlockDataSequentialNumberLoad(true, ref number));
            Assert.True(reread.StorePathNameLoad(true, ref blocks, ref contents));
            Assert.True(reread.ProductionBarViewLayoutLoad(true, ref horizontal, ref column));
            Assert.True(reread.ProductionBarCursorVisibleStatusLoad(true, ref cursor));
            Assert.Equal(new[] { 3, 1, 6, 42 }, new[] { shape, size, color, number });
            Assert.Equal(@"C:\Blocks\", blocks);
            Assert.Equal(@"C:\Contents\", contents);
            Assert.False(horizontal);
            Assert.True(column);
            Assert.False(cursor);
        }

        [Fact]
        public void AfterAllDeleteLoadsFailAndTheCursorShows()
        {
            TB_Setting tbSetting = new TB_Setting(key);
            Assert.True(tbSetting.ProductionBarCursorVisibleStatusSave(false, false));
            Assert.True(tbSetting.TbRegistryAllDelete());
            Assert.Null(Registry.CurrentUser.OpenSubKey("Software\\" + key));

            int shape = 5;
            bool cursor = false;
            // One variable is passed for all three outputs; the failed load leaves it at 5.
            Assert.False(tbSetting.PenSettingLoad(true, ref shape, ref shape, ref shape));
            Assert.Equal(5, shape);
            Assert.False(tbSetting.ProductionBarCursorVisibleStatusLoad(true, ref cursor));
            // Unlike the pen values, the cursor flag is set to true when its load fails, so the
            // cursor shows by default.
            Assert.True(cursor);
            // With the key already gone, a second delete reports false.
            Assert.False(tbSetting.TbRegistryAllDelete());
        }
    }
}
