using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace batcher
{
    /// <summary>
    /// The current album's photos as thumbnails, and the button that opens the album popup.
    /// </summary>
    public partial class photoList : UserControl
    {
        private Album _activeAlbum;

        public photoList()
        {
            InitializeComponent();
        }

        public ListBox PhotoListBox
        {
            get { return listPhotos; }
        }

        /// <summary>
        /// Setting it shows that album's photos.
        /// </summary>
        public Album ActiveAlbum
        {
            get { return _activeAlbum; }
            set
            {
                _activeAlbum = value;
                DataBind();
            }
        }

        public void DataBind()
        {
            List<ThumbnailNode> nodes = new List<ThumbnailNode>();
            if (_activeAlbum != null)
            {
                foreach (string file in _activeAlbum.AllFiles)
                {
                    ThumbnailNode node = ThumbnailNode.Get(file);
                    if (node != null)
                        nodes.Add(node);
                }
            }
            listPhotos.ItemsSource = nodes;
        }

        /// <summary>
        /// Empty when no thumbnail is selected.
        /// </summary>
        public string[] SelectedImageFiles
        {
            get { return listPhotos.SelectedItems.Cast<ThumbnailNode>().Select(n => n.ImageURL).ToArray(); }
        }

        public void SelectImages(bool b)
        {
            if (b)
                listPhotos.SelectAll();
            else
                listPhotos.UnselectAll();
        }

        public void SetGettingStarted(bool b)
        {
            lblGettingStarted.Visibility = b ? Visibility.Visible : Visibility.Collapsed;
            listPhotos.Visibility = b ? Visibility.Collapsed : Visibility.Visible;
        }

        /// <summary>
        /// The popup opens above the button, which sits at the bottom of the list.
        /// </summary>
        private void btnPopup_Click(object sender, RoutedEventArgs e)
        {
            albumPopup popup = new albumPopup();
            PhotoBatcherFrameImp.ShowPopup(popup, sender, new Rect(0, -popup.PopupVerticalOffset, 0, 0));
        }
    }
}
