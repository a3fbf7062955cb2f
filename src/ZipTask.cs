/*
 * Packs a task's files into one zip archive at the target, which checkTarget gives the name
 * photos.zip. With resize settings, the images are first resized into a fresh temp folder and that
 * folder is zipped; without them, the originals are zipped directly. The temp folder is created
 * and deleted on every run. As in CopyTask, beginTask runs Do synchronously, and a subtask logs
 * only a plain done entry.
 */
namespace batcher
{
    using System;

    [Serializable]
    public class ZipTask : ResizeTask, TaskResizeInterface
    {
        public ZipTask(LogCallBack lcb, string target, string[] files, ResizeInfo ri)
            : base(lcb, target, files, ri)
        {
        }

        public void beginTask()
        {
            ZipTask.Do(this);
        }

        public static void Do(object ZipTaskObj)
        {
            ZipTask zt = ZipTaskObj as ZipTask;

            if (zt == null) {return ;}
            zt.checkTarget("photos.zip");

            bool didSucceed = true;
            string errorMessage = string.Empty;
            // The temp folder is created even when no settings are given and it stays unused.
            string tempFolder = FileUtil.GetTempFolderName();

            System.IO.Directory.CreateDirectory(tempFolder);

            try
            {
                // Without settings the originals are zipped as they are; both paths end with the
                // completion log below.
                if (zt.Settings == null)
                {
                    ZipUtil.ZipFiles(zt.Files, zt.Target, zt.LogCB);
                }
                else
                {
                    // Resized copies go to the temp folder, so the original files are left
                    // unchanged and only the copies are zipped.
                    ImageUtil.Resize(zt.Files, tempFolder, zt.Settings, zt.LogCB);
                    ZipUtil.ZipFiles(tempFolder, zt.Target, zt.LogCB);
                }
            }
            catch (Exception ex)
            {
                didSucceed = false;
                errorMessage += "There was an error during resize & zip: " + ex.Message;
                Util.OnError(ex, null);
            }

            // A separate try means a failure to delete the temp folder is reported but does not
            // mark the zip as failed.
            try
            {
                System.IO.Directory.Delete(tempFolder, true);
            }
            catch (Exception ex)
            {
                Util.OnError(ex, null);
            }

            if (! zt.IsSubTask)
            {
                zt.LogCB(new LogInfo(TaskInfo.DoneMarker,
                                    100,
                                    LogInfo.LogInfoType.Global,
                                    true,
                                    didSucceed ? TaskInfo.CloseViewMessage : errorMessage,
                                    didSucceed)
                                    {
                                        LogCallback = () =>
                                        {
                                            System.Diagnostics.Process folderView = new System.Diagnostics.Process();
                                            // Example: a Target of C:\Out\photos.zip gives
                                            // "/Select,C:\Out\photos.zip", which opens the folder
                                            // with the archive selected.
                                            string arguments = "/Select," + zt.Target;
                                            folderView.StartInfo = new System.Diagnostics.ProcessStartInfo("explorer.exe", arguments);
                                            folderView.Start();
                                        }
                                    });
             }
            else
            {
                // As a subtask, for example of EmailTask, only a plain done entry is logged; the
                // owning task logs the final one.
                zt.LogCB(new LogInfo(TaskInfo.DoneMarker,
                                  100,
                                  LogInfo.LogInfoType.Global,
                                  false));
            }
        }
    }
}
