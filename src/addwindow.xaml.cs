namespace batcher
{
    using System;
    using System.Windows;
    using System.Windows.Controls;

    public partial class addWindow : System.Windows.Window 
    {
        public addWindow()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(addWindow_Loaded);
        }


        /// <summary>
        /// Each item carries its Album object, which SelectedAlbum reads back.
        /// </summary>
        void addWindow_Loaded(object sender, RoutedEventArgs e)
        {
            foreach (Album a in ImageDB.Albums)
            {
               UIUtil.AddTextItem(a.Name, a, ddlAddExisting);
            }
        }


        // this object represents the name of the new album to add
        public TextBox AlbumName
        {
            get { return txtAlbumName; }
        }


        // pass this back so the user can import an existing album
        public Album SelectedAlbum
        {
            // Returns null when nothing is selected or the item is not a ComboBoxItem; the failed
            // cast is caught here.
            get
            {
                try
                {
                    return (((ComboBoxItem)ddlAddExisting.SelectedValue).DataContext as Album);
                }
                catch (Exception)
                {
                    return null;
                }
            }
        }

        public Label FileImportInfo
        {
            get
            {
                return lblAddInfo;
            }
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // The window stays open until a new album name is entered or an existing album is chosen.
            if (txtAlbumName.Text == string.Empty && SelectedAlbum == null) { return; }
            Close();
        }
    }
}
