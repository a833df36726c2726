using EmbeddedUI.Models;

namespace EmbeddedUI.Services
{
    /// <summary>
    /// Reads the drive of a path from the file system.
    /// </summary>
    public class DriveInfoProvider : IDriveInfoProvider
    {
        public DriveInfo? GetDrive(string path)
        {
            var root = System.IO.Path.GetPathRoot(path);
            if (string.IsNullOrEmpty(root))
            {
                return null;
            }

            var drive = new System.IO.DriveInfo(root);
            return drive.IsReady ? new DriveInfo { Name = drive.Name, AvailableFreeSpace = drive.AvailableFreeSpace } : null;
        }
    }
}
