/*
 * Connects to Flickr through FlickrNet in two steps. Login gets a frob and opens the browser at
 * the authorization URL. Authorize, called after the user approves, trades that frob for a token
 * and fills the inherited album list with the user's photosets. Frob and token are static, so they
 * are shared by all instances for the rest of the process; once a token exists, both steps skip
 * the exchange. Upload queues a FlickRTask on the thread pool, and CreateAlbum makes a photoset.
 */
namespace batcher
{
    using System;
    using System.Windows;
    using System.Diagnostics;

    using FlickrNet;

    public class FlickRHandler : batcher.UploadHandler
    {
        public FlickRHandler(ResizeInfo info) : base(info ) { }
        public override UploadType Type
        {
            get { return UploadType.FlickR; }
        }

        public static string _frob = string.Empty; // temporary to make the connection, required to identify ourselves
        /// <summary>
        /// Once set by Authorize, this token makes every later doConnect return an authenticated
        /// client.
        /// </summary>
        public static string _authToken = string.Empty;

        public override bool WaitForAuth { get { return true; } }

        /// <summary>
        /// A new client is built on each call; only the static token carries login state between
        /// calls.
        /// </summary>
        private Flickr doConnect()
        {
            if (string.IsNullOrEmpty(_authToken))
                return new Flickr(Consts.FlickRKey, Consts.FlickRSecret);
            else
                return new Flickr(Consts.FlickRKey, Consts.FlickRSecret, _authToken);
        }

        public override bool Authorize()
        {
            try
            {
                Flickr f = doConnect();
                // The exchange uses the frob stored by Login; if Authorize is called before Login,
                // the empty frob is passed.
                if (!f.IsAuthenticated)
                {
                    Auth a = f.AuthGetToken(_frob);
                    _authToken = a.Token;
                }
                // A photoset-listing error reaches the catch below, so Authorize returns false
                // even after a token was stored.
                RetrieveAlbums(f);
                return true;
            }
            catch (Exception ex)
            {
                Util.OnError(ex,"Authorization failed",false);
                return false;
            }
        }

        public override bool Login()
        {
            try
            {
                Flickr f = doConnect();
                if (!f.IsAuthenticated)
                {
                    // Each Login without a token fetches a new frob, replacing any earlier one.
                    _frob = f.AuthGetFrob();
                    // Write permission is requested because uploading and creating photosets
                    // change the account.
                    string url = f.AuthCalcUrl(_frob, AuthLevel.Write);
                    // Starting a URL opens the default browser; Login returns true without waiting
                    // for the user to approve.
                    Process.Start(url);
                }
                return true;
            }
            catch (Exception ex)
            {
                Util.OnError(ex, "Failed to login",false);
                return false;
            }
        }

        public override bool SupportsAlbums
        {
            get { return true; }
        }

        public override bool SupportsAlbumCreate
        {
            get { return false; }
        }

        private void RetrieveAlbums(Flickr f)
        {
            try
            {
                _albums.Clear();
                Photosets sets = f.PhotosetsGetList();

                foreach (Photoset set in sets.PhotosetCollection)
                {
                    // The photoset's title and ID become the album's Name and ID.
                    _albums.Add(new OnlineAlbum(set.Title, set.PhotosetId));
                }

            }
            catch (Exception ex)
            {
                // The error is passed on to Authorize's catch, which reports it.
                throw ex;
            }

        }

        public override bool Upload(string selectedAlbumID)
        {
            batcherWindow win = System.Windows.Application.Current.MainWindow as batcherWindow;

            if (win == null) { return false; }

            try
            {
             

                FlickRTask upload = new FlickRTask(new batcher.LogCallBack(win.LogCB),
                                                    win.SelectedImageSet,
                                                    _info,
                                                    doConnect(),
                                                    selectedAlbumID);

                // True means only that the upload was queued; its outcome is reported through the
                // window's log callback.
                System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(FlickRTask.Do), upload);
                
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
                Flickr f = doConnect();
                // Without a token, this returns the same empty string as a failure, but reports
                // nothing.
                if (!f.IsAuthenticated) { return string.Empty; }
                Photoset p =  f.PhotosetsCreate(albumName, string.Empty);
                
                return p.PhotosetId;
            }

            catch (Exception ex)
            {
                Util.OnError(ex, "Unable to create album '" + albumName + "'");
                return string.Empty;
            }
        }
    }
}
