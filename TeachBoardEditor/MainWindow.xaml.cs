/*
 * Main editor window that creates MainViewModel as its data context and forwards load, close and
 * key events to it through dynamic calls. The view model drives the view back through Messenger to
 * show message boxes, open the file-name and chapter-name dialogs, and close the editor, and each
 * answer is written into the message's Result. A toggle hides the preview column and later
 * restores its saved width.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using TeachBoardEditor.ViewModel;

namespace TeachBoardEditor
{
    /// <summary>
    /// MainWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Holds the preview width saved on hide. Its default value compares equal to
        /// GridLength.Auto, so a Checked event before any Unchecked leaves the column unchanged.
        /// </summary>
        private GridLength holdWidth;

        private dynamic vm
        {
            get
            {
                return this.DataContext;
            }
        }


        public MainWindow()
        {
            InitializeComponent();

            this.DataContext = new MainViewModel();

            // ビューモデルに向けて投げられたMessageを受信
            Messenger.Default.Register<DialogBoxMessage>( this, DialogMessenger );

            // ビューモデルに向けて投げられたWindowMessageを受信
            Messenger.Default.Register<WindowMessage>( this, WindowMessenger );

            // ビューモデルに向けて投げられたVoidMessageを受信
            Messenger.Default.Register<VoidMessageType>( this, InternalMessenger );

        }


        // ロード時
        private void Window_Loaded( object sender, RoutedEventArgs e )
        {
            vm.LoadingProcess();
        }

        // ウィンドウ終了時
        private void Window_Closing( object sender, System.ComponentModel.CancelEventArgs e )
        {
            // The window closes only when PreClosingCheck returns true. InternalMessenger also
            // closes through Close, so this check runs for EditorClose as well.
            e.Cancel = !vm.PreClosingCheck();
        }

        private void Window_KeyDown( object sender, KeyEventArgs e )
        {
            // Auto-repeat events are dropped, so holding a key gives KeyChecker a single call.
            if (!e.IsRepeat)
            {
                vm.KeyChecker( e.Key );
            }
        }


        // 内部メッセンジャー
        public void InternalMessenger( VoidMessageType type )
        {
            switch (type)
            {
            case VoidMessageType.EditorClose: // エディタ終了
                Close();
                break;

            default:
                break;
            }
        }

        // ウィンドウ表示メッセンジャー
        public void WindowMessenger( WindowMessage winMsg )
        {
            switch (winMsg.Type)
            {
            case WindowMessageType.Fix: // ファイル名修正
                var namefixDialog = new NamefixWindow( winMsg.Context );
                namefixDialog.Owner = this;
                // ShowDialog blocks until the dialog closes, so Result holds its bool?
                // DialogResult when this handler returns. Other message types leave Result
                // untouched.
                winMsg.Result = namefixDialog.ShowDialog();
                break;

            case WindowMessageType.Chapter:
                // The mouse position is converted to screen coordinates because ChapterNameWindow
                // places itself through Left and Top.
                var mouse = PointToScreen( Mouse.GetPosition( this ) );
                var chapterDialog = new ChapterNameWindow( winMsg.Context, mouse );
                chapterDialog.Owner = this;
                winMsg.Result = chapterDialog.ShowDialog();
                break;
            }
        }

        // ダイアログ表示メッセンジャー
        public void DialogMessenger( DialogBoxMessage diagMsg )
        {
            diagMsg.Result = MessageBox.Show( diagMsg.Message, diagMsg.Caption, diagMsg.Button );
        }

        // プレビュー表示トグル
        private void previewToggle_Checked( object sender, RoutedEventArgs e )
        {
            if (!holdWidth.Equals(GridLength.Auto))
            {
                previewColumn.Width = holdWidth;
            }
        }

        private void previewToggle_Unchecked( object sender, RoutedEventArgs e )
        {
            holdWidth = previewColumn.Width;
            previewColumn.Width = new GridLength( 0, GridUnitType.Pixel );
        }

    }
}
