/*
 * Observable list of block items adding nothing to ObservableCollection.
 */
using System.Collections.ObjectModel;

namespace TeachBoardEditor.ViewModel {
    public class BlockLineItems : ObservableCollection<Model.ExBlockItem>{

        public BlockLineItems() {
            
        }
    }
}
