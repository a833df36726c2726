/*
 * Resolves a route through the static Routes table to a view model type, asks the service provider
 * for an instance and publishes it as CurrentViewModel. The setter goes through ObservableObject's
 * SetProperty, so a bound view is told when to swap pages. NavigateTo pushes the route being left
 * onto a stack, and NavigateBack pops and shows it without pushing anything. NavigateToErrorPage
 * records the message in the shared SetupApplicationInfo before it navigates. Configure writes the
 * mode there too, but keeps the passive flag on this service.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using EmbeddedUI.Models;
using EmbeddedUI.ViewModels;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace EmbeddedUI.Services
{
    /// <summary>
    /// Maps each page's route to its view model, makes a fresh view model current on every
    /// navigation and keeps the history for NavigateBack. The mode lives in the shared
    /// SetupApplicationInfo, where the pages and the installer read it.
    /// </summary>
    public class NavigationService : ObservableObject, INavigationService
    {
        /// <summary>
        /// Every route passed to Show must be a key here. An unknown route makes the indexer throw
        /// KeyNotFoundException before CurrentSource or CurrentViewModel change.
        /// </summary>
        private static readonly Dictionary<string, Type> Routes = new Dictionary<string, Type>
        {
            [LanguageSelectionViewModel.Route] = typeof(LanguageSelectionViewModel),
            [LicenseAgreementViewModel.Route] = typeof(LicenseAgreementViewModel),
            [SystemValidationPageViewModel.Route] = typeof(SystemValidationPageViewModel),
            [SelectProductPageViewModel.Route] = typeof(SelectProductPageViewModel),
            [PreInstallationSummaryViewModel.Route] = typeof(PreInstallationSummaryViewModel),
            [ProgressViewModel.Route] = typeof(ProgressViewModel),
            [ExitViewModel.Route] = typeof(ExitViewModel),
            [FatalErrorViewModel.Route] = typeof(FatalErrorViewModel),
            [HelpPageViewModel.Route] = typeof(HelpPageViewModel),
            [MaintenanceViewModel.Route] = typeof(MaintenanceViewModel),
        };

        private readonly IServiceProvider _serviceProvider;
        private readonly SetupApplicationInfo _applicationInfo;
        private readonly ILogger<NavigationService> _logger;
        /// <summary>
        /// Holds the routes of pages left through NavigateTo, the most recent on top. A page
        /// visited twice appears twice, and NavigateBack consumes one entry per call.
        /// </summary>
        private readonly Stack<string> _history = new Stack<string>();
        private object _currentViewModel;

        public NavigationService(IServiceProvider serviceProvider, SetupApplicationInfo applicationInfo, ILogger<NavigationService> logger)
        {
            _serviceProvider = serviceProvider;
            _applicationInfo = applicationInfo;
            _logger = logger;
        }

        /// <summary>
        /// Raised when the wizard is to close.
        /// </summary>
        public event EventHandler CloseRequested;

        public string CurrentSource { get; private set; }

        public bool IsPassive { get; private set; }

        /// <summary>
        /// The view model of the page shown now.
        /// </summary>
        public object CurrentViewModel
        {
            get => _currentViewModel;
            private set => SetProperty(ref _currentViewModel, value);
        }

        public Task NavigateTo(string route)
        {
            // CurrentSource is null only before the first navigation. The first page is therefore
            // never pushed, and NavigateBack from it does nothing.
            if (CurrentSource != null)
            {
                _history.Push(CurrentSource);
            }
            Show(route);
            return Task.CompletedTask;
        }

        public Task NavigateBack()
        {
            if (_history.Count > 0)
            {
                // This calls Show rather than NavigateTo, so the page being left is not pushed and
                // the history shrinks by one. Two back steps walk two pages back.
                Show(_history.Pop());
            }
            return Task.CompletedTask;
        }

        public Task NavigateToErrorPage(string errorMessage)
        {
            _logger.LogError("Setup error: {0}", errorMessage);
            // The message is stored before navigating, so it is already in the shared info when
            // the error page is resolved. The page being left goes onto the history like any other
            // NavigateTo.
            _applicationInfo.LastError = errorMessage;
            return NavigateTo(FatalErrorViewModel.Route);
        }

        public void Configure(InstallationMode installationMode, bool isPassive = false, bool isDowngrade = false)
        {
            _logger.LogDebug("Configure({0}, passive = {1}, downgrade = {2})", installationMode, isPassive, isDowngrade);
            _applicationInfo.InstallationMode = installationMode;
            // The passive flag lands only on this service's IsPassive.
            // SetupApplicationInfo.IsPassive is not written here.
            IsPassive = isPassive;
        }

        public void Close()
        {
            _logger.LogDebug("Closing the wizard.");
            CloseRequested?.Invoke(this, EventArgs.Empty);
        }

        private void Show(string route)
        {
            _logger.LogDebug("Navigating to {0}.", route);
            // The view model is resolved before CurrentSource and CurrentViewModel are assigned,
            // so a failed resolution leaves both on the previous page. When Show is called from
            // NavigateTo, the previous route has already been pushed onto the history.
            var viewModel = _serviceProvider.GetRequiredService(Routes[route]);
            CurrentSource = route;
            CurrentViewModel = viewModel;
        }
    }
}
