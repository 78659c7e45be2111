/*
 * Holds shared constants for the editor: '|'-separated file-extension lists for images, sounds and
 * drawings, a fixed thumbnail size, folder name parts, the desktop path, executable names and
 * edition names, plus EditorElements, which holds a reference to the main window's elements.
 */
using System.Collections.ObjectModel;
using System.Windows.Controls;

using TeachBoardEditor.Properties;

namespace TeachBoardEditor.Model
{
	public abstract class EditorCommon
	{
		protected EditorCommon() { }

		/// <summary>
		/// Extensions are joined with '|' and keep their leading dot. For example, ".png" is the
		/// third entry of the image list.
		/// </summary>
		protected internal static readonly string EnableImageType = ".jpg|.jpeg|.png";
		protected internal static readonly string EnableSoundType = ".mp3|.wav|.wave";
		protected internal static readonly string EnableDrawType = ".pmd";

		protected internal static readonly int FixedThumbWidth = 56;
		protected internal static readonly int FixedThumbHeight = 42;

		protected internal static readonly string SystemName = "TeachBoard";
		protected internal static readonly string BlocksName = "Block";
		protected internal static readonly string ContentsName = "Contents";
		protected internal static readonly string TempName = "Tmp";

		/// <summary>
		/// Resolved once, when the class is first used, from the current user's Desktop special
		/// folder.
		/// </summary>
		protected internal static readonly string DesktopOutput = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop);

		protected internal static readonly int LengthLimit = 8;
		/// <summary>
		/// {0} appears twice, so a single string.Format argument fills both the PNG and JPEG
		/// labels.
		/// </summary>
		protected internal static readonly string ImageFilter = "PNG {0}(*.png)|*.png|JPEG {0}(*.jpg)|*.jpg";

		public static readonly string SystemExe = "TB3_System.exe";
		public static readonly string BackupExe = "TB_BackUp.exe";
		public static readonly string PrefixTB3 = "TB3_";
		/// <summary>
		/// Wrapped read-only, so the three edition names cannot be added to or replaced.
		/// </summary>
		public static readonly ReadOnlyCollection<string> TB_Editions = new ReadOnlyCollection<string>(new string[]
		{
			"Slim300",
			"Office",
			"Bussiness",
		});
	}

	public class EditorElements
	{
		public MainWindowElements MainWindow;

		public EditorElements()
		{
		}
	}
}
