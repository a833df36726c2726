/*
 * Backs the language selection page: it offers the supported cultures sorted by name and binds the
 * selected culture straight to the localization service. When the culture changes, it signals that
 * every property changed and reconfigures navigation so the page order is rebuilt with the
 * translated texts. Moving forward commits the chosen culture, then opens the help page in help
 * mode or the license agreement otherwise. Cancel closes navigation.
 */
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using System.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using EmbeddedUI.Services;
using System.Threading.Tasks;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using EmbeddedUI.Models;

namespace EmbeddedUI.ViewModels
{
    public class LanguageSelectionViewModel : INotifyPropertyChanged
    {
        public static readonly string Route = "page:language";

        private readonly ILocalizationService _localizationService;
        private readonly IStringLocalizer _stringLocalizer;
        private readonly INavigationService _navigationService;
        private readonly SetupApplicationInfo _appInfo;
        private readonly ILogger _logger;

        public event PropertyChangedEventHandler PropertyChanged;

        public LocalizedString TitleText => _stringLocalizer.GetString("LanguageSelection_TitleText");
        public LocalizedString LabelText => _stringLocalizer.GetString("LanguageSelection_LabelText");
        public LocalizedString ButtonOKText => _stringLocalizer.GetString("Button_Next");//We use "Next" for the language selection
        public LocalizedString ButtonCancelText => _stringLocalizer.GetString("Button_Cancel");

        public IAsyncRelayCommand NavigateForwardCommand { get; }
        public IRelayCommand CancelCommand { get; }

        public IEnumerable<CultureInfo> CultureList { get; }

        /// <summary>
        /// The setter raises no PropertyChanged itself; the binding refreshes through the service's
        /// CultureChanged event, handled in OnCultureChanged.
        /// </summary>
        public CultureInfo SelectedCulture
        {
            get => _localizationService.CurrentCulture;
            set => _localizationService.SetCurrentCulture(value);
        }

        public LanguageSelectionViewModel(ILocalizationService localizationService, IStringLocalizerFactory stringLocalizerFactory, INavigationService navigationService, SetupApplicationInfo appInfo, ILogger<LanguageSelectionViewModel> logger)
        {
            _localizationService = localizationService;
            _localizationService.CultureChanged += OnCultureChanged;

            _stringLocalizer = stringLocalizerFactory.Create("", "");

            _navigationService = navigationService;
            _appInfo = appInfo;
            _logger = logger;

            NavigateForwardCommand = new AsyncRelayCommand(NavigateForward);
            CancelCommand = new RelayCommand(Cancel);

            // Sorted once by culture name, so "de-DE" comes before "en-US", and copied with ToList
            // so later enumerations don't repeat the sort.
            CultureList = _localizationService.SupportedCultures.OrderBy(culture => culture.Name).ToList();
        }

        private void OnCultureChanged(object sender, CultureChangedEventArgs e)
        {
            NotifyAllPropertiesHasChanged();

            //Reconfigure NavigationService to renormalize page order with translatable texts
            _navigationService.Configure(_appInfo.InstallationMode, false, false);
        }

        private void NotifyAllPropertiesHasChanged()
        {
            // An empty property name tells bindings that all properties changed, so each localized
            // text and SelectedCulture is read again.
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(string.Empty));
        }

        private async Task NavigateForward()
        {
            // Both branches commit the culture before awaiting navigation, so the next page is
            // reached only after the choice is committed.
            if (_appInfo.InstallationMode == InstallationMode.Help)
            {
                _localizationService.CommitCulture();
                await _navigationService.NavigateTo(HelpPageViewModel.Route);
            }
            else
            {
                _localizationService.CommitCulture();
                await _navigationService.NavigateTo(LicenseAgreementViewModel.Route);
            }
        }

        private void Cancel()
        {
            // Cancel only logs at debug level and closes navigation; the culture is not committed.
            _logger.LogDebug("User requested to cancel the installation.");
            _navigationService.Close();
        }
    }
}
