/*
 * A panel that walks one UploadHandler through connect, optional authorization and upload,
 * switching label and button visibility at each stage. Connect calls Login. If the handler needs
 * no separate authorization, onAuthorized runs at once; otherwise the authorize button appears,
 * and its click calls Authorize before onAuthorized. onAuthorized fills the album list when albums
 * are supported and reveals the upload button. Upload picks an existing album ID or creates an
 * album by name, then calls the handler's Upload and closes with its result.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Resources;

namespace batcher
{
	public partial class uploadManager : UserControl
	{
		private UploadHandler _handler;

		public uploadManager(UploadHandler h)
		{
			_handler = h;
			this.InitializeComponent();
			initControls();
		}

		private void initControls()
		{
			comboAlbums.Text = TextUtil.Str("DefAlbumName");

			pnlAlbumUpload.Visibility = Visibility.Hidden;
			btnUpload.Visibility = Visibility.Hidden;
			lblFailure.Visibility = Visibility.Hidden;
			lblSuccess.Visibility = Visibility.Hidden;
			btnAuth.Visibility = Visibility.Hidden;
			lblAuth.Visibility = Visibility.Hidden;
			lblFailAuth.Visibility = Visibility.Hidden;

			// The icon path comes from the lower-cased handler type, so Twitter gives
			// /images/icons/uploads/twitter.png, and each type needs a matching packed resource.
			handlerPic.Source = new BitmapImage(new Uri(UIUtil.PackedResourceURL("/images/icons/uploads/" + _handler.Type.ToString().ToLower() + ".png")));
		}

		protected void btnCancel_Click(object sender, EventArgs e)
		{
			PopupUtil.CloseDialog(this, false);
		}

		protected void btnOk_Click(object sender, EventArgs e)
		{
			PopupUtil.CloseDialog(this, true);
		}

		private void onAuthorized()
		{
			if (_handler.SupportsAlbums)
			{
				foreach (OnlineAlbum oa in _handler.Albums)
				{
					ComboBoxItem item = new ComboBoxItem();
					item.Content = oa.Name;
					// The album ID is kept in DataContext so btnUpload_Click can read it back from
					// the selected item.
					item.DataContext = oa.ID;
					comboAlbums.Items.Add(item);
				}
			}

			// A new album name can be typed only when the handler can create albums.
			comboAlbums.IsEditable = _handler.SupportsAlbumCreate;
			lblFailure.Visibility = Visibility.Hidden;
			lblSuccess.Visibility = Visibility.Visible;
			btnUpload.IsEnabled = true;
			btnConnect.Visibility = Visibility.Hidden;
			lblAuth.Visibility = Visibility.Hidden;

			pnlAlbumUpload.Visibility = _handler.SupportsAlbums ? Visibility.Visible : Visibility.Collapsed;

			btnUpload.Visibility = Visibility.Visible;
			lblFailAuth.Visibility = Visibility.Hidden;
			btnAuth.Visibility = Visibility.Hidden;
		}

		private void btnAuth_Click(object sender, RoutedEventArgs e)
		{
			if (_handler.Authorize())
			{
				onAuthorized();
			}
			else
			{
				lblFailAuth.Visibility = Visibility.Visible;
			}
		}

		private void btnConnect_Click(object sender, RoutedEventArgs e)
		{
			if (_handler.Login())
			{
                if (!_handler.WaitForAuth)
                    onAuthorized();
                else
                {
                    btnConnect.IsEnabled = false;
                    btnAuth.Visibility = Visibility.Visible;
                    lblAuth.Visibility = Visibility.Visible;
                }
			}
            else
            {
               lblFailure.Visibility = Visibility.Visible;
            }
		}

		public static string DefaultAlbumName
		{
			get { return "PhotoBatcher uploads"; }
		}

		private void btnUpload_Click(object sender, RoutedEventArgs e)
		{
			// With no item picked, the combo text is treated as a new album name, and empty text
			// falls back to DefaultAlbumName.
			string albumID = string.Empty;
			ComboBoxItem item = comboAlbums.SelectedItem as ComboBoxItem;

			if (item != null)
			{
				albumID = item.DataContext as string;
			}
			else
			{
				string albumName = comboAlbums.Text;

				if (string.IsNullOrEmpty(albumName))
					albumName = DefaultAlbumName;

				try
				{
					albumID = _handler.CreateAlbum(albumName);
				}
				catch (Exception exc)
				{
					// A failed creation does not abort; the upload still proceeds with an empty
					// album ID.
					Util.OnError(exc, "Failure creating new album: " + albumName);
					albumID = string.Empty;
				}
			}

			try
			{
				// The handler's return value becomes the dialog result; for handlers that queue
				// work, true means only that the upload was queued.
				bool success = _handler.Upload(albumID);
				PopupUtil.CloseDialog(this, success);
			}
			catch (Exception exc)
			{
				Util.OnError(exc, "Error during album upload!");
				PopupUtil.CloseDialog(this, false);
			}
		}
	}
}
