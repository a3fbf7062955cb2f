using System.Linq;

namespace batcher
{
    public class Consts
    {
        public static string FacebookKey = "<FACEBOOK_APP_KEY>";
        public static string FlickRKey = "<FLICKR_API_KEY>";
        public static string FlickRSecret = "<FLICKR_SHARED_SECRET>";

        public static string PublicName = "PhotoBatcher";
        public static string PublicSite = "www.support.example";
        public static string PublicEmail = "photobatcher@support.example";

        /// <summary>
        /// Extensions with their dot; FileUtil turns each into the pattern "*" + ext.
        /// </summary>
        public class FileExtensions
        {
            public static string[] Jpegs = new string[] { ".jpg", ".jpeg" };
            public static string[] Gifs = new string[] { ".gif" };
            public static string[] Bmps = new string[] { ".bmp" };
            public static string[] TGAs = new string[] { ".tga" };
            public static string[] Tiffs = new string[] { ".tif", ".tiff" };

            /// <summary>
            /// All keeps the groups in this order, and the image filter's "All Files" entry lists
            /// them in the same order. A new group must be concatenated here too, or it stays out
            /// of "All Files".
            /// </summary>
            public static string[] All = Jpegs.Concat(Gifs).Concat(Bmps).Concat(TGAs).Concat(Tiffs).ToArray();
        }
    }
}
