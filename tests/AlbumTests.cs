using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace batcher.Tests
{
    public class AlbumTests
    {
        [Fact]
        public void AlbumFromAFolderListsItsImages()
        {
            string dir = TestFiles.NewFolder();
            string[] photos = TestFiles.Photos(dir, "a.jpg", "b.gif");
            // A file with another extension lies in the folder but must not show in AllFiles.
            File.WriteAllText(Path.Combine(dir, "notes.txt"), "not listed");

            Album album = new Album("Folder album");
            Assert.True(album.AddFolder(dir));
            // Folder paths compare without regard to case, so the upper-case form counts as the
            // same folder.
            Assert.False(album.AddFolder(dir.ToUpper()));
            Assert.True(ImageDB.AddAlbum(album));

            Assert.Equal(photos.OrderBy(p => p), album.AllFiles.OrderBy(p => p));
            Assert.Equal("Folder: " + dir, album.Tooltip);
            Assert.Same(album, ImageDB.GetAlbum(album.ID));
            Assert.Contains(ImageDB.Folders, f => f.Name == dir);
            // Adding the album also registered its folder in ImageDB, so the same folder is
            // refused a second time.
            Assert.False(ImageDB.AddFolder(new Folder(dir)));
        }

        [Fact]
        public void AlbumFromPickedFilesTakesMoreAndSkipsDuplicates()
        {
            string[] photos = TestFiles.Photos(TestFiles.NewFolder(), "a.jpg", "b.jpg", "c.jpg");

            Album album = new Album("Picked");
            Assert.True(album.Add(photos[0]));
            Assert.True(album.Add(photos[1]));
            Assert.True(album.Add(photos[2]));
            // The duplicate check on picked files ignores case as well.
            Assert.False(album.Add(photos[1].ToUpper()));
            Assert.Equal(photos, album.AllFiles);

            Assert.True(album.Remove(photos[2]));
            Assert.Equal(new[] { photos[0], photos[1] }, album.AllFiles);
            Assert.Equal("2 files", album.Tooltip);
        }

        [Fact]
        public void RemovedImagesStayHiddenWhateverTheirCase()
        {
            string dir = TestFiles.NewFolder();
            string[] photos = TestFiles.Photos(dir, "DSC_0001.jpg", "DSC_0002.jpg");
            Album album = new Album("Camera");
            album.AddFolder(dir);

            // Removing an image that comes from a folder returns false, yet still hides it.
            // AllFiles gives folder images as lowercase paths.
            Assert.False(album.Remove(photos[0]));
            Assert.Equal(new[] { photos[1].ToLower() }, album.AllFiles);

            // Adding it again lifts the exclusion; the folder shows it, once.
            Assert.False(album.Add(photos[0]));
            Assert.Equal(photos.Select(p => p.ToLower()), album.AllFiles.OrderBy(p => p));
        }

        [Fact]
        public void RemovedAlbumIsGoneButItsFolderStays()
        {
            string dir = TestFiles.NewFolder();
            Album album = new Album("To remove");
            album.AddFolder(dir);
            ImageDB.AddAlbum(album);

            ImageDB.RemoveAlbum(album);

            Assert.DoesNotContain(album, ImageDB.Albums);
            Assert.Throws<KeyNotFoundException>(() => ImageDB.GetAlbum(album.ID));
            Assert.Contains(ImageDB.Folders, f => f.Name == dir);
        }

        [Fact]
        public void OnlyEmptyAlbumNamesAreRefused()
        {
            Assert.False(ImageDB.ValidAlbumName(null));
            Assert.False(ImageDB.ValidAlbumName(string.Empty));
            // Only null and empty names are refused; whitespace alone passes.
            Assert.True(ImageDB.ValidAlbumName(" "));
        }

        [Fact]
        public void SavedAlbumsComeBackInAFreshLoad()
        {
            string dir = TestFiles.NewFolder();
            string[] photos = TestFiles.Photos(dir, "a.jpg", "b.jpg");
            string picked = TestFiles.Photos(TestFiles.NewFolder(), "c.jpg")[0];
            Album album = new Album("Saved");
            album.AddFolder(dir);
            album.Add(picked);
            // The exclusion of a folder image must survive the save and load as well.
            album.Remove(photos[0]);
            ImageDB.AddAlbum(album);

            ImageDB.Save();

            // Each AppDomain has its own statics, so ImageDB in the new domain can only know the
            // album by loading what Save wrote.
            AppDomain fresh = AppDomain.CreateDomain("fresh load", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                fresh.SetData("id", album.ID);
                fresh.DoCallBack(readSavedAlbum);
                Assert.Equal("Saved", fresh.GetData("name"));
                Assert.Equal(album.AllFiles, (string[])fresh.GetData("files"));
            }
            finally
            {
                AppDomain.Unload(fresh);
            }
        }

        /// <summary>
        /// Runs inside the fresh domain. Results cross back through SetData, so they must be
        /// serializable: a Guid, a string and a string[].
        /// </summary>
        private static void readSavedAlbum()
        {
            AppDomain domain = AppDomain.CurrentDomain;
            Album album = ImageDB.GetAlbum((Guid)domain.GetData("id"));
            domain.SetData("name", album.Name);
            domain.SetData("files", album.AllFiles);
        }

        [Fact]
        public void ImageFilterAndListing()
        {
            Assert.Equal("All Files (.jpg,.jpeg,.gif,.bmp,.tga,.tif,.tiff)|*.jpg;*.jpeg;*.gif;*.bmp;*.tga;*.tif;*.tiff;|" +
                         "JPGs (.jpg,.jpeg)|*.jpg;*.jpeg;|GIFs (.gif)|*.gif;|BMPs (.bmp)|*.bmp;|TGAs (.tga)|*.tga;|" +
                         "TIFFs (.tif,.tiff)|*.tif;*.tiff;", FileUtil.GetImageFilter());

            // A folder that doesn't exist gives an empty list, not an exception.
            Assert.Empty(FileUtil.GetImageFiles(Path.Combine(TestFiles.NewFolder(), "missing")));
        }

        [Fact]
        public void MissingResourceFallsBackToItsKey()
        {
            Assert.Equal("Create New Album...", TextUtil.Str("CreateNewAlbum"));
            // An unknown key comes back as the key itself.
            Assert.Equal("NoSuchLabel", TextUtil.Str("NoSuchLabel"));
        }
    }
}
