/*
 * Plays every outside party the embedded UI talks to: the setup engine through IInstaller, the
 * message boxes, folder browser and cancel prompt, and the installer-property setter. Tests set
 * Answer, BrowsedFolder, ExitCode or Hold before triggering a page command, then read Messages,
 * InstallerProperties, Token or IsClosed afterwards. Dispose removes the temporary feature-list
 * file and install folder the constructor made.
 */
using EmbeddedUI.Models;
using EmbeddedUI.Services;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Localization;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace EmbeddedUI.Tests
{
    /// <summary>
    /// The wizard as the start registers it, with the setup engine's part (installer, installer
    /// properties, feature-list file) and the person's answers to the dialogs played here.
    /// </summary>
    public sealed class Wizard : IDisposable, IInstaller, IDialogService, IFolderBrowserDialogService, ICancelDialogBox
    {
        public Wizard(InstallationMode mode = InstallationMode.Install, string featureList = SampleFeatureList.Xml, Action<IServiceCollection>? configure = null)
        {
            // English UI culture keeps localized texts such as Skip and Administrator rights
            // stable for the asserts.
            CultureInfo.CurrentUICulture = new CultureInfo("en-US");
            Info = new SetupApplicationInfo { ProductName = "DTM Drivers", InstallationMode = mode };
            // Property initializers run before this body, so FeatureListPath and Folder already
            // name fresh temporary paths here.
            File.WriteAllText(FeatureListPath, featureList);
            Directory.CreateDirectory(Folder);
            var services = new ServiceCollection()
                .AddEmbeddedUI(Info, this, (property, value) => InstallerProperties[property] = value, FeatureListPath)
                .AddSingleton<IDialogService>(this)
                .AddSingleton<IFolderBrowserDialogService>(this)
                .AddSingleton<ICancelDialogBox>(this);
            // Runs after the default registrations so a test's registrations can add to or replace
            // them.
            configure?.Invoke(services);
            Services = services.BuildServiceProvider();
            Navigation.CloseRequested += (sender, e) => IsClosed = true;
        }

        public SetupApplicationInfo Info { get; }

        public ServiceProvider Services { get; }

        public NavigationService Navigation => Services.GetRequiredService<NavigationService>();

        public string FeatureListPath { get; } = Path.GetTempFileName();

        public string Folder { get; } = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        public Dictionary<string, string> InstallerProperties { get; } = new Dictionary<string, string>();

        public List<string> Messages { get; } = new List<string>();

        public bool Answer { get; set; }

        public bool IsClosed { get; private set; }

        public string? BrowsedFolder { get; set; }

        public TaskCompletionSource<int>? Hold { get; set; }

        public CancellationToken Token { get; private set; }

        public int ExitCode { get; set; }

        public bool IsCanceled { get; set; }

        public RestartOptions InstallerRestartOption { get; set; }

        public bool IsInstallationCompleted { get; private set; }

        /// <summary>
        /// Fails the test unless the current page is of type T, and returns it typed.
        /// </summary>
        public T Page<T>() => Assert.IsType<T>(Navigation.CurrentViewModel);

        public string Text(string key) => Services.GetRequiredService<IStringLocalizer>()[key];

        public async Task<int> InstallAsync(IProgress<ProgressUpdateMessage> progress, CancellationToken cancellationToken)
        {
            Token = cancellationToken;
            progress.Report(new ProgressUpdateMessage { PackageName = "Alpha" });
            // The progress test expects this 130 to appear as 100 on the page.
            progress.Report(new ProgressUpdateMessage { PackageMessage = "Copying files", TotalProgress = 40, PackageProgress = 130 });
            // With Hold set, the call waits until the test completes it, and that result replaces
            // ExitCode.
            if (Hold != null)
            {
                ExitCode = await Hold.Task;
            }
            IsInstallationCompleted = true;
            return ExitCode;
        }

        public bool YesNoMessageBox(LocalizedString title, LocalizedString message)
        {
            Messages.Add(message);
            return Answer;
        }

        public void OkMessageBox(LocalizedString title, LocalizedString message) => Messages.Add(message);

        /// <summary>
        /// Reports OK only when BrowsedFolder is set; otherwise it hands back the path it was
        /// given.
        /// </summary>
        public (bool OK, string SelectedPath) ShowDialog(string selectedPath = null) => (BrowsedFolder != null, BrowsedFolder ?? selectedPath);

        /// <summary>
        /// Runs the confirmed or declined action synchronously, chosen by Answer.
        /// </summary>
        public void Show(bool isDefaultYes, Action confirmed, Action declined) => (Answer ? confirmed : declined)();

        public void Dispose()
        {
            Services.Dispose();
            File.Delete(FeatureListPath);
            Directory.Delete(Folder, true);
        }
    }
}
