/*
 * Plugs a Twitter upload target into the upload handler scheme. Login shows a credentials dialog
 * and keeps the name and password in fields. Upload later passes those fields, the resize info and
 * the main window's selected images to a TwitterTask that runs on the thread pool. Because
 * WaitForAuth is false, a successful Login is enough to go on without an Authorize step. Albums
 * are not supported, and CreateAlbum yields an empty string.
 */
using System;
using System.Net;
using System.Windows;
using Facebook;

namespace batcher
{
    public class TwitterHandler : UploadHandler
    {
        /// <summary>
        /// Set only by a confirmed Login and read by Upload, so both stay null until a login
        /// succeeds.
        /// </summary>
        private String _login, _pass;
       
        public TwitterHandler(ResizeInfo info) : base(info) { }

        public override UploadType Type { get { return UploadType.Twitter; } }

        /// <summary>
        /// False tells callers that Login alone completes the connection, with no separate
        /// Authorize round.
        /// </summary>
        public override bool WaitForAuth { get { return false; } }

        public override bool Authorize()
        {
            try
            {
                return false;
            }
            catch (Exception e)
            {
                Util.OnError(e, "Authorization failed", false);
                return false;
            }
        }

        public override bool SupportsAlbums { get { return false; } }

        public override bool SupportsAlbumCreate { get { return false; } }

        public override bool Login()
        {
            try
            {

                authDialog dlg = new authDialog();
                // Only a confirmed dialog stores credentials and counts as a login; cancelling
                // returns false and leaves earlier values as they were.
                if (PopupUtil.ShowDialog(dlg))
                {
                    _login = dlg.LoginName;
                    _pass = dlg.LoginPass;

                    var twipic = new TwiPLi.TwitPicLib(_login, _pass);
                    twipic.UserAgent = Consts.PublicName + "; (" + Consts.PublicSite + ")";  

                    return true;
                }

                return false;
            }
            catch (Exception e)
            {
                // An AuthException carries its own user-facing text in Msg, and any other
                // exception gets a generic message.
                if (e is AuthException)
                    Util.OnError(e, (e as AuthException).Msg, false);
                else
                    Util.OnError(e, "Failed to login", false);
                return false;
            }
        }

        public class AuthException : Exception
        {
            public String Msg { get; set; }

            public AuthException(String msg)
            {
                Msg = msg;
            }
        }

        public override bool Upload(String selectedAlbumID)
        {
            // The task needs the main window's log callback and selected images, so without that
            // window nothing is queued and false is returned.
            batcherWindow window = Application.Current.MainWindow as batcherWindow;
            if (window == null)
                return false;

            try
            {
                TwitterTask t = new TwitterTask(window.LogCB, window.SelectedImageSet, _info, _login, _pass, "from pb!");

                // The upload runs on a pool thread, so true means only that the task was queued,
                // not that it finished.
                System.Threading.ThreadPool.QueueUserWorkItem(TwitterTask.Do, t);
                return true;
            }
            catch (Exception e)
            {
                Util.OnError(e, "Unable to upload to your online album");
                return false;
            }
        }

        public override string CreateAlbum(string albumName)
        {            
            return String.Empty;
        }
    }
}
