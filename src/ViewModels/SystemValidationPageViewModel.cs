/*
 * Runs every registered prerequisite check on load or refresh and enables Next only when none of
 * them ended with Error. The checks run concurrently through their SystemValidationItem wrappers.
 * Afterwards each outcome is logged and IsSystemValid is worked out again, which makes Next query
 * its CanExecute. Next opens product selection, Previous goes back and Cancel closes the wizard.
 */
namespace EmbeddedUI.ViewModels
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows.Input;
    using CommunityToolkit.Mvvm.ComponentModel;
    using CommunityToolkit.Mvvm.Input;
    using EmbeddedUI.Services;
    using EmbeddedUI.Services.SystemValidation;
    using Microsoft.Extensions.Localization;
    using Microsoft.Extensions.Logging;

    public class SystemValidationPageViewModel : ObservableObject
    {
        public static readonly string Route = "page:system";

        private readonly ILogger<SystemValidationPageViewModel> _logger;
        private bool _isSystemValid;

        public SystemValidationPageViewModel(
            IEnumerable<IPrerequisiteCheck> systemChecks,
            IStringLocalizer stringLocalizer,
            INavigationService navigationService,
            ILogger<SystemValidationPageViewModel> logger)
        {
            Title = stringLocalizer.GetString( "SystemValidationPage_Title");

            ButtonRefreshText = stringLocalizer.GetString( "Button_Refresh");
            ButtonNextText = stringLocalizer.GetString( "Button_Next");
            ButtonPreviousText = stringLocalizer.GetString( "Button_Previous");
            ButtonCancelText = stringLocalizer.GetString( "Button_Cancel");

            // CanExecute reads IsSystemValid; the command is queried again only when that value
            // actually changes.
            NextCommand = new AsyncRelayCommand(
                () => navigationService.NavigateTo(SelectProductPageViewModel.Route),
                () => IsSystemValid);

            PreviousCommand = new AsyncRelayCommand(
                () => navigationService.NavigateBack());

            CancelCommand = new RelayCommand(
                () =>
                {
                    navigationService.Close();
                });

            // Refresh and Load share one command instance, so they report the same running state.
            // With AsyncRelayCommandOptions.None concurrent runs are not allowed, so CanExecute is
            // false while a validation is running.
            RefreshCommand = LoadCommand = new AsyncRelayCommand(
                RunSystemValidation,
                AsyncRelayCommandOptions.None);

            // The wrappers are created once, so each refresh validates the same item objects
            // again.
            SystemChecks = systemChecks.Select(x => new SystemValidationItem(x)).ToList();
            _logger = logger;
        }

        public IAsyncRelayCommand NextCommand { get; }

        public IAsyncRelayCommand PreviousCommand { get; }

        public ICommand CancelCommand { get; }

        public IAsyncRelayCommand RefreshCommand { get; }

        public IAsyncRelayCommand LoadCommand { get; }

        private bool IsSystemValid
        {
            get => _isSystemValid;
            set
            {
                if (SetProperty(ref _isSystemValid, value))
                {
                    NextCommand.NotifyCanExecuteChanged();
                }
            }
        }

        public LocalizedString Title { get; }

        public LocalizedString ButtonRefreshText { get; }

        public LocalizedString ButtonNextText { get; }

        public LocalizedString ButtonPreviousText { get; }

        public LocalizedString ButtonCancelText { get; }

        public IReadOnlyList<SystemValidationItem> SystemChecks { get; }

        private async Task RunSystemValidation()
        {
            _logger.LogDebug( "Starting system validation...");
            // Next is disabled before any check starts and stays disabled for the whole run.
            IsSystemValid = false;
            // If any check throws, WhenAll rethrows after all of them finish. The logging and
            // validity update below are then skipped, and Next stays disabled.
            await Task.WhenAll(SystemChecks.Select(x => x.ValidateAsync()));

            foreach (var systemCheck in SystemChecks)
            {
                _logger.LogDebug(
                    "Prerequisite check '{0}' done with status '{1}'. {2}",
                    systemCheck.Title,
                    systemCheck.Result,
                    systemCheck.Description);
            }

            // Only Error blocks the way on. Any other status, such as Indeterminate, counts as
            // valid, and an empty list of checks gives true.
            IsSystemValid = !SystemChecks.Any(x => x.Result == CheckResultStatus.Error);
            _logger.LogDebug( "System validation done. Is valid: {0}.", IsSystemValid);
        }
    }
}
