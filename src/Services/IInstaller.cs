/*
 * Runs an installation asynchronously with progress reporting and cancellation, then exposes exit
 * code, cancel and completion state and a settable restart option.
 */
using EmbeddedUI.Models;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace EmbeddedUI.Services
{
    public interface IInstaller
    {
        Task<int> InstallAsync(IProgress<ProgressUpdateMessage> progress, CancellationToken cancellationToken);

        int ExitCode { get; }

        bool IsCanceled { get; }

        RestartOptions InstallerRestartOption { get; set; }

        bool IsInstallationCompleted { get; }
    }
}
