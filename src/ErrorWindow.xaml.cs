/*
 * Shows an exception in a window, with an optional user message above the exception's full text,
 * and closes when OK is pressed.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace batcher
{
    /// <summary>
    /// Interaction logic for ErrorWindow.xaml
    /// </summary>
    public partial class errorWindow : Window
    {
        public errorWindow(Exception e, string usrMessage)
        {
            InitializeComponent();
            OnError(e, usrMessage);
        }

        /// <summary>
        /// A null message becomes empty, so the details then start with a blank line; calling this
        /// again replaces the text.
        /// </summary>
        public void OnError(Exception e, string usrMessage)
        {
            lblDetails.Content = (usrMessage!=null?usrMessage:"")+"\r\n"+e.ToString();
            Show();
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }


}
