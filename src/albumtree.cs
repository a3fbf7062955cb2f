/*
 * Code-behind for a user control that exposes its tree view and item style key, swallows presses
 * on the albums title, and opens an album popup from a button.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace batcher
{
    /// <summary>
    /// Interaction logic for albumTree.xaml
    /// </summary>
    public partial class albumTree : UserControl
    {
        /// <summary>
        /// Shared by all instances; its x of 16 with zero size is the placement passed to
        /// ShowPopup.
        /// </summary>
        static private Rect _popupPlacement = new Rect(16, 0, 0, 0);

        public static string ItemStyle {
            get {
                return "albumTreeItemStyle";
            }
        }

        public TreeView Tree {
            get {
                return treeLHS;
            }
        }

        public albumTree()
        {
            InitializeComponent();
        }

        private void albumsTitle_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Marking the tunnelling preview event handled stops the press from reaching elements
            // beneath the title.
            e.Handled = true;
        }


        private void contextMenuBtn_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // A new popup is built on each mouse-up, anchored to the clicked button.
            PhotoBatcherFrameImp.ShowPopup(new albumPopup(), sender, _popupPlacement);
        }
    }
}
