/*
 * Runs the installer and shows its progress. Installation starts when the view executes
 * LoadCommand: the installer gets a Progress callback and a cancellation token, percentages and
 * package text update as messages arrive, and the page then goes to the exit page or the error
 * page based on the installer's exit code and cancel flag. Title and subtitle come from the
 * installation mode and are worked out again once a cancel is confirmed. One token source is
 * shared by the running install, the cancel callback and InstallationIsCanceled, and the cancel
 * command is disabled in passive mode.
 */
namespace EmbeddedUI.ViewModels
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;
    using CommunityToolkit.Mvvm.ComponentModel;
    using CommunityToolkit.Mvvm.Input;
    using EmbeddedUI.Models;
    using EmbeddedUI.Services;
    using Microsoft.Extensions.Localization;
    using Microsoft.Extensions.Logging;

    public sealed class ProgressViewModel : ObservableObject, IDisposable
    {
        /// <summary>
        /// Route key for the navigation service; SelectProductPageViewModel navigates here directly
        /// in cleanup mode.
        /// </summary>
        public const string Route = "page:Progress";

        private readonly IInstaller installer;
        private readonly SetupApplicationInfo _appInfo;
        private readonly ICancelDialogBox _cancelDialogBox;
        private readonly INavigationService _navigationService;
        private readonly ILogger<ProgressViewModel> _logger;
        /// <summary>
        /// One token source lasts for the whole life of the page: its token goes to InstallAsync,
        /// the cancel callback cancels it, and IDisposable.Dispose releases it. It is never
        /// replaced, so after a cancel the page stays in the cancelling state.
        /// </summary>
        private readonly CancellationTokenSource _cancellationTokenSource;

        private string _packageMessage;
        private int _totalProgress;
        private int _packageProgress;
        private LocalizedString _packageName;
        private LocalizedString _title;
        private LocalizedString _subtitle;
        private readonly IStringLocalizer _stringLocalizer;

        public ProgressViewModel(
            IInstaller installer,
            IStringLocalizerFactory stringLocalizerFactory,
            SetupApplicationInfo appInfo,
            ICancelDialogBox cancelDialogBox,
            INavigationService navigationService,
            ILogger<ProgressViewModel> logger)
        {
            _logger = logger;
            this.installer = installer;
            _appInfo = appInfo;
            _cancelDialogBox = cancelDialogBox;
            _navigationService = navigationService;

            // Installation is started only by this command, not by the constructor, so nothing
            // runs until the view loads.
            LoadCommand = new AsyncRelayCommand(OnViewLoaded);

            // This single localizer serves the fixed labels, the later title updates and the
            // package label built for each progress message.
            _stringLocalizer = stringLocalizerFactory.Create(string.Empty, string.Empty);
            ButtonCancelText = _stringLocalizer.GetString( "Button_Cancel");
            TotalText = _stringLocalizer.GetString( "ProgressPage_OverallProgress");
            PhaseName = _stringLocalizer.GetString( "ProgressPage_Applying");

            // CanExecute reads IsPassive each time it is queried, so a passive run offers no way
            // to cancel from this page.
            CancelCommand = new RelayCommand(OnCancelRequested, () => !navigationService.IsPassive);
            _cancellationTokenSource = new CancellationTokenSource();

            // The token is not yet cancelled at this point, so the initial texts always come from
            // the cleanup flag or the installation mode.
            UpdateTitleAndSubtitle();
        }

        public IAsyncRelayCommand LoadCommand { get; }

        public IRelayCommand CancelCommand { get; }

        public LocalizedString Title
        {
            get => _title;
            private set => SetProperty(ref _title, value);
        }

        public LocalizedString Subtitle
        {
            get => _subtitle;
            private set => SetProperty(ref _subtitle, value);
        }

        public LocalizedString ButtonCancelText { get; }

        public LocalizedString TotalText { get; }

        public LocalizedString PhaseName { get; }

        public LocalizedString PackageName
        {
            get => _packageName;
            set => SetProperty(ref _packageName, value);
        }

        public string PackageMessage
        {
            get => _packageMessage;
            private set => SetProperty(ref _packageMessage, value);
        }

        public int Progress
        {
            get => _totalProgress;
            private set => SetProperty(ref _totalProgress, value);
        }

        public int PackageProgress
        {
            get => _packageProgress;
            private set => SetProperty(ref _packageProgress, value);
        }

        /// <summary>
        /// This value is derived from the token source and has no backing field or setter, so
        /// OnCancelRequested raises its change notifications by hand.
        /// </summary>
        public bool InstallationIsCanceled => _cancellationTokenSource.IsCancellationRequested;

        /// <summary>
        /// Checks are made in priority order: cancellation, then cleanup, then installation mode.
        /// For example, a cancelled uninstall shows the cancelling texts, not the uninstalling
        /// ones.
        /// </summary>
        private void UpdateTitleAndSubtitle()
        {
            if (InstallationIsCanceled)
            {
                Title = _stringLocalizer.GetString( "ProgressPage_TitleCancelling");
                Subtitle = _stringLocalizer.GetString( "ProgressPage_TitleWaitWhileCancelling");
                return;
            }

            if (_appInfo.IsCleanup)
            {
                Title = _stringLocalizer.GetString( "ProgressPage_CleanUpTitle");
                Subtitle = _stringLocalizer.GetString( "ProgressPage_CleanUpSubTitle");
                return;
            }

            switch (_appInfo.InstallationMode)
            {
                case InstallationMode.Install:
                    Title = _stringLocalizer.GetString( "ProgressPage_TitleInstalling");
                    // The product name is passed as a format argument, so the resource text
                    // receives it as its first placeholder.
                    Subtitle = _stringLocalizer.GetString( "ProgressPage_TitleWaitWhileInstalling", _appInfo.ProductName);
                    break;
                case InstallationMode.Uninstall:
                    Title = _stringLocalizer.GetString( "ProgressPage_TitleUninstalling");
                    Subtitle = _stringLocalizer.GetString( "ProgressPage_TitleWaitWhileUninstalling", _appInfo.ProductName);
                    break;
                case InstallationMode.Repair:
                    Title = _stringLocalizer.GetString( "ProgressPage_TitleRepairing");
                    Subtitle = _stringLocalizer.GetString( "ProgressPage_TitleWaitWhileRepairing", _appInfo.ProductName);
                    break;
                case InstallationMode.UpdateReplace:
                    Title = _stringLocalizer.GetString( "ProgressPage_TitleUpdateReplace");
                    Subtitle = _stringLocalizer.GetString( "ProgressPage_TitleWaitWhileUpdateReplace", _appInfo.ProductName);
                    break;
                case InstallationMode.Layout:
                    Title = _stringLocalizer.GetString( "ProgressPage_TitleLayout");
                    Subtitle = _stringLocalizer.GetString( "ProgressPage_TitleWaitWhileLayout", _appInfo.ProductName);
                    break;
                case InstallationMode.Modify:
                    Title = _stringLocalizer.GetString( "ProgressPage_TitleModify");
                    // Modify has its own title but reuses the installing subtitle.
                    Subtitle = _stringLocalizer.GetString( "ProgressPage_TitleWaitWhileInstalling", _appInfo.ProductName);
                    break;
                default:
                    Title = _stringLocalizer.GetString( "ProgressPage_TitleInstallationStateUnknown");
                    // An unrecognised mode gets an empty subtitle built directly, with no resource
                    // lookup.
                    Subtitle = new LocalizedString(string.Empty, string.Empty);
                    break;
            }
        }

        private async Task OnViewLoaded()
        {
            _logger.LogDebug( "Progress Dialog loaded");
            // Progress<T> captures the synchronization context current at construction and posts
            // each report there. When LoadCommand runs on the UI context, the property setters
            // below run on it too.
            var progress = new Progress<ProgressUpdateMessage>(OnProgressMessageReceived);
            // This awaits the whole installation. The returned result is only logged; the choice
            // of next page reads ExitCode and IsCanceled from the installer instead.
            var result = await installer.InstallAsync(progress, _cancellationTokenSource.Token);
            _logger.LogDebug( "Bundle action complete. Status: {0}", result);
            await ShowExitViewDialogAsync();
        }

        private async Task ShowExitViewDialogAsync()
        {
            _logger.LogDebug( "Exit code: {0}, IsCanceled: {1}", installer.ExitCode, installer.IsCanceled);

            // Closing does not return from the method, so the navigation below still runs in
            // passive mode.
            if (_navigationService.IsPassive)
            {
                _logger.LogDebug( "Passive action. Closing the wizard...");
                _navigationService.Close();
            }

            // A cancelled run counts as a normal exit whatever its exit code; any non-zero code on
            // a run that was not cancelled leads to the error page.
            if (installer.ExitCode == 0 || installer.IsCanceled)
            {
                _logger.LogDebug( "Showing exit dialog...");
                await _navigationService.NavigateTo(ExitViewModel.Route);
            }
            else
            {
                _logger.LogDebug( "Showing error dialog...");
                await _navigationService.NavigateTo(FatalErrorViewModel.Route);
            }
        }

        /// <summary>
        /// Cancellation happens only inside the first callback passed to the dialog; the second
        /// callback is empty.
        /// </summary>
        private void OnCancelRequested()
        {
            _cancelDialogBox.Show(false, () =>
            {
                // Cancel sits between the changing and changed notifications because
                // InstallationIsCanceled has no field of its own. UpdateTitleAndSubtitle runs
                // after Cancel so that it sees the request and switches to the cancelling texts.
                OnPropertyChanging(nameof(InstallationIsCanceled));
                _cancellationTokenSource.Cancel();

                UpdateTitleAndSubtitle();

                OnPropertyChanged(nameof(InstallationIsCanceled));
            }, () => { });
        }

        /// <summary>
        /// A message that carries a package name only updates the package label and returns, so any
        /// text or percentages in that same message are dropped. A null message is ignored.
        /// </summary>
        private void OnProgressMessageReceived(ProgressUpdateMessage m)
        {
            if (m == null)
            {
                return;
            }

            if (!string.IsNullOrWhiteSpace(m.PackageName))
            {
                // The value is the localized prefix, a space and the raw package name, e.g.
                // "<prefix> Setup.Core" for the package name "Setup.Core"; the resource name is
                // kept as the key.
                PackageName = new LocalizedString("ProgressPage_CurrentPackage",
                    _stringLocalizer.GetString( "ProgressPage_CurrentPackage") + " " + m.PackageName, true);
                return;
            }

            // This is assigned even when the text is null or empty, so such a message clears the
            // previously shown text.
            PackageMessage = m.PackageMessage;

            // Zero or negative values leave the previous percentage unchanged, so a bar never
            // drops back to 0 through this method; values above 100 are capped, e.g. 130 becomes
            // 100.
            if (m.TotalProgress > 0)
            {
                Progress = Math.Min(m.TotalProgress, 100);
            }

            if (m.PackageProgress > 0)
            {
                PackageProgress = Math.Min(m.PackageProgress, 100);
            }
        }

        /// <summary>
        /// Explicit interface implementation: the token source is released only when the object is
        /// disposed through IDisposable.
        /// </summary>
        void IDisposable.Dispose()
        {
            _cancellationTokenSource.Dispose();
        }
    }
}
