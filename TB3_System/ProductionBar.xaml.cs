/*
 * Code-behind for a WPF window that lets callers show or hide the whole window, or collapse only
 * its production grid while the window stays open.
 */
using System.Windows;
using System.Windows.Input;

namespace TB3_System
{
    public partial class ProductionBar : Window
    {

        public Cursor mouseCursor
        {
            // Write-only, it sets the cursor for the whole application; passing null clears the
            // override.
            set { Mouse.OverrideCursor = value; }
        }

        /// <summary>
        /// Read once when the window is created, so later display changes are not reflected.
        /// </summary>
        private System.Drawing.Rectangle screenRect
            = System.Windows.Forms.Screen.PrimaryScreen.Bounds;


        //---- コンストラクタ ---------------------------------------------------

        public ProductionBar()
        {
            InitializeComponent();
        }


        //=======================================================================
        //  表示／非表示の切り替え
        //-----
        public void WindowVisible(bool flag)
        {
            if (flag)
            {   // 表示
                Show();
            }
            else
            {   // 非表示
                Hide();
            }
        }
        public void WindowAreaHidden(bool hide)
        {
            if (hide)
            {   // 非表示
                // Collapsed also frees the grid's layout space, unlike Hidden.
                productionGrid.Visibility = Visibility.Collapsed;
            }
            else
            {   // 表示
                productionGrid.Visibility = Visibility.Visible;
            }
        }
    }
}
