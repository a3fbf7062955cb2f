// Stand-in for the FlickrNet library, which no package registry serves and whose service can't be
// reached from here. Approval in the browser is a plain stand-in: an issued frob is taken as
// approved. Frobs, tokens, photos and photosets are files and folders under the temp path's
// FlickrNet folder, so a later photoset list reads back what was created and uploaded.
using System;
using System.Collections.Generic;
using System.IO;

namespace FlickrNet
{
    public enum AuthLevel
    {
        Write
    }

    public class FlickrException : Exception
    {
        public FlickrException(string message)
            : base(message)
        {
        }
    }

    public class User
    {
        public string Username { get; set; }
    }

    public class Auth
    {
        public string Token { get; set; }
        public User User { get; set; }
    }

    public class Photoset
    {
        public string PhotosetId { get; set; }
        public string Title { get; set; }
    }

    public class Photosets
    {
        public Photoset[] PhotosetCollection { get; set; }
    }

    /// <summary>
    /// Layout: frobs/FROB, tokens/TOKEN (holding the user name), photos/ID/FILE, and sets/ID (the
    /// set's photo copies) with its title in sets/ID.title.
    /// </summary>
    public class Flickr
    {
        private string _token;

        public Flickr(string apiKey, string sharedSecret)
            : this(apiKey, sharedSecret, null)
        {
        }

        public Flickr(string apiKey, string sharedSecret, string token)
        {
            _token = token;
        }

        private static string folder(string name)
        {
            string dir = Path.Combine(Path.Combine(Path.GetTempPath(), "FlickrNet"), name);
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>
        /// The file or folder that an id names; an empty id, or one never issued, is refused.
        /// </summary>
        private static string issued(string kind, string id)
        {
            string path = Path.Combine(folder(kind), id ?? string.Empty);
            if (string.IsNullOrEmpty(id) || !(File.Exists(path) || Directory.Exists(path)))
                throw new FlickrException("Unknown " + kind + " id: " + id);
            return path;
        }

        private void checkToken()
        {
            issued("tokens", _token);
        }

        public bool IsAuthenticated
        {
            get { return !string.IsNullOrEmpty(_token); }
        }

        public string AuthGetFrob()
        {
            string frob = Guid.NewGuid().ToString("N");
            File.WriteAllText(Path.Combine(folder("frobs"), frob), string.Empty);
            return frob;
        }

        public string AuthCalcUrl(string frob, AuthLevel level)
        {
            string page = issued("frobs", frob) + ".html";
            File.WriteAllText(page, "<html><body>" + level + " access granted. Return to the program to finish.</body></html>");
            return new Uri(page).AbsoluteUri;
        }

        /// <summary>
        /// This client holds the new token from then on.
        /// </summary>
        public Auth AuthGetToken(string frob)
        {
            File.Delete(issued("frobs", frob));
            Auth auth = new Auth { Token = Guid.NewGuid().ToString("N"), User = new User { Username = Environment.UserName } };
            File.WriteAllText(Path.Combine(folder("tokens"), auth.Token), auth.User.Username);
            _token = auth.Token;
            return auth;
        }

        public Photosets PhotosetsGetList()
        {
            checkToken();
            List<Photoset> sets = new List<Photoset>();
            foreach (string dir in Directory.GetDirectories(folder("sets")))
            {
                sets.Add(new Photoset { PhotosetId = Path.GetFileName(dir), Title = File.ReadAllText(dir + ".title") });
            }
            return new Photosets { PhotosetCollection = sets.ToArray() };
        }

        /// <summary>
        /// An empty primaryPhotoId makes an empty set.
        /// </summary>
        public Photoset PhotosetsCreate(string title, string primaryPhotoId)
        {
            checkToken();
            Photoset set = new Photoset { PhotosetId = Guid.NewGuid().ToString("N"), Title = title };
            string dir = Path.Combine(folder("sets"), set.PhotosetId);
            Directory.CreateDirectory(dir);
            File.WriteAllText(dir + ".title", title);
            if (!string.IsNullOrEmpty(primaryPhotoId))
                PhotosetsAddPhoto(set.PhotosetId, primaryPhotoId);
            return set;
        }

        public string UploadPicture(string filename)
        {
            checkToken();
            string photoId = Guid.NewGuid().ToString("N");
            string dir = Path.Combine(folder("photos"), photoId);
            Directory.CreateDirectory(dir);
            File.Copy(filename, Path.Combine(dir, Path.GetFileName(filename)));
            return photoId;
        }

        public void PhotosetsAddPhoto(string photosetId, string photoId)
        {
            checkToken();
            string set = issued("sets", photosetId);
            foreach (string photo in Directory.GetFiles(issued("photos", photoId)))
            {
                File.Copy(photo, Path.Combine(set, Path.GetFileName(photo)), true);
            }
        }
    }
}
