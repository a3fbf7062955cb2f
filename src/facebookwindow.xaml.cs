/*
 * A dialog for choosing a Facebook album. On load it opens its own desktop session and fills the
 * drop-down with a create-new entry at index 0, followed by the user's albums. If the create entry
 * is selected, Finish creates the album first and stores its aid on that entry, so SelectedAlbumID
 * reads an ID the same way in both cases. After the dialog closes, the caller can read
 * SelectedAlbumID and DesktopSession.
 */
namespace batcher
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;

    using Facebook.Session;
    using Facebook.Rest;

    /// <summary>
    /// Interaction logic for facebookWindow.xaml
    /// </summary>
    public partial class facebookWindow : Window
    {
        private DesktopSession _desktopSession = null;

        private string _sessionKey = string.Empty;
        private string _sessionSecret = string.Empty;

        public facebookWindow()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(facebookWindow_Loaded);
        }

        /// <summary>
        /// The order matters: initControls puts the create entry at index 0 before any albums are
        /// appended, and Login must run before RetrieveAlbums can use the session.
        /// </summary>
        void facebookWindow_Loaded(object sender, RoutedEventArgs e)
        {
            initControls();
            Login();
            RetrieveAlbums();
        }

        private void initControls()
        {
            // Index 0 is reserved for creating a new album; btnFinish_Click and
            // ddlAlbums_SelectionChanged both test for it.
            UIUtil.AddTextItem("CreateNewAlbum", ddlAlbums);
            ddlAlbums.SelectedIndex = 0;
            txtNewAlbum.Text = TextUtil.Str("DefAlbumName");
        }

        private void Login()
        {
            _desktopSession = new DesktopSession(Consts.FacebookKey, true);
            _desktopSession.Login();
            _sessionKey = _desktopSession.SessionKey;
            _sessionSecret = _desktopSession.SessionSecret;
        }


        public DesktopSession DesktopSession
        {
            get { return _desktopSession; }
        }

        private void RetrieveAlbums()
        {
            try
            {
                Api api = new Api(_desktopSession);
                IList<Facebook.Schema.album> facebookAlbumList =  api.Photos.GetAlbums();
                
                foreach (Facebook.Schema.album fba in facebookAlbumList)
                {
                    // Each album's aid is stored as the item's data, and SelectedAlbumID reads it
                    // back.
                    UIUtil.AddTextItem(fba.name, fba.aid, ddlAlbums);
                }
            }
            catch (Exception ex)
            {
                // Either way the dialog stays open with at least the create entry, so the user can
                // still make a new album.
                if (ex.Message.Contains("not deserialize"))
                {
                    MessageBox.Show(TextUtil.Str("FacebookAlbumError"));
                    return;
                }

                else
                {
                    Util.OnError(ex,"Unable to load your albums");
                }
            }
        }

        public string SelectedAlbumID
        {
            get
            {
               // This relies on the selected item's DataContext holding an album ID, which
               // btnFinish_Click sets for the create entry.
               return ((ComboBoxItem)ddlAlbums.SelectedValue).DataContext.ToString(); 
            }
        }

        private void btnFinish_Click(object sender, RoutedEventArgs e)
        {
            //if the user wants to make a new album, do that now
            if (ddlAlbums.SelectedIndex == 0)
            {
                Api api = new Api(_desktopSession);
                // The album is created before the dialog closes, using the name typed in
                // txtNewAlbum.
                Facebook.Schema.album fa = api.Photos.CreateAlbum(txtNewAlbum.Text, string.Empty, string.Empty);
                ((ComboBoxItem)ddlAlbums.SelectedItem).DataContext = fa.aid;
            }

            DialogResult = true;
            Close();
        }

        private void ddlAlbums_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The new-album name box is shown only while the create entry is selected.
            grpCreateAlbum.Visibility = ddlAlbums.SelectedIndex == 0 ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
