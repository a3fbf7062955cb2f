/*
 * Dialog control that collects SMTP settings and message fields for emailing the resized images.
 * Choosing a radio button shows the custom-server panel only for the custom choice, refreshes the
 * login example and shows the Yahoo warning when Yahoo is picked. OK turns the chosen preset, or
 * the typed host, port and SSL flag, into a ServerInfo and builds an EmailTask, which callers read
 * through the EmailTask property. ResizeTask should be set before OK because its value is handed
 * to that task.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Net.Mail;


namespace batcher
{
    /// <summary>
    /// Interaction logic for emailOptions.xaml
    /// </summary>
    public partial class emailOptions : UserControl
    {
        TaskResizeInterface _resizeTask;
        EmailTask _emailTask;

        public emailOptions()
        {
            InitializeComponent();

            initState();
        }

        public TaskResizeInterface ResizeTask
        {
            set { _resizeTask = value; }
        }

        public EmailTask EmailTask
        {
            get { return _emailTask; }
        }

        /// <summary>
        /// Runs after InitializeComponent because it uses the named controls; one handler serves
        /// all four radio buttons.
        /// </summary>
        private void initState()
        {
            pnlCustom.Visibility = Visibility.Collapsed;
            foreach (RadioButton btn in new RadioButton[] { btnCustom, btnGmail, btnYahoo, btnHotmail })
                btn.Checked += new RoutedEventHandler(btnEmailOption_Checked);

            this.lblWarning.Visibility = Visibility.Collapsed;
        }

        public ServerType SelectedServer
        {
            get
            {
                // With no button checked, the custom server is reported.
                if (btnGmail.IsChecked == true)
                    return ServerType.Gmail;
                else if (btnYahoo.IsChecked == true)
                    return ServerType.Yahoo;
                else if (btnHotmail.IsChecked == true)
                    return ServerType.Hotmail;
                else
                    return ServerType.CustomEmail;
            }
        }

        void btnEmailOption_Checked(object sender, RoutedEventArgs e)
        {
            this.pnlCustom.Visibility = btnCustom.IsChecked == true ? Visibility.Visible : Visibility.Collapsed;
            this.lblWarning.Visibility = Visibility.Collapsed; // always remove warning when choice changes...
            this.updateEmailExample();
            // Comes after the warning is hidden so that a Yahoo choice ends with the warning
            // visible.
            if (this.btnYahoo.IsChecked == true)
                this.ShowWarning(YahooWarning);
        }

        private void updateEmailExample()
        {
            string eaddr = String.Empty;
            if (btnYahoo.IsChecked == true)
                eaddr = "yahoo.com";
            else if (btnHotmail.IsChecked == true)
                eaddr = "hotmail.com";
            else if (btnCustom.IsChecked == true)
                eaddr = "mail.com";
            else if (btnGmail.IsChecked == true)
                eaddr = "gmail.com";

            // With no button checked the example reads "(e.g. myname@)".
            this.lblLoginHelper.Text = "(e.g. myname@" + eaddr + ")";

        }

        public static string YahooWarning
        {
            get { return "You must have a Yahoo Mail Plus* account to send email"; }
        }

        private void ShowWarning(string warningMsg)
        {
            this.lblWarning.Text = warningMsg;
            this.lblWarning.Visibility = Visibility.Visible;
        }

        protected void btnCancel_Click(object sender, EventArgs e)
        {
            PopupUtil.CloseDialog(this, false);
        }

        public bool MakeZip
        {
            get { return this.chkZip.IsChecked == true; }
        }

        /// <summary>
        /// Any exception while building the task, such as a non-numeric port, closes the dialog
        /// with false; a Yahoo error whose message contains "failure" is shown with the Yahoo
        /// account warning.
        /// </summary>
        protected void btnOk_Click(object s, EventArgs e)
        {           
            try
            {
                this.SendEmail();
                PopupUtil.CloseDialog(this, true);
            }
            catch (Exception ex)
            {
                string specificMessage = null;
                if (this.SelectedServer == ServerType.Yahoo && ex.Message.ToLower().Contains("failure"))                
                    specificMessage = YahooWarning;

                Util.OnError(ex, specificMessage);
                PopupUtil.CloseDialog(this, false);
            }            
        }

        private void SendEmail()
        {
            // The sender is always Consts.PublicEmail; the login typed in txtEmail is passed to
            // the task separately, together with the password.
            MailMessage msg = new MailMessage(Consts.PublicEmail, this.txtTo.Text);
            msg.Subject = this.txtSubject.Text;
            msg.Body = this.txtMessage.Text;

            EmailTask.ServerInfo si = new EmailTask.ServerInfo();
            switch (this.SelectedServer)
            {
                case ServerType.Gmail:
                    si.Host = "smtp.gmail.com";
                    si.Port = 587;
                    si.SSL = true;
                    break;
                case ServerType.Hotmail:
                    si.Host = "smtp.live.com";
                    si.Port = 587;
                    si.SSL = true;
                    break;
                case ServerType.Yahoo:
                    si.Host = "plus.smtp.mail.yahoo.com";
                    si.Port = 465;
                    si.SSL = true;
                    break;
                // For a custom server, Convert.ToInt32 throws on empty or non-numeric port text,
                // and btnOk_Click catches it.
                default:
                    si.Host = this.txtServer.Text;
                    si.Port = Convert.ToInt32(this.txtPort.Text);
                    si.SSL = this.chkSSL.IsChecked == true;
                    break;
            }

            // If any earlier step throws, _emailTask is not assigned and the property keeps its
            // previous value.
            this._emailTask = new EmailTask(this._resizeTask, si, msg, this.txtEmail.Text, this.txtPassword.Password);
        }        
    }
}
