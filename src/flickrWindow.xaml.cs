/*
 * Runs Flickr's frob sign-in flow in a WPF dialog: Auth fetches a frob and opens the approval page
 * in the browser, and Continue trades that frob for a token. The frob and token live in static
 * fields, so later Connect calls in the process reuse the token.
 */
using System;
using System.Diagnostics;
using System.Windows;
using FlickrNet;

namespace batcher
{
    public partial class flickrWindow
    {
        public static string _frob = string.Empty;
        public static string _authToken = string.Empty;
        public flickrWindow()
        {
            InitializeComponent();
        }

        public Flickr Connect()
        {
            // Null or empty token means a client built from key and secret alone.
            if (string.IsNullOrEmpty(_authToken))
            {
                return new Flickr(Consts.FlickRKey, Consts.FlickRSecret);
            }
            return new Flickr(Consts.FlickRKey, Consts.FlickRSecret, _authToken);
        }

        private void btnAuth_Click(object sender, RoutedEventArgs e)
        {
            // Continue needs the frob fetched below.
            btnConnect.IsEnabled = true;
            Flickr f = Connect();
            if (f.IsAuthenticated == false)
            {
                _frob = f.AuthGetFrob();
                string sURL = f.AuthCalcUrl(_frob, AuthLevel.Write);
                // The user approves write access in the browser, then presses Continue.
                Process.Start(sURL);
            }
            else
            {
                // already authenticated
                btnContinue_Click(sender, e);
            }
        }
        private void btnContinue_Click(object sender, RoutedEventArgs e)
        {
            Flickr f = Connect();
            if (f.IsAuthenticated)
            {
                lblAuthResult.Content = "Already verified: " + _authToken;
                DialogResult = true;
            }
            else
            {
                try
                {
                    // Storing the returned token lets later Connect calls and dialogs skip this
                    // exchange.
                    Auth auth = f.AuthGetToken(_frob);
                    lblAuthResult.Content = ("User Authenticated = " + auth.User.Username + "\r\n" +
                                             "Auth Token = " + auth.Token + "\r\n");
                    _authToken = auth.Token;
                    DialogResult = true;
                }
                catch (Exception ex2)
                {
                    lblAuthResult.Content = ex2.ToString();
                    Util.OnError(ex2);
                    // The dialog stays open, so the user can grant access and press Continue again.
                }
            }
        }
    }
}
