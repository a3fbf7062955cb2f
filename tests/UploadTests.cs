/*
 * Runs each upload path against its service. The Facebook and Flickr handlers sign in and create
 * an album or photoset, then the matching task uploads two 200x100 JPEGs into it. Each test reads
 * back what landed under the temp path through serviceFolder. Other tests start the tasks with no
 * session, token or password, or with an unknown set, and check how the failure is logged.
 * Flickr's frob and token are static fields on FlickRHandler, so each test that needs them sets
 * them itself.
 */
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using Facebook.Rest;
using Facebook.Session;
using FlickrNet;
using Xunit;

namespace batcher.Tests
{
    /// <summary>
    /// Each handler as uploadManager drives it, then the task its Upload queues. The services'
    /// stand-ins keep what they receive in folders under the temp path.
    /// </summary>
    public class UploadTests
    {
        private static string serviceFolder(params string[] parts)
        {
            // Joins the temp path with the given parts, such as a service name, an album ID and a
            // file name.
            return Path.Combine(new[] { Path.GetTempPath() }.Concat(parts).ToArray());
        }

        [Fact]
        public void FacebookUploadLandsResizedInTheNewAlbum()
        {
            string[] files = TestFiles.Photos(TestFiles.NewFolder(), "a.jpg", "b.jpg");
            ResizeInfo resize = new ResizeInfo(ResizeInfo.Medium, ResizeInfo.Auto);
            FaceBookHandler handler = new FaceBookHandler(resize);
            // Login signs in like this, then reloads the albums in a method that Mono can't
            // compile (it names MessageBox), so the session is handed over here.
            DesktopSession session = new DesktopSession(Consts.FacebookKey, true);
            session.Login();
            // The private field is looked up by name, so renaming _desktopSession breaks this test
            // only at run time.
            typeof(FaceBookHandler).GetField("_desktopSession", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(handler, session);

            // The returned ID must match an album with that name listed through the same session.
            string albumID = handler.CreateAlbum("Holiday");
            Assert.Contains(new Api(session).Photos.GetAlbums(), a => a.aid == albumID && a.name == "Holiday");

            List<LogInfo> log = new List<LogInfo>();
            FacebookTask.Do(new FacebookTask(log.Add, null, files, resize, session, albumID));

            // Medium turns 200x100 into 512x256, and the files are stored under the album ID.
            Assert.Equal(new Size(512, 256), TestFiles.SizeOf(serviceFolder("Facebook", albumID, "b.jpg")));
            Assert.True(File.Exists(serviceFolder("Facebook", albumID, "a.jpg")));
            Assert.True(log.Last().TaskComplete && log.Last().TaskSuccess);
            Assert.Equal(FacebookTask.FaceBookCloseMessage, log.Last().TaskCompleteMessage);
        }

        [Fact]
        public void FacebookTaskWithoutSessionStops()
        {
            List<LogInfo> log = new List<LogInfo>();
            // An empty file list with a null session must yield exactly one log entry.
            FacebookTask.Do(new FacebookTask(log.Add, null, new string[0], null, null, "album"));
            Assert.Equal("Facebook connection not authenticated.", log.Single().Message);
        }

        [Fact]
        public void FlickRUploadLandsInTheNewPhotoset()
        {
            string[] files = TestFiles.Photos(TestFiles.NewFolder(), "a.jpg", "b.jpg");
            FlickRHandler handler = new FlickRHandler(null);
            // The token is static and shared between tests, so it is cleared before this sign-in.
            FlickRHandler._authToken = string.Empty;
            // Login gets the frob this way and then opens the approval page in the browser.
            FlickRHandler._frob = new Flickr(Consts.FlickRKey, Consts.FlickRSecret).AuthGetFrob();

            // Both Authorize and Login have to succeed before the photoset is created.
            Assert.True(handler.Authorize());
            Assert.True(handler.Login());
            string setID = handler.CreateAlbum("Trip");

            // The task gets its own connection, built from the token that the sign-in stored in
            // the static field.
            Flickr connection = new Flickr(Consts.FlickRKey, Consts.FlickRSecret, FlickRHandler._authToken);
            List<LogInfo> log = new List<LogInfo>();
            FlickRTask.Do(new FlickRTask(log.Add, files, null, connection, setID));

            Assert.Equal(new[] { "a.jpg", "b.jpg" }, Directory.GetFiles(serviceFolder("FlickrNet", "sets", setID)).Select(Path.GetFileName).OrderBy(f => f));
            Assert.Contains(connection.PhotosetsGetList().PhotosetCollection, p => p.PhotosetId == setID && p.Title == "Trip");
            Assert.True(log.Last().TaskComplete && log.Last().TaskSuccess);
            Assert.Equal(FlickRTask.SuccessMessage, log.Last().TaskCompleteMessage);

            // Authorize is run again so that handler.Albums includes the new photoset.
            handler.Authorize();
            Assert.Contains(handler.Albums, a => a.ID == setID && a.Name == "Trip");
        }

        [Fact]
        public void FlickRTaskReportsEachFileThatFails()
        {
            string[] files = TestFiles.Photos(TestFiles.NewFolder(), "a.jpg");
            FlickRHandler._frob = new Flickr(Consts.FlickRKey, Consts.FlickRSecret).AuthGetFrob();
            new FlickRHandler(null).Authorize();
            Flickr connection = new Flickr(Consts.FlickRKey, Consts.FlickRSecret, FlickRHandler._authToken);
            List<LogInfo> log = new List<LogInfo>();

            // The set ID does not exist, so the upload is expected to fail. Each failing file is
            // named in parentheses at the end of the complete message, followed by CRLF.
            FlickRTask.Do(new FlickRTask(log.Add, files, null, connection, "no-such-set"));

            Assert.True(log.Last().TaskComplete);
            Assert.False(log.Last().TaskSuccess);
            Assert.EndsWith("(a.jpg)\r\n", log.Last().TaskCompleteMessage);
        }

        [Fact]
        public void FlickRTaskWithoutTokenStops()
        {
            List<LogInfo> log = new List<LogInfo>();
            // A connection built without a token must make the task log one single, completed
            // entry.
            FlickRTask.Do(new FlickRTask(log.Add, new string[0], null, new Flickr(Consts.FlickRKey, Consts.FlickRSecret), "set"));
            Assert.Equal("FlickR not authenticated.", log.Single().Message);
            Assert.True(log.Single().TaskComplete);
        }

        [Fact]
        public void TwitterUploadPostsEachResizedPhoto()
        {
            string[] files = TestFiles.Photos(TestFiles.NewFolder(), "a.jpg", "b.jpg");
            List<LogInfo> log = new List<LogInfo>();

            TwitterTask.Do(new TwitterTask(log.Add, files, new ResizeInfo(ResizeInfo.Large, ResizeInfo.Auto), "photographer", "secret", "from pb!"));

            // Large turns 200x100 into 1024x512, and each post is recorded as the file name, a
            // colon and the message.
            Assert.Equal(new Size(1024, 512), TestFiles.SizeOf(serviceFolder("TwitPic", "photographer", "a.jpg")));
            Assert.Contains("b.jpg: from pb!", File.ReadAllText(serviceFolder("TwitPic", "photographer", "posts.txt")));
            Assert.True(log.Last().TaskComplete && log.Last().TaskSuccess);
            Assert.Equal(TwitterTask.SuccessMessage, log.Last().TaskCompleteMessage);
        }

        [Fact]
        public void TwitterTaskWithoutPasswordReportsEveryFile()
        {
            string[] files = TestFiles.Photos(TestFiles.NewFolder(), "a.jpg", "b.jpg");
            List<LogInfo> log = new List<LogInfo>();

            // An empty password must make every file fail, and the final message names each one.
            TwitterTask.Do(new TwitterTask(log.Add, files, null, "photographer", string.Empty, "from pb!"));

            Assert.True(log.Last().TaskComplete);
            Assert.False(log.Last().TaskSuccess);
            Assert.Contains(" (a.jpg)\r\n", log.Last().TaskCompleteMessage);
            Assert.Contains(" (b.jpg)\r\n", log.Last().TaskCompleteMessage);
        }
    }
}
