/*
 * A login panel that closes its popup with true on OK and false on Cancel; the caller then reads
 * the typed name and password through LoginName and LoginPass.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace batcher
{
    /// <summary>
    /// Interaction logic for genericLogin.xaml
    /// </summary>
    public partial class authDialog : UserControl
    {
        public authDialog()
        {
            InitializeComponent();
            initState();
        }

        protected void btnCancel_Click(object sender, EventArgs e)
        {
            PopupUtil.CloseDialog(this, false);
        }

        protected void btnOk_Click(object sender, EventArgs e)
        {
            PopupUtil.CloseDialog(this, true);
        }

        /// <summary>
        /// Read straight from the controls, so the value is whatever is typed at the time of the
        /// call.
        /// </summary>
        public string LoginName {
            get {
                return txtLogin.Text;
            }
        }
        public string LoginPass
        {
            get {
                return txtPassword.Password;
            }
        }

        private void initState()
        {
        }

    }
}
