/*
 * Popup control that shows export progress. OnPreShow resets the message, hides the close button
 * and loads the main window's selected images into the album scroller, scrolled to the last one.
 * LogReceive shows each LogInfo's message and sets both progress bars to its percentage. On task
 * completion, OnDone shows the close button, pauses the scroller, colours the message by success
 * and keeps the log's callback. Clicking close hides the window and then runs that callback once.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Interop;

namespace batcher
{
    /// <summary>
    /// Interaction logic for progressWindow.xaml
    /// </summary>
    public partial class progressWindow : UserControl, PopupInterface
    {
        /// <summary>
        /// Looked up when the control is created; if a resource is missing, TryFindResource returns
        /// null and the cast to Color throws.
        /// </summary>
        Color _standardTextColour = (Color)Application.Current.TryFindResource("darkgreyText");
        Color _failRed = (Color)Application.Current.TryFindResource("FailRed");
        Color _successGreen = (Color)Application.Current.TryFindResource("SuccessGreen");

        /// <summary>
        /// Set only in OnDone, and cleared both in OnPreShow and after it runs.
        /// </summary>
        private LogInfo.LogCB _closeCB;

        public progressWindow()
        {
            InitializeComponent();
        }

        public void doApply()
        {
        }

        public void OnPreShow()
        {
            _closeCB = null;
            btnClose.Visibility = Visibility.Collapsed;
            lblMessageGlobal.Text = "Please wait while your images are resized and exported. ";
            lblMessageGlobal.Foreground = new SolidColorBrush(_standardTextColour);

            // The scroller ignores input while progress shows, and is unpaused so it can move.
            albumScroller.AlbumScrollerBox.IsEnabled = false;
            albumScroller.Paused = false;

            batcherWindow bw = Application.Current.MainWindow as batcherWindow;
            if (bw != null)
            {
                albumScroller.setPhotos(bw.SelectedImageSet);
                // Guards the scroll, since an empty set would give an index of -1.
                if (bw.SelectedImageSet.Length > 0)
                    albumScroller.ScrollTo(bw.SelectedImageSet.Length - 1);
            }
        }

        public bool AllowEscape
        {
            get { return false; }
        }

        public void doClose()
        {
            albumScroller.Reset();

            Window.GetWindow(this).Hide();
            PopupUtil.OnPopup(false);
        }

        protected void btnClose_Click(object sender, EventArgs e)
        {
            doClose();
            // Cleared after running so a second click doesn't run it again.
            if (_closeCB != null)
            {
                _closeCB();
                _closeCB = null;
            }
        }

        public TextBlock CurrentTask { get { return lblCurrent; } }

        public void LogReceive(LogInfo li)
        {
            CurrentTask.Text = li.Message; //current action
            // Both bars get the same value, so they always match.
            SetProgressCurrent(li.Progress);
            SetProgressGlobal(li.Progress);

            if (li.TaskComplete)
                OnDone(li);
        }

        private void OnDone(LogInfo li)
        {
            btnClose.Visibility = Visibility.Visible;

            albumScroller.Paused = true;

            // Cleared first, so an empty completion message leaves the label blank.
            lblMessageGlobal.Text = string.Empty;
            if (!string.IsNullOrEmpty(li.TaskCompleteMessage))
                lblMessageGlobal.Text += li.TaskCompleteMessage;

            lblMessageGlobal.Foreground = new SolidColorBrush(li.TaskSuccess ? _successGreen : _failRed);

            _closeCB = li.LogCallback;
        }

        /// <summary>
        /// Scales the bar to a percentage of its grid: a grid 400 wide at progress 25 gives 100.
        /// Before layout, ActualWidth is 0, and values above 100 overrun the grid.
        /// </summary>
        public void SetProgressCurrent(int nProgress)
        {
            double newWidth = this.gridProgressCurrent.ActualWidth;
            newWidth /= 100.0;
            newWidth *= nProgress;
            this.progressRectCurrent.Width = newWidth;
        }

        public void SetProgressGlobal(int nProgress)
        {
            double newWidth = this.gridProgressAll.ActualWidth;
            newWidth /= 100.0;
            newWidth *= nProgress;
            this.progressRectOverall.Width = newWidth;
        }
    }
}
