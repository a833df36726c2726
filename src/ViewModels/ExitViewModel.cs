/*
 * Backs the final page of the setup UI. At construction it picks localized title, subtitle, button
 * texts and a reboot message from the installer's restart option, its cancel flag, the cleanup
 * flag and the installation mode. The two visibility properties read the restart option on every
 * access, so the restart notice shows for any option except NoRestart and the close button hides
 * only under AlwaysRestart. Both commands overwrite the restart option with the user's choice
 * before closing through the navigation service, so anything that reads the option afterward sees
 * that decision.
 */
using CommunityToolkit.Mvvm.Input;
using EmbeddedUI.Models;
using EmbeddedUI.Services;
using Microsoft.Extensions.Localization;
using System.Windows;

namespace EmbeddedUI.ViewModels
{
    public class ExitViewModel
    {
        public const string Route = "page:exit";

        private readonly INavigationService _navigationService;
        private readonly IStringLocalizer _stringLocalizer;
        private readonly SetupApplicationInfo _applicationInfo;
        private readonly IInstaller _installManager;

        public ExitViewModel(INavigationService navigationService, IStringLocalizer stringLocalizer, SetupApplicationInfo applicationInfo, IInstaller installManager)
        {
            _navigationService = navigationService;
            _stringLocalizer = stringLocalizer;
            _applicationInfo = applicationInfo;
            _installManager = installManager;

            ButtonCloseText = stringLocalizer.GetString("Button_Close");
            ButtonRestartText = stringLocalizer.GetString("Button_Restart");
            // Chosen once here: AlwaysRestart gets the forced-reboot text and every other option
            // gets the prompt text, so later changes to the option do not update this message.
            RebootMessage = _installManager.InstallerRestartOption == RestartOptions.AlwaysRestart ? 
                stringLocalizer.GetString("FinishPage_ForceReboot") : 
                stringLocalizer.GetString("FinishPage_PromptReboot");

            CloseCommand = new RelayCommand(Close);
            RestartCommand = new RelayCommand(Restart);

            BuildTitleAndSubtitle();
        }

        public LocalizedString Title { get; private set; }
        public LocalizedString Subtitle { get; private set; }
        public LocalizedString ButtonCloseText { get; }
        public LocalizedString ButtonRestartText { get; }
        public LocalizedString RebootMessage { get; }

        /// <summary>
        /// Recomputed on each read, unlike the texts built in the constructor.
        /// </summary>
        public Visibility RestartRequiredVisibility
        {
            get
            {
                if (_installManager.InstallerRestartOption != RestartOptions.NoRestart)
                {
                    return Visibility.Visible;
                }

                return Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Under AlwaysRestart only the restart path remains, because the close button is
        /// collapsed.
        /// </summary>
        public Visibility CloseButtonVisibility
        {
            get
            {
                if (_installManager.InstallerRestartOption != RestartOptions.AlwaysRestart)
                {
                    return Visibility.Visible;
                }

                return Visibility.Collapsed;
            }
        }

        public IRelayCommand CloseCommand { get; }
        public IRelayCommand RestartCommand { get; }

        private void Close()
        {
            // Resets the option to NoRestart before closing, so a pending restart request is
            // dropped when the user picks Close.
            _installManager.InstallerRestartOption = RestartOptions.NoRestart;
            _navigationService.Close();
        }

        private void Restart()
        {
            // Sets AlwaysRestart before closing, so the user's choice to reboot is recorded in the
            // installer.
            _installManager.InstallerRestartOption = RestartOptions.AlwaysRestart;
            _navigationService.Close();
        }

        private void BuildTitleAndSubtitle()
        {
            // Cancellation takes precedence over cleanup and over the installation mode, and the
            // subtitle is left blank.
            if (_installManager.IsCanceled)
            {
                Title = _stringLocalizer.GetString("FinishPage_ActionCancelled");
                Subtitle = new LocalizedString(string.Empty, string.Empty);
                return;
            }

            if (_applicationInfo.IsCleanup)
            {
                Title = _stringLocalizer.GetString("FinishPage_CleanUpTitle");
                Subtitle = _stringLocalizer.GetString("FinishPage_CleanUpMessage");
                return;
            }

            switch (_applicationInfo.InstallationMode)
            {
                case InstallationMode.Install:
                    Title = _stringLocalizer.GetString("FinishPage_TitleInstallComplete");
                    // The product name fills the format placeholder of each localized thank-you
                    // text.
                    Subtitle = _stringLocalizer.GetString("FinishPage_SubTitleInstallThankYou", _applicationInfo.ProductName);
                    break;

                case InstallationMode.Uninstall:
                    Title = _stringLocalizer.GetString("FinishPage_TitleUninstallComplete");
                    Subtitle = _stringLocalizer.GetString("FinishPage_SubTitleUninstallThankYou", _applicationInfo.ProductName);
                    break;

                case InstallationMode.Repair:
                    Title = _stringLocalizer.GetString("FinishPage_TitleRepairComplete");
                    Subtitle = _stringLocalizer.GetString("FinishPage_SubTitleRepairThankYou", _applicationInfo.ProductName);
                    break;

                case InstallationMode.Modify:
                    Title = _stringLocalizer.GetString("FinishPage_TitleModifyComplete");
                    // Modify reuses the repair thank-you subtitle, with the product name as its
                    // format argument.
                    Subtitle = _stringLocalizer.GetString("FinishPage_SubTitleRepairThankYou", _applicationInfo.ProductName);
                    break;

                default:
                    // Unlisted modes get an empty title but still the install thank-you subtitle.
                    Title = new LocalizedString(string.Empty, string.Empty);
                    Subtitle = _stringLocalizer.GetString("FinishPage_SubTitleInstallThankYou", _applicationInfo.ProductName);
                    break;
            }
        }
    }
}
