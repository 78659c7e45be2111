/*
 * A WPF user control with no logic beyond its XAML markup.
 */
using System.Windows.Controls;

namespace TB3_System.ControlTemplate
{
    /// <summary>
    /// BlockItem.xaml の相互作用ロジック
    /// </summary>
    public partial class BlockItem : UserControl
    {
        public BlockItem()
        {
            // Loads the XAML-defined content; without it the control renders empty.
            InitializeComponent();
        }
    }
}
