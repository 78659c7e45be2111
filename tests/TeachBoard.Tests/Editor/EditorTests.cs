using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using TB3_Class;
using TeachBoardEditor.Model;
using Xunit;

namespace TeachBoard.Tests.Editor
{
    // The editor's parts that touch no WPF type: the block folder's files, its watcher and the texts.
    // FileManager and BlockListWatcher are internal. The editor's assembly attributes include a WPF
    // one (ThemeInfo), and Mono aborts while reading them for InternalsVisibleTo, so they are
    // reached through reflection.
    public class EditorTests : IDisposable
    {
        private static readonly Assembly Editor = typeof(ItemFactor).Assembly;
        private readonly string dir;

        private static object Call(string type, string method, params object[] args)
        {
            return Editor.GetType("TeachBoardEditor." + type).GetMethod(method).Invoke(null, args);
        }

        private static void Subscribe(object target, string name, EventHandler handler)
        {
            var ev = target.GetType().GetEvent(name);
            ev.AddEventHandler(target, Delegate.CreateDelegate(ev.EventHandlerType, handler.Target, handler.Method));
        }

        public EditorTests()
        {
            dir = Path.Combine(Path.GetTempPath(), "tbeditor_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

        private void Touch(params string[] names)
        {
            foreach (var name in names)
            {
                File.WriteAllBytes(Path.Combine(dir, name), new byte[] { 1, 2, 3 });
            }
        }

        private static bool WaitFor(Func<bool> condition)
        {
            for (int i = 0; i < 200 && !condition(); i++)
            {
                Thread.Sleep(50);
            }
            return condition();
        }

        [Fact]
        public void ListsTheBlocksOfTheFolderAndSkipsIncompleteOnes()
        {
            Touch("0001.jpg", "0001.mp3", "0001.pmd",
                  "0002.png", "0002.wav", "0002.pmd",
                  "0003.jpg", "0003.pmd",                 // no sound
                  "0004.mp3", "0004.wav", "0004.pmd",     // no image
                  "notes.txt");

            var blocks = ((List<ItemFactor>)Call("Model.FileManager", "GetBlockContents", dir)).OrderBy(f => f.Name).ToList();

            Assert.Equal(new[] { "0001", "0002" }, blocks.Select(f => f.Name));
            Assert.Equal(new[] { ".jpg", ".mp3", ".pmd" }, new[] { blocks[0].ImageType, blocks[0].SoundType, blocks[0].DrawType });
            Assert.Equal(new[] { ".png", ".wav", ".pmd" }, new[] { blocks[1].ImageType, blocks[1].SoundType, blocks[1].DrawType });
        }

        [Fact]
        public void ImportFindsOneBlockByNameAndNumbersTheCopyWithTheLowestFreeNumber()
        {
            Touch("lesson.jpeg", "lesson.wav", "lesson.pmd", "part.jpg", "part.pmd", "0001.jpg", "0003.jpg");

            var block = (ItemFactor)Call("Model.FileManager", "GetBlockContent", dir, "lesson");
            Assert.True(block.IsGathered());
            Assert.Equal(new[] { ".jpeg", ".wav", ".pmd" }, new[] { block.ImageType, block.SoundType, block.DrawType });
            Assert.False(((ItemFactor)Call("Model.FileManager", "GetBlockContent", dir, "part")).IsGathered());

            Assert.Equal(2, Call("Model.FileManager", "GetNewBlockNumber", dir));
        }

        [Fact]
        public void WatcherReportsABlockOnceAllItsFilesExistAndForgetsItWhenTheyAreDeleted()
        {
            // The watcher hands its events to the thread that made it; a plain context runs them on the pool.
            var previous = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(new SynchronizationContext());
            try
            {
                var created = new ConcurrentQueue<ItemFactor>();
                int deleted = 0;
                var type = Editor.GetType("TeachBoardEditor.ViewModel.BlockListWatcher");
                using (var watcher = (FileSystemWatcher)Activator.CreateInstance(type, dir))
                {
                    Subscribe(watcher, "CreateCompleted", (s, e) => created.Enqueue((ItemFactor)e.GetType().GetProperty("CreatedFactor").GetValue(e)));
                    // as MainViewModel does for a listed block: the watcher then follows its other files
                    Subscribe(watcher, "DeletedItem", (s, e) =>
                    {
                        Interlocked.Increment(ref deleted);
                        var factor = e.GetType().GetProperty("DeleteFactor");
                        factor.SetValue(e, new ItemFactor(((ItemFactor)factor.GetValue(e)).Name, ".jpg", ".mp3", ".pmd"));
                    });
                    type.GetMethod("WatchStart").Invoke(watcher, null);

                    // Mono raises the events of several files at once on several threads, Windows one
                    // after another: the files change one at a time here.
                    for (int round = 1; round <= 2; round++)
                    {
                        foreach (var name in new[] { "0001.jpg", "other.txt", "0001.pmd" })
                        {
                            Touch(name);
                            Thread.Sleep(300);
                        }
                        Assert.Equal(round - 1, created.Count);

                        // the recorder writes the sound as .MP3
                        Touch("0001.MP3");
                        Assert.True(WaitFor(() => created.Count == round));
                        var block = created.Last();
                        Assert.Equal("0001", block.Name);
                        Assert.Equal(new[] { ".jpg", ".mp3", ".pmd" }, new[] { block.ImageType, block.SoundType, block.DrawType });

                        foreach (var name in new[] { "0001.jpg", "0001.MP3", "0001.pmd" })
                        {
                            File.Delete(Path.Combine(dir, name));
                            Thread.Sleep(300);
                        }
                        // reported once per block, not once per file
                        Assert.True(WaitFor(() => deleted >= round));
                        Assert.Equal(round, deleted);
                        Assert.Equal(round, created.Count);
                    }
                    type.GetMethod("WatchStop").Invoke(watcher, null);
                }
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(previous);
            }
        }

        [Fact]
        public void LanguageFileHoldsTheTextsOfTheEditorsDialogs()
        {
            // chapter dialog: OK, Cancel, label (ChapterNameViewModel indexes all three)
            var chapter = Multilanguage.GetAllLangMessage(MessageTypes.Dialog, "5010", 1033);
            Assert.Equal(new[] { "OK", "Cancel", "Chapter name" }, chapter.Select(m => m.MessageBody));

            // name fix dialog (same order), block item texts (edit, pause, chapter), main window messages
            Assert.Equal(3, Multilanguage.GetAllLangMessage(MessageTypes.Dialog, "5011", 1033).Count);
            Assert.Equal(3, Multilanguage.GetAllLangMessage(MessageTypes.Dialog, "5001", 1033).Count);
            Assert.Equal(23, Multilanguage.GetAllLangMessage(MessageTypes.Dialog, "5000", 1033).Count);
            Assert.Equal("Cancel", Multilanguage.GetLangMessage(MessageTypes.Dialog, "5010", 1, 1033).MessageBody);

            // an unknown section gives nothing rather than throwing
            Assert.Empty(Multilanguage.GetAllLangMessage(MessageTypes.Dialog, "5999", 1033));
            Assert.Null(Multilanguage.GetLangMessage(MessageTypes.Dialog, "5999", 0, 1033).MessageBody);
        }
    }
}
