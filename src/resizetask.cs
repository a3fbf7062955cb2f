/*
 * Holds the data a background task needs: TaskInfo carries the log callback and whether the task
 * runs inside another, and ResizeTask adds the input files, output target and resize settings.
 * checkTarget fills in a temporary output location when no target was given.
 */
using System;
using System.IO;

namespace batcher
{
    [Serializable]
    public class TaskInfo
    {
        public LogCallBack _LogCB; 
        public bool _IsSubTask; // if a subtask, will not close the dialog...

        public static string DoneMarker { get { return "Operation has completed"; } }
        public static string CloseViewMessage 
        { 
            get { return "You will be taken to a folder window containing your file(s)."; }
        }

        public TaskInfo(LogCallBack lcb)
        {
            this._LogCB = lcb;
        }

        public bool IsSubTask
        {
            get { return _IsSubTask; }
            set { _IsSubTask = value; }
        }

        public LogCallBack LogCB
        {
            get { return _LogCB; }
            set { _LogCB = value; }
        }
    }

    [Serializable]
    public class ResizeTask : TaskInfo
    {
        public string[] Files;
        public string _Target = string.Empty;

        protected ResizeInfo _info;

        public ResizeTask(LogCallBack lcb, string target, string[] files, ResizeInfo ri)
            : base(lcb)
        {
            Target = target;
            Files = files;
            Settings = ri;
        }

        public string Target
        {
            get { return _Target; }
            set { _Target = value; }
        }

        public ResizeInfo Settings
        {
            get { return _info; }
            set { _info = value; }
        }

        /// <summary>
        /// Only a null Target triggers this; an empty string is kept as it is. The suggested file
        /// name is appended straight onto the folder path, with no separator added here.
        /// </summary>
        protected void checkTarget(string suggestedFileName)
        {
            if (this.Target == null)
            {
                string tempDir = FileUtil.GetTempFolderName();
                Directory.CreateDirectory(tempDir);
                this.Target = tempDir;
                if (suggestedFileName != null)
                    this.Target += suggestedFileName;
            }
        }
    }
}
