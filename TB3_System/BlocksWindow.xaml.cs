/*
 * Shows a modal block picker whose BlocksSelect view model loads blocks from the constructor's
 * path once the window has loaded.
 */
using System.Windows;
using TB3_System.ViewModels;

namespace TB3_System
{
  /// <summary>
  /// BlocksWindow.xaml の相互作用ロジック
  /// </summary>
  public partial class BlocksWindow : Window
  {
    private dynamic vm { get { return this.DataContext; } }
    public string BlockPath { get; set; }

    public BlocksWindow(string blkpath)
    {
      // Set before InitializeComponent so bindings created by the XAML find the view model.
      this.DataContext = new BlocksSelect();
      BlockPath = blkpath;
      InitializeComponent();
    }

    private void Window_Loaded(object sender, RoutedEventArgs e)
    {
      vm.LoadcData(BlockPath);
    }

    private void OK_Click(object sender, RoutedEventArgs e)
    {
      // A negative index means nothing is selected, so OK leaves the dialog open.
      if (vm.BlockIndex < 0)
        return;

      DialogResult = true;  //dialogを閉じて、mainWindowに戻る
      Close(); //dialogの終了
    }

    private void Cancel_Click(object sender, RoutedEventArgs e)
    {
      DialogResult = false;
      Close(); //dialogの終了
    }

  }
}
