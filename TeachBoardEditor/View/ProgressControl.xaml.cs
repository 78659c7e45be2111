/*
 * Code-behind for a progress control that only loads its XAML content.
 */
using System.Windows.Controls;

namespace TeachBoardEditor.View
{
	/// <summary>
	/// ProgressControl.xaml の相互作用ロジック
	/// </summary>
	public partial class ProgressControl : UserControl
	{
		public ProgressControl()
		{
			InitializeComponent();
		}
	}
}
