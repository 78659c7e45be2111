/*
 * Watches a folder for file name events and groups files that share a base name into an
 * ItemFactor, which records the extension used for the image, draw and sound slots. When a created
 * file leaves its factor reporting IsGathered, CreateCompleted runs on the UI scheduler captured
 * at construction, the watcher thread waits for it, and the entry is then dropped. Deletions and
 * the old side of a rename clear the matching slot. For an id not being tracked, DeletedItem lets
 * subscribers supply the factor first. WatchStart must run first, because it creates the
 * dictionary that every handler and WatchStop use.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using TeachBoardEditor.Model;

namespace TeachBoardEditor.ViewModel {
    [System.ComponentModel.DesignerCategory("Code")]
    internal class BlockListWatcher : FileSystemWatcher {
        public event EventHandler<CreatedEventArgs> CreateCompleted;
        public event EventHandler<DeletedEventArgs> DeletedItem;
        protected virtual void OnCreateCompleted(CreatedEventArgs e) {
            CreateCompleted?.Invoke(this, e);
        }
        protected virtual void OnDeletedItem(DeletedEventArgs e) {
            DeletedItem?.Invoke(this, e);
        }

        private Dictionary<string, ItemFactor> itemDictionary;
        private TaskScheduler uitaskScheduler;

        /// <summary>
        /// Must be built on a thread with a synchronization context, normally the UI thread;
        /// otherwise FromCurrentSynchronizationContext throws.
        /// </summary>
        public BlockListWatcher(string watchPath) {
            Path = watchPath;
            // Only file name events are watched, so creation, deletion and renaming drive the
            // handlers.
            NotifyFilter = NotifyFilters.FileName;
            Filter = "*.*";
            uitaskScheduler = TaskScheduler.FromCurrentSynchronizationContext();

            this.Created += BlockListWatcher_Created;
            this.Changed += BlockListWatcher_Changed;
            this.Deleted += BlockListWatcher_Deleted;
            this.Renamed += BlockListWatcher_Renamed;
        }

        public void WatchStart() {
            // A fresh dictionary drops any partial groups left from an earlier run.
            itemDictionary = new Dictionary<string, ItemFactor>();
            EnableRaisingEvents = true;
        }

        public void WatchStop() {
            EnableRaisingEvents = false;
            itemDictionary.Clear();
        }

        private void BlockListWatcher_Created(object sender, FileSystemEventArgs e) {
            CreateProcessing(e.Name);
        }

        private void BlockListWatcher_Changed(object sender, FileSystemEventArgs e) {
            System.Console.WriteLine(e.Name + ": is Changed");
        }

        private void BlockListWatcher_Deleted(object sender, FileSystemEventArgs e) {
            System.Console.WriteLine(e.Name + ": is Deleted");
            DeleteProcessing(e.Name);
        }

        private void BlockListWatcher_Renamed(object sender, RenamedEventArgs e) {
            System.Console.WriteLine(e.OldName + " to " + e.Name + ": Renamed");

            // A rename is treated as deleting the old name and creating the new one, so the file
            // can move between groups.
            DeleteProcessing(e.OldName);
            CreateProcessing(e.Name);
        }

        private void CreateProcessing(string fileName) {
            // For example, "a.png" and "a.wav" share id "a", and "A.PNG" records ".png" because
            // the extension is lowercased.
            var itemId = System.IO.Path.GetFileNameWithoutExtension(fileName);
            var ext = System.IO.Path.GetExtension(fileName).ToLower();
            var itemType = FileManager.GetItemType(fileName);

            if(itemType == ItemType.Other) {
                return ;
            }

            if(!itemDictionary.ContainsKey(itemId)) {
                itemDictionary.Add(itemId, new ItemFactor(itemId));
            }

            ItemFactor addFactor = itemDictionary[itemId];

            switch(itemType) {
                case ItemType.Image:
                    addFactor.ImageType = ext;
                    break;
                case ItemType.Draw:
                    addFactor.DrawType = ext;
                    break;
                case ItemType.Sound:
                    addFactor.SoundType = ext;
                    break;
                // Any other recognized type removes the entry and stops.
                default:
                itemDictionary.Remove(itemId);
               return;
            }

            itemDictionary[itemId] = addFactor;


            // Wait blocks until subscribers have handled the factor, so the entry is removed only
            // afterwards. A later file with the same id then starts a new group.
            if(addFactor.IsGathered()) {
                System.Console.WriteLine(itemId + "Block Gathered");
                Task.Factory.StartNew(() => {
                    OnCreateCompleted(new CreatedEventArgs(addFactor));
                }, System.Threading.CancellationToken.None, TaskCreationOptions.None,
                    uitaskScheduler).Wait();
                itemDictionary.Remove(itemId);
            }
        }

        private void DeleteProcessing(string fileName) {
            var itemId = System.IO.Path.GetFileNameWithoutExtension(fileName);
            var ext = System.IO.Path.GetExtension(fileName).ToLower();

            if(FileManager.GetItemType(fileName) == ItemType.Other) {
                return;
            }

            // The watcher knows only the file name here. Subscribers get a fresh factor and may
            // replace DeleteFactor with one describing the existing item. If the result reports
            // IsNothing, nothing is tracked.
            if(!itemDictionary.ContainsKey(itemId)) {
                // ファイル名しかわからないので、新しいのを作っておく
                ItemFactor newFactor = new ItemFactor(itemId);

                Task.Factory.StartNew(() => {
                    var p = new DeletedEventArgs(newFactor);
                    OnDeletedItem(p);

                    // Read back after Wait, so any factor a handler put into DeletedEventArgs is
                    // the one used below.
                    newFactor = p.DeleteFactor;
                }, System.Threading.CancellationToken.None, TaskCreationOptions.None,
                        uitaskScheduler).Wait();

                if(newFactor.IsNothing()) return;

                itemDictionary.Add(itemId, newFactor);
            }

            ItemFactor tmpFactor = itemDictionary[itemId];

            // Only the first slot whose extension matches is cleared, checked in image, draw,
            // sound order. A cleared slot holds an empty string, not null.
            if(tmpFactor.ImageType != null && tmpFactor.ImageType.Equals(ext)) {
                tmpFactor.ImageType = string.Empty;
            } else if(tmpFactor.DrawType != null && tmpFactor.DrawType.Equals(ext)) {
                tmpFactor.DrawType = string.Empty;
            } else if(tmpFactor.SoundType != null && tmpFactor.SoundType.Equals(ext)) {
                tmpFactor.SoundType = string.Empty;
            }

            itemDictionary[itemId] = tmpFactor;

            // Once the factor reports IsNothing, its id stops being tracked.
            if(tmpFactor.IsNothing()) {
                itemDictionary.Remove(itemId);
            }
        }
    }

    /// <summary>
    /// Hands the factor to CreateCompleted subscribers; it cannot be reassigned after construction.
    /// </summary>
    internal class CreatedEventArgs : EventArgs {
        public ItemFactor CreatedFactor { get; private set; }

        public CreatedEventArgs(ItemFactor factor) {
            this.CreatedFactor = factor;
        }
    }

    internal class DeletedEventArgs : EventArgs {
        /// <summary>
        /// The setter is public so a DeletedItem handler can pass a different factor back to the
        /// watcher.
        /// </summary>
        public ItemFactor DeleteFactor { get; set; }

        public DeletedEventArgs(ItemFactor factor) {
            DeleteFactor = factor;
        }
    }
}
