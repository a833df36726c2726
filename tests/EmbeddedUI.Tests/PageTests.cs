/*
 * Drives the wizard's page view models through the Wizard harness, which builds the real service
 * registrations and plays the setup engine and the dialog answers. A typical test navigates to a
 * page, runs its LoadCommand and triggers a command. It then calls wizard.Page<T>(), which fails
 * unless that type is the current page, to check where navigation went. OpenSelection and
 * OpenSummary chain these steps to reach later pages. Tests that need other prerequisite checks or
 * a recording navigator swap registrations through the Wizard's configure callback.
 */
using DTMSetup.Ui.Data;
using EmbeddedUI.Models;
using EmbeddedUI.Services;
using EmbeddedUI.Services.SystemValidation;
using EmbeddedUI.ViewModels;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Localization;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace EmbeddedUI.Tests
{
    public class PageTests
    {
        /// <summary>
        /// LoadCommand runs after navigating because the callers read the feature groups only from
        /// a loaded page.
        /// </summary>
        private static async Task<SelectProductPageViewModel> OpenSelection(Wizard wizard)
        {
            await wizard.Navigation.NavigateTo(SelectProductPageViewModel.Route);
            var page = wizard.Page<SelectProductPageViewModel>();
            await page.LoadCommand.ExecuteAsync(null);
            return page;
        }

        /// <summary>
        /// Reaches the summary through the selection page's Next, as a user would; a non-null
        /// allActions first gives every feature group that action.
        /// </summary>
        private static async Task<PreInstallationSummaryViewModel> OpenSummary(Wizard wizard, InstallType? allActions = null)
        {
            var selection = await OpenSelection(wizard);
            // The predicate ignores its group, so the loop takes every group when allActions has a
            // value and none when it is null, which keeps the loaded actions.
            foreach (var group in selection.FeatureModel.FeatureList.Where(g => allActions != null))
            {
                group.InstallAction = allActions.Value;
            }
            // This path skips the license page, where the install folder is normally handed on, so
            // the folder is put on the handler before Next.
            wizard.Services.GetRequiredService<EmbeddedUI.Services.IInstallFolderHandler>().Path = wizard.Folder;
            await selection.FeatureSelectionNextButtonCommand.ExecuteAsync(null);
            var page = wizard.Page<PreInstallationSummaryViewModel>();
            await page.LoadCommand.ExecuteAsync(null);
            return page;
        }

        [Fact]
        public async Task LanguagePageSwitchesTextsLiveAndCommitsOnNext()
        {
            using var wizard = new Wizard();
            await Bootstrapper.StartAsync(wizard.Services);
            var page = wizard.Page<LanguageSelectionViewModel>();
            string changed = null;
            page.PropertyChanged += (sender, e) => changed = e.PropertyName;

            Assert.Equal(new[] { "de-DE", "en-US" }, page.CultureList.Select(c => c.Name));
            page.SelectedCulture = new CultureInfo("de-DE");
            // An empty property name is the INotifyPropertyChanged signal that all properties
            // changed, so every bound text refreshes on a live language switch; the German title
            // follows before anything is committed.
            Assert.Equal("", changed);
            Assert.Equal("Sprache", page.TitleText.Value);

            // Next commits the choice to the process-wide default cultures, which would outlive
            // this test, hence the reset in finally.
            try
            {
                await page.NavigateForwardCommand.ExecuteAsync(null);
                Assert.Equal("de-DE", CultureInfo.DefaultThreadCurrentUICulture.Name);
            }
            finally
            {
                CultureInfo.DefaultThreadCurrentCulture = CultureInfo.DefaultThreadCurrentUICulture = null;
            }
            // Checked after the reset, so the license page's German text doesn't depend on the
            // cleared defaults.
            Assert.Equal("Weiter", wizard.Page<LicenseAgreementViewModel>().ButtonInstallText.Value);
        }

        [Fact]
        public async Task LanguagePageOpensHelpInHelpMode()
        {
            using var wizard = new Wizard(InstallationMode.Help);
            await Bootstrapper.StartAsync(wizard.Services);

            // In help mode, forward from the language page opens the help page instead of the
            // license page.
            await wizard.Page<LanguageSelectionViewModel>().NavigateForwardCommand.ExecuteAsync(null);

            Assert.Equal(wizard.Text("HelpPage_Title"), wizard.Page<HelpPageViewModel>().Title.Value);
        }

        [Fact]
        public async Task LicensePageNeedsAcceptanceAndValidFolderThenHandsTheFolderOn()
        {
            using var wizard = new Wizard();
            await wizard.Navigation.NavigateTo(LicenseAgreementViewModel.Route);
            var page = wizard.Page<LicenseAgreementViewModel>();
            Assert.StartsWith(@"{\rtf1", page.LicenseDocument);
            Assert.Contains("DTM Drivers", page.WelcomeAgreeText.Value);

            // With BrowsedFolder set, the Wizard's folder dialog answers OK with that folder,
            // which the browse command copies into InstallDir.
            wizard.BrowsedFolder = wizard.Folder;
            page.FolderSelectionDialogCommand.Execute(null);
            Assert.Equal(wizard.Folder, page.InstallDir);
            // A valid folder alone keeps Next off; it needs the accepted license too, and a
            // relative path turns it off again.
            Assert.False(page.GoNextCommand.CanExecute(null));
            page.AcceptLicenseCommand.Execute(true);
            Assert.True(page.GoNextCommand.CanExecute(null));
            page.InstallDir = "relative";
            Assert.False(page.GoNextCommand.CanExecute(null));
            page.InstallDir = wizard.Folder;

            // Next writes the folder through the installer-property callback the Wizard registers
            // and into the read-only folder service, then shows the system validation page that
            // Page<T> checks below.
            await page.GoNextCommand.ExecuteAsync(null);

            Assert.Equal(wizard.Folder, wizard.InstallerProperties["InstallFolder"]);
            Assert.Equal(wizard.Folder, wizard.Services.GetRequiredService<EmbeddedUI.Services.IReadOnlyInstallFolder>().Path);
            wizard.Page<SystemValidationPageViewModel>();
        }

        /// <summary>
        /// Reports the status it was built with; its title's name is Check and its value the status
        /// name, so the page can be fed any mix of results.
        /// </summary>
        private sealed class FixedCheck : IPrerequisiteCheck
        {
            private readonly CheckResultStatus _status;

            public FixedCheck(CheckResultStatus status) => _status = status;

            public LocalizedString Title => new LocalizedString("Check", _status.ToString());

            public Task<PrerequisiteCheckResult> ValidateAsync() => Task.FromResult(new PrerequisiteCheckResult(_status));
        }

        [Theory]
        [InlineData(CheckResultStatus.Warning, true)]
        [InlineData(CheckResultStatus.Error, false)]
        public async Task OnlyAnErrorCheckKeepsNextOff(CheckResultStatus status, bool canGoNext)
        {
            // RemoveAll drops the default checks before the two fixed ones are added; the first
            // assert expects results in registration order, and only Error, not Warning, keeps
            // Next off.
            using var wizard = new Wizard(configure: services => services
                .RemoveAll<IPrerequisiteCheck>()
                .AddSingleton<IPrerequisiteCheck>(new FixedCheck(CheckResultStatus.Ok))
                .AddSingleton<IPrerequisiteCheck>(new FixedCheck(status)));
            await wizard.Navigation.NavigateTo(SystemValidationPageViewModel.Route);
            var page = wizard.Page<SystemValidationPageViewModel>();

            await page.LoadCommand.ExecuteAsync(null);

            Assert.Equal(new[] { CheckResultStatus.Ok, status }, page.SystemChecks.Select(c => c.Result));
            Assert.Equal(canGoNext, page.NextCommand.CanExecute(null));
        }

        [Fact]
        public async Task AdministratorCheckAnswersForThisProcess()
        {
            using var wizard = new Wizard();
            // With the default registrations GetRequiredService returns the last
            // IPrerequisiteCheck registered, which the asserts expect to be the administrator
            // check for the current process.
            var check = wizard.Services.GetRequiredService<IPrerequisiteCheck>();

            var result = await check.ValidateAsync();

            Assert.Equal(System.Environment.IsPrivilegedProcess ? CheckResultStatus.Ok : CheckResultStatus.Error, result.Status);
            Assert.Equal("Administrator rights", check.Title.Value);
        }

        [Fact]
        public async Task SelectionKeepsChangesAcrossGroupingsAndSavesThemOnNext()
        {
            using var wizard = new Wizard();
            var page = await OpenSelection(wizard);
            Assert.Equal(new[] { "HART", "PROFIBUS" }, page.FeatureModel.FeatureList.Select(f => f.ProductName));
            Assert.Equal("Skip", page.FeatureModel.ContextMenuEntries[(int)InstallType.eSkip].Text);
            BOinterfaceTests.Find(page.FeatureModel.FeatureList, "Delta").InstallAction = InstallType.eSkip;

            // Regrouping by Classification gives Flow and Pressure groups, and Delta's skip must
            // carry over into them and again into the State grouping.
            page.GroupByCommand.Execute(FeatureListGrouping.Measuring);
            Assert.Equal(new[] { "Flow", "Pressure" }, page.FeatureModel.FeatureList.Select(f => f.ProductName));
            Assert.Equal(InstallType.eSkip, BOinterfaceTests.Find(page.FeatureModel.FeatureList, "Delta").InstallAction);
            page.GroupByCommand.Execute(FeatureListGrouping.State);
            Assert.Equal(2, page.FeatureGrouping);
            Assert.Equal(InstallType.eSkip, BOinterfaceTests.Find(page.FeatureModel.FeatureList, "Delta").InstallAction);
            Assert.Equal(InstallType.eInstall, BOinterfaceTests.Find(page.FeatureModel.FeatureList, "Gamma").InstallAction);

            await page.FeatureSelectionNextButtonCommand.ExecuteAsync(null);

            var saved = new BOinterface();
            saved.CreateFeatureObjects(File.ReadAllText(wizard.FeatureListPath));
            // The saved file lists Alpha (update to 2.0) and Gamma (install); Beta, installed and
            // current, and the skipped Delta are left out.
            Assert.Equal(new[] { "Alpha", "Gamma" }, saved.GetProductsFromBO().Select(f => f.ProductName));
            wizard.Page<PreInstallationSummaryViewModel>();
        }

        [Fact]
        public async Task CleanupPassesThroughSummaryToProgress()
        {
            using var wizard = new Wizard();
            // In cleanup the selection page's load shows one notice and moves on through the
            // summary to the progress page, which is why going back lands on the summary.
            wizard.Info.IsCleanup = true;

            await OpenSelection(wizard);

            Assert.Equal(wizard.Text("Cleanup_Text"), Assert.Single(wizard.Messages));
            Assert.Equal(wizard.Text("ProgressPage_CleanUpTitle"), wizard.Page<ProgressViewModel>().Title.Value);
            await wizard.Navigation.NavigateBack();
            wizard.Page<PreInstallationSummaryViewModel>();
        }

        [Fact]
        public async Task SummaryTotalsTheSelection()
        {
            using var wizard = new Wizard();

            var page = await OpenSummary(wizard);

            // From the sample list: Gamma and Delta are new (2 installs), Alpha goes from 1.0 to
            // 2.0 (1 update), and nothing is removed.
            Assert.Equal((2, 1, 0), (page.InstallTotal, page.UpdateTotal, page.RemoveTotal));
            // SizeTotal comes from TotalDiskSpace: 500000000 bytes appear as 500, i.e. in millions
            // of bytes; the 6 is the comparison's decimal precision. The one drive listed needs
            // the whole 500.
            Assert.Equal(500, page.SizeTotal, 6);
            Assert.Equal(500, Assert.Single(page.InstallDrives).RequiredSize, 6);
            Assert.True(page.NextButtonEnabled);
            await page.OverviewProductNextButtonCommand.ExecuteAsync(null);
            wizard.Page<ProgressViewModel>();
        }

        [Fact]
        public async Task SummaryStaysWhenTheDriveIsTooSmall()
        {
            using var wizard = new Wizard(featureList: SampleFeatureList.Xml.Replace("500000000", "9000000000000000000"));
            var page = await OpenSummary(wizard);

            await page.OverviewProductNextButtonCommand.ExecuteAsync(null);

            Assert.Contains("not enough space", Assert.Single(wizard.Messages));
            Assert.Contains("GB", wizard.Messages[0]);
            Assert.Same(page, wizard.Navigation.CurrentViewModel);
        }

        /// <summary>
        /// Forwards every INavigationService call to the real NavigationService and adds only a
        /// record of each Configure call's isDowngrade flag, so a test can see whether and how the
        /// mode was reconfigured.
        /// </summary>
        private sealed class ConfigureRecorder : INavigationService
        {
            private readonly NavigationService _navigation;

            public ConfigureRecorder(NavigationService navigation) => _navigation = navigation;

            public List<bool> Downgrades { get; } = new List<bool>();

            public string CurrentSource => _navigation.CurrentSource;

            public bool IsPassive => _navigation.IsPassive;

            public Task NavigateTo(string route) => _navigation.NavigateTo(route);

            public Task NavigateBack() => _navigation.NavigateBack();

            public Task NavigateToErrorPage(string errorMessage) => _navigation.NavigateToErrorPage(errorMessage);

            public void Configure(InstallationMode installationMode, bool isPassive = false, bool isDowngrade = false)
            {
                Downgrades.Add(isDowngrade);
                _navigation.Configure(installationMode, isPassive, isDowngrade);
            }

            public void Close() => _navigation.Close();
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public async Task EmptySelectionAsksToUninstall(bool answer)
        {
            ConfigureRecorder recorder = null;
            // The factory builds the recorder when INavigationService is first resolved and stores
            // it in the captured local; it wraps the concrete NavigationService, which the Wizard
            // still uses as Navigation.
            using var wizard = new Wizard(configure: services => services.AddSingleton<INavigationService>(provider =>
                recorder = new ConfigureRecorder(provider.GetRequiredService<NavigationService>())));
            var page = await OpenSummary(wizard, InstallType.eUninstall);
            wizard.Answer = answer;

            await page.OverviewProductNextButtonCommand.ExecuteAsync(null);

            Assert.Equal(wizard.Text("ProductOverviewPage_UninstallQuestion"), Assert.Single(wizard.Messages));
            Assert.Equal(wizard.Text("Button_Uninstall"), page.NextButtonText.Value);
            // Yes switches to uninstall with one Configure call (no downgrade) and moves to
            // progress; no keeps the install mode, makes no Configure call and leaves the summary
            // current. Either way the Next button reads Uninstall.
            Assert.Equal(answer ? InstallationMode.Uninstall : InstallationMode.Install, wizard.Info.InstallationMode);
            Assert.Equal(answer ? new[] { false } : new bool[0], recorder.Downgrades);
            Assert.Equal(answer ? ProgressViewModel.Route : PreInstallationSummaryViewModel.Route, wizard.Navigation.CurrentSource);
        }

        /// <summary>
        /// Runs each posted callback at once on the posting thread, so work the progress page posts
        /// to the current context has finished before the asserts read the page.
        /// </summary>
        private sealed class InlineContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => d(state);
        }

        [Theory]
        [InlineData(0, typeof(ExitViewModel))]
        [InlineData(1603, typeof(FatalErrorViewModel))]
        public async Task ProgressShowsReportsAndOpensThePageForTheExitCode(int exitCode, System.Type next)
        {
            using var wizard = new Wizard { ExitCode = exitCode };
            SynchronizationContext.SetSynchronizationContext(new InlineContext());
            await wizard.Navigation.NavigateTo(ProgressViewModel.Route);
            var page = wizard.Page<ProgressViewModel>();

            await page.LoadCommand.ExecuteAsync(null);

            Assert.Equal(wizard.Text("ProgressPage_CurrentPackage") + " Alpha", page.PackageName.Value);
            // The Wizard reports package progress 130, and the test expects the page to show 100.
            Assert.Equal(("Copying files", 40, 100), (page.PackageMessage, page.Progress, page.PackageProgress));
            // The exit code from InstallAsync picks the next page: 0 the exit page, 1603 the fatal
            // error page.
            Assert.IsType(next, wizard.Navigation.CurrentViewModel);
        }

        [Fact]
        public async Task ConfirmedCancelCancelsTheInstall()
        {
            // Hold keeps InstallAsync waiting after its reports, and Answer true makes the cancel
            // prompt run its confirmed action.
            using var wizard = new Wizard { Hold = new TaskCompletionSource<int>(), Answer = true };
            await wizard.Navigation.NavigateTo(ProgressViewModel.Route);
            var page = wizard.Page<ProgressViewModel>();
            var install = page.LoadCommand.ExecuteAsync(null);

            page.CancelCommand.Execute(null);

            Assert.True(wizard.Token.IsCancellationRequested);
            Assert.Equal(wizard.Text("ProgressPage_TitleCancelling"), page.Title.Value);
            // The engine's side of the cancel: IsCanceled is set and the held install returns
            // 1602, after which the pending load finishes and opens the exit page with the
            // cancelled title.
            wizard.IsCanceled = true;
            wizard.Hold.SetResult(1602);
            await install;
            Assert.Equal(wizard.Text("FinishPage_ActionCancelled"), wizard.Page<ExitViewModel>().Title.Value);
        }

        [Fact]
        public async Task ExitPageTellsTheModeAndRestartCloses()
        {
            using var wizard = new Wizard(InstallationMode.Uninstall) { InstallerRestartOption = RestartOptions.PromptRestart };
            await wizard.Navigation.NavigateTo(ExitViewModel.Route);
            var page = wizard.Page<ExitViewModel>();

            Assert.Equal(wizard.Text("FinishPage_TitleUninstallComplete"), page.Title.Value);
            Assert.Equal("DTM Drivers was removed.", page.Subtitle.Value);
            Assert.Equal(wizard.Text("FinishPage_PromptReboot"), page.RebootMessage.Value);
            // Restart sets the installer's option to AlwaysRestart and requests close, which the
            // Wizard records as IsClosed.
            page.RestartCommand.Execute(null);

            Assert.Equal(RestartOptions.AlwaysRestart, wizard.InstallerRestartOption);
            Assert.True(wizard.IsClosed);
        }

        [Fact]
        public async Task ErrorPageShowsTheLastError()
        {
            using var wizard = new Wizard();

            await wizard.Navigation.NavigateToErrorPage("Disk full");

            var page = wizard.Page<FatalErrorViewModel>();
            Assert.Equal("Disk full", page.ErrorMessage.Value);
            Assert.Equal(wizard.Text("FinishError_Title"), page.Title.Value);
            page.CloseCommand.Execute(null);
            Assert.True(wizard.IsClosed);
        }

        [Fact]
        public async Task MaintenanceRepairsAndStaysWhenUninstallIsDeclined()
        {
            using var wizard = new Wizard(InstallationMode.Modify);
            await Bootstrapper.StartAsync(wizard.Services);
            var page = wizard.Page<MaintenanceViewModel>();

            // Answer defaults to false, so the uninstall question is declined: the mode is left
            // Undefined and the maintenance page stays current.
            await page.UninstallCommand.ExecuteAsync(null);
            Assert.Equal(InstallationMode.Undefined, wizard.Info.InstallationMode);
            Assert.Same(page, wizard.Navigation.CurrentViewModel);

            // Repair sets the mode and goes straight to the progress page with the repairing
            // title.
            await page.RepairCommand.ExecuteAsync(null);
            Assert.Equal(InstallationMode.Repair, wizard.Info.InstallationMode);
            Assert.Equal(wizard.Text("ProgressPage_TitleRepairing"), wizard.Page<ProgressViewModel>().Title.Value);
        }
    }
}
