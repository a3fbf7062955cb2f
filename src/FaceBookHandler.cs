/*
 * Connects to Facebook through a desktop session. Login opens the session and fills the inherited
 * album list, CreateAlbum makes a new album through the REST Api, and Upload hands the main
 * window's selected images to a FacebookTask on the thread pool. Login must succeed first, since
 * the other calls use the session it stores. Failures go to Util.OnError and become false or an
 * empty string instead of propagating.
 */
namespace batcher
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;

    using Facebook.Session;
    using Facebook.Schema;
    using Facebook.Rest;

    public class FaceBookHandler : UploadHandler 
    {

        public FaceBookHandler(ResizeInfo info)
            : base(info)
        {}


        public override UploadType Type
        { get {return UploadType.Facebook; } }

        private DesktopSession _desktopSession = null;

        private string _sessionKey = string.Empty;
        private string _sessionSecret = string.Empty;


        public override bool Login()
        {
            try
            {
                _desktopSession = new DesktopSession(Consts.FacebookKey, true);
                _desktopSession.Login();
                _sessionKey = _desktopSession.SessionKey;
                _sessionSecret = _desktopSession.SessionSecret;
                // An album-listing error other than the deserialize case propagates out of
                // RetrieveAlbums, so Login returns false even though the session itself was
                // opened.
                RetrieveAlbums();
                return true;
            }
            catch (Exception ex)
            {
                Util.OnError(ex, null, false);
                return false;
            }
        }

        public override bool SupportsAlbums
        {
            get { return true;}
        }

        public override bool SupportsAlbumCreate
        {
            get { return true; }
        }

        private void RetrieveAlbums()
        {
            try
            {
                // Clearing first keeps a repeated Login from listing the same albums twice.
                _albums.Clear();

                Api api = new Api(_desktopSession);
                IList<album> facebookAlbumList = api.Photos.GetAlbums();

                foreach (album fba in facebookAlbumList)
                {
                    // The album's aid becomes OnlineAlbum.ID.
                    _albums.Add(new OnlineAlbum(fba.name, fba.aid));
                }
            }
            catch (Exception ex)
            {
                // A deserialize failure is shown to the user and swallowed, leaving whatever
                // albums were added before it; Login still returns true.
                if ( ex.Message.Contains("not deserialize"))
                {
                    MessageBox.Show(TextUtil.Str("FacebookAlbumError"));
                    return;
                }

                else
                {
                    // Any other error is handled by Login's catch.
                    throw ex;
                }
            }
        }

        public override bool Upload(string selectedAlbumID)
        {
            
            // If the main window is not a batcherWindow, this returns false without reporting
            // anything.
            batcherWindow win = System.Windows.Application.Current.MainWindow as batcherWindow;

            if (win == null) { return false; }

            try
            {
                FacebookTask upload = new FacebookTask(new batcher.LogCallBack(win.LogCB),
                                                        null,
                                                        win.SelectedImageSet,
                                                        _info,
                                                        _desktopSession,
                                                        selectedAlbumID);

                // True means only that the task was queued; how the upload turns out is reported
                // later through the window's log callback.
                System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(FacebookTask.Do), upload);

                return true;
            }
            catch (Exception ex)
            {
                Util.OnError(ex, "Unable to upload to your online album");
                return false;
            }
        }

        public override string CreateAlbum(string albumName)
        {
            try
            {
                Api api = new Api(_desktopSession);
                album fa = api.Photos.CreateAlbum(albumName, string.Empty, string.Empty);
                // The new album's aid is returned; an empty string signals failure to the caller.
                return fa.aid;
            }
            catch (Exception ex)
            {
                Util.OnError(ex, "Unable to create album '" + albumName + "'");
                return string.Empty;
            }
        }
    }
}
