/*
 * Folder picker contract returning a confirmation flag alongside the chosen path.
 */
namespace EmbeddedUI.Services
{
    public interface IFolderBrowserDialogService
    {
        (bool OK, string SelectedPath) ShowDialog(string selectedPath = default);
    }
}
