/*
 * Code-behind for a dialog whose data context comes from the caller. OK and Cancel clicks go to
 * the view model's PositiveSelected and NegativeSelected, and the window closes when a
 * VoidMessageType arrives through Messenger.Default.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

using TeachBoardEditor.ViewModel;

namespace TeachBoardEditor
{
    /// <summary>
    /// NamefixWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class NamefixWindow : Window
    {
        /// <summary>
        /// Typed dynamic, so if the data context lacks PositiveSelected or NegativeSelected, the
        /// failure shows up at run time, not at compile time.
        /// </summary>
        private dynamic vm
        {
            get
            {
                return this.DataContext;
            }
        }


        public NamefixWindow( object dataContext )
        {
            InitializeComponent();

            this.DataContext = dataContext;

            // ビューモデルに向けて投げられたVoidMessageを受信
            Messenger.Default.Register<VoidMessageType>( this, DecisionMessenger );
        }


        // 閉じるメッセンジャー
        public void DecisionMessenger( VoidMessageType type )
        {
            switch( type )
            {
            case VoidMessageType.PositiveClose:
                // Valid only because MainWindow opens this window with ShowDialog.
                DialogResult = true;
                break;

            // Any message other than PositiveClose gives a false result.
            default:
                DialogResult = false;
                break;
            }
            Close();
        }


        // OKボタン押下時処理
        private void PositiveButton_Click( object sender, RoutedEventArgs e )
        {
            vm.PositiveSelected();
        }

        // キャンセルボタン押下時処理
        private void NegativeButton_Click( object sender, RoutedEventArgs e )
        {
            vm.NegativeSelected();
        }
    }
}
