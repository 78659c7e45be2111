namespace TB3_System.ViewModels
{
    using System;
    using System.Diagnostics;
    using System.Threading.Tasks;
    using System.Windows.Input;

    using TB3_System.Models;
    using TeachBoardEditor.ViewModel;

    /// <summary>
    /// Runs the update dialog by itself, since UpdateWindow only hands it CloseAction: check (unless
    /// the check at start already found an update), ask yes/no, download the installer with
    /// progress, start it, set IsUpdate and close, so that the owner closes the application.
    /// </summary>
    internal class UpdateViewModel : ViewModelBase
    {
        private string _message;
        public string Message
        {
            get { return this._message; }
            set
            {
                this._message = value;
                RaisePropertyChanged("Message");
            }
        }

        private int _downloadvalue;
        public int DownloadValue
        {
            get { return this._downloadvalue; }
            set
            {
                this._downloadvalue = value;
                RaisePropertyChanged("DownloadValue");
            }
        }

        /// <summary>
        /// Connecting: checking or downloading; Request: waiting for yes/no; Complete: nothing more
        /// to do but close.
        /// </summary>
        private Progress _status;
        public Progress Status
        {
            get { return this._status; }
            set
            {
                this._status = value;
                RaisePropertyChanged("Status");
            }
        }

        /// <summary>
        /// True once the installer has been started; the owner must then close the application.
        /// </summary>
        public bool IsUpdate { get; private set; }

        /// <summary>
        /// Set by UpdateWindow; closes the dialog.
        /// </summary>
        public Action CloseAction { get; set; }

        private readonly TaskScheduler ui;

        private RelayCommand _posiCommand;
        public ICommand PosiCommand
        {
            get
            {
                if (this._posiCommand == null)
                    this._posiCommand = new RelayCommand((e) =>
                    {
                        this.Download();
                    });
                return this._posiCommand;
            }
        }

        private RelayCommand _negaCommand;
        public ICommand NegaCommand
        {
            get
            {
                if (this._negaCommand == null)
                    this._negaCommand = new RelayCommand((e) =>
                    {
                        this.CloseAction();
                    });
                return this._negaCommand;
            }
        }

        /// <summary>
        /// Must be created on the UI thread (the results come back to it).
        /// </summary>
        public UpdateViewModel(bool foundAtStart, string version)
        {
            this.IsUpdate = false;
            this.ui = TaskScheduler.FromCurrentSynchronizationContext();

            // 表示を未対応修正 (the texts are not localized yet)
            if (foundAtStart)
            {
                this.AskUpdate();
                return;
            }

            this.Status = Progress.Connecting;
            this.Message = "Checking for updates...";
            Task.Run(() => SystemUpdater.UpdateCheck(version))
                .ContinueWith((t) =>
                {
                    if (t.Result)
                    {
                        this.AskUpdate();
                    }
                    else
                    {
                        this.Status = Progress.Complete;
                        this.Message = "No update is available.";
                    }
                }, this.ui);
        }

        private void AskUpdate()
        {
            this.Status = Progress.Request;
            this.Message = "Version " + SystemUpdater.NewVersion + " is available. Download and install it now?";
        }

        private void Download()
        {
            this.Status = Progress.Connecting;
            this.Message = "Downloading the update...";
            this.DownloadValue = 0;
            Task.Run(() => SystemUpdater.DownloadUpdate((p) => this.DownloadValue = p))
                .ContinueWith((t) =>
                {
                    if (t.Result != null)
                    {
                        try
                        {
                            // The installer runs on its own; the application closes after this.
                            Process.Start(t.Result);
                            this.IsUpdate = true;
                        }
                        catch (Exception e)
                        {
                            Console.WriteLine(e.Message);
                        }
                    }

                    if (this.IsUpdate)
                    {
                        this.CloseAction();
                    }
                    else
                    {
                        this.Status = Progress.Complete;
                        this.Message = "The update could not be installed.";
                    }
                }, this.ui);
        }
    }
}
