using EmbeddedUI.Models;

namespace EmbeddedUI
{
    /// <summary>
    /// The launch facts that the setup engine hands to the UI. The navigation service keeps the
    /// chosen mode here, so the pages and the installer read one shared value.
    /// </summary>
    public class SetupApplicationInfo
    {
        private string _lastError = string.Empty;

        public string ProductName { get; set; } = string.Empty;

        public InstallationMode InstallationMode { get; set; }

        /// <summary>
        /// Passive runs show only the progress page and close on their own.
        /// </summary>
        public bool IsPassive { get; set; }

        public bool IsCleanup { get; set; }

        /// <summary>
        /// The last error message; never null, so the error page can always show it.
        /// </summary>
        public string LastError
        {
            get => _lastError;
            set => _lastError = value ?? string.Empty;
        }
    }
}
