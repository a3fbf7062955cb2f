/*
 * Hands out one shared thumbnail node per lowercased URL and optional Guid, each starting as its
 * own copy of a placeholder image. The first read of Image either copies a bitmap already held in
 * the image cache or queues a LoadThreadInfo on ThreadQueue. Given such an info object, LoadThread
 * builds the thumbnail on the calling thread, copies its pixels out, and posts the write into the
 * node's bitmap to that bitmap's dispatcher. It then posts a second step that records the filled
 * bitmap under the file name, so later nodes for the same file copy it instead of reloading. Both
 * caches are static and shared by every node; only the image cache is locked.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace batcher
{
    public class ThumbnailNode : DependencyObject, INotifyPropertyChanged
    {
        /// <summary>
        /// Built on the first read of PlaceHolderImage and reused by every node after that.
        /// </summary>
        private static ImageSource _placeHolderImage = null;
        public static ImageSource PlaceHolderImage
        {
            get
            {
                if (_placeHolderImage == null)
                {
                    _placeHolderImage = ImageUtil.GetImageSource(UIUtil.PlaceHolderImageURL);
                }
                return _placeHolderImage;
            }
        }

        /// <summary>
        /// Maps CacheKey(url, id) to a node, so repeated Get calls with the same key return the
        /// same instance.
        /// </summary>
        private static Dictionary<string, ThumbnailNode> _cache = new Dictionary<string, ThumbnailNode>();
        private static Dictionary<string, ImageSource> _imageCache = new Dictionary<string, ImageSource>(); //caches all clones of the same reference

        /// <summary>
        /// Copied from ImageUtil.ThumbSize when the node is made; the Size setter changes only this
        /// node.
        /// </summary>
        private int _thumbSize = ImageUtil.ThumbSize;
        private Guid _id = Guid.Empty;

        private WriteableBitmap _image;
        private string _name;
        private string _imageURL;
        /// <summary>
        /// Makes the Image getter start at most one load per node.
        /// </summary>
        private bool _bLoaded;

        private ThumbnailNode(string imageURL, Guid id)
        {
            _imageURL = imageURL;
            _id = id;
            // Each node gets its own writable copy, so a loader can write into it without changing
            // the placeholder.
            _image = new WriteableBitmap(PlaceHolderImage as BitmapSource);
            _name = System.IO.Path.GetFileNameWithoutExtension(imageURL);
            Selected = false;
        }

        #region Property Changed
        //used to notify the display that a property has changed and the UI needs to be updated
        //this is similar to a data binding in Windows Forms
        public event PropertyChangedEventHandler PropertyChanged;
        private void RaisePropertyChanged(String propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        public static ThumbnailNode Get(string imageURL)
        {
            return Get(imageURL, Guid.Empty);
        }

        /// <summary>
        /// The URL is lowercased, so keys ignore case, and null becomes an empty string. For
        /// example, "C:\A.JPG" with an empty Guid gets the key "c:\a.jpg". Any exception is passed
        /// to Util.OnError and null is returned, so callers must handle null.
        /// </summary>
        public static ThumbnailNode Get(string imageURL, Guid id)
        {
            try
            {
                imageURL = (imageURL != null ? imageURL.ToLower() : string.Empty);
                string key = CacheKey(imageURL, id);

                if (_cache.ContainsKey(key))
                    return _cache[key];

                ThumbnailNode node = new ThumbnailNode(imageURL, id);
                _cache[key] = node;
                return node;
            }
            catch (Exception e)
            {
                Util.OnError(e);
                return null;
            }
        }

        /// <summary>
        /// Keys must be in CacheKey form, with a lowercased URL and an optional Guid suffix;
        /// removing a key that isn't present does nothing.
        /// </summary>
        public static void ClearCacheKeys(string[] toRemove)
        {
            foreach (string key in toRemove)
                _cache.Remove(key);
        }

        public class LoadThreadInfo
        {
            /// <summary>
            /// Only nodes created without a Guid report that they can be cancelled.
            /// </summary>
            public bool CanCancel { get { return ID == Guid.Empty; } }

            public WriteableBitmap Thumb { get; set; }
            public string FileName { get; set; }
            public Guid ID { get; set; }

            public LoadThreadInfo(WriteableBitmap b, string f, Guid id)
            {
                Thumb = b;
                FileName = f;
                ID = id;
            }
        }

        /// <summary>
        /// If GetThumbnail returns null, nothing is copied or cached, and the node keeps showing
        /// the placeholder.
        /// </summary>
        public static void LoadThread(object s)
        {
            LoadThreadInfo lti = s as LoadThreadInfo;
            try
            {
                BitmapSource thumb = ImageUtil.GetThumbnail(lti.FileName);
                if (thumb != null)
                {
                    CopyBitmap(thumb, lti.Thumb);

                    // Posted behind the pixel write at the same priority, so the bitmap is cached
                    // only once it holds the photo.
                    lti.Thumb.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new System.Threading.ThreadStart(() =>
                    {
                        lock (_imageCache)
                        {
                            // FileName is the node's lowercased URL, which is the same key the
                            // Image getter looks up.
                            _imageCache[lti.FileName] = lti.Thumb;
                        }
                    }));
                }
            }
            catch (Exception e)
            {
                Util.OnError(e);
            }
        }

        private static uint[] _resetBuffer = null;
        private static uint _resetColour = 0;

        /// <summary>
        /// Built once with ThumbSize squared entries, one per pixel, each set to _resetColour;
        /// CopyBitmap writes it over the whole target before each copy.
        /// </summary>
        public static uint[] ResetThumbnail
        {
            get
            {
                if (_resetBuffer == null)
                {
                    _resetBuffer = new UInt32[ImageUtil.ThumbSize * ImageUtil.ThumbSize];
                    for (int i = 0; i < _resetBuffer.Length; i++)
                        _resetBuffer[i] = _resetColour;
                }
                return _resetBuffer;
            }
        }

        /// <summary>
        /// Reads the source pixels into a byte array on the calling thread, then posts the write to
        /// the target's dispatcher at Background priority. Stride rounds bits per pixel up to whole
        /// bytes, so 32 bits per pixel at a width of 100 gives 400 bytes per row.
        /// </summary>
        private static void CopyBitmap(BitmapSource source, WriteableBitmap trgt)
        {
            int srcWidth = source.PixelWidth;
            int srcHeight = source.PixelHeight;
            int srcStride = srcWidth * ((source.Format.BitsPerPixel + 7) / 8);
            byte[] sourceBuffer = new byte[srcHeight * srcStride];
            source.CopyPixels(sourceBuffer, srcStride, 0);

            source = null; //this greatly reduces refrerences to the bitmap down to 1 which means less memory

            trgt.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new System.Threading.ThreadStart(() =>
            {
                // Centres the source in the target. For a target 128 wide and a source 100 wide,
                // adjustWidth is 28 and xPos is 14. A larger source gets offset 0 and is clipped
                // to the target's size.
                double adjustHeight = trgt.Height - srcHeight;
                double adjustWidth = trgt.Width - srcWidth;

                int width = (srcWidth > trgt.Width ? (int)trgt.Width : srcWidth);
                int height = (srcHeight > trgt.Height ? (int)trgt.Height : srcHeight);

                int xPos = (adjustWidth >= 0 ? (int)(adjustWidth) : 0) / 2;
                int yPos = (adjustHeight >= 0 ? (int)(adjustHeight) : 0) / 2;

                try
                {
                    trgt.WritePixels(new Int32Rect(0, 0, trgt.PixelWidth, trgt.PixelHeight), ResetThumbnail, trgt.BackBufferStride, 0);  //have to over-write thr array each time or gave strange artifacts
                    // Only the clipped width by height block is written, using the source's own
                    // stride.
                    trgt.WritePixels(new Int32Rect(xPos, yPos, width, height), sourceBuffer, srcStride, 0);
                }
                catch (Exception e2)
                {
                    Util.OnError(e2);
                }
            }));
        }

        public override string ToString()
        {
            return _name; //name property does not update the list drawing it seems
        }

        // declare Name property
        // this is the label that displays under the image
        public string Name 
        { 
            get { return _name; }
            set {_name = value; }
        }

        public string ImageURL
        {
            get
            {
                return _imageURL;
            }
        }
        
        //Image size for all thumbs in the current session
        public int Size
        {
            get { return _thumbSize; }
            set { _thumbSize = value; }
        }

        //declare Image property
        //this is the visual image that displays
        public ImageSource Image
        {
            // On the first read, a cached bitmap for the URL replaces _image with a fresh copy;
            // otherwise a load is queued that fills the current _image in place. An empty URL
            // keeps the placeholder. _bLoaded is set in every case, so a failed load is never
            // retried.
            get 
            {
                if (!_bLoaded)
                {
                    if (!string.IsNullOrEmpty(_imageURL))
                    {
                        lock (_imageCache)
                        {
                            if (_imageCache.ContainsKey(_imageURL))
                                _image = new WriteableBitmap(_imageCache[_imageURL] as BitmapSource);
                            else
                                ThreadQueue.Add(new LoadThreadInfo(_image, _imageURL, ID));
                        }
                    }
                    _bLoaded = true;
                }
                return _image;
            }
        }

        public bool Selected { get; set; }

        /// <summary>
        /// The URL is returned unchanged for an empty Guid; otherwise the Guid's default string
        /// form is appended, as in "c:\a.jpg" followed by the Guid's 36 characters.
        /// </summary>
        public static string CacheKey(string url, Guid id)
        {
            string ret = url;
            if (id != Guid.Empty)
                ret += id.ToString();
            return ret;
        }

        public Guid ID 
        {
            get { return _id; }
            // Changing ID does not re-key _cache, so the node stays under the key it was created
            // with.
            set 
            { 
                _id = value;
            }
        }
    }
}
