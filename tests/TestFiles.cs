/*
 * Supplies the test files and a one-shot mail server for the other test classes. Each TestFiles
 * call makes a fresh folder under the temp path, writes blank 200x100 JPEGs or a text file named
 * broken.jpg, or reads back a size. SmtpListener accepts one SMTP connection on a background
 * thread, answers each command and keeps the last message body for Received.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Xunit;

// ImageDB, the upload handlers' tokens and the services' folders are shared by every test.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace batcher.Tests
{
    static class TestFiles
    {
        /// <summary>
        /// A new folder under the temp path. Its name is lowercase, as albums lowercase paths.
        /// </summary>
        public static string NewFolder()
        {
            // The N format is 32 hex digits with no hyphens, and each call gives a new folder.
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>
        /// 200x100 JPEGs with these names in dir.
        /// </summary>
        public static string[] Photos(string dir, params string[] names)
        {
            string[] files = new string[names.Length];
            for (int i = 0; i < names.Length; i++)
            {
                files[i] = Path.Combine(dir, names[i]);
                // A blank bitmap is enough, since the tests look only at sizes and format.
                using (Bitmap bmp = new Bitmap(200, 100))
                {
                    bmp.Save(files[i], ImageFormat.Jpeg);
                }
            }
            return files;
        }

        /// <summary>
        /// A file named like a photo that holds no image.
        /// </summary>
        public static string Broken(string dir)
        {
            // The name is fixed, so a second call in the same folder replaces the first file.
            string file = Path.Combine(dir, "broken.jpg");
            File.WriteAllText(file, "not an image");
            return file;
        }

        public static Size SizeOf(string file)
        {
            // The image is disposed before returning, because Image.FromFile keeps the file locked
            // until then and later steps overwrite these outputs.
            using (Image img = Image.FromFile(file))
            {
                return img.Size;
            }
        }
    }

    /// <summary>
    /// Takes one mail over plain SMTP on 127.0.0.1 and keeps its text.
    /// </summary>
    sealed class SmtpListener : IDisposable
    {
        /// <summary>
        /// Port 0 lets the system pick a free loopback port, which Port reads back once the
        /// listener has started.
        /// </summary>
        private readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 0);
        private readonly Thread _thread;
        private string _message;

        public SmtpListener()
        {
            _listener.Start();
            _thread = new Thread(serve) { IsBackground = true };
            _thread.Start();
        }

        public int Port
        {
            get { return ((IPEndPoint)_listener.LocalEndpoint).Port; }
        }

        public string Received()
        {
            // Waits up to 30 seconds for serve to end. The result stays null if no DATA block was
            // finished.
            _thread.Join(30000);
            return _message;
        }

        private void serve()
        {
            // Only one client is accepted, and the thread ends with that connection.
            using (TcpClient client = _listener.AcceptTcpClient())
            using (NetworkStream stream = client.GetStream())
            {
                StreamReader reader = new StreamReader(stream, Encoding.ASCII);
                // AutoFlush sends each reply at once so the client is never left waiting, and SMTP
                // requires CRLF line ends.
                StreamWriter writer = new StreamWriter(stream, Encoding.ASCII) { AutoFlush = true, NewLine = "\r\n" };
                writer.WriteLine("220 localhost");

                // This is non-null while inside a DATA block. Lines are gathered until a lone dot
                // ends the message, which gets 250.
                StringBuilder data = null;
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    if (data != null && line != ".")
                    {
                        data.AppendLine(line);
                    }
                    else if (data != null)
                    {
                        _message = data.ToString();
                        data = null;
                        writer.WriteLine("250 OK");
                    }
                    else if (line.StartsWith("DATA"))
                    {
                        data = new StringBuilder();
                        writer.WriteLine("354 End with a dot");
                    }
                    else if (line.StartsWith("QUIT"))
                    {
                        writer.WriteLine("221 Bye");
                        break;
                    }
                    else
                    {
                        // Any other command, such as the greeting and the sender and recipient
                        // lines, is simply accepted.
                        writer.WriteLine("250 OK");
                    }
                }
            }
        }

        public void Dispose()
        {
            _listener.Stop();
        }
    }
}
