/*
 * A progress window that exposes its log list for callers to fill; its hide button unlocks only
 * once progress reaches 100.
 */
using System.Windows;
using System.Windows.Controls;

namespace batcher
{
	public partial class statusWindow : Window
	{
		public statusWindow()
		{
			this.InitializeComponent();
			this.Loaded += new RoutedEventHandler(statusWindow_Loaded);
		}

		private void statusWindow_Loaded(object sender, RoutedEventArgs e)
		{
			btnHide.IsEnabled = false;
			progressBar.Maximum = 100;
		}

		public ListBox Log
		{
			get { return lstLog; }
		}

		public void SetProgress(int nProgress)
		{
			progressBar.Value = nProgress;
			// A value of 100 or more enables hiding, and a lower value disables it again.
			btnHide.IsEnabled = nProgress >= 100;
		}

		private void btnHide_Click(object sender, RoutedEventArgs e)
		{
			this.Hide();
		}
	}
}
