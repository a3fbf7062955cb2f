/*
 * Static helpers for file dialogs and file lists: building open-file filter strings from the
 * configured image extensions, listing image files in a folder, and making random temp paths.
 * Multi-extension searches call Directory.GetFiles once per extension and merge the results.
 */
namespace batcher
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.IO;

    internal class FileUtil
    {
        public static string GetImageFilter()
        {
            return GetImageFilter(null, null);
        }

        public static string GetImageFilter(string desc, string [] exts)
        {
            // If either argument is null, the full filter is built, with one group per image type.
            if (desc == null || exts == null)
            {

                  string f = GetImageFilter(TextUtil.Str("AllFiles"), Consts.FileExtensions.All);
                  f += GetImageFilter(TextUtil.Str("JPGs"), Consts.FileExtensions.Jpegs);
                  f += GetImageFilter(TextUtil.Str("GIFs"), Consts.FileExtensions.Gifs);
                  f += GetImageFilter(TextUtil.Str("BMPs"), Consts.FileExtensions.Bmps);
                  f += GetImageFilter(TextUtil.Str("TGAs"), Consts.FileExtensions.TGAs);
                  f += GetImageFilter(TextUtil.Str("TIFFs"), Consts.FileExtensions.Tiffs);
                  // Each group ends with "|", so only the trailing one is trimmed from the joined
                  // string.
                  return f.TrimEnd("|".ToCharArray());
            }

            string extensionList = " (";
            string patterns = string.Empty;

            foreach (string e in exts)
            {
                extensionList += e + ",";
                patterns += "*" + e + ";";
            }

            // Example: desc "JPGs" with exts {".jpg", ".jpeg"} gives "JPGs
            // (.jpg,.jpeg)|*.jpg;*.jpeg;|".
            return desc + extensionList.TrimEnd(",".ToCharArray()) + ")|" + patterns + "|";

        }

        public static string[] GetImageFiles(string folder)
        {
            return GetFiles(folder, Consts.FileExtensions.All, SearchOption.TopDirectoryOnly);
        }

        public static string GetTempFileName()
        {
            // The first 10 characters of a GUID string are 8 hex digits, a dash and one more
            // digit; removing the dash leaves a 9-character name.
            string frag = Guid.NewGuid().ToString().Substring(0, 10).Replace("-", ""); 
            // The path is only composed here; nothing is created on disk.
            string tempFile = Path.GetTempPath() + frag;

            return tempFile;
        }

        public static string GetTempFolderName()
        {
            // The trailing backslash marks a folder path; ZipTask creates the folder itself before
            // use.
            return GetTempFileName() + "\\";
        }
       
        public static string[] GetFiles(string folder, string[] searchPatterns, SearchOption searchOptions)
        {
            List<string> retArray = new List<string>();

            // An empty pattern list yields an empty array.
            foreach (string p in searchPatterns)
            {
                // Errors are caught per pattern, so a missing or unreadable folder gives an empty
                // result instead of throwing; a file matched by two patterns is listed twice.
                try
                {
                    retArray.AddRange(Directory.GetFiles(folder, "*" + p, searchOptions));
                }
                catch(Exception)
                {
                    // error enumerating the folder
                }
            }
            return retArray.ToArray();
        }
    }
}
