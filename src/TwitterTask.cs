/*
 * Uploads a set of images to Twitter through the TwiPLi client, optionally resizing them into a
 * temporary folder first. Progress and the final result are reported through the task's log
 * callback. Do takes the task as a plain object and returns at once when it is not a TwitterTask.
 */
using System;
using System.IO;


using TwiPLi;

namespace batcher
{
    [Serializable]
    public class TwitterTask : ResizeTask
    {
        public string Login, Pass;
        public string Message;
        public TwitterTask(LogCallBack lcb, string[] files, ResizeInfo ri, string usr, string pwd, string msg)
            : base(lcb, null, files, ri)
        {
            Login = usr;
            Pass = pwd;
            Message = msg;
        }

        public static string SuccessMessage { get { return "Please login to Twitter to verify your uploaded images."; } }

        public static void Do(object TwitterTaskObj)
        {
            TwitterTask task = TwitterTaskObj as TwitterTask;
            if (task == null)
                return;

            TwitPicLib twLib = new TwitPicLib(task.Login, task.Pass);
            twLib.UserAgent = Consts.PublicName + "; (" + Consts.PublicSite + ")";

            string tempFolder = null;
            string[] files = task.Files;
            // With resize settings, every file found in the temporary folder is uploaded instead
            // of the originals.
            if (task.Settings != null)
            {
                tempFolder = FileUtil.GetTempFolderName();
                Directory.CreateDirectory(tempFolder);
                ImageUtil.Resize(task.Files, tempFolder, task.Settings, task.LogCB);
                files = Directory.GetFiles(tempFolder);
            }

            bool bSucc = true;
            string sErr = string.Empty;
            for (int i = 0; i < files.Length; i++)
            {
                string file = files[i];
                string shortFile = Path.GetFileName(file);
                // Progress is the share of files finished before this one, so 4 files report 0,
                // 25, 50 and 75; 100 comes only with the done entry.
                int progress = Convert.ToInt32(100.0 * ((double)i / files.Length));

                task.LogCB(new LogInfo("Uploading: " + shortFile, progress, LogInfo.LogInfoType.Global));

                // A failed upload is recorded and the loop goes on with the next file; errors
                // collect one per line, each tagged with its file name.
                try
                {
                    Response resp;
                    // A non-empty message is posted with every uploaded file.
                    if (!string.IsNullOrEmpty(task.Message))
                    {
                        resp = twLib.UploadAndPost(file, task.Message);
                    }
                    else
                    {
                        resp = twLib.Upload(file);
                    }

                    if (!resp.Status)
                    {
                        throw new Exception(resp.ErrorMessage);
                    }
                }
                catch (Exception ex)
                {
                    sErr+= ex.Message + " (" + shortFile + ")\r\n";
                    bSucc = false;
                }
            }

            // The temporary folder is deleted only after all uploads have been tried.
            if (!string.IsNullOrEmpty(tempFolder))
            {
                Directory.Delete(tempFolder, true);
            }

            // A standalone task ends with an entry carrying either the success text or the
            // collected errors; a subtask reports completion without that result text.
            if (!task.IsSubTask)
            {
                task.LogCB(new LogInfo(DoneMarker, 100, LogInfo.LogInfoType.Global, true, 
                    bSucc ? SuccessMessage : sErr, bSucc));
                return;
            }

            task.LogCB(new LogInfo(DoneMarker, 100, LogInfo.LogInfoType.Global, false));
        }

    }
}
