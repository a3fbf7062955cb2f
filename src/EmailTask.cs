/*
 * Emails the output of a wrapped copy or zip task. Do runs that task synchronously, attaches
 * either the single zip file or every file in the copy target folder, and sends the message
 * through SmtpClient with the stored server settings and credentials. It then disposes the message
 * and deletes the folder holding the output. Progress goes through the log callback taken from the
 * wrapped task, at 0, 30, 85, 95 and 100 percent.
 */
namespace batcher
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net.Mail;
    using System.IO;
    using System.Net;

    
    [Serializable]

   
    public class EmailTask : TaskInfo
    {
        /// <summary>
        /// Host, port and SSL flag are copied onto a new SmtpClient for each send in Do.
        /// </summary>
        public class ServerInfo
        {
            public string Host   {get;set;}
            public int Port      {get;set;}
            public bool SSL      {get;set;}

        }

        private TaskResizeInterface _resizeTask;

        private ServerInfo _Server = null;
        private MailMessage _Msg = null;
        private string _Login = string.Empty;
        private string _Password = string.Empty;

        /// <summary>
        /// Marking the assigned task as a subtask stops its Do from logging its own final done
        /// entry with the Explorer callback, so this task's done entry is the one that ends the
        /// run.
        /// </summary>
        public TaskResizeInterface ResizeTask
        {
            get { return _resizeTask; }
            set {
                _resizeTask = value;
                _resizeTask.IsSubTask = true;
                this.LogCB = value.LogCB;
            }
        }


        /// <summary>
        /// The base receives the wrapped task's callback, or null when no task is given.
        /// </summary>
        public EmailTask(TaskResizeInterface ti, ServerInfo server, MailMessage msg, string login, string pwd)
            : base(ti != null ? ti.LogCB : null)
        {
            _resizeTask = ti;
            _Server = server;
            _Msg = msg;
            _Login = login;
            _Password = pwd;
        }

        /// <summary>
        /// The list of paths is read only after beginTask returns; this works because both wrapped
        /// task types do their work on the calling thread.
        /// </summary>
        private string [] onPreEmail()
        {
            LogCB(new LogInfo("Preparing file(s) email...", 0, LogInfo.LogInfoType.Global));
            _resizeTask.beginTask();

            LogCB(new LogInfo("Zip file created, emailing...", 30, LogInfo.LogInfoType.Global));

            // A ZipTask's Target is the zip file itself, while a CopyTask's Target is a folder
            // whose files are all attached.
            if (_resizeTask is ZipTask )
            {
                return new string [] {_resizeTask.Target};
            }

            else
            {
                // Only top-level files in the target folder are listed.
                return Directory.GetFiles(_resizeTask.Target);
            }
        }

        private void onPostEmail()
        {
            LogCB(new LogInfo("Cleaning up...", 95, LogInfo.LogInfoType.Global));

            try
            {
                // Disposing the message also disposes its attachments, which releases their open
                // files before the folder is deleted.
                _Msg.Dispose();
                // For a zip target such as C:\Temp\ab12\photos.zip, this recursively deletes
                // C:\Temp\ab12.
                Directory.Delete(Path.GetDirectoryName(_resizeTask.Target), true);
            }
            catch (Exception ex)
            {
                Util.OnError(ex, null);
            }

            // The done entry is logged even when collecting or sending failed, because Do always
            // calls this method.
            LogCB(new LogInfo(TaskInfo.DoneMarker, 100, LogInfo.LogInfoType.Global, true));
        }

        public static void Do(object taskObj)
        {
            EmailTask et = taskObj as EmailTask;

            if (et == null) { return; }

            // A failure to collect, attach or send is reported, but cleanup and the done marker
            // below still run.
            try
            {
                string[] filenames = et.onPreEmail();

                foreach (string s in filenames)
                {
                    et._Msg.Attachments.Add(new Attachment(s));
                }

                using (SmtpClient mailclient = new SmtpClient())
                {
                    mailclient.Host = et._Server.Host;
                    mailclient.Port = et._Server.Port;
                    mailclient.Credentials = new NetworkCredential(et._Login, et._Password);
                    mailclient.EnableSsl = et._Server.SSL;

                    et.LogCB(new LogInfo("Sending email...", 85, LogInfo.LogInfoType.Global));
                    // Send blocks until the server accepts the message or an exception is thrown.
                    mailclient.Send(et._Msg);
                }
            }
            catch (Exception ex)
            {
                Util.OnError(ex);
            }

            et.onPostEmail();
            
        }
    }
}
