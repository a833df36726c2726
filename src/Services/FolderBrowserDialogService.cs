using Microsoft.Win32;

namespace EmbeddedUI.Services
{
    /// <summary>
    /// Lets the user pick a folder in the system's folder dialog (WPF only).
    /// </summary>
    public class FolderBrowserDialogService : IFolderBrowserDialogService
    {
        public (bool OK, string SelectedPath) ShowDialog(string selectedPath = default)
        {
            var dialog = new OpenFolderDialog { InitialDirectory = selectedPath };
            return dialog.ShowDialog() == true ? (true, dialog.FolderName) : (false, selectedPath);
        }
    }
}
