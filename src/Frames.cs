/*
 * Defines two popup user controls. emptyFrame closes its dialog with a true result on OK and false
 * on Cancel. albumPopup reads the main window as a batcherWindow when it is built, and hides every
 * album-specific control when no album is current. Its buttons forward to methods on that window,
 * or to ImageDB and a file dialog. Removing an album also walks up the parent chain to close the
 * enclosing Popup.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace batcher
{
    public partial class emptyFrame : UserControl
    {
        public emptyFrame()
        {
            InitializeComponent();
            initState();
        }
        /// <summary>
        /// Passing false reports a cancelled dialog to PopupUtil, and btnOk_Click passes true.
        /// </summary>
        protected void btnCancel_Click(Object sender, EventArgs e)
        {
            PopupUtil.CloseDialog(this, false);
        }

        protected void btnOk_Click(Object sender, EventArgs e)
        {
            PopupUtil.CloseDialog(this, true);
        }

        void initState()
        {
        }
    }
}

namespace batcher
{
    public partial class albumPopup : UserControl
    {
        public albumPopup()
        {
            InitializeComponent();

            // initState runs after InitializeComponent because it sets named controls such as
            // lblCurrAlbum, which exist only once the XAML is loaded.
            initState();
        }
     

        void initState()
        {
            // The as-cast gives null when the main window is not a batcherWindow, and then the
            // album labels are hidden just as when no album is current.
            batcherWindow bw = Application.Current.MainWindow as batcherWindow;
            if (bw != null && bw.CurrentAlbum != null)
            {
                // The name is wrapped in single quotes, so an album named Trip shows as 'Trip'.
                lblCurrAlbum.Text = "'" + bw.CurrentAlbum.Name + "'";
            }
            else
            {
                // no album selected, shrink things
                lblCurrAlbum.Visibility = Visibility.Hidden;
                // Hidden keeps the labels' layout space, while the Collapsed settings below remove
                // it entirely.
                lblCurrAlbumStatic.Visibility = Visibility.Hidden;
                separatorLine.Visibility = Visibility.Hidden;

                // A zero-width column hides the whole use-album column without removing its
                // children from the tree.
                colUseAlbum.Width = new GridLength(0);
                pnlUseAlbumTitle.Visibility = Visibility.Collapsed;

                // Can't do anything to album if no album is selected
                btnRemoveAlbum.Visibility = Visibility.Collapsed;
                btnAddToAlbum.Visibility = Visibility.Collapsed;
                btnRemoveFromAlbum.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Every use-album button goes through here, and nothing happens unless the main window is
        /// a batcherWindow.
        /// </summary>
        void WindowCommand(batcherWindow.UseAlbumType t)
        {
           batcherWindow bw = Application.Current.MainWindow as batcherWindow;
           if (bw != null)
           {
               bw.UseAlbum(t);
           }

        }

        public double PopupVerticalOffset
        {
            get
            {
                // Adds a 10-unit gap to the border's height, so a height of 200 gives an offset of
                // 210.
                return rootBorder.Height + 10;
            }
        }

        #region UI event Handlers

        private void btnCopyAlbum_Click(object sender, RoutedEventArgs e)
        {
            WindowCommand(batcherWindow.UseAlbumType.Copy);
        }

        private void btnZipAlbum_Click(object sender, RoutedEventArgs e)
        {
            WindowCommand(batcherWindow.UseAlbumType.Zip);
        }

        private void btnEmailAlbum_Click(object sender, RoutedEventArgs e)
        {
            WindowCommand(batcherWindow.UseAlbumType.Email);
        }

        private void btnUploadAlbum_Click(object sender, RoutedEventArgs e)
        {
            WindowCommand(batcherWindow.UseAlbumType.Upload);
        }

        private void btnAddAlbumClick(object sender, RoutedEventArgs e)
        {
            batcherWindow bw = Application.Current.MainWindow as batcherWindow;
            if (bw != null)
            {
                bw.ImportAlbum();
            }
        }

        private void btnRemoveFromAlbum_Click(object sender, RoutedEventArgs e)
        {
            batcherWindow bw = Application.Current.MainWindow as batcherWindow;
            if (bw != null)
            {
                bw.RemoveSelectedImages();
            }
        }

        /// <summary>
        /// Closes only the nearest Popup ancestor. If the parent chain ends, or reaches a parent
        /// that is not a FrameworkElement, before any Popup is found, nothing is closed.
        /// </summary>
        public void closePopup(FrameworkElement sender)
        {
            Popup p = null;
            while (sender != null)
            {
                if (sender.Parent is Popup)
                {
                    p = sender.Parent as Popup;
                    break;
                }

                // The as-cast gives null for a non-FrameworkElement parent, which ends the loop.
                sender = sender.Parent as FrameworkElement;
            }

            if (p != null)
                p.IsOpen = false;
        }

        /// <summary>
        /// The order matters: the album leaves ImageDB first, so BindAlbums rebinds without it and
        /// Albums[0] cannot be the removed album.
        /// </summary>
        private void btnRemoveAlbum_Click(object sender, RoutedEventArgs e)
        {
            batcherWindow bw = Application.Current.MainWindow as batcherWindow;
            if (bw != null && bw.CurrentAlbum != null)
            {
                // remove selected album
                ImageDB.RemoveAlbum(bw.CurrentAlbum);

                // rebind
                bw.BindAlbums();

                // select first album on remove
                if (ImageDB.Albums.Length > 0)
                {
                    // Selection is by ID. If no albums remain, nothing is selected.
                    bw.selectAlbum(ImageDB.Albums[0].ID);
                }
            }

            // The popup closes even when no album was removed.
            closePopup(this);
         }

        private void btnAddToAlbum_Click(object sender, RoutedEventArgs e)
        {
            // open file dialog
            string[] files = UIUtil.SelectImageFiles();
            // A null result means no files were chosen, and the method returns before touching the
            // window.
            if (files == null)
            {
                return;
            }

            batcherWindow bw = Application.Current.MainWindow as batcherWindow;
            if (bw != null && bw.CurrentAlbum != null)
            {
                // add images to current album
                foreach (string s in files)
                {
                    // Paths are added in the order the dialog returned them, and the view
                    // refreshes once after the loop rather than once per file.
                    bw.CurrentAlbum.Add(s);
                }

                // refresh view
                bw.RefreshAlbum();
            }
        }
        #endregion
    }
}
