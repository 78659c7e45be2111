/*
 * Hosts a view model that is passed in as the data context and reached dynamically, so member
 * names are bound only at runtime. On load it fills in missing callbacks, then forwards load,
 * close, key and link events to the view model.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Navigation;

namespace TB3_System
{
    /// <summary>
    /// SettingsWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class SettingsWindow : Window
    {
        dynamic vm => DataContext;

        public SettingsWindow(object context)
        {
            DataContext = context;
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Callbacks that are already set are kept, so only missing ones are filled in.
            if (vm.CloseAction is null)
                vm.CloseAction = (Action)( () =>
                {
                    Close();
                } );
            if (vm.UpdateFunction is null)
                vm.UpdateFunction = (Func<object, object>)( (context) =>
                {
                    // The dialog shares the caller's context object, and that same reference is
                    // returned once the modal window closes.
                    var newcontext = new UpdateWindow(context);
                    newcontext.Owner = this;
                    newcontext.ShowDialog();
                    return context;
                } );

            // This needs an owner window; a copy of the owner's icon and its title are passed to
            // the view model.
            vm.LoadingProcess(Owner.Icon.Clone(), Owner.Title);
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            vm.ClosingProcess();
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            // Auto-repeated key events are skipped, so a held key is reported once.
            if (!e.IsRepeat)
                vm.KeyChecker(e.Key);
        }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            vm.RequestNavigate(e.Uri);
            // The navigation is marked as handled so the view model alone deals with the link.
            e.Handled = true;
        }
    }
}
