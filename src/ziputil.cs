/*
 * Writes files into a new zip archive at maximum compression and reports progress per file through
 * the log callback; one overload takes a folder's top-level files.
 */
using System;
using System.IO;

using ICSharpCode.SharpZipLib.Zip;

namespace batcher
{
	public class ZipUtil
	{
        public static void ZipFiles(string zipfilesFolder, string target, LogCallBack lb)
        {
            ZipFiles(Directory.GetFiles(zipfilesFolder, "*.*", SearchOption.TopDirectoryOnly), target, lb);
        }

        public static void ZipFiles(string[] zipfiles, string target, LogCallBack lb)
        {
            // File.Create replaces any existing file at target.
            using (ZipOutputStream s = new ZipOutputStream(File.Create(target)))
            {
                s.SetLevel(9); // 0 - store only to 9 - means best compression			

                lb(new LogInfo("Starting Zip"));
                for (int i = 0; i < zipfiles.Length; i++)
                {
                    string filename = zipfiles[i];
                    string onlyFileName = Path.GetFileName(filename);
                    // Progress is i/n*100 before each file, so two files report 0 and 50;
                    // finalizing then reports 98.
                    lb(new LogInfo("Adding to zip: " + onlyFileName, Convert.ToInt32(((double)i / zipfiles.Length) * 100), LogInfo.LogInfoType.Global));
                    // Entries use only the file name, so same-named files from different folders
                    // end up under the same name in the archive.
                    ZipEntry entry = new ZipEntry(onlyFileName);
                    s.PutNextEntry(entry);

                    using (FileStream fs = File.OpenRead(filename))
                    {
                        // Each file is read into one buffer of its full length with a single Read
                        // call.
                        byte[] buffer = new byte[fs.Length];
                        fs.Read(buffer, 0, buffer.Length);
                        s.Write(buffer, 0, buffer.Length);
                    }
                }
                lb(new LogInfo("Finalizing zip file.", 98, LogInfo.LogInfoType.Global));
                s.Finish();
            }
        }
    }
}
