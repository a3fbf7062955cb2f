/*
 * Base class for online photo services: subclasses log in, list and create albums, and upload
 * using the resize settings given at construction. By default no authorization wait is needed and
 * Authorize succeeds; Albums returns a copy of the list that subclasses fill in _albums.
 */
using System;
using System.Collections.Generic;


namespace batcher
{
    public abstract class UploadHandler
    {
        protected ResizeInfo _info;
        protected List<OnlineAlbum> _albums = new List<OnlineAlbum>();

        protected UploadHandler(ResizeInfo info)
        {
            _info = info;
        }

        public abstract UploadType Type { get; }        

        public abstract bool Login();        

        public virtual bool WaitForAuth { get { return false; } }

        public virtual bool Authorize() { return true; }

        public OnlineAlbum[] Albums { get { return _albums.ToArray(); } }

        public abstract string CreateAlbum(string albumName);

        public abstract bool Upload(string selectedAlbumID);

        public abstract bool SupportsAlbums { get; }
        public abstract bool SupportsAlbumCreate { get; }
    }    
}
