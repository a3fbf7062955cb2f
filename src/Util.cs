/*
 * Holds small helpers and the error-reporting path. ScopeFunction runs a callback when disposed,
 * so a using block can do cleanup at scope exit; ResetSelection uses it to reselect a selector's
 * first item. LogInfo carries one progress or status message. Util builds the per-user app folder
 * on demand. OnError shows an error window on the UI thread, then either breaks into an attached
 * debugger or emails the exception through SMTP.
 */
using System;
using System.Windows;
using System.Linq.Expressions;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.IO;
using ICSharpCode.SharpZipLib;
using System.Net;
using System.Windows.Threading;
using System.Net.Mail;
using System.Configuration;


namespace batcher
{
    #region Misc classes
    
    /// <summary>
    /// The callback runs on every Dispose call, so a using block runs it when the block exits,
    /// including by exception.
    /// </summary>
    public class ScopeFunction : IDisposable
    {
        public delegate void ScopeCB();
        protected ScopeCB _fcn;

        public ScopeFunction(ScopeCB cb)
        {
            _fcn = cb;
        }
        #region IDisposable Members
        public virtual void Dispose()
        {
            _fcn();
        }

        #endregion
    }

    public class TemporaryPathUsage : IDisposable
    {
        public TemporaryPathUsage()
        {
        }
        public virtual void Dispose()
        {
        }
    }

    public class ResetSelection : ScopeFunction
    {
        /// <summary>
        /// The lambda captures s, and Dispose sets its SelectedIndex to 0, the first item.
        /// </summary>
        public ResetSelection(Selector s)
            : base(() => { s.SelectedIndex = 0; })
        {
        }
    }

    public class LogInfo
    {
        public delegate void LogCB();
        public enum LogInfoType { Current = 0, Global}

        public string Message { get; set; }
        public int Progress { get; set; }
        public LogInfoType InfoType { get; set; }
        public LogCB LogCallback { get; set; }
        public bool TaskComplete { get; set; }
        public string TaskCompleteMessage { get; set; }

        /// <summary>
        /// TaskSuccess defaults to true, and only the six-argument constructor sets it.
        /// </summary>
        protected bool _bTaskSuccess = true;
        public bool TaskSuccess
        {
            get
            {
                return _bTaskSuccess;
            }
            set
            {
                _bTaskSuccess = value;
            }
        }

        /// <summary>
        /// The one-argument form marks the message as a finished current entry with Progress 100,
        /// while TaskComplete stays false.
        /// </summary>
        public LogInfo(string msg)
        {
            Message = msg;
            Progress = 100;
            InfoType = LogInfoType.Current;
        }

        public LogInfo(string msg, int progress, LogInfoType it)
        {
            Message = msg;
            Progress = progress;
            InfoType = it;
        }

        public LogInfo(string msg, int progress, LogInfoType it, bool bDone)
        {
            Message = msg;
            Progress = progress;
            InfoType = it;
            TaskComplete = bDone;
        }

        public LogInfo(string msg, int progress, LogInfoType it, bool bDone, string taskCompleteMsg, bool bSuccess)
        {
            TaskSuccess = bSuccess;
            Message = msg;
            Progress = progress;
            InfoType = it;
            TaskComplete = bDone;
            TaskCompleteMessage = taskCompleteMsg;
        }
    }
    #endregion


    public class Util
    {
        /// <summary>
        /// Every read rebuilds the path from the ApplicationData folder plus \PhotoBatcher and
        /// creates the directory if it is missing, so callers can write into it directly.
        /// </summary>
        public static string AppFolder
        {
            get
            {
                // create the 'app' folder underneath the user's 'local settings/app data' folder
                String path = System.Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                path += "\\PhotoBatcher";

                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }

                return path;
            }
        }

        /// <summary>
        /// Port 587 combined with EnableSsl in ReportBug means SmtpClient upgrades the connection
        /// with STARTTLS.
        /// </summary>
        public static string MailServer = "smtp.gmail.com";
        public static int MailPort = 587;
        public static string BugLogin = "bugs@support.example";
        // The mail account's password is not built in: it is read from BugPass in the program's .config file.
        public static string BugPass = ConfigurationManager.AppSettings["BugPass"];
        public static string BugSubject = "Bug Report";

        /// <summary>
        /// This overload uses the exception's own message, and the next marks the error as
        /// reportable.
        /// </summary>
        public static void OnError(Exception exc)
        {
            OnError(exc, exc.Message);
        }

        public static void OnError(Exception exc, string userMessage)
        {
            OnError(exc, userMessage, true);
        }

        public static void OnError(Exception exc, string userMessage, bool bUserReportable)
        {
            // Dispatcher.Invoke is synchronous, so the caller's thread waits until errorWindow has
            // been constructed on the UI thread.
            if (bUserReportable && batcherWindow.MainWindow != null)    // good to go back to the UI?
            {
                batcherWindow.MainWindow.Dispatcher.Invoke(new Action(() =>
                    {
                        new errorWindow(exc, userMessage);
                    }));
            }

            // If the error isn't report able don't make a fuss.
            if (!bUserReportable)
            {
                return;
            }

            // Attached to the debugger? Lets break now.
            // If not, send a report to the developer
            if (System.Diagnostics.Debugger.IsAttached)
            {
                System.Diagnostics.Debugger.Break();
            }
            else
            {
                 ReportBug(exc, userMessage);
            }
        }

        /// <summary>
        /// Returns true only if Send completes. A failed send is swallowed and returns false, and
        /// the finally block disposes both objects either way.
        /// </summary>
        public static bool ReportBug(Exception exc, string userMessage)
        {
            if (String.IsNullOrEmpty(userMessage))
            {
                userMessage = exc.Message;
            }

            SmtpClient client = new SmtpClient();
            client.Host = MailServer;
            client.Port = MailPort;
            client.Credentials = new NetworkCredential(BugLogin, BugPass);
            client.EnableSsl = true;

            // The message is sent from Consts.PublicEmail to the same account used to log in. The
            // subject reads "Bug Report: " plus the user message, and the body carries
            // exc.ToString(), including the stack trace.
            MailMessage mailMsg = new MailMessage(Consts.PublicEmail, BugLogin);
            mailMsg.Subject = BugSubject + ": " + userMessage;
            mailMsg.Body = exc.ToString();

            try
            {
                client.Send(mailMsg);
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                mailMsg.Dispose();
                client.Dispose();
            }

            return true;
        }
    }
}
