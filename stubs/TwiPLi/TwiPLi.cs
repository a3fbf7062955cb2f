// Stand-in for the TwiPLi (TwitPic) library, which no package registry serves and whose service
// can't be reached from here. Sign-in is a plain stand-in that needs a login and a password;
// uploads are file copies under the temp path's TwitPic folder, one folder per login, and posted
// messages are appended to posts.txt there.
using System;
using System.IO;

namespace TwiPLi
{
    public class Response
    {
        public bool Status { get; set; }
        public string ErrorMessage { get; set; }
    }

    public class TwitPicLib
    {
        private readonly string _login;
        private readonly string _password;

        public TwitPicLib(string login, string password)
        {
            _login = login;
            _password = password;
        }

        public string UserAgent { get; set; }

        public Response Upload(string file)
        {
            return UploadAndPost(file, null);
        }

        public Response UploadAndPost(string file, string message)
        {
            if (string.IsNullOrEmpty(_login) || string.IsNullOrEmpty(_password))
                return new Response { Status = false, ErrorMessage = "A login and a password are needed." };

            string dir = Path.Combine(Path.Combine(Path.GetTempPath(), "TwitPic"), _login);
            Directory.CreateDirectory(dir);
            File.Copy(file, Path.Combine(dir, Path.GetFileName(file)), true);
            if (!string.IsNullOrEmpty(message))
                File.AppendAllText(Path.Combine(dir, "posts.txt"), Path.GetFileName(file) + ": " + message + Environment.NewLine);
            return new Response { Status = true };
        }
    }
}
