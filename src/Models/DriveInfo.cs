namespace EmbeddedUI.Models
{
    /// <summary>
    /// The name and free space in bytes of a drive.
    /// </summary>
    public class DriveInfo
    {
        public string Name { get; set; } = string.Empty;

        public long AvailableFreeSpace { get; set; }
    }
}
