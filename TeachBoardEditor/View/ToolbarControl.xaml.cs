/*
 * Code-behind for a toolbar control that only loads its XAML content.
 */
using System.Windows.Controls;

namespace TeachBoardEditor.View
{
	/// <summary>
	/// ToolbarControl.xaml の相互作用ロジック
	/// </summary>
	public partial class ToolbarControl : UserControl
	{
		public ToolbarControl()
		{
			InitializeComponent();
		}
	}
}
