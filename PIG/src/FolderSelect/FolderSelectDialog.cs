using System.Diagnostics;
using System.Windows.Forms;

namespace PIG.FolderSelect
{
    /// <summary>
    /// Folder picker owned by the Revit main window.
    /// </summary>
    public class FolderSelectDialog
    {
        /// <summary>
        /// Folder selected when the dialog opens.
        /// </summary>
        public string InitialDirectory { get; set; }
        public string Title { get; set; }
        /// <summary>
        /// The chosen folder; empty until the dialog is closed with OK.
        /// </summary>
        public string FileName { get; private set; } = string.Empty;

        /// <summary>
        /// True when the user closed the dialog with OK.
        /// </summary>
        public bool ShowDialog()
        {
            using (FolderBrowserDialog dialog = new FolderBrowserDialog())
            {
                dialog.Description = Title ?? string.Empty;
                dialog.SelectedPath = InitialDirectory ?? string.Empty;

                WindowWrapper owner = new WindowWrapper(Process.GetCurrentProcess().MainWindowHandle);
                if (dialog.ShowDialog(owner) == DialogResult.OK)
                {
                    FileName = dialog.SelectedPath;
                    return true;
                }
            }
            return false;
        }
    }
}
