/*
 * Runs the email task end to end against a local SMTP listener and inspects the raw text of the
 * single mail it receives. send builds the message and server settings, attaches a zip or copy
 * step as the task's ResizeTask, runs the task and collects the mail. It hands the step back so
 * assertDone can check the log and the step's output folder. The bug-report test points Util's
 * static mail settings at the listener and restores them afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Mail;
using Xunit;

namespace batcher.Tests
{
    public class EmailTests
    {
        /// <summary>
        /// As the program joins them: emailOptions makes the task with no resize step, and the main
        /// window then hands it the zip or copy step.
        /// </summary>
        private static string send(bool makeZip, ResizeInfo resize, string[] files, List<LogInfo> log, out TaskResizeInterface step)
        {
            using (SmtpListener smtp = new SmtpListener())
            {
                MailMessage msg = new MailMessage(Consts.PublicEmail, "friend@mail.example");
                msg.Subject = "Photos";
                msg.Body = "From the trip";
                // SSL is off because the listener speaks plain SMTP only, and Port is the free
                // port the system picked for it.
                EmailTask.ServerInfo server = new EmailTask.ServerInfo { Host = "127.0.0.1", Port = smtp.Port, SSL = false };
                EmailTask task = new EmailTask(null, server, msg, "me@mail.example", "secret");

                // The step logs through log.Add and gets a null target, so step.Target is read
                // back after the run rather than chosen here.
                task.ResizeTask = makeZip ? (TaskResizeInterface)new ZipTask(log.Add, null, files, resize) : new CopyTask(log.Add, null, files, resize);
                step = task.ResizeTask;
                EmailTask.Do(task);

                // This must run before the using block disposes the listener. Received waits for
                // the server thread to reach QUIT or a closed connection.
                return smtp.Received();
            }
        }

        private static void assertDone(List<LogInfo> log, TaskResizeInterface step)
        {
            // The done marker has to appear at least twice: once mid-run without TaskComplete,
            // then as the final completed entry. A second incomplete marker makes Assert.Single
            // fail.
            Assert.Single(log, l => l.Message == TaskInfo.DoneMarker && !l.TaskComplete);
            Assert.True(log.Last().TaskComplete);
            Assert.Equal(TaskInfo.DoneMarker, log.Last().Message);
            // The folder the step wrote into must be gone once the mail has been sent.
            Assert.False(Directory.Exists(Path.GetDirectoryName(step.Target)));
        }

        [Fact]
        public void EmailsTheZip()
        {
            string[] files = TestFiles.Photos(TestFiles.NewFolder(), "a.jpg", "b.jpg");
            List<LogInfo> log = new List<LogInfo>();
            TaskResizeInterface step;

            string mail = send(true, null, files, log, out step);

            Assert.Contains("Subject: Photos", mail);
            Assert.Contains("photos.zip", mail);
            Assert.DoesNotContain("a.jpg", mail);
            assertDone(log, step);
        }

        [Fact]
        public void EmailsResizedFiles()
        {
            string[] files = TestFiles.Photos(TestFiles.NewFolder(), "a.jpg", "b.jpg");
            List<LogInfo> log = new List<LogInfo>();
            TaskResizeInterface step;

            string mail = send(false, new ResizeInfo(20, ResizeInfo.Auto), files, log, out step);

            Assert.Contains("a.jpg", mail);
            Assert.Contains("b.jpg", mail);
            Assert.DoesNotContain("photos.zip", mail);
            Assert.Contains(log, l => l.Message == "Resizing & Copying: b.jpg");
            assertDone(log, step);
        }

        [Fact]
        public void BugReportThatCannotBeSentGivesFalse()
        {
            // Util's mail settings are static, so they are saved here and put back in finally even
            // when the assertion throws.
            string server = Util.MailServer;
            int port = Util.MailPort;
            using (SmtpListener smtp = new SmtpListener())
            {
                try
                {
                    // The listener offers no secure connection, which the report requires.
                    Util.MailServer = "127.0.0.1";
                    Util.MailPort = smtp.Port;
                    Assert.False(Util.ReportBug(new InvalidOperationException("broken"), null));
                }
                finally
                {
                    Util.MailServer = server;
                    Util.MailPort = port;
                }
            }
        }
    }
}
