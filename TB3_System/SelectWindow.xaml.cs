/*
 * Modal dialog offering File or Block import; each button records the choice in ImportType, sets
 * DialogResult and closes.
 */
using System.Windows;

namespace TB3_System {
	/// <summary>
	/// SelectWindow.xaml の相互作用ロジック
	/// </summary>
	public partial class SelectWindow : Window {
		public enum IType {
			File,
			Block
		}

		/// <summary>
		/// Read only after ShowDialog returns true; on cancel it keeps its default, File.
		/// </summary>
		public IType ImportType { get; private set; }

		public SelectWindow() {
			InitializeComponent();
		}

		private void File_Click(object sender, RoutedEventArgs e) {
			this.ImportType = IType.File;
			this.DialogResult = true;
			this.Close();
		}

		private void Block_Click(object sender, RoutedEventArgs e) {
			this.ImportType = IType.Block;
			this.DialogResult = true;
			this.Close();
		}

		private void Cancel_Click(object sender, RoutedEventArgs e) {
			this.DialogResult = false;
			this.Close();
		}
	}
}
