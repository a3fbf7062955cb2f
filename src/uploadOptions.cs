/*
 * Offers upload targets for a set of resize settings. Each button wraps the stored ResizeInfo in a
 * site-specific UploadHandler, then runs it in an uploadManager dialog. This popup then closes
 * with that dialog's result.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace batcher
{
    public partial class uploadOptions : UserControl
    {
        ResizeInfo _resizeInfo;

        public uploadOptions(ResizeInfo info)
        {
            _resizeInfo = info;
            InitializeComponent();
            initState();
        }

        protected void btnCancel_Click(Object sender, EventArgs e)
        {
            PopupUtil.CloseDialog(this, false);
        }

        void initState()
        {
        }

        private void btnFacebook_Click(object sender, RoutedEventArgs e)
        {
            handleUpload(new FaceBookHandler(_resizeInfo));
        }

        private void btnFlickR_Click(object sender, RoutedEventArgs e)
        {
            handleUpload(new FlickRHandler(_resizeInfo));
        }

        private void btnTwitter_Click(object sender, RoutedEventArgs e)
        {
            handleUpload(new TwitterHandler(_resizeInfo));
        }

        /// <summary>
        /// ShowDialog's result is passed on, so this popup's caller learns whether the upload
        /// dialog succeeded.
        /// </summary>
        void handleUpload(UploadHandler h)
        {
            uploadManager um = new uploadManager(h);
            bool bOK = PopupUtil.ShowDialog(um);
            PopupUtil.CloseDialog(this, bOK);
        }
    }
}
