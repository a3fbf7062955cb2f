using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace batcher
{
    public class UIUtil
    {
        public static string PlaceHolderImageURL
        {
            get { return PackedResourceURL("/images/placeholder.png"); }
        }

        /// <summary>
        /// The pack URL of one of the program's Resource items, e.g. "/images/placeholder.png".
        /// </summary>
        public static string PackedResourceURL(string path)
        {
            return "pack://application:,,," + path;
        }

        /// <summary>
        /// Null when the dialog is cancelled.
        /// </summary>
        public static string[] SelectImageFiles()
        {
            Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
            dlg.Filter = FileUtil.GetImageFilter();
            dlg.Multiselect = true;
            return dlg.ShowDialog() == true ? dlg.FileNames : null;
        }

        /// <summary>
        /// Null when the dialog is cancelled.
        /// </summary>
        public static string ChooseFolder(string description)
        {
            using (System.Windows.Forms.FolderBrowserDialog dlg = new System.Windows.Forms.FolderBrowserDialog())
            {
                dlg.Description = description;
                return dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK ? dlg.SelectedPath : null;
            }
        }

        /// <summary>
        /// A save dialog; null when it is cancelled.
        /// </summary>
        public static string ChooseFile(string title, string filter)
        {
            Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog();
            dlg.Title = title;
            dlg.Filter = filter;
            return dlg.ShowDialog() == true ? dlg.FileName : null;
        }

        /// <summary>
        /// Depth first through the visual tree, so it also finds elements made from templates.
        /// Null when there is none.
        /// </summary>
        public static T FindChild<T>(DependencyObject parent, string name) where T : FrameworkElement
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                T found = child as T;
                if (found == null || found.Name != name)
                {
                    found = FindChild<T>(child, name);
                }
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        /// <summary>
        /// Shows the resource text of the key, and keeps the key itself as the item's data.
        /// </summary>
        public static void AddTextItem(string key, ComboBox combo)
        {
            AddTextItem(TextUtil.Str(key), key, combo);
        }

        public static void AddTextItem(string text, object data, ComboBox combo)
        {
            ComboBoxItem item = new ComboBoxItem();
            item.Content = text;
            item.DataContext = data;
            combo.Items.Add(item);
        }

        /// <summary>
        /// One item per name of the enum, with the first selected.
        /// </summary>
        public static void initTextDropDown(ComboBox combo, Type enumType)
        {
            initTextDropDown(combo, Enum.GetNames(enumType));
        }

        public static void initTextDropDown(ComboBox combo, string[] keys)
        {
            foreach (string key in keys)
            {
                AddTextItem(key, combo);
            }
            combo.SelectedIndex = 0;
        }

        /// <summary>
        /// The text shown by the selected item, or null when nothing is selected.
        /// </summary>
        public static string SelectedText(ComboBox combo)
        {
            ComboBoxItem item = combo.SelectedItem as ComboBoxItem;
            return item != null ? item.Content as string : null;
        }
    }
}
