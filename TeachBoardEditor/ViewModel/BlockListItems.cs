/*
 * Observable list of block items that can reorder itself in place by a key. Each sort builds the
 * ordered sequence with LINQ, then moves items one at a time, so bound views get Move
 * notifications and never see the list reset.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace TeachBoardEditor.ViewModel {
    public class BlockListItems : ObservableCollection<Model.ExBlockItem> {
        public BlockListItems() {
        }

        public BlockListItems(List<Model.ExBlockItem> list) : base(list) {
        }

        public BlockListItems(IEnumerable<Model.ExBlockItem> collection) : base(collection) {
        }

        public void Sort<TKey>(Func<Model.ExBlockItem, TKey> keySelector) {
            InternalSort(Items.OrderBy(keySelector));
        }

        public void SortDescending<TKey>(Func<Model.ExBlockItem, TKey> keySelector) {
            InternalSort(Items.OrderByDescending(keySelector));
        }

        public void Sort<TKey>(Func<Model.ExBlockItem, TKey> keySelector, IComparer<TKey> comparer) {
            InternalSort(Items.OrderBy(keySelector, comparer));
        }

        private void InternalSort(IEnumerable<Model.ExBlockItem> sortedItems) {
            // Materialized first so each item's target index is fixed before Items starts being
            // rearranged.
            var sortedItemsList = sortedItems.ToList();

            // Items are placed front to back, and earlier slots are already final. For example,
            // [C,A,B] sorted to [A,B,C]: A moves 1→0 giving [A,C,B], then B moves 2→1 giving
            // [A,B,C], and C stays.
            foreach(var item in sortedItemsList) {
                Move(IndexOf(item), sortedItemsList.IndexOf(item));
            }
        }
    }
}
