/*
 * Defines two routed commands, one for importing files and one for importing a folder. Both are
 * created once in the static constructor, with label text from TextUtil.Str and the resource key
 * reused as the command name.
 */
using System.Windows.Input;

namespace batcher
{
    /// <summary>
    /// Commands supported by MainWindow.
    /// </summary>
    public class Commands
    {
        public const string ImportFilesKey = "ImportFilesLabel";
        public const string ImportFolderKey = "ImportFolderLabel";

        private static RoutedUICommand _ImportFilesCmd;
        private static RoutedUICommand _ImportFolderCmd;

        /// <summary>
        /// The label text is read once, on first use of the class.
        /// </summary>
        static Commands()
        {
            _ImportFilesCmd = new RoutedUICommand(TextUtil.Str(ImportFilesKey), ImportFilesKey, typeof(Commands));
            _ImportFolderCmd = new RoutedUICommand(TextUtil.Str(ImportFolderKey), ImportFolderKey, typeof(Commands));
        }

        public static RoutedUICommand ImportFilesCmd { get { return _ImportFilesCmd; } }
        public static RoutedUICommand ImportFolderCmd { get { return _ImportFolderCmd; } }

    }
}
