using EmbeddedUI.Models;

namespace EmbeddedUI.Services
{
    public interface IDriveInfoProvider
    {
        /// <summary>
        /// Gets the drive that holds the path, or null when there is none.
        /// </summary>
        DriveInfo? GetDrive(string path);
    }
}
