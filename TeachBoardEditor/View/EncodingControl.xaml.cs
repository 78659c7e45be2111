/*
 * Code-behind for an encoding control. It cancels the Paste command in whatever element is wired
 * to this handler, so that field accepts only typed input.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace TeachBoardEditor.View
{
	/// <summary>
	/// EncodingControl.xaml の相互作用ロジック
	/// </summary>
	public partial class EncodingControl : UserControl
	{
		public EncodingControl()
		{
			InitializeComponent();
		}

		private void PassBox_PreviewExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			if (e.Command == ApplicationCommands.Paste)
			{
				e.Handled = true;
			}
		}
	}
}
