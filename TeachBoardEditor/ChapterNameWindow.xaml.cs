/*
 * Dialog whose buttons call PositiveSelected or NegativeSelected on the data context. The view
 * model answers with a VoidMessageType through Messenger, and DecisionMessenger turns that into
 * DialogResult and closes the window. The window opens centered above the given mouse point.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

using TeachBoardEditor.ViewModel;

namespace TeachBoardEditor
{
    /// <summary>
    /// ChapterNameWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class ChapterNameWindow : Window
    {
        private dynamic vm
        {
            get
            {
                return this.DataContext;
            }
        }


        private const int ElemMargin = 10;


        public ChapterNameWindow( object dataContext, Point mouse )
        {
            InitializeComponent();

            this.DataContext = dataContext;

            DisplayPositioning( mouse );

            // ビューモデルに向けて投げられたVoidMessageを受信
            Messenger.Default.Register<VoidMessageType>( this, DecisionMessenger );
        }

        //　画面位置
        private void DisplayPositioning( Point mouse )
        {
            // Centers the window horizontally on the mouse and puts its bottom edge ElemMargin
            // above it. For example, a mouse at (500, 300) with a 300×150 window gives Left 350
            // and Top 140; only the left and top edges are clamped to 0.
            double posX = mouse.X - (Width / 2);
            double posY = mouse.Y - Height - ElemMargin;

            Left = Math.Max( posX, 0 );
            Top  = Math.Max( posY, 0 );
        }

        
        // 閉じるメッセンジャー
        public void DecisionMessenger( VoidMessageType type )
        {
            switch (type)
            {
            case VoidMessageType.PositiveClose:
                // Every message other than PositiveClose counts as cancel. Setting DialogResult is
                // valid only on a window opened with ShowDialog.
                DialogResult = true;
                break;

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
