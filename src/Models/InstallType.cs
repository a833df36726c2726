namespace EmbeddedUI.Models
{
    /// <summary>
    /// The action for a feature. The order is the order of the selection page's menu entries.
    /// </summary>
    public enum InstallType
    {
        eSkip,
        eInstall,
        eUpdate,
        eUninstall,
        eMigrate,
        eIndeterminate
    }
}
