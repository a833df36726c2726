namespace EmbeddedUI.Models
{
    /// <summary>
    /// The setup action that the wizard performs.
    /// </summary>
    public enum InstallationMode
    {
        Undefined,
        Install,
        Uninstall,
        Repair,
        Modify,
        UpdateReplace,
        Layout,
        Help
    }
}
