namespace EmbeddedUI.Models
{
    /// <summary>
    /// One progress report of the installer. A report with a package name names the package that
    /// starts; the others carry its message and the progress values in percent.
    /// </summary>
    public class ProgressUpdateMessage
    {
        public string? PackageName { get; set; }

        public string? PackageMessage { get; set; }

        public int TotalProgress { get; set; }

        public int PackageProgress { get; set; }
    }
}
