/*
 * Keeps the saved catalogue of albums, tags and folders and works out which image files each of
 * them covers. obj gives each item a new Guid and a name. Album merges files added one by one with
 * the image files of its folders and then subtracts excluded files; Folder lists the images of the
 * folder named by its Name, and Tag yields no files. ImageDB holds one ImageDBFile plus a
 * Guid-to-Album map; its static constructor loads the database from the application folder, and
 * Save writes the whole ImageDBFile back with BinaryFormatter. Its list properties return array
 * copies, so the stored lists change through ImageDB's Add and Remove methods, which also keep the
 * album map in step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Runtime.Serialization;

namespace batcher
{
    [Serializable()]
    public class obj
    {
        /// <summary>
        /// Each new item gets a fresh Guid, so two items with the same name still have distinct
        /// IDs; deserialized items keep the ID read from the file.
        /// </summary>
        public obj(string name)
        {
            ID = Guid.NewGuid();
            Name = name;
        }

        public Guid ID { get; set; }
        public string Name { get; set; }

        /// <summary>
        /// Subclasses replace this with a computed list of files.
        /// </summary>
        public virtual string[] AllFiles
        {
            get;
            set;
        }
    }

    [Serializable()]
    public class Album : obj
    {
        public Album(string n)
            : base(n)
        {
        }

        /// <summary>
        /// Field initializers do not run for deserialized objects, so a stored album without an
        /// exclusion list would come back with it null; this puts back an empty list, because Add,
        /// Remove and AllFiles all use it.
        /// </summary>
        [OnDeserialized()]
        private void OnDeserialized(StreamingContext context)
        {
            if (_specifiedForExclude == null)
            {
                _specifiedForExclude = new List<string>();
            }
        }

        /// <summary>
        /// Files added one by one, stored lower-cased.
        /// </summary>
        private List<string> _specified = new List<string>();
        /// <summary>
        /// Folders whose image files all belong to the album, stored lower-cased.
        /// </summary>
        private List<string> _specifiedFolders = new List<string>();
        /// <summary>
        /// Lower-cased paths removed from the album; AllFiles subtracts them after folders are
        /// expanded, so a single file can be hidden even when a listed folder supplies it.
        /// </summary>
        private List<string> _specifiedForExclude = new List<string>();

        /// <summary>
        /// Read-only wrappers over the private lists, so changes must go through Add, AddFolder and
        /// Remove.
        /// </summary>
        public System.Collections.ObjectModel.ReadOnlyCollection<string> SpecificFiles
        {
            get
            {
                return _specified.AsReadOnly();
            }
        }
        
        public System.Collections.ObjectModel.ReadOnlyCollection<string> SpecificFilesToExclude
        {
            get
            {
                return _specifiedForExclude.AsReadOnly();
            }
        }        
        
        public System.Collections.ObjectModel.ReadOnlyCollection<string> SpecificFolders
        {
            get
            {
                return _specifiedFolders.AsReadOnly();
            }
        }

        /// <summary>
        /// Takes the path off the exclusion list, then returns false without storing it when
        /// AllFiles already contains it. Example: a folder file that was removed and is added again
        /// comes back through its folder, is not duplicated in the specific list, and Add returns
        /// false.
        /// </summary>
        public bool Add(string imageFile)
        {
            // Paths are matched by lower-casing them everywhere, in line with the lower-casing of
            // folder contents in AllFiles.
            imageFile = imageFile.ToLower();

            _specifiedForExclude.Remove(imageFile);
            
            if (AllFiles.Contains(imageFile))
            {
                return false;
            }

            _specified.Add(imageFile);
            return true;
        }

        /// <summary>
        /// Returns false for a folder already listed; the exclusion list is left alone, so files
        /// excluded earlier stay hidden inside the new folder.
        /// </summary>
        public bool AddFolder(string imageFolder)
        {
            imageFolder = imageFolder.ToLower();

            if (_specifiedFolders.Contains(imageFolder))
            {
                return false;
            }
            
            _specifiedFolders.Add(imageFolder);


            return true;
        }

        /// <summary>
        /// Records the path as excluded even when it was never added one by one, which is how a
        /// single file from a listed folder is hidden; the result only says whether it was in the
        /// specific list.
        /// </summary>
        public bool Remove(string imageFile)
        {
            imageFile = imageFile.ToLower();
            
            if (!_specifiedForExclude.Contains(imageFile))
            {
                _specifiedForExclude.Add(imageFile);
            }
            
            return _specified.Remove(imageFile);
        }

        /// <summary>
        /// Recomputed from disk on every call. Example: specific [a], folder giving [a, b, c],
        /// exclusions [b] gives [a, a, b, c], then [a, a, c] after exclusions, then [a, c] after
        /// Distinct.
        /// </summary>
        public override string[] AllFiles
        {
            get
            {
                List<string> res = new List<string>(SpecificFiles);

                foreach (string f in SpecificFolders)
                {
                    res.AddRange(FileUtil.GetImageFiles(f).Select(file => file.ToLower()));
                }

                foreach (string f in SpecificFilesToExclude)
                {
                    res.Remove(f);
                }

                return res.Distinct().ToArray();
            }
        }

        /// <summary>
        /// Shows only the first folder when any folder is listed; otherwise the count of files
        /// added one by one, such as "3 files".
        /// </summary>
        public string Tooltip
        {
            get
            {
                if (SpecificFolders.Count > 0)
                {
                    return "Folder: " + SpecificFolders[0];
                }
                else
                {
                    return SpecificFiles.Count.ToString() + " files";
                }
            }
        }
    }

    [Serializable()]
    public class Tag : obj
    {
        public Tag(string n)
            : base(n)
        {
        }

        /// <summary>
        /// The getter returns a new empty array on every call.
        /// </summary>
        public override string[] AllFiles
        {
            get
            {
                return new string[] { };
            }
        }
    }

    [Serializable()]
    public class Folder : obj
    {
        public Folder(string n)
            : base(n)
        {
        }

        /// <summary>
        /// Name serves as the folder path; the list is read from disk on each call and, unlike
        /// Album's, is not lower-cased.
        /// </summary>
        public override string[] AllFiles
        {
            get
            {
                return FileUtil.GetImageFiles(Name);
            }
        }
    }

    public static class ImageDB
    {
        /// <summary>
        /// The empty ImageDBFile and map exist before Load runs, so when the database is missing or
        /// cannot be read the catalogue starts empty but usable.
        /// </summary>
        static ImageDB()
        {
            _file = new ImageDBFile();
            _idMap = new Dictionary<Guid, Album>();
            Load();
        }

        /// <summary>
        /// Overwrites the database file with the whole ImageDBFile; the static album map is not
        /// written and is rebuilt by Load. Exceptions go to Util.OnError instead of the caller.
        /// </summary>
        public static void Save()
        {
            try
            {
                using (FileStream fileStream = new FileStream(Util.AppFolder + "\\" + DBFileName, FileMode.Create))
                {
                    System.Runtime.Serialization.Formatters.Binary.BinaryFormatter b =
                        new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();

                    b.Serialize(fileStream, _file);
                    fileStream.Flush();
                    fileStream.Close();
                }
            }
            catch (Exception e)
            {
                Util.OnError(e);
            }
        }

        /// <summary>
        /// Indexer assignment means an ID that appears twice keeps the last album instead of
        /// throwing.
        /// </summary>
        private static void initMap()
        {
            foreach (Album a in Albums)
                _idMap[a.ID] = a;
        }

        /// <summary>
        /// The single object graph that is serialized: albums, tags, folders and the Favourites
        /// album.
        /// </summary>
        [Serializable()]
        public class ImageDBFile
        {
            List<Album> _albums = new List<Album>();
            List<Tag> _tags = new List<Tag>();
            List<Folder> _folders = new List<Folder>();
            Album _favourites = new Album(TextUtil.Str("Favourites"));

            public ImageDBFile()
            {
            }

            /// <summary>
            /// Restores Favourites when a stored file comes back without one, since field
            /// initializers are skipped on deserialization.
            /// </summary>
            [OnDeserialized()]
            void OnDeserialized(StreamingContext context)
            {
                if (_favourites == null)
                {
                    _favourites = new Album(TextUtil.Str("Favourites"));
                }
            }

            /// <summary>
            /// Adopts the given lists themselves rather than copies; Favourites still comes from
            /// its field initializer.
            /// </summary>
            public ImageDBFile(List<Album> a, List<Tag> t, List<Folder> f)
            {
                _albums = a;
                _tags = t;
                _folders = f;
            }

            public List<Album> Albums
            {
                get
                {
                    return _albums;
                }
            }

            public List<Folder> Folders
            {
                get
                {
                    return _folders;
                }
            }

            public List<Tag> Tags
            {
                get
                {
                    return _tags;
                }
            }

            public Album Favourites
            {
                get
                {
                    return _favourites;
                }
            }

        }

        /// <summary>
        /// Limits deserialization to the listed types; any other type named in the stream makes
        /// Deserialize throw SerializationException, which Load passes to Util.OnError.
        /// </summary>
        private sealed class ImageDBBinder : SerializationBinder
        {
            private static readonly Type[] _allowed = new Type[]
            {
                typeof(ImageDBFile), typeof(obj), typeof(Album), typeof(Tag), typeof(Folder),
                typeof(List<Album>), typeof(List<Tag>), typeof(List<Folder>), typeof(List<string>),
                typeof(Guid), typeof(string), typeof(string[])
            };

            /// <summary>
            /// Accepts a name only when it resolves to exactly one of the listed types, so
            /// subclasses and other generic instantiations are refused.
            /// </summary>
            public override Type BindToType(string assemblyName, string typeName)
            {
                Type t = Type.GetType(typeName + ", " + assemblyName);
                if (t == null || !_allowed.Contains(t))
                    throw new SerializationException("Unexpected type in image database: " + typeName);
                return t;
            }
        }

        [NonSerialized()]
        static private Dictionary<Guid, Album> _idMap;
        static private ImageDBFile _file;

        /// <summary>
        /// Load runs once, from the static constructor, so changing this after first use affects
        /// only Save.
        /// </summary>
        static public string DBFileName = "images.db";

        /// <summary>
        /// Returns false when the file is absent, cannot be deserialized or holds something else;
        /// the empty catalogue is then kept. On success the loaded graph replaces _file and the map
        /// is rebuilt.
        /// </summary>
        private static bool Load()
        {
            string dbPath = Util.AppFolder + "\\" + DBFileName;
            if (!File.Exists(dbPath))
                return false;

            try
            {
                using (FileStream fileStream = new FileStream(dbPath, FileMode.Open))
                {
                    System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bf =
                        new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                    bf.Binder = new ImageDBBinder();

                    ImageDBFile loaded = bf.Deserialize(fileStream) as ImageDBFile;
                    if (loaded != null)
                    {
                        _file = loaded;
                        initMap();
                        return true;
                    }
                }
            }
            catch (System.Exception e)
            {
                Util.OnError(e);
            }
            return false;
        }

        /// <summary>
        /// The array is a copy, but the Album objects in it are shared with the catalogue.
        /// </summary>
        static public Album[] Albums
        {
            get
            {
                return _file.Albums.ToArray();
            }
        }
        
        /// <summary>
        /// Throws KeyNotFoundException for an unknown ID; Favourites is not in the map.
        /// </summary>
        static public Album GetAlbum(Guid id)
        {
            return _idMap[id];
        }

        /// <summary>
        /// Also registers each of the album's current folders as a catalogue Folder, skipping names
        /// already present; folders added to the album later are not registered here. Always
        /// returns true.
        /// </summary>
        static public bool AddAlbum(Album a)
        {
            _file.Albums.Add(a);
            foreach (string f in a.SpecificFolders)
            {
                AddFolder(new Folder(f));
            }
            _idMap[a.ID] = a;
            return true;
        }

        /// <summary>
        /// The album's folders stay in the Folders list.
        /// </summary>
        static public void RemoveAlbum(Album a)
        {
            _file.Albums.Remove(a);
            _idMap.Remove(a.ID);
        }

        static public Album Favourites
        {
            get
            {
                return _file.Favourites;
            }
        }

        /// <summary>
        /// Only null or empty names are rejected; duplicate and whitespace-only names pass.
        /// </summary>
        static public bool ValidAlbumName(string nm)
        {
            if (string.IsNullOrEmpty(nm))
                return false;

            return true;
        }

        static public Tag[] Tags
        {
            get
            {
                return _file.Tags.ToArray();
            }
        }

        static public void AddTag(Tag t)
        {
            _file.Tags.Add(t);
        }

        static public void RemoveTag(Tag t)
        {
            _file.Tags.Remove(t);
        }

        static public Folder[] Folders
        {
            get
            {
                return _file.Folders.ToArray();
            }
        }

        /// <summary>
        /// Names are compared case-sensitively, so "C:\Pics" and "c:\pics" count as different
        /// folders.
        /// </summary>
        static public bool AddFolder(Folder folder)
        {
            Folder found = Folders.Where(f => f.Name == folder.Name).FirstOrDefault();
            if (found != null)
                return false;

            _file.Folders.Add(folder);
            return true;
        }

        /// <summary>
        /// Removal uses reference equality, since obj does not override Equals.
        /// </summary>
        static public void RemoveFolder(Folder folder)
        {
            _file.Folders.Remove(folder);
        }
    }
}
