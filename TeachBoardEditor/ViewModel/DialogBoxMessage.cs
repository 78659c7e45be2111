/*
 * Message carrying text, caption and buttons for a message box; the receiver can store the user's
 * choice in Result.
 */
using System.Windows;

namespace TeachBoardEditor.ViewModel {
    public class DialogBoxMessage : VmMessage {

        public string Message { get; set; }
        public string Caption { get; set; }
        public MessageBoxButton Button { get; set; }
        public MessageBoxResult Result { get; set; }

        public DialogBoxMessage(object sender)
            : base(sender) {
        }
    }
}
