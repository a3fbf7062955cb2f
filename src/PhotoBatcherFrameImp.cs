using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace batcher
{
    public class PhotoBatcherFrameImp
    {
        /// <summary>
        /// Opens the control in a Popup placed at the rectangle, relative to sender, that closes
        /// when it loses focus.
        /// </summary>
        public static void ShowPopup(UserControl control, object sender, Rect placement)
        {
            Popup popup = new Popup();
            popup.Child = control;
            popup.PlacementTarget = sender as UIElement;
            popup.Placement = PlacementMode.Relative;
            popup.PlacementRectangle = placement;
            popup.StaysOpen = false;
            popup.IsOpen = true;
        }
    }
}
