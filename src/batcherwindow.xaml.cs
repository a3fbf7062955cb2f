/*
 * Runs the main photo window. On load it wires tree-selection and splitter events, sizes the
 * window to the screen and binds the albums to both the tree and the album scroller. Picking an
 * album in the tree cancels pending thumbnail loads and points the photo list at that album. The
 * copy, zip and email actions each walk through modal dialogs and then queue a task on the thread
 * pool. Each task's log messages are passed to the progress window's dispatcher. The progress
 * window is shown after any action that returns true, and closing the main window saves the image
 * database.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Threading;
using System.Net.Mail;
using Facebook;
using System.ComponentModel;
using FlickrNet;

namespace batcher
{
    /// <summary>
    /// Interaction logic for batcherWindow.xaml
    /// </summary>
    public partial class batcherWindow : Window
    {
        /// <summary>
        /// Smallest width the right-hand column may keep while the splitter is dragged.
        /// </summary>
        private const double _rightColumnMinimum = 200;
        /// <summary>
        /// Created in the Loaded handler rather than the constructor, so LogCB and UseAlbum can
        /// only be used once the window has loaded.
        /// </summary>
        protected progressWindow _winStatus;
        /// <summary>
        /// Holds the most recently constructed window and backs the static MainWindow property.
        /// </summary>
        private static batcherWindow _instance;
        private DateTime _lastLog = DateTime.Now;

        public batcherWindow()
        {
            // Assigned before InitializeComponent, so MainWindow returns this window even if the
            // XAML fails to load.
            _instance = this;
            try
            {
                this.InitializeComponent();
            }
            catch (Exception ex)
            {
                // The failure is reported and construction carries on, so the Loaded handler below
                // is still attached.
                Util.ReportBug(ex, "PhotoBatcher could not start!");
            }

            Loaded += batcherWindow_Loaded;
        }

        /// <summary>
        /// Sizes the window to a fraction of the work area and centres it by splitting the leftover
        /// margin in half. With pctRez 0.9 on a 1600x900 work area, the window becomes 1440x810
        /// with Left 80 and Top 45.
        /// </summary>
        public static void CenterWindow(Window w, double pctRez)
        {
            w.Height = pctRez * SystemParameters.WorkArea.Height;
            w.Width = pctRez * SystemParameters.WorkArea.Width;
            w.Left = ((1 - pctRez) / 2) * SystemParameters.WorkArea.Width;
            w.Top = ((1 - pctRez) / 2) * SystemParameters.WorkArea.Height;
        }

        private void batcherWindow_Loaded(object sender, RoutedEventArgs e)
        {
            _winStatus = new progressWindow();
            // These handlers are attached here because they need the named child controls that
            // InitializeComponent created.
            this.treeLHS.Tree.SelectedItemChanged += new RoutedPropertyChangedEventHandler<object>(treeLHS_SelectedItemChanged);
            this.midSplitter.DragDelta += new System.Windows.Controls.Primitives.DragDeltaEventHandler(midSplitter_DragDelta);

            CenterWindow(this, 0.9);
            BindAlbums();
        }

        void midSplitter_DragDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            // For example, with a 1000-wide grid and the left column dragged to 850, the right
            // side is 150, which is below 200. The left column is clamped to 800 and the drag is
            // marked handled.
            var rightColumnWidth = this.mainGrid.ActualWidth - this.colLeft.Width.Value;
            if (rightColumnWidth < _rightColumnMinimum)
            {
                this.colLeft.Width = new GridLength(this.mainGrid.ActualWidth - _rightColumnMinimum);
                e.Handled = true;
            }
        }

        private void Log(string msg)
        {
            LogCB(new LogInfo(msg));
        }

        public static batcherWindow MainWindow
        {
            get { return _instance; }
            set { _instance = value; }
        }

        public void LogCB(LogInfo li)
        {
            // Invoke is synchronous, so a worker thread that calls this waits until the progress
            // window has taken the entry.
            this._winStatus.Dispatcher.Invoke(delegate()
            {
                this._winStatus.LogReceive(li);
            });
        }

        /// <summary>
        /// True switches to the first-run layout: it hides the left column, the album scroller row
        /// and the middle bar, and the popup button reads Start. False restores automatic sizes,
        /// with minimums of 160 and 3, and the Use Album label.
        /// </summary>
        private void setGettingStarted(bool b)
        {
            this.photoList.SetGettingStarted(b);
            colLeft.MinWidth = b ? 0 : 160;
            colLeft.Width = b ? new GridLength(0) : GridLength.Auto;
            rowAlbumScroller.Height = b ? new GridLength(0) : GridLength.Auto;
            rowMidBar.Height = b ? new GridLength(0) : GridLength.Auto;
            rowMidBar.MinHeight = b ? 0 : 3;

            TextBlock btn = UIUtil.FindChild<TextBlock>(this, "btnPopupClickText");
            btn.Text = b ? "Start" : "Use Album";
        }

        public void BindAlbums()
        {
            setGettingStarted(false);
            // Union drops duplicates, so Favourites appears only once even if Albums already holds
            // it.
            var arr = ImageDB.Albums.Union(new Album[] { ImageDB.Favourites }).ToArray();

            // A single empty album, for example no albums plus an empty Favourites, switches to
            // the first-run layout and binds an empty list.
            if (arr.Length == 1 && arr[0].AllFiles.Length == 0)
            {
                setGettingStarted(true);
                this.photoListLabel.Text = "";
                arr = new Album[0];
            }

            this.albumScroller.SetAlbums(arr);

            // The tree's first root node is the albums node, and its children are the albums
            // themselves.
            TreeViewItem tvi = this.treeLHS.Tree.Items[0] as TreeViewItem;
            tvi.ItemsSource = arr;

            // Prefers the first real album and falls back to Favourites. If that album is already
            // selected, selectAlbum does nothing.
            if (ImageDB.Albums.Length > 0)
            {
                selectAlbum(ImageDB.Albums[0].ID);
            }
            else
            {
                selectAlbum(ImageDB.Favourites.ID);
            }
        }


        private void onCheckChangedSelectImages(object sender, RoutedEventArgs e)
        {
            this.photoList.SelectImages(this.chkSelectAll.IsChecked ?? false);
        }

        private bool WindowVisible
        {
            get
            {
                return this.Visibility == Visibility.Visible;
            }
        }

        /////////////////////////////// Albums /////////////////////////////////////
        public void selectAlbum(Guid albumID)
        {
            // Returns early when the album is already selected, so no selection change fires and
            // no thumbnail loads are cancelled.
            if (this.CurrentAlbum != null && this.CurrentAlbum.ID == albumID) return;

            TreeViewItem tvi = (this.treeLHS.Tree.Items[0] as TreeViewItem);
            // Expanding, then a layout pass, lets the generator create the child containers that
            // the loop looks up by index.
            tvi.IsExpanded = true;
            tvi.UpdateLayout();
            // Selects the matching album's container and clears all the others, so at most one
            // album ends up selected.
            for (int i = 0; i < tvi.Items.Count; i++)
            {
                TreeViewItem item = tvi.ItemContainerGenerator.ContainerFromIndex(i) as TreeViewItem;
                item.IsSelected = (item.DataContext as Album).ID == albumID;
            }
        }

        public void ImportAlbum()
        {
            createAlbum dlg = new createAlbum();
            // The dialog can close without creating anything, so a true result alone does not mean
            // there is a new album.
            if (!PopupUtil.ShowDialog(dlg))
                return;

            if (dlg.CreatedAlbum != null)
            {
                // Rebinding first puts the new album in the tree, so selectAlbum can find its
                // container.
                this.BindAlbums();
                this.selectAlbum(dlg.CreatedAlbum.ID);
            }
        }

        public Album CurrentAlbum
        {
            // Null when nothing is selected or when the selected node is not an Album, such as the
            // root node.
            get { return this.treeLHS.Tree.SelectedItem as Album; }
        }

        void treeLHS_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // Pending thumbnail loads for the old album are cancelled before the list switches to
            // the new one.
            ThreadQueue.CancelThumbLoads();
            this.RefreshAlbum();
            this.albumScroller.SetActiveAlbum(CurrentAlbum != null ? CurrentAlbum.ID : Guid.Empty);
        }

        public void RefreshAlbum()
        {
            this.photoList.ActiveAlbum = this.CurrentAlbum;
            // Read after ActiveAlbum is set, so the count reflects the newly shown album.
            this.photoListLabel.Text = this.photoList.PhotoListBox.Items.Count + " item(s)";
        }

        private bool CanDoAction
        {
            get
            {
                if (CurrentAlbum == null)
                {
                    return false;
                }

                // SelectedImageSet falls back to all of the album's files, so this is zero only
                // when the album itself is empty.
                if (this.SelectedImageSet.Length == 0)
                {
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// Cancelling at any step returns false, which keeps the progress window closed. On success
        /// the copy runs on a pool thread and logs through LogCB.
        /// </summary>
        private bool doCopy()
        {
            if (!this.CanDoAction)
                return false;

            resizeOptions resizeDlg = new resizeOptions();
            if (!PopupUtil.ShowDialog(resizeDlg))
            {
                return false;
            }

            String path = UIUtil.ChooseFolder(TextUtil.Str("CopyChooseFolder"));
            if (path == null)
                return false;

            // The image set is fixed here. Selection changes made while the task runs do not
            // affect it.
            CopyTask task = new CopyTask(new LogCallBack(this.LogCB), path, this.SelectedImageSet, resizeDlg.SelectedResize);

            ThreadPool.QueueUserWorkItem(new WaitCallback(CopyTask.Do), task);

            return true;
        }

        private bool doZip()
        {
            if (!this.CanDoAction)
                return false;

            resizeOptions resizeDlg = new resizeOptions();
            if (!PopupUtil.ShowDialog(resizeDlg))
            {
                return false;
            }

            String path = UIUtil.ChooseFile(TextUtil.Str("ChooseZip"), "Zip File|*.zip");
            if (path == null)
                return false;

            ZipTask task = new ZipTask(new LogCallBack(this.LogCB), path, this.SelectedImageSet, resizeDlg.SelectedResize);
            ThreadPool.QueueUserWorkItem(new WaitCallback(ZipTask.Do), task);

            return true;
        }


        /// <summary>
        /// Shows the resize and upload dialogs but queues no task here. It returns true once both
        /// are confirmed, so the progress window still opens.
        /// </summary>
        private bool doUpload()
        {
            if (!this.CanDoAction)
                return false;

            resizeOptions resizeDlg = new resizeOptions();
            if (!PopupUtil.ShowDialog(resizeDlg))
            {
                return false;
            }


            uploadOptions uploadDlg = new uploadOptions(resizeDlg.SelectedResize);
            if (!PopupUtil.ShowDialog(uploadDlg))
            {
                return false;
            }

            return true;
        }

        private bool doEmail()
        {
            if (!this.CanDoAction)
                return false;

            resizeOptions resizeDlg = new resizeOptions();
            if (!PopupUtil.ShowDialog(resizeDlg))
            {
                return false;
            }

            emailOptions emailDlg = new emailOptions();
            if (!PopupUtil.ShowDialog(emailDlg))
            {
                return false;
            }

            // The email task gets a resize step without a destination path: a ZipTask when the
            // dialog asked for a zip, otherwise a CopyTask.
            emailDlg.EmailTask.ResizeTask = emailDlg.MakeZip ? (TaskResizeInterface)new ZipTask(new LogCallBack(this.LogCB), null, this.SelectedImageSet, resizeDlg.SelectedResize) : new CopyTask(new LogCallBack(this.LogCB), null, this.SelectedImageSet, resizeDlg.SelectedResize);

            ThreadPool.QueueUserWorkItem(new WaitCallback(EmailTask.Do), emailDlg.EmailTask);

            return true;
        }



        public enum UseAlbumType
        {
            Copy,
            Zip,
            Email,
            Upload
        }

        /// <summary>
        /// Each action returns whether work was started. Only then is the progress window shown
        /// modally, and log lines stream into it.
        /// </summary>
        public void UseAlbum(UseAlbumType t)
        {
            bool shouldShowStatus = false;

            switch (t)
            {
                case UseAlbumType.Copy:
                    shouldShowStatus = doCopy();
                    break;
                case UseAlbumType.Zip:
                    shouldShowStatus = doZip();
                    break;
                case UseAlbumType.Email:
                    shouldShowStatus = doEmail();
                    break;
                case UseAlbumType.Upload:
                    shouldShowStatus = doUpload();
                    break;
            }

            if (shouldShowStatus)
            {
                PopupUtil.ShowDialog(this._winStatus);
            }
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // The progress dialog is closed before the database is saved.
            PopupUtil.CloseDialog(_winStatus, true);
            ImageDB.Save();
        }

        private void Execute_ImportFiles(object sender, ExecutedRoutedEventArgs e)
        {
            ImportAlbum();
        }

        /// <summary>
        /// Returns the images ticked in the photo list or, when none are ticked, every file in the
        /// current album. Returns an empty array when no album is selected.
        /// </summary>
        public string[] SelectedImageSet
        {
            get
            {
                if (this.CurrentAlbum == null)
                {
                    return new string[] { };
                }

                string[] selectedImages = this.photoList.SelectedImageFiles;

                if (selectedImages.Length > 0)
                {
                    return selectedImages;
                }
                else
                {
                    return CurrentAlbum.AllFiles;
                }
            }
        }

        public void RemoveSelectedImages()
        {
            if (this.CurrentAlbum != null)
            {
                var selectedImages = this.photoList.SelectedImageFiles;
                if (selectedImages.Length > 0)
                {
                    foreach (var image in selectedImages)
                    {
                        CurrentAlbum.Remove(image);
                    }
                    // Rebinds only the photo list, which refreshes the view after the removals.
                    this.photoList.DataBind();
                }

                // When the database reports no albums left, the whole album set is rebound, which
                // can switch back to the first-run layout.
                if (ImageDB.Albums.Length == 0)
                {
                    this.BindAlbums();
                }
            }
        }
    }
}
