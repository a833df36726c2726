// Stand-in for the setup engine that loads the wizard: keeps the machine's feature list in a state
// folder, hands the wizard its launch facts and feature list, and installs what the wizard planned.
using DTMSetup.BoHelper.XML.Features;
using EmbeddedUI;
using EmbeddedUI.Models;
using EmbeddedUI.Services;
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Serialization;

namespace SetupHost
{
    /// <summary>
    /// Plays the setup engine: state.xml in the state folder is the machine's feature list,
    /// FeatureList.xml the copy that the wizard plans in, and a package is installed as the
    /// folder InstallFolder/feature/version.
    /// </summary>
    public sealed class SetupEngine : IInstaller
    {
        private const int StepDelayMilliseconds = 200;
        private static readonly XmlSerializer Serializer = new XmlSerializer(typeof(FeatureList));
        private readonly string _statePath;
        private readonly string _installFolderPath;
        private readonly RestartOptions _restartOption;

        public SetupEngine(string stateFolder, string[] args)
        {
            Directory.CreateDirectory(stateFolder);
            _statePath = Path.Combine(stateFolder, "state.xml");
            _installFolderPath = Path.Combine(stateFolder, "InstallFolder.txt");
            if (!File.Exists(_statePath))
            {
                File.Copy(Path.Combine(AppContext.BaseDirectory, "SampleFeatureList.xml"), _statePath);
            }
            FeatureListPath = Path.Combine(stateFolder, "FeatureList.xml");
            File.Copy(_statePath, FeatureListPath, true);
            InstallFolder = File.Exists(_installFolderPath) ? File.ReadAllText(_installFolderPath) : Path.Combine(stateFolder, "Programs");

            bool Has(string name) => args.Contains(name, StringComparer.OrdinalIgnoreCase);
            var mode = new[] { InstallationMode.Install, InstallationMode.Modify, InstallationMode.Repair, InstallationMode.Uninstall, InstallationMode.Layout, InstallationMode.Help }
                .FirstOrDefault(action => Has("/" + action.ToString().ToLowerInvariant()));
            if (mode == InstallationMode.Undefined)
            {
                bool isInstalled = Load(_statePath).Feature.Any(feature => feature.FeatureItem.Any(item => item.State == PackageStateType.local));
                mode = isInstalled ? InstallationMode.Modify : InstallationMode.Install;
            }
            Info = new SetupApplicationInfo { ProductName = "Device Drivers", InstallationMode = mode, IsPassive = Has("/passive"), IsCleanup = Has("/cleanup") };
            _restartOption = Has("/forcerestart") ? RestartOptions.AlwaysRestart : Has("/promptrestart") ? RestartOptions.PromptRestart : RestartOptions.NoRestart;
        }

        public SetupApplicationInfo Info { get; }

        public string FeatureListPath { get; }

        public string InstallFolder { get; private set; }

        public int ExitCode { get; private set; }

        public bool IsCanceled { get; private set; }

        public RestartOptions InstallerRestartOption { get; set; }

        public bool IsInstallationCompleted { get; private set; }

        /// <summary>
        /// Takes the installer properties that the wizard sets; the engine knows InstallFolder.
        /// </summary>
        public void SetProperty(string property, string value)
        {
            if (property == "InstallFolder")
            {
                InstallFolder = value;
            }
        }

        /// <summary>
        /// Brings each package to its new state, in list order; Uninstall and cleanup remove all.
        /// Repair makes the folders of installed packages again.
        /// </summary>
        public async Task<int> InstallAsync(IProgress<ProgressUpdateMessage> progress, CancellationToken cancellationToken)
        {
            var featureList = Load(FeatureListPath);
            bool removesAll = Info.InstallationMode == InstallationMode.Uninstall || Info.IsCleanup;
            var steps = featureList.Feature
                .SelectMany(feature => feature.FeatureItem.Select(item => (Feature: feature, Item: item,
                    Target: removesAll ? PackageStateType.absent : item.NewStateSpecified ? item.NewState : item.State)))
                .Where(step => step.Target != step.Item.State || (Info.InstallationMode == InstallationMode.Repair && step.Target == PackageStateType.local))
                .ToList();
            try
            {
                for (int index = 0; index < steps.Count; index++)
                {
                    if (cancellationToken.IsCancellationRequested)
                    {
                        IsCanceled = true;
                        return Finish(featureList, 1602);
                    }

                    var (feature, item, target) = steps[index];
                    progress.Report(new ProgressUpdateMessage { PackageName = $"{feature.Name} {item.Version}" });
                    var folder = Path.Combine(InstallFolder, feature.Name, item.Version);
                    if (target == PackageStateType.local)
                    {
                        Directory.CreateDirectory(folder);
                    }
                    else if (Directory.Exists(folder))
                    {
                        Directory.Delete(folder, true);
                    }
                    item.State = target;
                    await Task.Delay(StepDelayMilliseconds);
                    progress.Report(new ProgressUpdateMessage
                    {
                        PackageMessage = (target == PackageStateType.local ? "Installed " : "Removed ") + folder,
                        PackageProgress = 100,
                        TotalProgress = (index + 1) * 100 / steps.Count
                    });
                }
            }
            catch (Exception exception) when (exception is IOException || exception is UnauthorizedAccessException)
            {
                Info.LastError = exception.Message;
                return Finish(featureList, 1603);
            }

            IsInstallationCompleted = true;
            InstallerRestartOption = _restartOption;
            return Finish(featureList, 0);
        }

        /// <summary>
        /// Keeps what was done in the state file, so a stopped run leaves the machine as it is.
        /// </summary>
        private int Finish(FeatureList featureList, int exitCode)
        {
            foreach (var item in featureList.Feature.SelectMany(feature => feature.FeatureItem))
            {
                item.NewStateSpecified = false;
            }
            using (var writer = File.CreateText(_statePath))
            {
                Serializer.Serialize(writer, featureList);
            }
            File.WriteAllText(_installFolderPath, InstallFolder);
            ExitCode = exitCode;
            return exitCode;
        }

        private static FeatureList Load(string path)
        {
            using var reader = File.OpenText(path);
            return (FeatureList)Serializer.Deserialize(reader)!;
        }
    }
}
