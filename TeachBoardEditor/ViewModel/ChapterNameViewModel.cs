/*
 * View model for a dialog where the user enters a chapter name. The constructor sets the initial
 * name, then loads the label and button captions from dialog message group "5010" for the app's
 * current culture. The OK and cancel actions report their outcome to listeners through Messenger.
 */
using System.Collections.Generic;
using TB3_Class;
using TeachBoardEditor.Model;

namespace TeachBoardEditor.ViewModel {
    internal class ChapterNameViewModel : ViewModelBase {

        #region SupportingMember
        private string _chapterlabel;
        private string _chapterpositive;
        private string _chapternegative;
        private string _chaptertext;
        #endregion
        #region Accessor
        /// <summary>
        /// Chapter名入力欄のラベル
        /// </summary>
        public string ChapterLabel {
            get { return _chapterlabel; }
            set { _chapterlabel = value; RaisePropertyChanged(nameof(ChapterLabel)); }
        }
        /// <summary>
        /// OKボタンの表示文字列
        /// </summary>
        public string ChapterPositive {
            get { return _chapterpositive; }
            set { _chapterpositive = value; RaisePropertyChanged(nameof(ChapterPositive)); }
        }
        /// <summary>
        /// キャンセルボタンの表示文字列
        /// </summary>
        public string ChapterNegative {
            get { return _chapternegative; }
            set { _chapternegative = value; RaisePropertyChanged(nameof(ChapterNegative)); }
        }

        /// <summary>
        /// Chapterの名前
        /// </summary>
        public string ChapterText {
            get { return _chaptertext; }
            set { _chaptertext = value; RaisePropertyChanged(nameof(ChapterText)); }
        }
        #endregion
        #region Constructor
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ChapterNameViewModel(string name="") {
            // Going through the property raises PropertyChanged even during construction.
            ChapterText = name;
            LoadUIControlText();
        }

        /// <summary>
        /// UIに表示するテキストの取得
        /// </summary>
        private void LoadUIControlText() {
            // Messages are read by position: index 2 is the label, 0 the OK caption and 1 the
            // cancel caption. A list with fewer than three entries throws.
            List<MessageResult> messages = Multilanguage.GetAllLangMessage(MessageTypes.Dialog, "5010", App.AppCulture.LCID);
            ChapterLabel = messages[2].MessageBody;
            ChapterPositive = messages[0].MessageBody;
            ChapterNegative = messages[1].MessageBody;
        }
        #endregion
        #region CommandDelegate
        /// <summary>
        /// ok時のメッセージを送る
        /// </summary>
        public void PositiveSelected() {
            // With a null or empty name nothing is sent, so pressing OK has no effect here.
            if (!string.IsNullOrEmpty(ChapterText)) {
                Messenger.Default.Send(this, VoidMessageType.PositiveClose);
            }
        }

        /// <summary>
        /// Cancel always sends NegativeClose, whatever text was entered.
        /// </summary>
        public void NegativeSelected() {
            Messenger.Default.Send(this, VoidMessageType.NegativeClose);
        }
        #endregion
    }
}
