/*
 * Shows a caller-supplied view model as its data context and, if the view model has no close
 * callback, gives it one that closes this window.
 */
using System.Windows;

namespace TB3_System
{
    /// <summary>
    /// UpdateWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class UpdateWindow : Window
    {
        dynamic vm => DataContext;

        public UpdateWindow(object context)
        {
            DataContext = context;
            InitializeComponent();
            if (vm.CloseAction is null)
                vm.CloseAction = (System.Action)( () =>
                {
                    Close();
                } );
        }
    }
}
