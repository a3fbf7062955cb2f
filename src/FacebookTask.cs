/*
 * Uploads a batch of images to a Facebook album through the Rest API, optionally resizing them
 * first into a temporary folder that is deleted after the uploads. Progress, per-file errors and a
 * final done message are all reported through the task's log callback.
 */
using System;
using System.IO;

using Facebook.Rest;
using Facebook.Session;

namespace batcher
{
    [Serializable]
    public class FacebookTask : ResizeTask
    {                
        private DesktopSession DeskSession;
        private string AlbumID = string.Empty;        

        public FacebookTask(LogCallBack lcb, string target, string[] files, ResizeInfo ri, DesktopSession ds, string albumID)
            : base(lcb, target, files, ri)
        {            
            DeskSession = ds;
            AlbumID = albumID;
        }        

        /// <summary>
        /// Takes a plain object argument; anything that is not a FacebookTask returns at once,
        /// without any log entry.
        /// </summary>
        public static void Do(object faceTaskObj)
        {   
            FacebookTask ft = faceTaskObj as FacebookTask;
            if (ft == null)
                return;            

            // A missing session ends the task with a message at 100 percent, but no DoneMarker
            // entry is sent.
            if (ft.DeskSession == null)
            {
                ft.LogCB(new LogInfo("Facebook connection not authenticated.", 100, LogInfo.LogInfoType.Global));
                return;
            }

            string tempDir = null;
            string[] tempFiles = ft.Files;

            // With resize settings, the upload list becomes every file found in the fresh temp
            // folder after resizing, not the original paths.
            if (ft.Settings != null)
            {
                tempDir = FileUtil.GetTempFolderName();
                Directory.CreateDirectory(tempDir);
                ImageUtil.Resize(ft.Files, tempDir, ft.Settings, ft.LogCB);
                tempFiles = Directory.GetFiles(tempDir);
            }

            Api api = new Api(ft.DeskSession);
            bool success = true;            
            string errors = string.Empty;

            for (int i = 0; i < tempFiles.Length; i++)
            {
                string filePath = tempFiles[i];
                string fileName = Path.GetFileName(filePath);
                // Percent is computed before each upload, so 4 files report 0, 25, 50 and 75; 100
                // comes only from the final message.
                int percent = Convert.ToInt32(100.0 * i / tempFiles.Length);
                ft.LogCB(new LogInfo("Uploading: " + fileName, percent, LogInfo.LogInfoType.Global));                

                try
                {                                        
                    api.Photos.Upload(ft.AlbumID, string.Empty, new FileInfo(filePath));
                }
                catch (Exception ex)
                {
                    string error = ex.Message + " (" + fileName + ")";
                    Util.OnError(ex, null, false);
                    errors += error + "\r\n";
                    success = false;
                }
            }

            if (String.IsNullOrEmpty(tempDir) == false)
                Directory.Delete(tempDir, true);

            // Closes the dialog only for a top-level task; the message is the Facebook notice on
            // full success, otherwise the newline-separated list of errors.
            ft.LogCB(new LogInfo(
                TaskInfo.DoneMarker, 100, LogInfo.LogInfoType.Global, ft.IsSubTask == false, success ? FaceBookCloseMessage : errors, success));
        }

        public static string FaceBookCloseMessage
        {
            get { return "Your images should now be available on Facebook. Please log in and view your 'pending' albums to complete the process"; }
        }
    }
}
