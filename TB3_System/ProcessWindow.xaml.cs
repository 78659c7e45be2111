/*
 * A WPF window whose closing can be blocked and whose frame and visibility are switched together.
 * While closeCancelCheck is true, the Closing handler cancels every close attempt, so callers set
 * it false before Close succeeds.
 */
using System.Windows;
using System.Windows.Input;

using System.ComponentModel;    //CancelEventArgs


namespace TB3_System
{
    /// <summary>
    /// ProcessWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class ProcessWindow : Window
    {
        private bool closeCancelCheckProperty;

        /// <summary>
        /// Write-only; assigning sets the application-wide cursor override, and null removes it.
        /// </summary>
        public Cursor mouseCursor    //マウスの見た目を変更
        {
            set { Mouse.OverrideCursor = value; }
        }

        public bool closeCancelCheck
        {
            set
            {
                closeCancelCheckProperty = value;
            }
            get
            {
                return (closeCancelCheckProperty);
            }
        }

        public ProcessWindow()
        {
            this.InitializeComponent();

            //イベント登録
            this.Closing += new
                   System.ComponentModel.CancelEventHandler(ProcessWindow_Closing);
        }

        /// <summary>
        /// The flag is read at close time rather than at registration, so later changes take
        /// effect.
        /// </summary>
        private void ProcessWindow_Closing(object sender, CancelEventArgs e)
        {
            if (closeCancelCheckProperty == true)
            {
                e.Cancel = true;        //閉じるを中止
            }
            else
            {
                e.Cancel = false;       //閉じることを許可
            }
        }

        // ウィンドウの 閉じるボタンや最大化・最小化ボタンなどを隠す
        public void WindowVisible(bool flag)
        {
            if (flag == true)
            {
                this.WindowStyle = WindowStyle.SingleBorderWindow;
                this.Show();
            }
            else
            {
                // Dropping the frame removes the title-bar buttons along with hiding the window.
                this.WindowStyle = WindowStyle.None;
                this.Hide();
            }
        }
    }
}
