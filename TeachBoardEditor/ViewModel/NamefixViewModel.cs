using System.Collections.Generic;
using TB3_Class;
using TeachBoardEditor.Model;

namespace TeachBoardEditor.ViewModel {
    /// <summary>
    /// Dialog model for the prefix that fixes block names; texts come from the localized message
    /// table in the same order as the chapter dialog's.
    /// </summary>
    internal class NamefixViewModel : ViewModelBase {

        #region SupportingMember
        private string _prefixlabel;
        private string _prefixpositive;
        private string _prefixnegative;
        private string _prefixtext;
        #endregion
        #region Accessor
        /// <summary>
        /// 接頭辞入力欄のラベル
        /// </summary>
        public string PrefixLabel {
            get { return _prefixlabel; }
            set { _prefixlabel = value; RaisePropertyChanged(nameof(PrefixLabel)); }
        }
        /// <summary>
        /// OKボタンの表示文字列
        /// </summary>
        public string PrefixPositive {
            get { return _prefixpositive; }
            set { _prefixpositive = value; RaisePropertyChanged(nameof(PrefixPositive)); }
        }
        /// <summary>
        /// キャンセルボタンの表示文字列
        /// </summary>
        public string PrefixNegative {
            get { return _prefixnegative; }
            set { _prefixnegative = value; RaisePropertyChanged(nameof(PrefixNegative)); }
        }
        /// <summary>
        /// 接頭辞
        /// </summary>
        public string PrefixText {
            get { return _prefixtext; }
            set { _prefixtext = value; RaisePropertyChanged(nameof(PrefixText)); }
        }
        #endregion
        #region Constructor
        public NamefixViewModel() {
            PrefixText = EditorCommon.PrefixTB3;
            // Dialog message "5011" holds OK text, cancel text, then the label, like "5010".
            List<MessageResult> messages = Multilanguage.GetAllLangMessage(MessageTypes.Dialog, "5011", App.AppCulture.LCID);
            if (messages.Count >= 3) {
                PrefixLabel = messages[2].MessageBody;
                PrefixPositive = messages[0].MessageBody;
                PrefixNegative = messages[1].MessageBody;
            }
        }
        #endregion
        #region CommandDelegate
        /// <summary>
        /// A prefix that is empty or cannot stand in a file name does not close the dialog.
        /// </summary>
        public void PositiveSelected() {
            if (!string.IsNullOrEmpty(PrefixText) && !FileManager.CheckUnavailableFile(PrefixText)) {
                Messenger.Default.Send(this, VoidMessageType.PositiveClose);
            }
        }

        public void NegativeSelected() {
            Messenger.Default.Send(this, VoidMessageType.NegativeClose);
        }
        #endregion
    }
}
