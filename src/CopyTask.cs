/*
 * Copies a task's files into its target folder, resizing each one through ImageUtil when resize
 * settings are present, and reports progress through the task's log callback. beginTask runs the
 * work on the caller's thread, while the static Do takes a plain object so it has the shape of a
 * WaitCallback. A task that stands alone ends with a done entry whose callback opens the target
 * folder in Explorer; a subtask only logs a plain done entry.
 */
namespace batcher
{
    using System;


    [Serializable]
    public class CopyTask : ResizeTask, TaskResizeInterface
    {
        public CopyTask(LogCallBack lcb, string target, string[] files, ResizeInfo ri)
            : base(lcb, target, files, ri)
        {
        }

        public void beginTask()
        {
            CopyTask.Do(this);
        }
	
        public static void Do(object CopyTaskObj)
        {
            CopyTask rt = CopyTaskObj as CopyTask;

            if (rt == null) {return;}

            // CopyTask passes no file name here, unlike ZipTask, which passes photos.zip, because
            // the target stays a folder.
            rt.checkTarget(null);

            bool didSucceed = true;
            string errorMessage = string.Empty;

            try
            {
                for (int i = 0; i < rt.Files.Length; i ++)
                {
                    string inputFilename = rt.Files[i];
                    // Progress is the share of files already handled: with 4 files, i = 0..3 logs
                    // 0, 25, 50 and 75, and 100 comes only from the done entry below.
                    int progression = Convert.ToInt32(100.0 * i / rt.Files.Length);
                    // Only the file name is kept, so two inputs with the same name from different
                    // folders map to the same output path; in the copy branch the later one
                    // overwrites the earlier.
                    string outputFilename = rt.Target + "\\" + System.IO.Path.GetFileName(inputFilename);

                    if (rt.Settings != null)
                    {
                        rt.LogCB(new LogInfo("Resizing & Copying: " + System.IO.Path.GetFileName(inputFilename), progression, LogInfo.LogInfoType.Global));
                        // A null result from ImageUtil.Resize is logged, but the loop goes on and
                        // the task is still reported as successful.
                        if (ImageUtil.Resize(inputFilename, outputFilename, rt.Settings) == null) { rt.LogCB(new LogInfo("Resized failed..")); }
                    }
                    else
                    {
                            rt.LogCB(new LogInfo("Copying...", progression, LogInfo.LogInfoType.Global));
                            // Overwrite is true, so an existing file of the same name in the
                            // target is replaced without an error.
                            System.IO.File.Copy(inputFilename, outputFilename, true);
                    }
                }
            }

            catch (Exception ex)
            {
                // Any exception ends the loop, so the remaining files are skipped; its message
                // goes into the done entry instead of the close-view text.
                Util.OnError(ex, null);
                didSucceed = false;
                errorMessage = "Error during image resize or copy: " + ex.Message;
            }

            // IsSubTask is set by EmailTask's ResizeTask setter, so when a copy feeds an email,
            // the email task logs the final done entry.
            if (!rt.IsSubTask)
            {
                rt.LogCB(new LogInfo(TaskInfo.DoneMarker,
                               100,
                               LogInfo.LogInfoType.Global,
                               true,
                               didSucceed ? TaskInfo.CloseViewMessage : errorMessage,
                               didSucceed)
                               {
                                   LogCallback = () =>
                                   {
                                       // This runs only if whoever receives the log entry invokes
                                       // LogCallback; it opens Explorer on the target folder.
                                       System.Diagnostics.Process folderView = new System.Diagnostics.Process();
                                       folderView.StartInfo = new System.Diagnostics.ProcessStartInfo("explorer.exe", rt.Target);
                                       folderView.Start();
                                   }
                               });
            }
            else
            {
                rt.LogCB(new LogInfo(TaskInfo.DoneMarker,
                               100,
                               LogInfo.LogInfoType.Global,
                               false));
            }
        }
    }
}
