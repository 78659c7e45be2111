/*
 * Loads every block found in a folder into an observable collection on a worker thread. Progress
 * is reported through LoadItems against MaxItems while IsLoading is set. LoadcData starts the load
 * after a short delay and returns at once. The constructor registers the collection for
 * cross-thread synchronization, so UI bindings can see items added from the worker. A block that
 * fails to load is logged and skipped.
 */
namespace TB3_System.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.IO;
    using System.Threading.Tasks;
    using System.Windows.Data;

    using LORSARIX;
    using TeachBoardEditor.ViewModel;

    internal class BlocksSelect : ViewModelBase
    {
        public string BlockPath { get; private set; }

        public ObservableCollection<BlockItemMain> BlockCollection { get; set; }
        /// <summary>
        /// Shared with WPF through EnableCollectionSynchronization, so every write to
        /// BlockCollection from a worker thread must hold this lock.
        /// </summary>
        private readonly object _blockLock = new object();

        private int _blockIndex = 0;
        public int BlockIndex
        {
            get { return this._blockIndex; }
            set
            {
                this._blockIndex = value;
                RaisePropertyChanged("BlockIndex");
            }
        }

        private bool _isLoading = false;
        public bool IsLoading
        {
            get { return this._isLoading; }
            set
            {
                this._isLoading = value;
                RaisePropertyChanged("IsLoading");
            }
        }

        private int _loadItems = 0;
        public int LoadItems
        {
            get { return this._loadItems; }
            set
            {
                this._loadItems = value;
                RaisePropertyChanged("LoadItems");
            }
        }

        private int _maxItems;
        public int MaxItems
        {
            get { return this._maxItems; }
            set
            {
                this._maxItems = value;
                RaisePropertyChanged("MaxItems");
            }
        }

        public BlocksSelect()
        {
            this.BlockPath = string.Empty;
            this.BlockCollection = new ObservableCollection<BlockItemMain>();
            // -1 is an index that no item has, used while the collection starts empty.
            this.BlockIndex = -1;
            this.LoadItems = 0;
            // Starting maximum; LoadcDataTask replaces it with the number of blocks found.
            this.MaxItems = 10;
            // 他スレッドからのアクセスを許可するための設定
            BindingOperations.EnableCollectionSynchronization(this.BlockCollection, this._blockLock);
        }

        /// <summary>
        /// Returns immediately, and the load runs on a thread-pool continuation. Nothing here
        /// clears BlockCollection, so calling this again adds the blocks after the ones already
        /// present.
        /// </summary>
        public void LoadcData(string blkpath)
        {
            this.IsLoading = true;

            // IsLoading表示の遅延を挟む
            Task.Delay(500).ContinueWith((t) =>
            {
                try
                {
                    this.LoadcDataTask(blkpath);
                }
                finally
                {
                    // A failed load must not leave the dialog in the loading state.
                    this.IsLoading = false;
                }
            });
        }

        /// <summary>
        /// Runs off the UI thread, so additions to BlockCollection take the lock registered for its
        /// synchronization in the constructor.
        /// </summary>
        private void LoadcDataTask(string blkpath)
        {
            // ブロック情報の読み込み
            // GetBlockList returns null when a file kind is missing, and throws on a missing folder;
            // both mean "no block".
            var originalBlockList = (Directory.Exists(blkpath) ? TBSysManager.GetBlockList(blkpath) : null) ?? new List<TBBlock>();

            this.LoadItems = 0;
            // Progress runs from 0 up to this count; an empty or missing folder gives 0.
            this.MaxItems = originalBlockList.Count;
            int i = 1;
            foreach (var blkOrign in originalBlockList)
            {
                try
                {
                    var resource = blkOrign.GetResource();
                    var reader = new TBOBlockReader();
                    reader.SetResource(resource.Background, resource.MouseDrawing, resource.RecordSound);
                    var synBlock = new BlockItemMain(reader);
                    lock (this._blockLock) this.BlockCollection.Add(synBlock);
                    // i only advances on success, so inside the loop LoadItems equals the number
                    // of items added so far.
                    this.LoadItems = i;
                    i++;
                    System.Threading.Thread.Sleep(100);     // 何故か最初の数枚の描画がおかしくなる
                }
                catch (Exception e)
                {
                    // A failure while reading or rendering one block, including the exception
                    // rethrown by BlockItemMain, drops only that block, and the loop goes on with
                    // the next one.
                    Console.WriteLine(e.Message);
                }
            }

            this.LoadItems = i;
            System.Threading.Thread.Sleep(200);
        }
    }
}
