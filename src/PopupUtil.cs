using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace batcher
{
    /// <summary>
    /// Shows controls as modal popups over the main window.
    /// </summary>
    public class PopupUtil
    {
        private static int _showing = 0;

        /// <summary>
        /// True only when the popup closed with true. A control shown again keeps its popup
        /// window, and hiding that window also ends this call.
        /// </summary>
        public static bool ShowDialog(UserControl control)
        {
            Window popup = Window.GetWindow(control);
            if (popup == null)
            {
                popup = new Window();
                popup.Content = control;
                popup.WindowStyle = WindowStyle.None;
                popup.ResizeMode = ResizeMode.NoResize;
                popup.SizeToContent = SizeToContent.WidthAndHeight;
                popup.ShowInTaskbar = false;
                popup.Owner = batcherWindow.MainWindow;
                popup.WindowStartupLocation = popup.Owner != null ? WindowStartupLocation.CenterOwner : WindowStartupLocation.CenterScreen;
                popup.KeyDown += (sender, e) =>
                {
                    PopupInterface pi = control as PopupInterface;
                    if (e.Key == Key.Escape && (pi == null || pi.AllowEscape))
                        CloseDialog(control, false);
                };
            }

            if (control is PopupInterface)
                (control as PopupInterface).OnPreShow();

            _showing++;
            OnPopup(true);
            bool? result = popup.ShowDialog();
            _showing--;
            OnPopup(_showing > 0);

            return result == true;
        }

        /// <summary>
        /// Does nothing when the control is not showing.
        /// </summary>
        public static void CloseDialog(UserControl control, bool result)
        {
            Window popup = Window.GetWindow(control);
            if (popup != null && popup.IsVisible)
                popup.DialogResult = result;
        }

        /// <summary>
        /// Dims the main window while a popup is up.
        /// </summary>
        public static void OnPopup(bool b)
        {
            if (batcherWindow.MainWindow != null && batcherWindow.MainWindow.Content is UIElement)
                (batcherWindow.MainWindow.Content as UIElement).Opacity = b ? 0.5 : 1.0;
        }
    }
}
