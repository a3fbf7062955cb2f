/*
 * A dialog for choosing whether and how much to resize images; the choice is read back through
 * SelectedResize. On load it selects the no-resize option, hides the custom width group and fills
 * the size drop-down with the preset names. The radio and selection handlers then show or hide the
 * resize and custom groups. The finish button only closes the window and sets no dialog result.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace batcher
{
	public partial class resizeWindow : Window
	{
		public resizeWindow()
		{
			this.InitializeComponent();
			this.Loaded += new RoutedEventHandler(resizeWindow_Loaded);
		}

		void resizeWindow_Loaded(object sender, RoutedEventArgs e)
		{
			btnRadioNoResize.IsChecked = true;
			grpCustomResize.Visibility = Visibility.Hidden;
			lblChooseSize.Content = TextUtil.Str("ChooseSize");
			lblMaxSize.Content = TextUtil.Str("MaxSize");
			UIUtil.initTextDropDown(ddlResizeSize, new string[] { "Small", "Normal", "Big", "Custom" });
		}

		/// <summary>
		/// Null means no resize. Presets give the Small, Medium or Large width with an Auto height; a
		/// custom width that is empty or not a number gives Auto.
		/// </summary>
		public ResizeInfo SelectedResize
		{
			get 
			{
				if (btnRadioNoResize.IsChecked == true) return null;

				// Each branch compares with TextUtil.Str of a preset key, and Normal maps to
				// Medium. For example, Big gives a Large width with Auto height. Any other
				// selection, including none, reads the width box: text 800 gives width 800, while
				// text abc gives Auto.
				if (UIUtil.SelectedText(ddlResizeSize) == TextUtil.Str("Small")) return new ResizeInfo(ResizeInfo.Small, ResizeInfo.Auto);
				else if (UIUtil.SelectedText(ddlResizeSize) == TextUtil.Str("Normal")) return new ResizeInfo(ResizeInfo.Medium, ResizeInfo.Auto);
				else if (UIUtil.SelectedText(ddlResizeSize) == TextUtil.Str("Big")) return new ResizeInfo(ResizeInfo.Large, ResizeInfo.Auto);
				else return new ResizeInfo(int.TryParse(txtWidth.Text, out int width) ? width : ResizeInfo.Auto, ResizeInfo.Auto);
			}
		}

		private void btnFinishResize_Click(object sender, RoutedEventArgs e)
		{
			this.Close();
		}

		private void btnRadioYesResize_Checked(object sender, RoutedEventArgs e)
		{
			grpResize.Visibility = Visibility.Visible;
		}

		private void btnRadioNoResize_Checked(object sender, RoutedEventArgs e)
		{
			grpResize.Visibility = Visibility.Hidden;
		}

		private void ddlResizeSize_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// The custom width box is visible only while the selected text matches the localized
			// Custom string.
			grpCustomResize.Visibility = (UIUtil.SelectedText(ddlResizeSize) == TextUtil.Str("Custom")) ? Visibility.Visible : Visibility.Hidden;
		}
	}
}
