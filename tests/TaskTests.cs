/*
 * Checks the image and file steps on their own: ImageUtil.Resize for one file and for a folder,
 * then CopyTask and ZipTask with and without resizing. Every source is a 200x100 JPEG from
 * TestFiles, so each expected size follows from that shape. A broken.jpg holding text stands for a
 * file that fails. Tasks log through log.Add, and assertTopLevelDone checks the last entry a task
 * writes when it runs directly.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using ICSharpCode.SharpZipLib.Zip;
using Xunit;

namespace batcher.Tests
{
    public class TaskTests
    {
        /// <summary>
        /// The closing entry of a directly run task must carry success, the close-view text and a
        /// non-null LogCallback, not just the done marker.
        /// </summary>
        private static void assertTopLevelDone(LogInfo last)
        {
            Assert.Equal(TaskInfo.DoneMarker, last.Message);
            Assert.True(last.TaskComplete);
            Assert.True(last.TaskSuccess);
            Assert.Equal(TaskInfo.CloseViewMessage, last.TaskCompleteMessage);
            Assert.NotNull(last.LogCallback);
        }

        [Fact]
        public void ResizeFollowsTheSetSidesAndKeepsTheFormat()
        {
            string dir = TestFiles.NewFolder();
            string photo = TestFiles.Photos(dir, "a.jpg")[0];
            string output = Path.Combine(dir, "out.jpg");

            // Width 50 with Auto height keeps the 2:1 shape, so 200x100 becomes 50x25, and the
            // call returns the output path.
            Assert.Equal(output, ImageUtil.Resize(photo, output, new ResizeInfo(50, ResizeInfo.Auto)));
            Assert.Equal(new Size(50, 25), TestFiles.SizeOf(output));
            using (Image img = Image.FromFile(output))
            {
                Assert.Equal(ImageFormat.Jpeg, img.RawFormat);
            }

            // An Auto width derived from height 50 gives 100x50.
            ImageUtil.Resize(photo, output, new ResizeInfo(ResizeInfo.Auto, 50));
            Assert.Equal(new Size(100, 50), TestFiles.SizeOf(output));

            // With both sides set the shape is not kept, and 30x90 stretches the image.
            ImageUtil.Resize(photo, output, new ResizeInfo(30, 90));
            Assert.Equal(new Size(30, 90), TestFiles.SizeOf(output));

            // Both sides Auto leave the original 200x100.
            ImageUtil.Resize(photo, output, new ResizeInfo(ResizeInfo.Auto, ResizeInfo.Auto));
            Assert.Equal(new Size(200, 100), TestFiles.SizeOf(output));
        }

        [Fact]
        public void ResizeOfAnUnreadableFileGivesNull()
        {
            string dir = TestFiles.NewFolder();
            string output = Path.Combine(dir, "out.jpg");

            // An unreadable source yields null, and no output file is left behind.
            Assert.Null(ImageUtil.Resize(TestFiles.Broken(dir), output, new ResizeInfo(50, ResizeInfo.Auto)));
            Assert.False(File.Exists(output));
        }

        [Fact]
        public void ResizeIntoAFolderSkipsWhatFails()
        {
            string dir = TestFiles.NewFolder();
            string[] files = TestFiles.Photos(dir, "a.jpg", "b.jpg").Concat(new[] { TestFiles.Broken(dir) }).ToArray();
            string output = TestFiles.NewFolder();
            List<LogInfo> log = new List<LogInfo>();

            // With three inputs the test expects progress before each file as a rounded percentage
            // of its position: 0, 100/3 = 33 and 200/3 = 66.67 to 67. The broken file is logged as
            // failed instead of stopping the run.
            ImageUtil.Resize(files, output, new ResizeInfo(40, ResizeInfo.Auto), log.Add);

            Assert.Equal(new[] { "a.jpg", "b.jpg" }, Directory.GetFiles(output).Select(Path.GetFileName).OrderBy(f => f));
            Assert.Equal(new Size(40, 20), TestFiles.SizeOf(Path.Combine(output, "b.jpg")));
            Assert.Equal(new[] { 0, 33, 67 }, log.Where(l => l.Message.StartsWith("Resizing")).Select(l => l.Progress));
            Assert.Contains(log, l => l.Message == "Resize failed: broken.jpg");
        }

        [Fact]
        public void CopyCopiesTheOriginals()
        {
            string[] files = TestFiles.Photos(TestFiles.NewFolder(), "a.jpg", "b.jpg");
            string target = TestFiles.NewFolder();
            List<LogInfo> log = new List<LogInfo>();

            // With no resize info the files are copied byte for byte. The log must hold exactly
            // three entries: 0 and 50 before each of the two files, then 100 at the end.
            CopyTask.Do(new CopyTask(log.Add, target, files, null));

            Assert.Equal(File.ReadAllBytes(files[1]), File.ReadAllBytes(Path.Combine(target, "b.jpg")));
            Assert.Equal(new[] { 0, 50, 100 }, log.Select(l => l.Progress));
            assertTopLevelDone(log.Last());
        }

        [Fact]
        public void CopyWithResizeGoesOnPastAFailedFile()
        {
            string dir = TestFiles.NewFolder();
            // The broken file comes first, so the failure has to be passed over before a.jpg is
            // written. Small then gives a 256-wide copy, 256x128 from 200x100.
            string[] files = new[] { TestFiles.Broken(dir) }.Concat(TestFiles.Photos(dir, "a.jpg")).ToArray();
            string target = TestFiles.NewFolder();
            List<LogInfo> log = new List<LogInfo>();

            CopyTask.Do(new CopyTask(log.Add, target, files, new ResizeInfo(ResizeInfo.Small, ResizeInfo.Auto)));

            Assert.Equal(new Size(256, 128), TestFiles.SizeOf(Path.Combine(target, "a.jpg")));
            Assert.False(File.Exists(Path.Combine(target, "broken.jpg")));
            Assert.Contains(log, l => l.Message == "Resized failed..");
            assertTopLevelDone(log.Last());
        }

        private static Dictionary<string, Size> zipEntries(string zip)
        {
            Dictionary<string, Size> entries = new Dictionary<string, Size>();
            // Each entry is decoded as an image and recorded under its entry name, which the tests
            // expect to be the bare file name. The entry stream stays open until the image read
            // from it is disposed.
            using (ZipFile zf = new ZipFile(zip))
            {
                foreach (ZipEntry entry in zf)
                {
                    using (Stream s = zf.GetInputStream(entry))
                    using (Image img = Image.FromStream(s))
                    {
                        entries[entry.Name] = img.Size;
                    }
                }
            }
            return entries;
        }

        [Fact]
        public void ZipHoldsTheOriginalsAndCompletes()
        {
            string[] files = TestFiles.Photos(TestFiles.NewFolder(), "a.jpg", "b.jpg");
            string zip = Path.Combine(TestFiles.NewFolder(), "photos.zip");
            List<LogInfo> log = new List<LogInfo>();

            // A null resize puts the untouched originals, still 200x100, in the zip.
            ZipTask.Do(new ZipTask(log.Add, zip, files, null));

            Dictionary<string, Size> entries = zipEntries(zip);
            Assert.Equal(new[] { "a.jpg", "b.jpg" }, entries.Keys.OrderBy(k => k));
            Assert.Equal(new Size(200, 100), entries["a.jpg"]);
            assertTopLevelDone(log.Last());
        }

        [Fact]
        public void ZipWithResizeHoldsResizedCopies()
        {
            string[] files = TestFiles.Photos(TestFiles.NewFolder(), "a.jpg", "b.jpg");
            string zip = Path.Combine(TestFiles.NewFolder(), "photos.zip");
            List<LogInfo> log = new List<LogInfo>();

            // Height 10 with Auto width gives 20x10 copies inside the zip.
            ZipTask.Do(new ZipTask(log.Add, zip, files, new ResizeInfo(ResizeInfo.Auto, 10)));

            Dictionary<string, Size> entries = zipEntries(zip);
            Assert.Equal(new[] { "a.jpg", "b.jpg" }, entries.Keys.OrderBy(k => k));
            Assert.Equal(new Size(20, 10), entries["b.jpg"]);
            assertTopLevelDone(log.Last());
        }
    }
}
