using CommunityToolkit.Mvvm.Input;
using EmbeddedUI.Models;
using EmbeddedUI.Services;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using System.Threading.Tasks;

namespace EmbeddedUI.ViewModels;

/// <summary>The view model for the 'Maintenance' page.</summary>
public class MaintenanceViewModel
{
    /// <summary>The route for this view model.</summary>
    public static readonly string Route = "page:maintenance";

    private readonly INavigationService _navigationService;
    private readonly IDialogService _dialogService;
    private readonly ILogger<MaintenanceViewModel> _logger;

    /// <summary>The constructor of the MaintenanceViewModel class.</summary>
    public MaintenanceViewModel(INavigationService navigationService, IStringLocalizer stringLocalizer, IDialogService dialogService, ILogger<MaintenanceViewModel> logger)
    {
        _navigationService = navigationService;
        _dialogService = dialogService;
        _logger = logger;
        ButtonModifyText = stringLocalizer.GetString("Button_Modify");
        ButtonRepairText = stringLocalizer.GetString("Button_Repair");
        ButtonUninstallText = stringLocalizer.GetString("Button_Uninstall");
        ButtonCloseText = stringLocalizer.GetString("Button_Close");
        Title = stringLocalizer.GetString("MaintenancePage_Title");
        SubTitle = stringLocalizer.GetString("MaintenancePage_SubTitle");
        UninstallConfirmationDialogTitle = stringLocalizer.GetString("ProductOverviewPage_Uninstall");
        UninstallConfirmationDialogMessage = stringLocalizer.GetString("ProductOverviewPage_UninstallQuestion");

        CloseCommand = new RelayCommand(Close);
        ModifyCommand = new AsyncRelayCommand(Modify);
        RepairCommand = new AsyncRelayCommand(Repair);
        UninstallCommand = new AsyncRelayCommand(Uninstall);

        // Clears any mode left from an earlier run, so nothing proceeds until the user picks an
        // action.
        _navigationService.Configure(InstallationMode.Undefined, isPassive: false, isDowngrade: false);
    }

    /// <summary>Gets the localized text for the 'Modify' button.</summary>
    public LocalizedString ButtonModifyText { get; }

    /// <summary>Gets the localized text for the 'Repair' button.</summary>
    public LocalizedString ButtonRepairText { get; }

    /// <summary>Gets the localized text for the 'Uninstall' button.</summary>
    public LocalizedString ButtonUninstallText { get; }

    /// <summary>Gets the localized text for the 'Close' button.</summary>
    public LocalizedString ButtonCloseText { get; }

    /// <summary>Gets the localized text for the title.</summary>
    public LocalizedString Title { get; }

    /// <summary>Gets the localized text for the sub title.</summary>
    public LocalizedString SubTitle { get; }

    /// <summary>Gets the localized title of the uninstall confirmation dialog.</summary>
    public LocalizedString UninstallConfirmationDialogTitle { get; }

    /// <summary>Gets the localized message of the uninstall confirmation dialog.</summary>
    public LocalizedString UninstallConfirmationDialogMessage { get; }

    /// <summary>Gets the close command.</summary>
    public IRelayCommand CloseCommand { get; }

    /// <summary>Gets the modify command.</summary>
    public IAsyncRelayCommand ModifyCommand { get; }

    /// <summary>Gets the repair command.</summary>
    public IAsyncRelayCommand RepairCommand { get; }

    /// <summary>Gets the uninstall command.</summary>
    public IAsyncRelayCommand UninstallCommand { get; }

    private void Close()
    {
        _logger.LogDebug("User requested to cancel the maintenance.");
        _navigationService.Close();
    }

    /// <summary>
    /// Modify goes through system validation first, while repair and uninstall go straight to
    /// progress.
    /// </summary>
    private async Task Modify() { await PerformSetupAction(InstallationMode.Modify, SystemValidationPageViewModel.Route); }

    private async Task Repair() { await PerformSetupAction(InstallationMode.Repair, ProgressViewModel.Route); }

    private async Task Uninstall()
    {
        // Declining the confirmation leaves the mode as Undefined and stays on this page.
        if (_dialogService.YesNoMessageBox(UninstallConfirmationDialogTitle, UninstallConfirmationDialogMessage))
        {
            await PerformSetupAction(InstallationMode.Uninstall, ProgressViewModel.Route);
        }
    }

    /// <summary>
    /// The mode must be configured before navigating, because the target page is resolved against
    /// the configured mode.
    /// </summary>
    private async Task PerformSetupAction(InstallationMode mode, string route)
    {
        _navigationService.Configure(mode, isPassive: false, isDowngrade: false);
        await _navigationService.NavigateTo(route);
    }
}
