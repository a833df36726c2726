using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using EmbeddedUI.Services;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using System;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Input;
using EmbeddedUI.Models;

namespace EmbeddedUI.ViewModels;

/// <summary>The view model for the 'License' page.</summary>
public class LicenseAgreementViewModel : ObservableObject
{
    private const string LicenseFileName = "license.rtf";

    private readonly INavigationService _navigationService;
    private readonly IFolderBrowserDialogService _folderBrowserDialogService;
    private readonly IInstallFolderHandler _installFolderHandler;
    private readonly ILogger _logger;
        
    private string _installDir = default!;
    private bool _isLicenseAccepted;
    private bool _installFoldersValid = false;

    /// <summary>Creates a new instance of a <see cref="LicenseAgreementViewModel"/> class.</summary>
    public LicenseAgreementViewModel(IStringLocalizerFactory stringLocalizerFactory
        , INavigationService navigationService
        , IFolderBrowserDialogService folderBrowserDialogService
        , IResourceReader resourceReader
        , IInstallFolderHandler installFolderHandler
        , SetupApplicationInfo applicationInfo
        , ILogger<LicenseAgreementViewModel> logger
        )
    {
        _logger = logger;

        _navigationService = navigationService;
        _folderBrowserDialogService = folderBrowserDialogService;
        _installFolderHandler = installFolderHandler;

        var stringLocalizer = stringLocalizerFactory.Create(string.Empty, string.Empty);
        // The license resource is read once at construction. A missing resource surfaces here and
        // stops the page from being created.
        using var licenseStream = resourceReader.GetResourceStream(LicenseFileName);
        // Read as ASCII, so any non-ASCII bytes in the RTF become replacement characters. RTF
        // escapes are expected to carry special characters.
        using var streamReader = new StreamReader(licenseStream, Encoding.ASCII);
        LicenseDocument = streamReader.ReadToEnd();
        WelcomeAgreeText = stringLocalizer.GetString("WelcomePage_WelcomeAgreeText", applicationInfo.ProductName);
        AgreeToLicenseText = stringLocalizer.GetString("WelcomePage_AgreeToLicense");
        ButtonInstallText = stringLocalizer.GetString("Button_Next");
        ButtonPreviousText = stringLocalizer.GetString("Button_Previous");
        ButtonCancelText = stringLocalizer.GetString("Button_Cancel");

        GoBackCommand = new AsyncRelayCommand(ShowLanguageSelectionDialog);
        // Next stays disabled until both the license is accepted and the current folder has passed
        // validation.
        GoNextCommand = new AsyncRelayCommand(NavigateForward, CanInstall);
        CancelCommand = new RelayCommand(CancelInstallation);
        AcceptLicenseCommand = new RelayCommand<object>(AcceptLicense);
        FolderSelectionDialogCommand = new RelayCommand(ShowFolderPickerDialog);

        // Assigned through the property, not the field, so the initial path is validated and the
        // Next state is computed before the page is shown.
        InstallDir = installFolderHandler.Path;
    }

    /// <summary>Gets the localized text for the welcome/agree text.</summary>
    public LocalizedString WelcomeAgreeText { get; }

    /// <summary>Gets the localized text for the 'Agree to license' check box.</summary>
    public LocalizedString AgreeToLicenseText { get; }

    /// <summary>Gets the localized text for the 'Install' button.</summary>
    public LocalizedString ButtonInstallText { get; }

    /// <summary>Gets the localized text for the 'Previous' button.</summary>
    public LocalizedString ButtonPreviousText { get; }

    /// <summary>Gets the localized text for the 'Cancel' button.</summary>
    public LocalizedString ButtonCancelText { get; }

    /// <summary>Gets the license document of the license file.</summary>
    public string LicenseDocument { get; }

    /// <summary>Gets the current install directory.</summary>
    public string InstallDir
    {
        get => _installDir;
        set
        {
            // Validation runs only when the value actually changes. Setting the same path again
            // does not re-validate.
            if (SetProperty(ref _installDir, value))
                CheckPathValidity(InstallDir);
        }
    }

    /// <summary>Gets a value indicating whether the license is accepted.</summary>
    public bool IsLicenseAccepted
    {
        get => _isLicenseAccepted;
        private set => SetProperty(ref _isLicenseAccepted, value);
    }

    /// <summary>Gets the 'Next' command.</summary>
    public IAsyncRelayCommand GoNextCommand { get; }

    /// <summary>Gets the 'Previous' command.</summary>
    public ICommand GoBackCommand { get; }

    /// <summary>Gets the 'Cancel' command.</summary>
    public ICommand CancelCommand { get; }

    /// <summary>Gets the 'Accept License' command.</summary>
    public ICommand AcceptLicenseCommand { get; }

    /// <summary>Gets the command to show a folder browser dialog.</summary>
    public ICommand FolderSelectionDialogCommand { get; }

    /// <summary>
    /// The route for this view model.
    /// </summary>
    public static readonly string Route = "page:license";

    private async Task ShowLanguageSelectionDialog() { await _navigationService.NavigateBack(); }

    private void CancelInstallation() { _navigationService.Close(); }

    /// <summary>
    /// The argument comes from the checkbox binding and must be a boxed bool. Null or another type
    /// throws on the cast.
    /// </summary>
    private void AcceptLicense(object? isAccepted)
    {
        _logger.LogDebug("License IsAccepted: {0}", isAccepted);
        IsLicenseAccepted = (bool)isAccepted!;
        // Can-execute is not re-queried on its own, so every input to CanInstall must raise this
        // notification.
        GoNextCommand.NotifyCanExecuteChanged();
    }

    private bool CanInstall() => IsLicenseAccepted && _installFoldersValid;

    private async Task NavigateForward()
    {
        // The chosen folder is written back to the shared handler only on Next. Browsing or typing
        // alone never changes it.
        _installFolderHandler.Path = _installDir;
        await this._navigationService.NavigateTo(SystemValidationPageViewModel.Route);
    }

    private void ShowFolderPickerDialog()
    {
        var (isSuccess, selectedPath) = _folderBrowserDialogService.ShowDialog(InstallDir);
        // A cancelled dialog leaves the current path and its validity untouched.
        if (isSuccess) { InstallDir = selectedPath; }
    }

    private void CheckPathValidity(string path)
    {
        (bool isValid, string? failureMessage) = _installFolderHandler.Validate(path);
        // A failure reason is only logged. The user sees just the disabled Next button.
        _installFoldersValid = isValid;
        if (!isValid)
            _logger.LogDebug("Selected install folder '{0}' is not valid. Reason: {1}", path, failureMessage);
        this.GoNextCommand.NotifyCanExecuteChanged();
    }
}
