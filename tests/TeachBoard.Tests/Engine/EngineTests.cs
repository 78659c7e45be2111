/*
 * Tests TB_BlockManage's file and setting jobs without running its constructor: Engine() builds a
 * bare instance whose store paths point into a temp folder and whose TB_Setting uses a registry
 * key unique to the test. WorkingBlock writes the working files SS.BMP, DD.PMD and VD.WAV that
 * BlockDataSave and BlockDataEvacuate read. The saved block is then checked through other
 * assemblies' block list and editor loaders, reached by reflection. Dispose removes the key and
 * the folder. Other tests cover TB_SoundPlay's stop handler, time formatting, and TB_Image
 * rotation and resizing.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using Microsoft.Win32;
using NAudio.Wave;
using TB3_Class;
using TB3_Image;
using Mp3FileReader = TeachBoard.Common.Sound.Mp3FileReader;
using Xunit;

namespace TeachBoard.Tests.Engine
{
    /// <summary>
    /// The recorder's engine (TB_BlockManage) on a block folder of its own. Its constructor takes the
    /// InkCanvas (WPF, absent under Mono), so the tests give it the parts the file and setting jobs
    /// use: the store paths, TB_Image and a TB_Setting on a test registry key (Mono keeps HKCU in
    /// files). The drawing, recording, playback and layer jobs need WPF or sound devices.
    /// </summary>
    public class EngineTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so each test gets its own folder from this
        /// Guid.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), "tbengine_" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// A unique key keeps settings saved by one test from being loaded by another; Dispose
        /// deletes Software\ plus this name.
        /// </summary>
        private readonly string key = "TeachBoardTest" + Guid.NewGuid().ToString("N");
        /// <summary>
        /// Ends with the separator because file names are appended directly, as in Blocks +
        /// "SS.BMP".
        /// </summary>
        private string Blocks => Path.Combine(dir, "Block") + Path.DirectorySeparatorChar;

        public EngineTests()
        {
            // Only the block folder is made here; the Contents folder is left for the engine, and
            // SavedSettingsLoadAgain expects it to exist after loading.
            Directory.CreateDirectory(Blocks);
        }

        public void Dispose()
        {
            // Each cleanup step swallows its own failure so that one cannot skip the other; the
            // key is absent when no test saved settings.
            try { Registry.CurrentUser.DeleteSubKeyTree("Software\\" + key); } catch (Exception) { }
            try { Directory.Delete(dir, true); } catch (IOException) { }
        }

        private TB_BlockManage Engine()
        {
            // GetUninitializedObject skips the constructor and all field initializers, so every
            // field a tested method reads must be set here; the rest stay null or zero.
            var engine = (TB_BlockManage)FormatterServices.GetUninitializedObject(typeof(TB_BlockManage));
            engine.blockDataStorePath = Blocks;
            engine.contentsDataStorePath = Path.Combine(dir, "Contents") + Path.DirectorySeparatorChar;
            engine.tbImage = new TB_Image();
            // tbSetting is private, so it is set by reflection.
            typeof(TB_BlockManage).GetField("tbSetting", BindingFlags.NonPublic | BindingFlags.Instance)
                .SetValue(engine, new TB_Setting(key));
            return engine;
        }

        // The working block as capture, Stop and the recorder leave it: SS.BMP, DD.PMD, VD.WAV.
        private void WorkingBlock(int records, int millis)
        {
            using (var bmp = new Bitmap(64, 48))
            {
                // The picture is blank white at 64x48; the save test checks that the JPG keeps
                // this size.
                using (var g = Graphics.FromImage(bmp)) g.Clear(Color.White);
                bmp.Save(Blocks + "SS.BMP", ImageFormat.Bmp);
            }
            File.WriteAllBytes(Blocks + "DD.PMD", Pmd(records));
            // The tone is 440 Hz at amplitude 0.3. The sample count is 44100 * millis / 1000, so
            // 500 ms gives 22050 samples.
            using (var writer = new WaveFileWriter(Blocks + "VD.WAV", new WaveFormat(44100, 1)))
            {
                for (int i = 0; i < 44100 * millis / 1000; i++)
                    writer.WriteSample((float)(0.3 * Math.Sin(2 * Math.PI * 440 * i / 44100)));
            }
        }

        /// <summary>
        /// Layout: an int count of 4-byte values (records * 3), then X = 10 + i, Y = 20 + i and a
        /// command per record. For 5 records the count is 15, records / 2 is 2, so records 0 and 1
        /// carry 5 and the rest 0, giving 64 bytes.
        /// </summary>
        private static byte[] Pmd(int records)
        {
            var ms = new MemoryStream();
            var w = new BinaryWriter(ms);
            w.Write(records * 3);
            for (int i = 0; i < records; i++) { w.Write(10 + i); w.Write(20 + i); w.Write(i < records / 2 ? 5 : 0); }
            return ms.ToArray();
        }

        /// <summary>
        /// GetType(type, true) throws when the type is missing, and the method is looked up among
        /// public and non-public statics.
        /// </summary>
        private static object CallStatic(string assembly, string type, string method, params object[] args)
        {
            return Assembly.Load(assembly).GetType(type, true)
                .GetMethod(method, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, args);
        }

        private static object Member(object item, string name)
        {
            return item.GetType().GetProperty(name).GetValue(item);
        }

        [Fact]
        public void SavedBlockIsFoundByTheBlockListAndTheEditor()
        {
            WorkingBlock(50, 500);
            // With no name given, the first free number is used, which here is 0001.
            Assert.True(Engine().BlockDataSave(false));

            // The recorder's block list (BlocksWindow) pairs .JPG, .PMD and .MP3 of one name.
            var blocks = ((IEnumerable)CallStatic("TB3_System", "TB3_System.LORSARIX.TBSysManager", "GetBlockList", Blocks)).Cast<object>().ToList();
            Assert.Equal(new[] { "0001" }, blocks.Select(b => (string)Member(b, "BlockName")));

            // The editor wants exactly three files of the name: an image, a sound and a drawing.
            object item = CallStatic("TeachBoardEditor", "TeachBoardEditor.Model.FileManager", "GetBlockContent", Blocks, "0001");
            Assert.Equal(".jpg", Member(item, "ImageType"));
            Assert.Equal(".mp3", Member(item, "SoundType"));
            Assert.Equal(".pmd", Member(item, "DrawType"));

            // The drawing is copied byte for byte from DD.PMD.
            Assert.Equal(File.ReadAllBytes(Blocks + "DD.PMD"), File.ReadAllBytes(Blocks + "0001.PMD"));
            byte[] mp3 = File.ReadAllBytes(Blocks + "0001.MP3");
            // The 500 ms recording must come out as an MP3 of 450 to 600 ms.
            Assert.InRange(Mp3FileReader.GetMp3DurationTime(mp3, mp3.Length), 450, 600);
            using (var image = Image.FromFile(Blocks + "0001.JPG"))
            {
                // The saved image is JPEG even though the working screen is a BMP.
                Assert.Equal(ImageFormat.Jpeg.Guid, image.RawFormat.Guid);
                Assert.Equal(new Size(64, 48), image.Size);
            }
        }

        [Fact]
        public void BlockNamesFollowTheNumberTheNameOrTheContent()
        {
            WorkingBlock(5, 100);
            var engine = Engine();
            // One file of the name, even a fake one, makes the number taken, so the next two saves
            // get 0002 and 0003.
            File.WriteAllText(Blocks + "0001.JPG", "taken");
            Assert.True(engine.BlockDataSave(false));
            Assert.True(engine.BlockDataSave(false));
            Assert.True(File.Exists(Blocks + "0002.MP3") && File.Exists(Blocks + "0003.MP3"));

            // A given name becomes the file stem.
            Assert.True(engine.BlockDataSave(false, "Lesson"));
            Assert.True(File.Exists(Blocks + "Lesson.JPG"));

            engine.importContentsDataName = Path.Combine(dir, "Course.TBO-LN");
            engine.blockDataIndex = 3;
            // With true, the name is the import file's name without extension plus a two-digit
            // index: Course.TBO-LN and index 3 give Course_03.
            Assert.True(engine.BlockDataSave(true));
            Assert.True(File.Exists(Blocks + "Course_03.PMD"));

            // Without a recorded voice there is no block to save.
            File.Delete(Blocks + "VD.WAV");
            // The failed save leaves no file of that name behind.
            Assert.False(engine.BlockDataSave(false, "NoVoice"));
            Assert.Empty(Directory.GetFiles(Blocks, "NoVoice.*"));
        }

        [Fact]
        public void EvacuatedBlockIsRestored()
        {
            WorkingBlock(5, 100);
            byte[] draw = File.ReadAllBytes(Blocks + "DD.PMD");
            byte[] voice = File.ReadAllBytes(Blocks + "VD.WAV");
            var engine = Engine();

            Assert.True(engine.BlockDataEvacuate("3"));
            // The working files are overwritten with other content so that the restore can be
            // seen.
            File.WriteAllBytes(Blocks + "DD.PMD", Pmd(1));
            File.WriteAllBytes(Blocks + "VD.WAV", new byte[] { 1, 2, 3 });
            Assert.True(engine.BlockDataReverted("3"));

            Assert.Equal(draw, File.ReadAllBytes(Blocks + "DD.PMD"));
            Assert.Equal(voice, File.ReadAllBytes(Blocks + "VD.WAV"));
            // The evacuated copies are gone after reverting, so a second revert of the same number
            // returns false.
            Assert.False(File.Exists(Blocks + "DD3.PMD") || File.Exists(Blocks + "VD3.WAV"));
            Assert.False(engine.BlockDataReverted("3"));
        }

        [Fact]
        public void TemporaryDataGoesAndSavedBlocksStay()
        {
            WorkingBlock(5, 100);
            var engine = Engine();
            // workDataStorePath is null on the bare engine and must be set before
            // TemporaryDataDelete.
            engine.workDataStorePath = Path.Combine(dir, "Temp") + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(engine.workDataStorePath + "sub");
            // A file in a subfolder checks that the work folder is emptied at every depth.
            File.WriteAllText(engine.workDataStorePath + "sub" + Path.DirectorySeparatorChar + "tmp.PMD", "");
            Assert.True(engine.BlockDataEvacuate("3"));
            Assert.True(engine.BlockDataSave(false, "DDay"));

            Assert.True(engine.TemporaryDataDelete(false));
            // Only the saved block's three files remain; the working and evacuated files are gone.
            // The names are sorted because GetFiles gives no fixed order.
            Assert.Equal(new[] { "DDay.JPG", "DDay.MP3", "DDay.PMD" }, Directory.GetFiles(Blocks).Select(Path.GetFileName).OrderBy(n => n));
            // Only files are counted, so empty folders left in Temp still pass.
            Assert.Empty(Directory.GetFiles(engine.workDataStorePath, "*", SearchOption.AllDirectories));
        }

        [Fact]
        public void SavedSettingsLoadAgain()
        {
            var engine = Engine();
            // The struct is later compared with Assert.Equal, field by field.
            engine.productionBarViewLayout = new TB_BlockManage.productionBarViewLayoutStruct { horizontalViewLayout = true, columnViewLayout = false };
            engine.productionBarCursorViewVisibleStatus = false;
            // The settings dialog gives folders without the closing separator.
            engine.blockDataStorePath = Path.Combine(dir, "Other");
            Assert.True(engine.SettingDataSave());

            var loaded = Engine();
            Assert.True(loaded.SettingDataLoad());
            // The loaded path gets the closing separator appended.
            Assert.Equal(Path.Combine(dir, "Other") + Path.DirectorySeparatorChar, loaded.blockDataStorePath);
            Assert.Equal(engine.contentsDataStorePath, loaded.contentsDataStorePath);
            Assert.True(Directory.Exists(loaded.contentsDataStorePath));
            Assert.Equal(engine.productionBarViewLayout, loaded.productionBarViewLayout);
            Assert.False(loaded.productionBarCursorViewVisibleStatus);
        }

        [Fact]
        public void LateStopEventOfAReplacedPlayerIsIgnored()
        {
            // NAudio posts PlaybackStopped to the UI thread with the handler taken before Stop or
            // a new Play unhooked it, so it can arrive when the player is gone or replaced.
            var play = new TB_SoundPlay();
            bool ended = false;
            play.PlaybackEnded += (sender, e) => ended = true;
            typeof(TB_SoundPlay).GetMethod("wavePlayer_PlaybackStopped", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(play, new object[] { new object(), new StoppedEventArgs() });
            // The handler is called with a sender that is not the player, so PlaybackEnded must
            // not fire and wavePlayer stays null.
            Assert.False(ended);
            Assert.Null(play.wavePlayer);
        }

        [Fact]
        public void TimeIsShownAsHoursMinutesSeconds()
        {
            // 3723999 ms is 3723 s once the 999 ms are dropped, which is 1 h 2 min 3 s.
            Assert.Equal("01:02:03", Engine().GetTimetoSting(3723999));
        }

        [Fact]
        public void ImageIsRotatedAndResizedFromTheOriginal()
        {
            string source = Path.Combine(dir, "photo.png");
            string screen = Blocks + "SS.BMP";
            using (var bmp = new Bitmap(40, 20))
            {
                // The red corner pixel shows where the rotation moves the image.
                bmp.SetPixel(0, 0, Color.Red);
                bmp.Save(source, ImageFormat.Png);
            }
            var image = new TB_Image();
            // TB_Image.Save keeps the source path as the original that the later rotation, resize
            // and reset start from.
            Assert.True(image.Save(source, Blocks + "SS", ImageSaveFormat.BMP));

            // The angle is absolute: two turns of 90 from the original stay one turn.
            Assert.True(image.ImageRotation(RotateFlipType.Rotate90FlipNone, screen));
            Assert.True(image.ImageRotation(RotateFlipType.Rotate90FlipNone, screen));
            using (var rotated = new Bitmap(screen))
            {
                Assert.Equal(new Size(20, 40), rotated.Size);
                // Rotate90FlipNone turns clockwise, so (x, y) goes to (height - 1 - y, x) and (0,
                // 0) lands at (19, 0).
                Assert.Equal(Color.Red.ToArgb(), rotated.GetPixel(19, 0).ToArgb());
            }

            // Fit into 100x100 keeps the proportions of the turned image.
            Assert.True(image.ImageResize(screen, 100, 100, RotateFlipType.Rotate90FlipNone));
            using (var resized = new Bitmap(screen)) Assert.Equal(new Size(50, 100), resized.Size);

            // Reset restores the original's unturned 40x20 size.
            Assert.True(image.ImageReset(screen));
            using (var reset = new Bitmap(screen)) Assert.Equal(new Size(40, 20), reset.Size);

            // A TB_Image that has saved nothing has no original to rotate from.
            Assert.False(new TB_Image().ImageRotation(RotateFlipType.Rotate90FlipNone, screen));
            // A missing source makes Save return false.
            Assert.False(image.Save(Path.Combine(dir, "missing.png"), Blocks + "SS", ImageSaveFormat.BMP));
        }
    }
}
