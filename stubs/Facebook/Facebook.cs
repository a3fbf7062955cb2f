// Stand-in for the Facebook desktop toolkit (Facebook.Session, Facebook.Rest, Facebook.Schema),
// which no package registry serves and whose service can't be reached from here. Sign-in is a
// plain stand-in; albums are folders and uploaded photos are file copies under the temp path's
// Facebook folder, so a later album list reads back what was created.
using System;
using System.Collections.Generic;
using System.IO;

namespace Facebook
{
    public class FacebookException : Exception
    {
        public FacebookException(string message)
            : base(message)
        {
        }
    }
}

namespace Facebook.Session
{
    public class DesktopSession
    {
        public DesktopSession(string appKey, bool loginWithBrowser)
        {
            AppKey = appKey;
        }

        public string AppKey { get; private set; }
        public string SessionKey { get; private set; }
        public string SessionSecret { get; private set; }

        public void Login()
        {
            SessionKey = Guid.NewGuid().ToString("N");
            SessionSecret = Guid.NewGuid().ToString("N");
        }
    }
}

namespace Facebook.Schema
{
    public class album
    {
        public string aid { get; set; }
        public string name { get; set; }
    }
}

namespace Facebook.Rest
{
    using Facebook.Schema;
    using Facebook.Session;

    public class Api
    {
        public Api(DesktopSession session)
        {
            Photos = new Photos(session);
        }

        public Photos Photos { get; private set; }
    }

    /// <summary>
    /// Each album is a folder named by its aid, with its name in the file aid + ".name" beside it.
    /// </summary>
    public class Photos
    {
        private readonly DesktopSession _session;

        public Photos(DesktopSession session)
        {
            _session = session;
        }

        private static string Root
        {
            get { return Path.Combine(Path.GetTempPath(), "Facebook"); }
        }

        private void checkSession()
        {
            if (_session == null || string.IsNullOrEmpty(_session.SessionKey))
                throw new FacebookException("Session is not logged in.");
        }

        public IList<album> GetAlbums()
        {
            checkSession();
            List<album> albums = new List<album>();
            if (Directory.Exists(Root))
            {
                foreach (string dir in Directory.GetDirectories(Root))
                {
                    albums.Add(new album { aid = Path.GetFileName(dir), name = File.ReadAllText(dir + ".name") });
                }
            }
            return albums;
        }

        public album CreateAlbum(string name, string location, string description)
        {
            checkSession();
            album a = new album { aid = Guid.NewGuid().ToString("N"), name = name };
            string dir = Path.Combine(Root, a.aid);
            Directory.CreateDirectory(dir);
            File.WriteAllText(dir + ".name", name);
            return a;
        }

        public void Upload(string albumId, string caption, FileInfo file)
        {
            checkSession();
            string dir = Path.Combine(Root, albumId);
            if (albumId.Length == 0 || !Directory.Exists(dir))
                throw new FacebookException("Unknown album: " + albumId);
            file.CopyTo(Path.Combine(dir, file.Name), true);
        }
    }
}
