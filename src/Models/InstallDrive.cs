namespace EmbeddedUI.Models
{
    /// <summary>
    /// The summary page's drive row, with the sizes in megabytes.
    /// </summary>
    public class InstallDrive
    {
        public string DriveName { get; set; } = string.Empty;

        public double FreeDiskSpace { get; set; }

        public double RequiredSize { get; set; }
    }
}
