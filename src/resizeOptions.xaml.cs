/*
 * Lets the user choose how images are resized and turns the choice into a ResizeInfo. No resize
 * maps to null, and the presets map to a fixed width with automatic height. The custom option
 * reads width and height text boxes, each of which can be switched off to mean automatic. The
 * custom panel is collapsed to zero height until its option is checked.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace batcher
{
    /// <summary>
    /// Auto (-1) in a dimension leaves that side unconstrained.
    /// </summary>
    public class ResizeInfo
    {
        public const int Auto  = -1;
        public const int Small = 256;
        public const int Medium= 512;
        public const int Large = 1024;

        public ResizeInfo(int w, int h)
        {
            TargetWidth = w;
            TargetHeight = h;
        }

        public int TargetWidth { get; set; }
        public int TargetHeight { get; set; }
    }

    /// <summary>
    /// Interaction logic for resizeOptions.xaml
    /// </summary>
    public partial class resizeOptions : UserControl
    {
        public resizeOptions()
        {
            InitializeComponent();
            initState();
        }

        private void initState()
        {
            gridCustomUI.Height = 0;
        }

        protected void btnCancel_Click(object sender, EventArgs e)
        {
            PopupUtil.CloseDialog(this, false);
        }

        protected void btnOk_Click(object s, EventArgs e)
        {
            PopupUtil.CloseDialog(this, true);
        }

        /// <summary>
        /// The null check covers calls made while the XAML is still loading and the text boxes do
        /// not exist yet. The stretch warning shows only when both dimensions are fixed.
        /// </summary>
        private void onCheckChangedCustomUI(object sender, RoutedEventArgs e)
        {
            if (txtWidth != null && txtHeight != null)
            {
                txtWidth.IsEnabled = chkWidth.IsChecked == true;
                txtHeight.IsEnabled = chkHeight.IsChecked == true;

                lblStretchWarning.Visibility = (chkWidth.IsChecked == true && chkHeight.IsChecked == true) ?
                    Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// A NaN height lets the panel size to its content; 0 hides it.
        /// </summary>
        private void onCheckChangedCustom(object sender, RoutedEventArgs e)
        {
            if (btnResizeCustom.IsChecked == true)
            {
                gridCustomUI.Height = double.NaN;
            }
            else
            {
                gridCustomUI.Height = 0;
            }
        }

        
        /// <summary>
        /// Options are checked in order, and anything other than none or a preset falls to custom.
        /// Example: Medium gives ResizeInfo(512, -1).
        /// </summary>
        public ResizeInfo SelectedResize
        {
            get
            {
                if (btnResizeNone.IsChecked == true)
                {
                    return null;
                }
                else if (btnResizeSmall.IsChecked == true)
                {
                    return new ResizeInfo(ResizeInfo.Small, ResizeInfo.Auto);
                }
                else if (btnResizeMedium.IsChecked == true)
                {
                    return new ResizeInfo(ResizeInfo.Medium, ResizeInfo.Auto);
                }
                else if (btnResizeLarge.IsChecked == true)
                {
                    return new ResizeInfo(ResizeInfo.Large, ResizeInfo.Auto);
                }
                else
                {
                    return new ResizeInfo(ParseTextbox(txtWidth), ParseTextbox(txtHeight));
                }
            }
        }

        /// <summary>
        /// A disabled box means Auto. Otherwise the number is clamped to 10..10000, so 5 becomes 10
        /// and 25000 becomes 10000. Text that is empty, not a whole number or too large for an int
        /// also gives Auto.
        /// </summary>
        private int ParseTextbox(TextBox txt)
        {
            try
            {
                if (!txt.IsEnabled)
                    return ResizeInfo.Auto;

                int w = Convert.ToInt32(txt.Text);
                w = Math.Max(w, 10);
                w = Math.Min(w, 10000);
                return w;
            }
            catch (Exception)
            {
                return ResizeInfo.Auto;
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {

        }

    }
}
