/*
 * Collects mail settings and hands them, together with the ZipTask given to the constructor, to an
 * EmailTask that runs on the thread pool. On load, the server drop-down is filled from the
 * ServerType enum and the text fields get default values. SelectedServer turns the chosen item
 * back into a ServerType. That value picks a preset host, port and SSL setting, or the custom
 * fields, which the selection handler shows only for CustomEmail.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

using System.Net.Mail;
namespace batcher
{
	public partial class emailWindow : Window
	{
		private ZipTask _zt;

		public emailWindow(ZipTask z)
		{
			InitializeComponent();
			_zt = z;

			this.Loaded += new RoutedEventHandler(emailWindow_Loaded);
		}

		void emailWindow_Loaded(object sender, RoutedEventArgs e)
		{
			UIUtil.initTextDropDown(ddlEmailService, typeof(batcher.ServerType));
			txtEmailSubject.Text = "test from photobatcher";
			txtEmailBody.Text = "did it work.. or?";
			txtEmailPassword.Password = "YOUR_PASSWORD";
		}

		public ServerType SelectedServer
		{
			// Parses the DataContext of the selected ComboBoxItem as a ServerType name, so an item
			// must be selected and must hold an enum name.
			get { return (ServerType)Enum.Parse(typeof(ServerType), (ddlEmailService.SelectedValue as ComboBoxItem).DataContext.ToString()); }
		}

		private void btnSend_Click(object sender, RoutedEventArgs e)
		{
			MailMessage msg = new MailMessage(Consts.PublicEmail, txtEmailTo.Text);
			msg.Subject = txtEmailSubject.Text;
			msg.Body = txtEmailBody.Text;

			var serverInfo = new EmailTask.ServerInfo();

			switch (SelectedServer)
			{
				case ServerType.Gmail:
					{
						serverInfo.Host = "smtp.gmail.com";
						serverInfo.Port = 587;
						serverInfo.SSL = true;
					}
					break;
				case ServerType.Hotmail:
					{
						serverInfo.Host = "smtp.live.com";
						serverInfo.Port = 587;
						serverInfo.SSL = true;
					}
					break;
				case ServerType.Yahoo:
					{
						serverInfo.Host = "plus.smtp.mail.yahoo.com";
						serverInfo.Port = 465;
						serverInfo.SSL = true;
					}
					break;
				// Any server type without a preset uses the custom fields; Convert.ToInt32 throws
				// if the port text is not a whole number.
				default:
					{
						serverInfo.Host = txtSmtpServer.Text;
						serverInfo.Port = Convert.ToInt32(txtSmtpPort.Text);
						serverInfo.SSL = chkSSL.IsChecked == true;
					}
					break;
			}

			EmailTask task = new EmailTask(_zt, serverInfo, msg, txtEmailEmail.Text, txtEmailPassword.Password);
			// Sending happens on a pool thread, so the dialog closes with a true result before the
			// mail has actually gone out.
			System.Threading.ThreadPool.QueueUserWorkItem(EmailTask.Do, task);
			this.DialogResult = true;
			this.Close();
		}

		private void ddlEmailService_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			grpCustomMail.Visibility = (SelectedServer == ServerType.CustomEmail) ? Visibility.Visible : Visibility.Collapsed;
			if (SelectedServer == ServerType.Gmail)
			{
				txtEmailTo.Text = txtEmailEmail.Text = "sender@mail.example";
			}
			else if (SelectedServer == ServerType.Yahoo)
			{
				txtEmailTo.Text = txtEmailEmail.Text = Consts.PublicEmail;
			}
		}
	}
}
