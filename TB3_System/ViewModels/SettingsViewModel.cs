/*
 * Drives a settings dialog through a fixed call order: construct, call LoadingProcess, let the
 * view edit the bound properties, then call ClosingProcess. LoadingProcess reads the licence,
 * fills every label from TB_Localize, and copies current values from App.tbBlockManage and
 * Settings.Default into the bound properties. The view edits only those copies. PosiCommand writes
 * them back through SaveProperties and then closes, while NegaCommand closes without writing.
 * KeyChecker and graceTimer share keyCounter, a typed key sequence whose last letter flips
 * App.SysAdMode and the hidden view.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using TB3_System.Models;

using TB3_Class;
using TeachBoardEditor.ViewModel;
using TB3_System.Properties;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace TB3_System.ViewModels
{
    /// <summary>
    /// Settings dialog state: localized labels, editable options copied from and back to
    /// App.tbBlockManage and Settings.Default, plus the hidden admin view switch.
    /// </summary>
    internal class SettingsViewModel : ViewModelBase
    {
        #region Fields & Properties

        #region General UI Contents

        /// <summary>
        /// Every label below follows one pattern: a backing field plus a setter that raises
        /// PropertyChanged with the property's own name so the bound view refreshes;
        /// LoadUIControlText fills each one once.
        /// </summary>
        private string _settingstitle = String.Empty;

        public string SettingsTitle
        {
            get { return this._settingstitle; }
            set
            {
                this._settingstitle = value;
                RaisePropertyChanged("SettingsTitle");
            }
        }


        private string _cleartext;
        public string ClearText
        {
            get { return this._cleartext; }
            set
            {
                this._cleartext = value;
                RaisePropertyChanged("ClearText");
            }
        }

        private string _positext;
        public string PosiText
        {
            get { return this._positext; }
            set
            {
                this._positext = value;
                RaisePropertyChanged("PosiText");
            }
        }

        private string _negatext;
        public string NegaText
        {
            get { return this._negatext; }
            set
            {
                this._negatext = value;
                RaisePropertyChanged("NegaText");
            }
        }

        private string _refertext;
        public string ReferText
        {
            get { return this._refertext; }
            set
            {
                this._refertext = value;
                RaisePropertyChanged("ReferText");
            }
        }

        private string _opentext;
        public string OpenText
        {
            get { return this._opentext; }
            set
            {
                this._opentext = value;
                RaisePropertyChanged("OpenText");
            }
        }


        private string _generalheader;
        public string GeneralHeader
        {
            get { return this._generalheader; }
            set
            {
                this._generalheader = value;
                RaisePropertyChanged("GeneralHeader");
            }
        }

        private string _creationheader;
        public string CreationHeader
        {
            get { return this._creationheader; }
            set
            {
                this._creationheader = value;
                RaisePropertyChanged("CreationHeader");
            }
        }


        private string _blockstext;
        public string BlocksText
        {
            get { return this._blockstext; }
            set
            {
                this._blockstext = value;
                RaisePropertyChanged("BlocksText");
            }
        }

        private string _contentstext;
        public string ContentsText
        {
            get { return this._contentstext; }
            set
            {
                this._contentstext = value;
                RaisePropertyChanged("ContentsText");
            }
        }

        private string _pressandholdtext;
        public string PressAndHoldText
        {
            get { return this._pressandholdtext; }
            set
            {
                this._pressandholdtext = value;
                RaisePropertyChanged("PressAndHoldText");
            }
        }

        private string _restarttext;
        public string RestartText
        {
            get { return this._restarttext; }
            set
            {
                this._restarttext = value;
                RaisePropertyChanged("RestartText");
            }
        }

        private string _uiStartupUpdate;
        public string UIStartupUpdate
        {
            get { return this._uiStartupUpdate; }
            set
            {
                this._uiStartupUpdate = value;
                RaisePropertyChanged("UIStartupUpdate");
            }
        }

        private string _uiCheckUpdate;
        public string UICheckUpdate
        {
            get { return this._uiCheckUpdate; }
            set
            {
                this._uiCheckUpdate = value;
                RaisePropertyChanged("UICheckUpdate");
            }
        }


        private string _cursortext;
        public string CursorText
        {
            get { return this._cursortext; }
            set
            {
                this._cursortext = value;
                RaisePropertyChanged("CursorText");
            }
        }

        private string _productsidetext;
        public string ProductSideText
        {
            get { return this._productsidetext; }
            set
            {
                this._productsidetext = value;
                RaisePropertyChanged("ProductSideText");
            }
        }

        private string _leftsidetext;
        public string LeftSideText
        {
            get { return this._leftsidetext; }
            set
            {
                this._leftsidetext = value;
                RaisePropertyChanged("LeftSideText");
            }
        }

        private string _rightsidetext;
        public string RightSideText
        {
            get { return this._rightsidetext; }
            set
            {
                this._rightsidetext = value;
                RaisePropertyChanged("RightSideText");
            }
        }

        private string _productcolumntext;
        public string ProductColumnText
        {
            get { return this._productcolumntext; }
            set
            {
                this._productcolumntext = value;
                RaisePropertyChanged("ProductColumnText");
            }
        }

        private string _singletext;
        public string SingleText
        {
            get { return this._singletext; }
            set
            {
                this._singletext = value;
                RaisePropertyChanged("SingleText");
            }
        }

        private string _multipletext;
        public string MultipleText
        {
            get { return this._multipletext; }
            set
            {
                this._multipletext = value;
                RaisePropertyChanged("MultipleText");
            }
        }

        /// <summary>
        /// Unlike the other labels, LoadUIControlText assigns fixed English text here instead of a
        /// TB_Localize lookup.
        /// </summary>
        private string _countdowntext;
        public string CountdownText
        {
            get { return this._countdowntext; }
            set
            {
                this._countdowntext = value;
                RaisePropertyChanged("CountdownText");
            }
        }


        private string _informationheader;
        public string InformationHeader
        {
            get { return this._informationheader; }
            set
            {
                this._informationheader = value;
                RaisePropertyChanged("InformationHeader");
            }
        }

        private string _versionlabel;
        public string VersionLabel
        {
            get { return this._versionlabel; }
            set
            {
                this._versionlabel = value;
                RaisePropertyChanged("VersionLabel");
            }
        }

        private string _licenselabel;
        public string LicenseLabel
        {
            get { return this._licenselabel; }
            set
            {
                this._licenselabel = value;
                RaisePropertyChanged("LicenseLabel");
            }
        }

        /// <summary>
        /// Filled from the APP_INFORMATION_AUTHOR_TEXT id, while the text shown beside it in
        /// Website01 comes from APP_INFORMATION_WEBSITE_TEXT.
        /// </summary>
        private string _websitelabel;
        public string WebsiteLabel
        {
            get { return this._websitelabel; }
            set
            {
                this._websitelabel = value;
                RaisePropertyChanged("WebsiteLabel");
            }
        }
        private string _website01;
        public string Website01
        {
            get { return this._website01; }
            set
            {
                this._website01 = value;
                RaisePropertyChanged("Website01");
            }
        }

        /// <summary>
        /// Set only when an update check asks the owner to close, so the caller can tell that apart
        /// from a normal close.
        /// </summary>
        public bool OwnerClose { get; private set; }

        #endregion

        #region Bindings

        /// <summary>
        /// The path and option properties in this region are editable copies; they reach
        /// App.tbBlockManage and Settings.Default only in SaveProperties, so closing through
        /// NegaCommand drops every edit.
        /// </summary>
        private string _blockspath;
        public string BlocksPath
        {
            get { return this._blockspath; }
            set
            {
                this._blockspath = value;
                RaisePropertyChanged("BlocksPath");
            }
        }

        /// <summary>
        /// ReferCommand sets this when its parameter is "contentBox", and BlocksPath when it is
        /// "blockBox".
        /// </summary>
        private string _contentspath;
        public string ContentsPath
        {
            get { return this._contentspath; }
            set
            {
                this._contentspath = value;
                RaisePropertyChanged("ContentsPath");
            }
        }


        /// <summary>
        /// Mirrors Settings.Default.PressAndHoldEnabled; ClearCommand resets that setting directly
        /// and then reloads this copy.
        /// </summary>
        private bool _ispressandhold = false;
        public bool IsPressAndHold
        {
            get { return this._ispressandhold; }
            set
            {
                this._ispressandhold = value;
                RaisePropertyChanged("IsPressAndHold");
            }
        }

        /// <summary>
        /// Mirrors Settings.Default.CheckUpdate.
        /// </summary>
        private bool _isStartupUpdate = false;
        public bool IsStartupUpdate
        {
            get { return this._isStartupUpdate; }
            set
            {
                this._isStartupUpdate = value;
                RaisePropertyChanged("IsStartupUpdate");
            }
        }

        private bool _cursorindication = false;
        public bool CursorIndication
        {
            get { return this._cursorindication; }
            set
            {
                this._cursorindication = value;
                RaisePropertyChanged("CursorIndication");
            }
        }

        /// <summary>
        /// SideChecked and ColumnsChecked map to horizontalViewLayout and columnViewLayout of
        /// tbBlockManage.productionBarViewLayout.
        /// </summary>
        private bool _sidechecked = false;
        public bool SideChecked
        {
            get { return this._sidechecked; }
            set
            {
                this._sidechecked = value;
                RaisePropertyChanged("SideChecked");
            }
        }

        private bool _columnschecked = false;
        public bool ColumnsChecked
        {
            get { return this._columnschecked; }
            set
            {
                this._columnschecked = value;
                RaisePropertyChanged("ColumnsChecked");
            }
        }

        /// <summary>
        /// Mirrors Settings.Default.CountDownEnable; CountdownValue holds the matching
        /// CountDownTimer number as text.
        /// </summary>
        private bool _countdownenable = false;
        public bool CountdownEnable
        {
            get { return this._countdownenable; }
            set
            {
                this._countdownenable = value;
                RaisePropertyChanged("CountdownEnable");
            }
        }

        /// <summary>
        /// Held as text for binding; the count commands and SaveProperties parse it with int.Parse,
        /// so non-numeric text throws there.
        /// </summary>
        private string _countdownvalue;
        /// <summary>
        /// The count commands keep their own steps between 0 and 10, but text typed straight into
        /// the view is stored as given and is checked only when int.Parse runs.
        /// </summary>
        public string CountdownValue
        {
            get { return this._countdownvalue; }
            set
            {
                this._countdownvalue = value;
                RaisePropertyChanged("CountdownValue");
            }
        }

        #endregion

        #region Setting View & System Imformation

        /// <summary>
        /// Visible while App.SysAdMode is true; set in the constructor and flipped by the completed
        /// key sequence in KeyChecker.
        /// </summary>
        private Visibility _hiddensettingview;
        public Visibility HiddenSettingView
        {
            get { return this._hiddensettingview; }
            set
            {
                this._hiddensettingview = value;
                RaisePropertyChanged("HiddenSettingView");
            }
        }

        /// <summary>
        /// Holds the copy of the window icon made in LoadingProcess.
        /// </summary>
        private BitmapSource _systemicon;
        public BitmapSource SystemIcon
        {
            get { return this._systemicon; }
            set
            {
                this._systemicon = value;
                RaisePropertyChanged("SystemIcon");
            }
        }

        /// <summary>
        /// Comes from the title passed to LoadingProcess; the constructor's version string is kept
        /// separately in sysVersion for the update check.
        /// </summary>
        private string _systemversion;
        public string SystemVersion
        {
            get { return this._systemversion; }
            set
            {
                this._systemversion = value;
                RaisePropertyChanged("SystemVersion");
            }
        }

        /// <summary>
        /// Chosen in LoadUIControlText from the licence read in LoadingProcess.
        /// </summary>
        private string _licenseinfo;
        public string LicenseInfo
        {
            get { return this._licenseinfo; }
            set
            {
                this._licenseinfo = value;
                RaisePropertyChanged("LicenseInfo");
            }
        }

        /// <summary>
        /// Must be assigned by the view before PosiCommand, NegaCommand or CmdCheckUpdate runs, or
        /// those calls throw.
        /// </summary>
        public Action CloseAction { get; set; }

        /// <summary>
        /// Must be assigned before CmdCheckUpdate runs; it must return the UpdateViewModel it was
        /// given.
        /// </summary>
        public Func<object, object> UpdateFunction { get; set; }

        /// <summary>
        /// Created in LoadUIControlText and disposed in ClosingProcess; ClearCommand's reset prompt
        /// also uses it, so it needs LoadingProcess to have run first.
        /// </summary>
        private TB_Localize tbLocalize;
        /// <summary>
        /// Can be null when no licence could be read; LoadUIControlText tests for that before
        /// reading Type.
        /// </summary>
        private LicenseFactors tbLicense;
        /// <summary>
        /// Passed to each UpdateViewModel that CmdCheckUpdate creates.
        /// </summary>
        private string sysVersion;

        #endregion

        #endregion

        #region RelayCommands

        /// <summary>
        /// Each command is built on the first read of its property and cached, so bindings that
        /// read it again get the same instance.
        /// </summary>
        private RelayCommand _clearCommand;
        public ICommand ClearCommand
        {
            get
            {
                if (this._clearCommand == null)
                    this._clearCommand = new RelayCommand((e) =>
                    {
                        // Reset restores defaults, writes them, then reloads the form;
                        // PressAndHoldEnabled is reset separately from its declared default value.
                        if (tbLocalize.MessageSearch("M", (int)MessageType.QUESTION_SETTINGS_WINDOW_RESET, null, true) == MessageBoxResult.OK)
                        {
                            // Default設定を読み込む
                            App.tbBlockManage.SettingAllClear();
                            // The reset runs as clear, then load, then save on the manager;
                            // LoadProperties below then copies the manager's new values into the
                            // form.
                            App.tbBlockManage.SettingDataLoad();
                            App.tbBlockManage.SettingDataSave();

                            // A settings property's DefaultValue is typed object and can be held
                            // as text such as "False", so Convert.ToBoolean turns it into the bool
                            // the setting needs.
                            var prop = Settings.Default.Properties["PressAndHoldEnabled"];
                            var def = prop.DefaultValue;
                            Settings.Default.PressAndHoldEnabled = Convert.ToBoolean(def);

                            // Refreshes every bound copy so the dialog shows the reset values
                            // without being reopened.
                            this.LoadProperties();
                        }
                    });
                return this._clearCommand;
            }
        }

        private RelayCommand _posiCommand;
        public ICommand PosiCommand
        {
            get
            {
                if (this._posiCommand == null)
                    this._posiCommand = new RelayCommand((e) =>
                    {
                        // Saving comes before closing; if SaveProperties throws, for example on a
                        // non-numeric countdown value, CloseAction is not reached and the dialog
                        // stays open.
                        this.SaveProperties();
                        this.CloseAction();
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
                        // Nothing is written back, so App.tbBlockManage and Settings.Default keep
                        // the values they had when the dialog loaded.
                        this.CloseAction();
                    });
                return this._negaCommand;
            }
        }

        private RelayCommand _referCommand;
        public ICommand ReferCommand
        {
            get
            {
                if (this._referCommand == null)
                    this._referCommand = new RelayCommand((param) =>
                    {
                        // The separator is appended so the stored path always ends in a backslash;
                        // a cancelled dialog leaves both paths unchanged.
                        var path = TeachBoard.Common.FileManager.GetOutputFilePath(string.Empty);
                        if (!string.IsNullOrEmpty(path))
                        {
                            // The parameter names the target box; any value other than the two
                            // cases leaves both paths unchanged.
                            var fname = param as string;
                            switch (fname)
                            {
                                case "blockBox":
                                    // A chosen folder such as C:\Blocks is stored as C:\Blocks\.
                                    this.BlocksPath = path + @"\"; break;
                                case "contentBox":
                                    this.ContentsPath = path + @"\"; break;
                            }
                        }
                    });
                return this._referCommand;
            }
        }

        private RelayCommand _openCommand;
        public ICommand OpenCommand
        {
            get
            {
                if (this._openCommand == null)
                    this._openCommand = new RelayCommand((param) =>
                    {
                        // A null or non-string parameter gives null here, which Directory.Exists
                        // reports as not existing, so nothing opens.
                        var path = param as string;
                        // Only an existing folder is opened; other parameters are ignored.
                        if (Directory.Exists(path))
                            Process.Start(path);
                    });
                return this._openCommand;
            }
        }

        private RelayCommand _cmdCheckUpdate;
        public ICommand CmdCheckUpdate
        {
            get
            {
                if (this._cmdCheckUpdate == null)
                    this._cmdCheckUpdate = new RelayCommand((param) =>
                    {
                        // UpdateWindowを起動し，処理が戻る時には更新確認の成功もしくは中止のフラグが立っているときのみ返ってくる．
                        var vm = new UpdateViewModel(false, this.sysVersion);
                        // The owner is closed only when the returned model reports IsUpdate.
                        if ((this.UpdateFunction(vm) as UpdateViewModel).IsUpdate)
                        {
                            // Set before CloseAction so code that handles the close can already
                            // read OwnerClose as true.
                            this.OwnerClose = true;
                            this.CloseAction();
                        }
                    });
                return this._cmdCheckUpdate;
            }
        }

        private RelayCommand _countupCommand;
        private RelayCommand _countdownCommand;
        public ICommand CountUpCommand
        {
            get
            {
                if (this._countupCommand == null)
                    this._countupCommand = new RelayCommand((e) =>
                    {
                        // int.Parse throws on empty or non-numeric text, so the command fails
                        // instead of guessing a value.
                        var cnt = int.Parse(this.CountdownValue);
                        // Upper bound 10: "9" becomes "10" and "10" stays "10"; a larger typed
                        // value such as "15" is written back unchanged.
                        if (cnt < 10)
                            cnt++;
                        this.CountdownValue = cnt.ToString();
                    });
                return this._countupCommand;
            }
        }

        public ICommand CountDownCommand
        {
            get
            {
                if (this._countdownCommand == null)
                    this._countdownCommand = new RelayCommand((e) =>
                    {
                        var cnt = int.Parse(this.CountdownValue);
                        // Lower bound 0: "1" becomes "0" and "0" stays "0"; a negative typed value
                        // is left as it is.
                        if (cnt > 0)
                            cnt--;
                        this.CountdownValue = cnt.ToString();
                    });
                return this._countdownCommand;
            }
        }

        #endregion

        #region System-IF Property

        /// <summary>
        /// Number of sequence letters matched so far, from 0 up to 9; cleared by a wrong key, by a
        /// completed sequence, or by graceTimer.
        /// </summary>
        private uint keyCounter;
        /// <summary>
        /// キー入力情報．T,H,I,N,K,B,O,A,R,D の順に入力すると，管理者設定の表示が切り替わる．
        /// </summary>
        /// <param name="key"></param>
        public void KeyChecker(Key key)
        {
            switch (key)
            {
                // T always restarts the sequence at 1, even partway through, so T,H,T leaves the
                // counter at 1, not 0.
                case Key.T:
                    this.keyCounter = 1;
                    break;
                case Key.H:
                    // Each middle letter advances only from the exact previous step: H after T
                    // moves 1 to 2, while H with the counter at 0 or 3 drops it to 0.
                    this.keyCounter = (this.keyCounter == 1) ? this.keyCounter + 1 : 0;
                    break;
                case Key.I:
                    this.keyCounter = (this.keyCounter == 2) ? this.keyCounter + 1 : 0;
                    break;
                case Key.N:
                    this.keyCounter = (this.keyCounter == 3) ? this.keyCounter + 1 : 0;
                    break;
                case Key.K:
                    this.keyCounter = (this.keyCounter == 4) ? this.keyCounter + 1 : 0;
                    break;
                case Key.B:
                    this.keyCounter = (this.keyCounter == 5) ? this.keyCounter + 1 : 0;
                    break;
                case Key.O:
                    this.keyCounter = (this.keyCounter == 6) ? this.keyCounter + 1 : 0;
                    break;
                case Key.A:
                    this.keyCounter = (this.keyCounter == 7) ? this.keyCounter + 1 : 0;
                    break;
                case Key.R:
                    this.keyCounter = (this.keyCounter == 8) ? this.keyCounter + 1 : 0;
                    break;
                case Key.D:
                    // The toggle happens only when all nine earlier letters arrived in order.
                    if (this.keyCounter == 9)
                    {
                        // 切り替え判断
                        App.SysAdMode = !App.SysAdMode;
                        // The view follows the new mode, so entering the sequence again hides the
                        // admin settings once more.
                        this.HiddenSettingView = !App.SysAdMode ? Visibility.Collapsed : Visibility.Visible;
                    }
                    // Reset whether or not the toggle happened, so every attempt starts from T.
                    this.keyCounter = 0;
                    break;
                default:
                    // Any key outside the sequence breaks it, including modifier keys pressed
                    // while typing.
                    this.keyCounter = 0;
                    break;
            }

            // Restarting the timer on every key gives each key a fresh 3 second window before
            // progress is dropped.
            if (this.graceTimer.IsEnabled)
                this.graceTimer.Stop();
            this.graceTimer.Start();
        }

        /// <summary>
        /// Fires once after GraceMillis without a key and clears partial progress.
        /// </summary>
        private void graceTimer_Tick(object sender, EventArgs e)
        {
            (sender as DispatcherTimer).Stop();
            // Dropping partial progress means a slow typist must start again from T.
            this.keyCounter = 0;
        }
        /// <summary>
        /// Created in the constructor; KeyChecker restarts it on every key and graceTimer_Tick
        /// stops it.
        /// </summary>
        private DispatcherTimer graceTimer;
        /// <summary>
        /// Three seconds of idle time between keys before progress is cleared.
        /// </summary>
        private const int GraceMillis = 3000;
        #endregion

        #region Constructor
        /// <summary>
        /// Builds only the timer and view state; labels and settings stay empty until
        /// LoadingProcess runs.
        /// </summary>
        public SettingsViewModel(string sysver)
        {
            // ユーザ操作専用設定追加．キーボードから特定のキー列を入力した時に，隠し設定を表示する．
            this.keyCounter = 0;
            // A DispatcherTimer ticks on the thread that made it, so keyCounter is only touched
            // from the UI thread.
            this.graceTimer = new DispatcherTimer();
            // With this interval, the tick fires 3000 ms after the most recent key, since each key
            // restarts the timer.
            this.graceTimer.Interval = TimeSpan.FromMilliseconds(GraceMillis);
            this.graceTimer.Tick += new EventHandler(this.graceTimer_Tick);
            this.sysVersion = sysver;
            this.OwnerClose = false;
            // Starts from the current App.SysAdMode, so the admin view stays shown across dialog
            // openings once enabled.
            this.HiddenSettingView = App.SysAdMode ? Visibility.Visible : Visibility.Collapsed;
        }
        #endregion

        #region Load & Save & Close

        /// <summary>
        /// The licence must be read before LoadUIControlText, which picks the licence text from
        /// tbLicense.
        /// </summary>
        public void LoadingProcess(ImageSource icon, string title)
        {
            // LicenseFactors読込み
            var licMan = new TB_UAM();
            // May be null; LoadUIControlText treats that case as an unlicensed state.
            this.tbLicense = licMan.ReadLicenseFile();

            // Also creates tbLocalize, which ClearCommand and ClosingProcess need afterwards.
            this.LoadUIControlText();

            // The caller's title text is shown as the version line.
            this.SystemVersion = title;

            // Fills the editable copies after the labels, so the form opens with current stored
            // values.
            this.LoadProperties();

            // Copies the window icon into a new bitmap; the cast throws if icon is not a
            // BitmapSource.
            var iconSource = new WriteableBitmap(BitmapFrame.Create((BitmapSource)icon));
            // Held as a new bitmap so the view binds to this copy rather than to the window's own
            // icon source.
            this.SystemIcon = iconSource;
        }

        private void LoadUIControlText()
        {
            // Every lookup below uses this one instance with category "C" and a ControlMessageID
            // cast to int.
            this.tbLocalize = new TB_Localize("2000");
            this.SettingsTitle = this.tbLocalize.StatusAndControlMessageSearch("C", (int)ControlMessageID.SETTINGS_TITLE, null);
            this.PosiText = this.tbLocalize.StatusAndControlMessageSearch("C", (int)ControlMessageID.SETTINGS_POSI_TEXT, null);
            this.NegaText = this.tbLocalize.StatusAndControlMessageSearch("C", (int)ControlMessageID.SETTINGS_NEGA_TEXT, null);
            this.ClearText = this.tbLocalize.StatusAndControlMessageSearch("C", (int)ControlMessageID.SETTINGS_CLER_TEXT, null);
            this.ReferText = this.tbLocalize.StatusAndControlMessageSearch("C", (int)ControlMessageID.SETTINGS_REFER_TEXT, null);
            this.OpenText = this.tbLocalize.StatusAndControlMessageSearch("C", (int)ControlMessageID.SETTINGS_OPEN_TEXT, null);
            this.GeneralHeader = this.tbLocalize.StatusAndControlMessageSearch("C", (int)ControlMessageID.SETTINGS_GENERAL_HEADER, null);
            this.CreationHeader = this.tbLocalize.StatusAndControlMessageSearch("C", (int)ControlMessageID.SETTINGS_CREATION_HEADER, null);
            this.BlocksText = this.tbLocalize.StatusAndControlMessageSearch("C", (int)ControlMessageID.SETTINGS_BLOCKS_TEXT, null);
            this.ContentsText = this.tbLocalize.StatusAndControlMessageSearch("C", (int)ControlMessageID.SETTINGS_CONTENTS_TEXT, null);
            this.PressAndHoldText = this.tbLocalize.StatusAndControlMessageSearch("C", (int)ControlMessageID.SETTINGS_PRESS_AND_HOLD_TEXT, null);
            this.RestartText = this.tbLocalize.StatusAndControlMessageSearch("C", (int)ControlMessageID.SETTINGS_RESTART_TEXT, null);
            this.UIStartupUpdate = this.tbLocalize.StatusAndControlMessageSearch("C", (int)ControlMessageID.SETTINGS_APP_STARTUP_UPDATE, null);
            this.UICheckUpdate = this.tbLocalize.StatusAndControlMessageSearch("C", (int)ControlMessageID.SETTINGS_APP_IMMED_UPDATE, null);
            this.CursorText = this.tbLocalize.StatusAndControlMessageSearch("C", (int)ControlMessageID.SETTINGS_CURSOR_TEXT, null);
            this.ProductSideText = this.tbLocalize.StatusAndControlMessageSearch("C", (int)ControlMessageID.SETTINGS_PRODUCT_SIDE_TEXT, null);
            this.LeftSideText = this.tbLocalize.StatusAndControlMessageSearch("C", (int)ControlMessageID.SETTINGS_LEFT_SIDE_TEXT, null);
            this.RightSideText = this.tbLocalize.StatusAndControlMessageSearch("C", (int)ControlMessageID.SETTINGS_RIGHT_SIDE_TEXT, null);
            this.ProductColumnText = this.tbLocalize.StatusAndControlMessageSearch("C", (int)ControlMessageID.SETTINGS_PRODUCT_COLUMN_TEXT, null);
            this.SingleText = this.tbLocalize.StatusAndControlMessageSearch("C", (int)ControlMessageID.SETTINGS_SINGLE_TEXT, null);
            this.MultipleText = this.tbLocalize.StatusAndControlMessageSearch("C", (int)ControlMessageID.SETTINGS_MULTIPLE_TEXT, null);
            this.InformationHeader = this.tbLocalize.StatusAndControlMessageSearch("C", (int)ControlMessageID.SETTINGS_INFORMATION_HEADER, null);
            this.VersionLabel = this.tbLocalize.StatusAndControlMessageSearch("C", (int)ControlMessageID.SETTINGS_VERSION_LABEL, null);
            this.LicenseLabel = this.tbLocalize.StatusAndControlMessageSearch("C", (int)ControlMessageID.SETTINGS_LICENSE_LABEL, null);
            // The licence text comes from one of two message ids depending on tbLicense.
            this.WebsiteLabel = this.tbLocalize.StatusAndControlMessageSearch("C", (int)ControlMessageID.APP_INFORMATION_AUTHOR_TEXT, null);
            // A missing licence file is treated the same as licence type NONE.
            if (this.tbLicense == null || this.tbLicense.Type == LicenseType.NONE)
                this.LicenseInfo = this.tbLocalize.StatusAndControlMessageSearch("C", (int)ControlMessageID.APP_INFORMATION_NONE_LICENSE, null);
            else
                this.LicenseInfo = this.tbLocalize.StatusAndControlMessageSearch("C", (int)ControlMessageID.APP_INFORMATION_VALID_LICENSE, null);
            this.Website01 = this.tbLocalize.StatusAndControlMessageSearch("C", (int)ControlMessageID.APP_INFORMATION_WEBSITE_TEXT, null);

            // 表示を未対応修正
            this.CountdownText = "Enable countdown";
        }

        private void LoadProperties()
        {
            // Reads the manager's live fields, so a reload after SettingDataLoad shows whatever
            // was last loaded.
            var tbmanage = App.tbBlockManage;

            this.BlocksPath = tbmanage.blockDataStorePath;
            this.ContentsPath = tbmanage.contentsDataStorePath;

            this.IsPressAndHold = Settings.Default.PressAndHoldEnabled;
            this.IsStartupUpdate = Settings.Default.CheckUpdate;

            this.CursorIndication = tbmanage.productionBarCursorViewVisibleStatus;

            // Both layout flags come from one layout value; SaveProperties writes it back as a
            // whole.
            var viewlayout = tbmanage.productionBarViewLayout;
            this.SideChecked = viewlayout.horizontalViewLayout;
            this.ColumnsChecked = viewlayout.columnViewLayout;

            // Countdown設定
            this.CountdownEnable = Settings.Default.CountDownEnable;
            // The stored number becomes text for the binding, e.g. 5 becomes "5".
            this.CountdownValue = Settings.Default.CountDownTimer.ToString();
        }

        /// <summary>
        /// Call only after LoadingProcess, since tbLocalize is created there.
        /// </summary>
        public void ClosingProcess()
        {
            // Releases the localizer made in LoadUIControlText; calling this twice or before
            // LoadingProcess reaches a disposed or null instance.
            this.tbLocalize.Dispoase();
        }

        private void SaveProperties()
        {
            var tbmanage = App.tbBlockManage;

            // Paths are stored exactly as shown, including the trailing backslash that
            // ReferCommand adds.
            tbmanage.blockDataStorePath = this.BlocksPath;
            tbmanage.contentsDataStorePath = this.ContentsPath;

            Settings.Default.PressAndHoldEnabled = this.IsPressAndHold;
            Settings.Default.CheckUpdate = this.IsStartupUpdate;

            tbmanage.productionBarCursorViewVisibleStatus = this.CursorIndication;

            // The layout is read, changed and assigned back so tbmanage gets the updated value.
            var viewlayout = tbmanage.productionBarViewLayout;
            viewlayout.horizontalViewLayout = this.SideChecked;
            viewlayout.columnViewLayout = this.ColumnsChecked;
            // Assigning the changed layout back through the property hands the manager the updated
            // flags.
            tbmanage.productionBarViewLayout = viewlayout;

            // Countdown設定
            Settings.Default.CountDownEnable = this.CountdownEnable;
            // If parsing throws here, the assignments above have already changed the in-memory
            // settings, but Settings.Default.Save and SettingDataSave below do not run.
            Settings.Default.CountDownTimer = int.Parse(this.CountdownValue);

            // 最後に，変更情報を保存するとともに再読込を実施
            Settings.Default.Save();
            // The manager saves and then reloads, so its fields match what was just written.
            tbmanage.SettingDataSave();
            tbmanage.SettingDataLoad();
        }

        /// <summary>
        /// Tries the default handler first, then explorer.exe, then iexplore.exe; a failure in the
        /// last one is not caught.
        /// </summary>
        public void RequestNavigate(Uri req)
        {
            try
            {
                // Asks the system to open the address with its default handler.
                Process.Start(req.ToString());
            }
            catch (Exception)
            {
                try
                {
                    // Second try: hands the address to the Windows shell process as an argument.
                    Process.Start(new ProcessStartInfo("explorer.exe", req.ToString()));
                }
                catch (Exception)
                {
                    Process.Start("iexplore.exe", req.ToString());
                }
            }
        }
        #endregion
    }
}
