using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

using TB3_Class;
using TB3_System.ViewModels;
using TeachBoard.Data;
using TeachBoard.Decode;
using TeachBoard.Encode;
using TeachBoardEditor.Model;
using TeachBoardEditor.Properties;

namespace TeachBoardEditor.ViewModel
{
	/// <summary>
	/// View model of the main window: the block list of the recorder's block folder, the preview,
	/// the line of blocks and its encoding into a content file.
	/// </summary>
	internal class MainViewModel : ViewModelBase
	{
		#region 定数

		/// <summary>
		/// Sections of the language file: the editor's messages and the texts of each block item
		/// (edit, pause, chapter).
		/// </summary>
		private const string MessageHeader = "5000";
		private const string ItemTextHeader = "5001";

		/// <summary>
		/// Entry numbers of section 5000. NoItem to ExceptionType follow PrerequisiteResult.
		/// </summary>
		private enum EditorMessage
		{
			Caption,
			NoItem,
			InvalidName,
			InvalidPasswords,
			LengthOver,
			SavePathNotExist,
			ExceptionType,
			Encoded,
			DeleteQuestion,
			CloseQuestion,
			Encoding,
			Unsupported,
			PlayFailed,
			NotFound,
			ImportFolder,
			OutputFolder,
			ShotTitle,
			ShotFilter,
			EncodeStart,
			EncodeImport,
			EncodeExport,
			Loading,
			RenameFailed,
		}

		#endregion

		#region フィールド

		private BlockListWatcher watcher;
		private ResourcePlayer player;
		private DispatcherTimer positionTimer;
		private TeachBoardFileConverter converter;
		private TaskScheduler uiScheduler;
		private List<MessageResult> messages = new List<MessageResult>();
		private string[] itemTexts = new string[0];
		private Point startPoint;
		private bool resumePlaying;
		private bool positionUpdating;
		private bool lineSaved = true;

		#endregion

		#region プロパティ（ブロックリスト）

		public BlockListItems BlockListItems { get; private set; }

		private SortOrder _sortorder;
		public SortOrder SortOrder
		{
			get { return _sortorder; }
			set { _sortorder = value; RaisePropertyChanged(nameof(SortOrder)); ApplySort(); }
		}

		private string _blockdirectory;
		public string BlockDirectory
		{
			get { return _blockdirectory; }
			private set { _blockdirectory = value; RaisePropertyChanged(nameof(BlockDirectory)); }
		}

		private bool _isloading;
		public bool IsLoading
		{
			get { return _isloading; }
			set { _isloading = value; RaisePropertyChanged(nameof(IsLoading)); }
		}

		private int _loaditems;
		public int LoadItems
		{
			get { return _loaditems; }
			set { _loaditems = value; RaisePropertyChanged(nameof(LoadItems)); }
		}

		private int _maxitems;
		public int MaxItems
		{
			get { return _maxitems; }
			set { _maxitems = value; RaisePropertyChanged(nameof(MaxItems)); }
		}

		private object _blocklistselectedvalue;
		/// <summary>
		/// Selecting a block opens its preview.
		/// </summary>
		public object BlockListSelectedValue
		{
			get { return _blocklistselectedvalue; }
			set
			{
				_blocklistselectedvalue = value;
				RaisePropertyChanged(nameof(BlockListSelectedValue));
				OpenPreview(value as ExBlockItem);
			}
		}

		public bool ExtDragItemEnabled { get; private set; }

		#endregion

		#region プロパティ（ブロックライン）

		public BlockLineItems BlockLineItems { get; private set; }

		private object _blocklineselectedvalue;
		public object BlockLineSelectedValue
		{
			get { return _blocklineselectedvalue; }
			set
			{
				_blocklineselectedvalue = value;
				RaisePropertyChanged(nameof(BlockLineSelectedValue));
				if (value is ExBlockItem item)
				{
					OpenPreview(item);
				}
			}
		}

		public bool IntDragItemEnabled { get; private set; }

		private string _linecount;
		public string LineCount
		{
			get { return _linecount; }
			set { _linecount = value; RaisePropertyChanged(nameof(LineCount)); }
		}

		private string _linesize;
		public string LineSize
		{
			get { return _linesize; }
			set { _linesize = value; RaisePropertyChanged(nameof(LineSize)); }
		}

		private string _linetime;
		public string LineTime
		{
			get { return _linetime; }
			set { _linetime = value; RaisePropertyChanged(nameof(LineTime)); }
		}

		#endregion

		#region プロパティ（プレビュー）

		private ImageSource _previewimage;
		public ImageSource PreviewImage
		{
			get { return _previewimage; }
			set { _previewimage = value; RaisePropertyChanged(nameof(PreviewImage)); }
		}

		/// <summary>
		/// The player makes new bitmaps at every Open, so these are announced again after each one.
		/// </summary>
		public ImageSource PreviewActual { get { return player?.ActualBitmap?.DrawingBitmap; } }
		public ImageSource PreviewInterim { get { return player?.InterimBitmap?.DrawingBitmap; } }
		public ImageSource PreviewCursor { get { return player?.CursorBitmap?.DrawingBitmap; } }

		private double _seekvalue;
		/// <summary>
		/// Position in milliseconds. A change from the seek bar moves the player there; the
		/// position timer's own updates do not.
		/// </summary>
		public double SeekValue
		{
			get { return _seekvalue; }
			set
			{
				_seekvalue = value;
				RaisePropertyChanged(nameof(SeekValue));
				if (!positionUpdating && player != null && player.Resource != null)
				{
					player.SpecifyDraw(value);
				}
			}
		}

		private double _seekmaximum;
		public double SeekMaximum
		{
			get { return _seekmaximum; }
			set { _seekmaximum = value; RaisePropertyChanged(nameof(SeekMaximum)); }
		}

		private bool _isplaying;
		public bool IsPlaying
		{
			get { return _isplaying; }
			set { _isplaying = value; RaisePropertyChanged(nameof(IsPlaying), nameof(PlayIcon)); }
		}

		public ImageSource PlayIcon { get { return GetIcon(IsPlaying ? "pause" : "play"); } }

		private string _previewtimetext;
		public string PreviewTimeText
		{
			get { return _previewtimetext; }
			set { _previewtimetext = value; RaisePropertyChanged(nameof(PreviewTimeText)); }
		}

		#endregion

		#region プロパティ（エンコード）

		private ConvertType _converttype;
		public ConvertType ConvertType
		{
			get { return _converttype; }
			set { _converttype = value; RaisePropertyChanged(nameof(ConvertType)); }
		}

		private bool _passwordenabled;
		public bool PasswordEnabled
		{
			get { return _passwordenabled; }
			set { _passwordenabled = value; RaisePropertyChanged(nameof(PasswordEnabled)); }
		}

		private string _passwords = string.Empty;
		public string Passwords
		{
			get { return _passwords; }
			set { _passwords = value; RaisePropertyChanged(nameof(Passwords)); }
		}

		public int PasswordsLimit { get { return EditorCommon.LengthLimit; } }

		private string _contentname = string.Empty;
		public string ContentName
		{
			get { return _contentname; }
			set { _contentname = value; RaisePropertyChanged(nameof(ContentName)); }
		}

		private string _outputdirectory;
		public string OutputDirectory
		{
			get { return _outputdirectory; }
			set { _outputdirectory = value; RaisePropertyChanged(nameof(OutputDirectory)); }
		}

		private bool _isprogress;
		public bool IsProgress
		{
			get { return _isprogress; }
			set { _isprogress = value; RaisePropertyChanged(nameof(IsProgress)); }
		}

		private double _progressvalue;
		public double ProgressValue
		{
			get { return _progressvalue; }
			set { _progressvalue = value; RaisePropertyChanged(nameof(ProgressValue)); }
		}

		private double _progressmaximum = 1;
		public double ProgressMaximum
		{
			get { return _progressmaximum; }
			set { _progressmaximum = value; RaisePropertyChanged(nameof(ProgressMaximum)); }
		}

		private string _progresstext;
		public string ProgressText
		{
			get { return _progresstext; }
			set { _progresstext = value; RaisePropertyChanged(nameof(ProgressText)); }
		}

		#endregion

		#region プロパティ（ウィンドウ）

		private string _windowtitle;
		public string WindowTitle
		{
			get { return _windowtitle; }
			set { _windowtitle = value; RaisePropertyChanged(nameof(WindowTitle)); }
		}

		private string _loadingtext;
		public string LoadingText
		{
			get { return _loadingtext; }
			set { _loadingtext = value; RaisePropertyChanged(nameof(LoadingText)); }
		}

		/// <summary>
		/// The toolbar, list, line and preview icons of the resources, by resource name.
		/// </summary>
		public Dictionary<string, ImageSource> Icons { get; private set; }

		private ImageSource _systemicon;
		public ImageSource SystemIcon
		{
			get { return _systemicon; }
			set { _systemicon = value; RaisePropertyChanged(nameof(SystemIcon)); }
		}

		#endregion

		#region コマンド

		public RelayCommand ImportCommand { get; private set; }
		public RelayCommand EditCommand { get; private set; }
		public RelayCommand FixCommand { get; private set; }
		public RelayCommand DeleteCommand { get; private set; }
		public RelayCommand ClearLineCommand { get; private set; }
		public RelayCommand PlayPauseCommand { get; private set; }
		public RelayCommand ShotCommand { get; private set; }
		public RelayCommand ChapterCommand { get; private set; }
		public RelayCommand SelectOutputCommand { get; private set; }
		public RelayCommand EncodeCommand { get; private set; }
		public RelayCommand OpenFolderCommand { get; private set; }
		public RelayCommand SystemCommand { get; private set; }
		public RelayCommand BackupCommand { get; private set; }
		public RelayCommand CloseCommand { get; private set; }

		#endregion

		#region コンストラクタ

		public MainViewModel()
		{
			BlockListItems = new BlockListItems();
			BlockLineItems = new BlockLineItems();
			BlockLineItems.CollectionChanged += BlockLineItems_CollectionChanged;
			Icons = new Dictionary<string, ImageSource>();

			ImportCommand = new RelayCommand(p => ImportBlocks(new[] { FileManager.SelectDirectory(Text(EditorMessage.ImportFolder)) }));
			EditCommand = new RelayCommand(p => EditSelected());
			FixCommand = new RelayCommand(p => FixNames());
			DeleteCommand = new RelayCommand(DeleteBlocks);
			ClearLineCommand = new RelayCommand(p => BlockLineItems.Clear());
			PlayPauseCommand = new RelayCommand(p => PlayPause());
			ShotCommand = new RelayCommand(p => SaveShot());
			ChapterCommand = new RelayCommand(p => ChapterMark(p as ExBlockItem));
			SelectOutputCommand = new RelayCommand(p => SelectOutput());
			EncodeCommand = new RelayCommand(p => Encode(), p => !IsProgress);
			OpenFolderCommand = new RelayCommand(p => FileManager.OpenDirectory(p as string));
			SystemCommand = new RelayCommand(p => LaunchProgram(EditorCommon.SystemExe));
			BackupCommand = new RelayCommand(p => LaunchProgram(EditorCommon.BackupExe));
			CloseCommand = new RelayCommand(p => Messenger.Default.Send(this, VoidMessageType.EditorClose));

			UpdateLineInfo();
		}

		#endregion

		#region ウィンドウから呼ばれる処理

		/// <summary>
		/// Startup: texts, folders, icons, the player, then the blocks on a background task; the
		/// watcher starts once they are listed.
		/// </summary>
		public void LoadingProcess()
		{
			uiScheduler = TaskScheduler.FromCurrentSynchronizationContext();

			messages = Multilanguage.GetAllLangMessage(MessageTypes.Dialog, MessageHeader, App.AppCulture.LCID);
			itemTexts = Multilanguage.GetAllLangMessage(MessageTypes.Dialog, ItemTextHeader, App.AppCulture.LCID).Select(m => m.MessageBody).ToArray();
			WindowTitle = Text(EditorMessage.Caption);
			LoadingText = Text(EditorMessage.Loading);

			// The recorder's store folders; an empty registry gives the folders under Documents.
			string blockPath = null;
			string contentsPath = null;
			new TB_Setting(EditorCommon.SystemName).StorePathNameLoad(false, ref blockPath, ref contentsPath);
			string root = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), EditorCommon.SystemName);
			BlockDirectory = string.IsNullOrEmpty(blockPath) ? Path.Combine(root, EditorCommon.BlocksName) : blockPath;
			if (string.IsNullOrEmpty(contentsPath))
			{
				contentsPath = Path.Combine(root, EditorCommon.ContentsName);
			}
			OutputDirectory = CreateDirectory(contentsPath) ? contentsPath : EditorCommon.DesktopOutput;
			CreateDirectory(BlockDirectory);

			foreach (var name in new[] { "import", "edit", "rename", "dust", "clear", "sort", "play", "pause", "shot",
				"chapter", "chapter_off", "create", "backup", "close", "preview", "prehidden", "loading", "noimage" })
			{
				Icons[name] = GetResourceImage(name);
			}
			RaisePropertyChanged(nameof(Icons), nameof(PlayIcon));
			SystemIcon = GetExeImage(EditorCommon.SystemExe);

			player = CreatePlayer();
			positionTimer = new DispatcherTimer();
			positionTimer.Interval = TimeSpan.FromMilliseconds(100);
			positionTimer.Tick += PositionTimer_Tick;
			positionTimer.Start();

			LoadBlocks();
		}

		/// <summary>
		/// False while encoding, or when the unsaved line is to be kept.
		/// </summary>
		public bool PreClosingCheck()
		{
			if (converter != null)
			{
				Dialog(EditorMessage.Encoding);
				return false;
			}
			if (!lineSaved && BlockLineItems.Count > 0
				&& Dialog(EditorMessage.CloseQuestion, MessageBoxButton.YesNo) != MessageBoxResult.Yes)
			{
				return false;
			}

			if (watcher != null)
			{
				watcher.WatchStop();
				watcher.Dispose();
				watcher = null;
			}
			positionTimer?.Stop();
			player?.Dispose();
			player = null;
			return true;
		}

		/// <summary>
		/// Space plays or pauses the preview, F2 renames the selected block. Keys typed into a text
		/// box bubble up here too and are left alone.
		/// </summary>
		public void KeyChecker(Key key)
		{
			if (Keyboard.FocusedElement is TextBoxBase)
			{
				return;
			}

			switch (key)
			{
			case Key.Space:
				PlayPause();
				break;
			case Key.F2:
				EditSelected();
				break;
			}
		}

		public DependencyObject FindTypeItem(DependencyObject obj, Type type)
		{
			while (obj != null && !type.IsInstanceOfType(obj))
			{
				obj = (obj is Visual || obj is System.Windows.Media.Media3D.Visual3D)
					? VisualTreeHelper.GetParent(obj)
					: LogicalTreeHelper.GetParent(obj);
			}
			return obj;
		}

		public void SetStartPoint(Point p)
		{
			startPoint = p;
		}

		public bool BlockItemsDragStart(Point p)
		{
			return Math.Abs(p.X - startPoint.X) >= SystemParameters.MinimumHorizontalDragDistance
				|| Math.Abs(p.Y - startPoint.Y) >= SystemParameters.MinimumVerticalDragDistance;
		}

		/// <summary>
		/// The selected blocks in the order they stand in their list, as the drag data the line
		/// reads back.
		/// </summary>
		public IList<ExBlockItem> BlockItemsCasting(IList selected)
		{
			var items = selected.Cast<ExBlockItem>().ToList();
			IList source = items.Count > 0 && BlockLineItems.Contains(items[0]) ? (IList)BlockLineItems : BlockListItems;
			return items.OrderBy(i => source.IndexOf(i)).ToList();
		}

		#endregion

		#region ブロックリスト

		/// <summary>
		/// Files and folders from Explorer are accepted; blocks dragged from the list or the line
		/// are not.
		/// </summary>
		public bool BlockListItemEnabledCheck(DragEventArgs e)
		{
			var paths = e.Data.GetDataPresent(DataFormats.FileDrop) ? e.Data.GetData(DataFormats.FileDrop) as string[] : null;
			ExtDragItemEnabled = paths != null
				&& paths.Any(p => Directory.Exists(p) || FileManager.GetItemType(p) != ItemType.Other);
			return ExtDragItemEnabled;
		}

		public void BlockListItemsAdd(DragEventArgs e)
		{
			ImportBlocks(e.Data.GetData(DataFormats.FileDrop) as string[]);
		}

		public void SelectItemToLine()
		{
			SelectItemToLine(BlockListSelectedValue);
		}

		/// <summary>
		/// The line gets a copy, so one block can stand there more than once with its own chapter
		/// and pause.
		/// </summary>
		public void SelectItemToLine(object item)
		{
			if (item is ExBlockItem block)
			{
				BlockLineItems.Add(block.ShallowCopy());
			}
		}

		/// <summary>
		/// Ends the in-place renaming. A name that could not be given to the files is put back.
		/// </summary>
		public void ListItemLostFocus(object content)
		{
			var item = content as ExBlockItem;
			if (item == null)
			{
				return;
			}

			item.EditSign = false;
			var stored = Path.GetFileNameWithoutExtension(item.ImagePath);
			if (item.FileName != stored)
			{
				item.FileName = stored;
				Dialog(EditorMessage.RenameFailed);
			}
		}

		/// <summary>
		/// Copies the blocks found in the given files and folders into the block folder under new
		/// numbers; the watcher then lists them.
		/// </summary>
		private void ImportBlocks(IEnumerable<string> paths)
		{
			if (paths == null)
			{
				return;
			}

			var found = new List<Tuple<string, ItemFactor>>();
			foreach (var dir in paths.Where(p => !string.IsNullOrEmpty(p) && Directory.Exists(p)))
			{
				found.AddRange(FileManager.GetBlockContents(dir).Select(f => Tuple.Create(dir, f)));
			}
			foreach (var group in paths.Where(p => !string.IsNullOrEmpty(p) && File.Exists(p))
				.GroupBy(p => Path.Combine(Path.GetDirectoryName(p), Path.GetFileNameWithoutExtension(p))))
			{
				var dir = Path.GetDirectoryName(group.Key);
				var factor = FileManager.GetBlockContent(dir, Path.GetFileName(group.Key));
				if (factor.IsGathered())
				{
					found.Add(Tuple.Create(dir, factor));
				}
			}

			foreach (var block in found)
			{
				// Blocks of the block folder itself are already listed.
				if (string.Equals(Path.GetFullPath(block.Item1).TrimEnd(Path.DirectorySeparatorChar),
					Path.GetFullPath(BlockDirectory).TrimEnd(Path.DirectorySeparatorChar), StringComparison.OrdinalIgnoreCase))
				{
					continue;
				}

				try
				{
					var src = Path.Combine(block.Item1, block.Item2.Name);
					var dest = Path.Combine(BlockDirectory, string.Format("{0:0000}", FileManager.GetNewBlockNumber(BlockDirectory)));
					File.Copy(src + block.Item2.ImageType, dest + block.Item2.ImageType);
					File.Copy(src + block.Item2.SoundType, dest + block.Item2.SoundType);
					File.Copy(src + block.Item2.DrawType, dest + block.Item2.DrawType);
				}
				catch (Exception ex)
				{
					Console.WriteLine(ex);
				}
			}
		}

		private void EditSelected()
		{
			if (BlockListSelectedValue is ExBlockItem item)
			{
				item.EditSign = true;
			}
		}

		/// <summary>
		/// Puts the prefix in front of every block name that does not start with it yet.
		/// </summary>
		private void FixNames()
		{
			var fixvm = new NamefixViewModel();
			var message = new WindowMessage(this) { Type = WindowMessageType.Fix, Context = fixvm };
			Messenger.Default.Send(this, message);
			if (message.Result != true)
			{
				return;
			}

			bool failed = false;
			foreach (var item in BlockListItems.ToList())
			{
				if (item.FileName.StartsWith(fixvm.PrefixText))
				{
					continue;
				}
				try
				{
					item.FileName = fixvm.PrefixText + item.FileName;
				}
				catch (Exception ex)
				{
					Console.WriteLine(ex);
					item.FileName = Path.GetFileNameWithoutExtension(item.ImagePath);
					failed = true;
				}
			}
			ApplySort();

			if (failed)
			{
				Dialog(EditorMessage.RenameFailed);
			}
		}

		/// <summary>
		/// Deletes the selected blocks from the block folder, and their copies from the line.
		/// </summary>
		private void DeleteBlocks(object selected)
		{
			var items = selected is IList list ? list.OfType<ExBlockItem>().ToList() : new List<ExBlockItem>();
			if (items.Count == 0 || Dialog(EditorMessage.DeleteQuestion, MessageBoxButton.YesNo) != MessageBoxResult.Yes)
			{
				return;
			}

			// The sound being previewed is held open by the player.
			if (player != null && player.Resource != null && items.Any(i => i.ImagePath == player.Resource.ImagePath))
			{
				ClosePreview();
			}
			foreach (var item in items)
			{
				RemoveListItem(item);
				item.RemoveAllResource();
			}
		}

		private void LoadBlocks()
		{
			IsLoading = true;
			string dir = BlockDirectory;
			Task.Factory.StartNew(() =>
			{
				var items = new List<ExBlockItem>();
				var factors = Directory.Exists(dir) ? FileManager.GetBlockContents(dir) : new List<ItemFactor>();
				LoadItems = 0;
				MaxItems = factors.Count;
				foreach (var factor in factors)
				{
					// A block whose files vanished or cannot be read is left out.
					try
					{
						items.Add(new ExBlockItem(dir, factor, itemTexts));
					}
					catch (Exception ex)
					{
						Console.WriteLine(ex);
					}
					LoadItems++;
				}
				return items;
			}).ContinueWith(t =>
			{
				if (!t.IsFaulted)
				{
					foreach (var item in t.Result)
					{
						AddListItem(item);
					}
					ApplySort();
				}
				IsLoading = false;
				StartWatcher();
			}, uiScheduler);
		}

		private void StartWatcher()
		{
			if (!Directory.Exists(BlockDirectory))
			{
				return;
			}

			watcher = new BlockListWatcher(BlockDirectory);
			watcher.CreateCompleted += Watcher_CreateCompleted;
			watcher.DeletedItem += Watcher_DeletedItem;
			watcher.WatchStart();
		}

		private void Watcher_CreateCompleted(object sender, CreatedEventArgs e)
		{
			AddWatchedBlock(e.CreatedFactor, 10);
		}

		/// <summary>
		/// The watcher reports a block when its last file is created, which may be before that file
		/// is written; a block that cannot be read yet is tried again a little later. A block
		/// already listed (after a rename in this editor) is skipped.
		/// </summary>
		private void AddWatchedBlock(ItemFactor factor, int retry)
		{
			if (watcher == null || BlockListItems.Any(i => i.FileName == factor.Name))
			{
				return;
			}

			try
			{
				AddListItem(new ExBlockItem(BlockDirectory, factor, itemTexts));
				ApplySort();
			}
			catch (Exception ex)
			{
				Console.WriteLine(ex);
				if (retry > 0)
				{
					Task.Delay(500).ContinueWith(t => AddWatchedBlock(factor, retry - 1), uiScheduler);
				}
			}
		}

		/// <summary>
		/// Gives the watcher the parts of the deleted block, so it can follow the rest of them,
		/// and drops the block from the list and the line.
		/// </summary>
		private void Watcher_DeletedItem(object sender, DeletedEventArgs e)
		{
			var item = BlockListItems.FirstOrDefault(i => i.FileName == e.DeleteFactor.Name);
			if (item == null)
			{
				return;
			}

			e.DeleteFactor = new ItemFactor(item.FileName,
				Path.GetExtension(item.ImagePath).ToLower(),
				Path.GetExtension(item.SoundPath).ToLower(),
				Path.GetExtension(item.DrawPath).ToLower());
			if (player != null && player.Resource != null && player.Resource.ImagePath == item.ImagePath)
			{
				ClosePreview();
			}
			RemoveListItem(item);
		}

		private void AddListItem(ExBlockItem item)
		{
			item.PropertyChanged += ListItem_PropertyChanged;
			BlockListItems.Add(item);
		}

		private void RemoveListItem(ExBlockItem item)
		{
			BlockListItems.Remove(item);
			item.PropertyChanged -= ListItem_PropertyChanged;
			foreach (var copy in BlockLineItems.Where(l => l.ImagePath == item.ImagePath).ToList())
			{
				BlockLineItems.Remove(copy);
			}
		}

		/// <summary>
		/// FileName is announced before the files move. The preview lets go of the sound first, and
		/// once the move is done the line's copies are pointed at the new files. The line's copies
		/// carry this handler too (ShallowCopy), so their pause marks arrive here as well.
		/// </summary>
		private void ListItem_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			var item = sender as ExBlockItem;
			if (e.PropertyName == nameof(ExBlockItem.StopSign))
			{
				lineSaved = false;
			}
			if (e.PropertyName != nameof(ExBlockItem.FileName) || !BlockListItems.Contains(item))
			{
				return;
			}

			string oldImagePath = item.ImagePath;
			bool previewed = player != null && player.Resource != null && player.Resource.ImagePath == oldImagePath;
			if (previewed)
			{
				ClosePreview();
			}
			Dispatcher.CurrentDispatcher.BeginInvoke(new Action(() =>
			{
				for (int i = 0; i < BlockLineItems.Count; i++)
				{
					var old = BlockLineItems[i];
					if (old.ImagePath == oldImagePath && item.ImagePath != oldImagePath)
					{
						var copy = item.ShallowCopy();
						copy.ChapterSign = old.ChapterSign;
						copy.ChapterName = old.ChapterName;
						copy.StopSign = old.StopSign;
						BlockLineItems[i] = copy;
					}
				}
				if (previewed)
				{
					OpenPreview(item);
				}
			}));
		}

		private void ApplySort()
		{
			switch (SortOrder)
			{
			case SortOrder.NameAsc:
				BlockListItems.Sort(i => i.FileName);
				break;
			case SortOrder.NameDesc:
				BlockListItems.SortDescending(i => i.FileName);
				break;
			case SortOrder.TimeAsc:
				BlockListItems.Sort(i => i.DateModified);
				break;
			case SortOrder.TimeDesc:
				BlockListItems.SortDescending(i => i.DateModified);
				break;
			}
		}

		#endregion

		#region ブロックライン

		public bool BlockLineDragItemEnabledCheck(DragEventArgs e)
		{
			IntDragItemEnabled = GetDragItems(e).Count > 0;
			return IntDragItemEnabled;
		}

		public ExBlockItem GetBlockLineDragItem(DragEventArgs e)
		{
			return GetDragItems(e).FirstOrDefault();
		}

		/// <summary>
		/// Blocks from the list go in as copies before the item under the drop, or at the end.
		/// </summary>
		public void BlockLineDropItemsAdd(DragEventArgs e, int targetIndex)
		{
			InsertLineItems(GetDragItems(e).Select(i => i.ShallowCopy()).ToList(), targetIndex < 0 ? null : BlockLineItems[targetIndex]);
		}

		/// <summary>
		/// Blocks of the line move before the item under the drop, or to the end. A block that is
		/// not on the line goes in as a copy.
		/// </summary>
		public void BlockLineDropItemsReplace(DragEventArgs e, int targetIndex)
		{
			var items = GetDragItems(e);
			var target = targetIndex < 0 ? null : BlockLineItems[targetIndex];
			if (target != null && items.Contains(target))
			{
				return;
			}

			var moved = new List<ExBlockItem>();
			foreach (var item in items)
			{
				moved.Add(BlockLineItems.Remove(item) ? item : item.ShallowCopy());
			}
			InsertLineItems(moved, target);
		}

		public void LineItemsDelete(IList<ExBlockItem> items)
		{
			foreach (var item in items.ToList())
			{
				BlockLineItems.Remove(item);
			}
		}

		private static List<ExBlockItem> GetDragItems(DragEventArgs e)
		{
			return (e.Data.GetData(typeof(List<ExBlockItem>)) as List<ExBlockItem>) ?? new List<ExBlockItem>();
		}

		private void InsertLineItems(List<ExBlockItem> items, ExBlockItem target)
		{
			int index = target == null ? BlockLineItems.Count : BlockLineItems.IndexOf(target);
			foreach (var item in items)
			{
				BlockLineItems.Insert(index++, item);
			}
		}

		/// <summary>
		/// A marked chapter is cleared; otherwise its name is asked for.
		/// </summary>
		private void ChapterMark(ExBlockItem item)
		{
			if (item == null)
			{
				return;
			}

			if (item.ChapterSign)
			{
				item.ChapterSign = false;
				item.ChapterName = null;
			}
			else
			{
				// A new dialog model each time, so no closed dialog is reached through the messenger.
				var chaptervm = new ChapterNameViewModel(item.ChapterName ?? string.Empty);
				var message = new WindowMessage(this) { Type = WindowMessageType.Chapter, Context = chaptervm };
				Messenger.Default.Send(this, message);
				if (message.Result != true)
				{
					return;
				}
				item.ChapterName = chaptervm.ChapterText;
				item.ChapterSign = true;
			}
			lineSaved = false;
		}

		private void BlockLineItems_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			lineSaved = false;
			UpdateLineInfo();
		}

		private void UpdateLineInfo()
		{
			LineCount = BlockLineItems.Count.ToString();
			LineSize = ExBlockItem.FileSizeConversion(BlockLineItems.Sum(i => i.FileSizeByte));
			LineTime = ExBlockItem.PlayTimeConversion(BlockLineItems.Sum(i => i.PlayTimeMillis));
		}

		#endregion

		#region プレビュー

		private ResourcePlayer CreatePlayer()
		{
			var newplayer = new ResourcePlayer();
			newplayer.ResouceOpened += (s, e) => SeekMaximum = e.Duration.TotalMilliseconds;
			newplayer.ResouceFailed += (s, e) => Dialog(e.Unsupported ? EditorMessage.Unsupported : EditorMessage.PlayFailed);
			newplayer.ResouceEnded += (s, e) => IsPlaying = false;
			return newplayer;
		}

		private void OpenPreview(ExBlockItem item)
		{
			if (player == null || item == null)
			{
				return;
			}

			try
			{
				player.Open(item);
				PreviewImage = ImageExchanger.GetBitmap(item.ImagePath);
			}
			catch (Exception ex)
			{
				Console.WriteLine(ex);
				PreviewImage = null;
			}
			ResetPreviewState();
		}

		/// <summary>
		/// The player has no close of its own: a new one takes its place, which lets go of the
		/// sound file.
		/// </summary>
		private void ClosePreview()
		{
			if (player == null)
			{
				return;
			}

			player.Dispose();
			player = CreatePlayer();
			PreviewImage = null;
			ResetPreviewState();
		}

		private void ResetPreviewState()
		{
			SeekMaximum = 0;
			positionUpdating = true;
			SeekValue = 0;
			positionUpdating = false;
			IsPlaying = false;
			PreviewTimeText = string.Empty;
			RaisePropertyChanged(nameof(PreviewActual), nameof(PreviewInterim), nameof(PreviewCursor));
		}

		private void PositionTimer_Tick(object sender, EventArgs e)
		{
			if (player == null || player.Resource == null)
			{
				return;
			}

			IsPlaying = player.isPlaying;
			if (!player.Seeking)
			{
				positionUpdating = true;
				SeekValue = player.Current.TotalMilliseconds;
				positionUpdating = false;
			}
			PreviewTimeText = ExBlockItem.PlayTimeConversion(SeekValue) + " / " + ExBlockItem.PlayTimeConversion(SeekMaximum);
		}

		private void PlayPause()
		{
			if (player == null || player.Resource == null)
			{
				return;
			}

			if (player.isPlaying)
			{
				player.Pause();
			}
			else
			{
				player.Play();
			}
			IsPlaying = player.isPlaying;
		}

		public void SeekingStarted()
		{
			if (player == null)
			{
				return;
			}

			resumePlaying = player.isPlaying;
			player.Pause();
			player.Seeking = true;
		}

		public void SeekingCompleted()
		{
			if (player == null)
			{
				return;
			}

			player.SpecifyDraw(SeekValue);
			player.Seeking = false;
			if (resumePlaying)
			{
				player.Play();
			}
		}

		/// <summary>
		/// Saves the background with the strokes drawn so far as PNG or JPEG.
		/// </summary>
		private void SaveShot()
		{
			var background = PreviewImage as BitmapSource;
			if (background == null || player == null || player.Resource == null)
			{
				return;
			}

			var layers = new[] { background, PreviewActual as BitmapSource, PreviewInterim as BitmapSource, PreviewCursor as BitmapSource };
			var merged = ImageExchanger.BitmapMerge(background.PixelWidth, background.PixelHeight, TeachBoardDrawReproducer.DPI_DEFAULT, layers.Where(l => l != null).ToArray());
			string path = FileManager.SaveAsFile(Text(EditorMessage.ShotTitle), player.Resource.FileName + ".png",
				string.Format(EditorCommon.ImageFilter, Text(EditorMessage.ShotFilter)));
			if (!string.IsNullOrEmpty(path))
			{
				FileManager.OutputImageFile(path, merged);
			}
		}

		#endregion

		#region エンコード

		private void SelectOutput()
		{
			string dir = FileManager.SelectDirectory(Text(EditorMessage.OutputFolder));
			if (!string.IsNullOrEmpty(dir))
			{
				OutputDirectory = dir;
			}
		}

		/// <summary>
		/// The password is written one Shift-JIS byte per character, so only printable ASCII
		/// other than the space (0x21 to 0x7E) is allowed.
		/// </summary>
		private PrerequisiteResult PrerequisiteCheck()
		{
			if (BlockLineItems.Count == 0)
				return PrerequisiteResult.NoItem;
			if (string.IsNullOrEmpty(ContentName) || FileManager.CheckUnavailableFile(ContentName))
				return PrerequisiteResult.InvalidName;
			if (PasswordEnabled)
			{
				if (string.IsNullOrEmpty(Passwords) || Passwords.Any(c => c < '!' || c > '~'))
					return PrerequisiteResult.InvalidPasswords;
				if (Passwords.Length > EditorCommon.LengthLimit)
					return PrerequisiteResult.LengthOver;
			}
			if (string.IsNullOrEmpty(OutputDirectory) || !Directory.Exists(OutputDirectory))
				return PrerequisiteResult.SavePathNotExist;
			return PrerequisiteResult.OK;
		}

		private void Encode()
		{
			var check = PrerequisiteCheck();
			if (check != PrerequisiteResult.OK)
			{
				Dialog((EditorMessage)(int)check);
				return;
			}

			try
			{
				converter = new TeachBoardFileConverter(Path.Combine(OutputDirectory, ContentName), ConvertType, PasswordEnabled ? Passwords : string.Empty);
				foreach (var block in BlockLineItems)
				{
					converter.AddResource(block.ImagePath, block.DrawPath, block.SoundPath, block.ChapterSign ? block.ChapterName : string.Empty, block.StopSign);
				}
				converter.EncodeElapsed += Converter_EncodeElapsed;
				converter.EncodeCompletion += Converter_EncodeCompletion;

				ProgressText = Text(EditorMessage.EncodeStart);
				ProgressValue = 0;
				ProgressMaximum = 1;
				IsProgress = true;
				converter.Convert();
			}
			catch (Exception ex)
			{
				Console.WriteLine(ex);
				IsProgress = false;
				converter?.Dispose();
				converter = null;
				Dialog(EditorMessage.ExceptionType);
			}
		}

		private void Converter_EncodeElapsed(object sender, EncodeElapsedEventArgs e)
		{
			switch (e.State)
			{
			case EncodeState.Start:
				ProgressText = Text(EditorMessage.EncodeStart);
				break;
			case EncodeState.Import:
				ProgressText = Text(EditorMessage.EncodeImport);
				break;
			case EncodeState.Export:
				ProgressText = Text(EditorMessage.EncodeExport);
				break;
			}
			if (e.MaxValue > 0)
			{
				ProgressMaximum = e.MaxValue;
				ProgressValue = e.CurrentValue;
			}
		}

		/// <summary>
		/// Success is judged by the written file as well as by the state.
		/// </summary>
		private void Converter_EncodeCompletion(object sender, EncodeCompletionEventArgs e)
		{
			IsProgress = false;
			converter?.Dispose();
			converter = null;

			if (e.State == EncodeState.Complete && File.Exists(e.OutcomePath))
			{
				lineSaved = true;
				Dialog(EditorMessage.Encoded, MessageBoxButton.OK, e.OutcomePath);
				FileManager.OpenDirectory(Path.GetDirectoryName(e.OutcomePath));
			}
			else
			{
				Dialog(EditorMessage.ExceptionType);
			}
		}

		#endregion

		#region 補助

		/// <summary>
		/// A running copy is brought forward: a second start of the recorder would end the first.
		/// </summary>
		private void LaunchProgram(string exe)
		{
			if (!FileManager.CheckFileExists(exe, App.AppCurrent))
			{
				Dialog(EditorMessage.NotFound, MessageBoxButton.OK, exe);
				return;
			}

			var proc = ProcessManager.GetProcessByName(Path.GetFileNameWithoutExtension(exe));
			if (proc != null)
			{
				ProcessManager.ActiveWindow(proc);
			}
			else
			{
				Process.Start(Path.Combine(App.AppCurrent, exe));
			}
		}

		private static bool CreateDirectory(string dir)
		{
			try
			{
				return FileManager.CreateDirectory(dir);
			}
			catch (Exception ex)
			{
				Console.WriteLine(ex);
				return false;
			}
		}

		private ImageSource GetIcon(string name)
		{
			ImageSource icon;
			return Icons.TryGetValue(name, out icon) ? icon : null;
		}

		private static ImageSource GetResourceImage(string name)
		{
			try
			{
				var bitmap = Resources.ResourceManager.GetObject(name, Resources.Culture) as System.Drawing.Bitmap;
				return bitmap == null ? null : ImageExchanger.GetBitmap(bitmap, System.Drawing.Imaging.ImageFormat.Png);
			}
			catch (Exception ex)
			{
				Console.WriteLine(ex);
				return null;
			}
		}

		private static ImageSource GetExeImage(string exe)
		{
			var icon = FileManager.GetExeIcon(exe, App.AppCurrent);
			return icon == null ? null : ImageExchanger.ConvertIcon(icon);
		}

		private string Text(EditorMessage message)
		{
			int index = (int)message;
			return index < messages.Count ? messages[index].MessageBody : message.ToString();
		}

		private MessageBoxResult Dialog(EditorMessage message, MessageBoxButton button = MessageBoxButton.OK, string detail = null)
		{
			var dialog = new DialogBoxMessage(this)
			{
				Message = detail == null ? Text(message) : Text(message) + Environment.NewLine + detail,
				Caption = Text(EditorMessage.Caption),
				Button = button,
			};
			Messenger.Default.Send(this, dialog);
			return dialog.Result;
		}

		#endregion
	}
}
