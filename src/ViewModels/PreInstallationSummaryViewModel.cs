using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using EmbeddedUI.Models;
using EmbeddedUI.Services;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using DriveInfo = EmbeddedUI.Models.DriveInfo;

namespace EmbeddedUI.ViewModels;

/// <summary>The view model for the 'Pre Installation Summary' page.</summary>
public class PreInstallationSummaryViewModel : ObservableObject
{
    public ObservableCollection<InstallDrive> InstallDrives { get; } = new ObservableCollection<InstallDrive>();
    private readonly IStringLocalizer _stringLocalizer;
    private readonly INavigationService _navigationService;
    private readonly IFeatureProvider _featureProvider;
    private readonly IDriveInfoProvider _installDriveProvider;
    private readonly IReadOnlyInstallFolder _installFolder;
    private readonly IDialogService _dialogService;
    private readonly ILogger _logger;

    private bool _isFeatureListEmpty;

    private bool _isLoading;
    private bool _nextButtonEnabled;

    private int _installTotal;

    private int _updateTotal;

    private int _removeTotal;

    private double _sizeTotal;

        
    /// <summary>The route for this view model.</summary>
    public const string Route = "page:summary";

    /// <summary>The constructor of the PreInstallationSummaryViewModel class.</summary>
    public PreInstallationSummaryViewModel(IStringLocalizer stringLocalizer
        , INavigationService navigationService
        , IFeatureProvider featureProvider
        , IDriveInfoProvider installDriveProvider
        , IReadOnlyInstallFolder installFolder
        , IDialogService dialogService
        , ILogger<PreInstallationSummaryViewModel> logger
        )
    {
        _stringLocalizer = stringLocalizer;
        _navigationService = navigationService;
        _featureProvider = featureProvider;
        _installDriveProvider = installDriveProvider;
        _installFolder = installFolder;
        _dialogService = dialogService;
        _logger = logger;

        Title = stringLocalizer.GetString("ProductOverviewPage_TitleText");
        SubTitle = stringLocalizer.GetString("ProductOverviewPage_SubTitleText");
        TotalText = stringLocalizer.GetString("ProductOverviewPage_TotalText");
        ButtonCancelText = stringLocalizer.GetString("Button_Cancel");
        ButtonPreviousText = stringLocalizer.GetString("Button_Previous");
        NextButtonText = stringLocalizer.GetString("Button_Install");
        UsedInstallDrive= stringLocalizer.GetString("ProductOverviewPage_InstallDrive");
        RequiredDriveSpace = stringLocalizer.GetString("ProductOverviewPage_RequiredSpace");
        FreeDriveSpace = stringLocalizer.GetString("ProductOverviewPage_FreeSpace");

        CancelCommand = new AsyncRelayCommand(CancelAsync);
        PreviousCommand = new AsyncRelayCommand(PreviousAsync);
        OverviewProductNextButtonCommand = new AsyncRelayCommand(NextAsync);
        LoadCommand = new AsyncRelayCommand(LoadAsync);

        // Starts in the loading state so the progress bar is shown until LoadAsync finishes.
        _isLoading = true;
        FeatureModel = new FeatureModel();
    }

    /// <summary>Gets the localized text for the title.</summary>
    public LocalizedString Title { get; }

    /// <summary>Gets the localized text for the sub title.</summary>
    public LocalizedString SubTitle { get; }

    /// <summary>Gets the localized text for the 'Total' header.</summary>
    public LocalizedString TotalText { get; }

    /// <summary>Gets the localized text for the install drive header.</summary>
    public LocalizedString UsedInstallDrive { get; }

    /// <summary>Gets the localized text for the required space header.</summary>
    public LocalizedString RequiredDriveSpace { get; }

    /// <summary>Gets the localized text for the free space header.</summary>
    public LocalizedString FreeDriveSpace { get; }

    /// <summary>Gets the localized text for the 'Next' button.</summary>
    public LocalizedString NextButtonText { get; private set; }

    /// <summary>Gets the localized text for the cancel button.</summary>
    public LocalizedString ButtonCancelText { get; }

    /// <summary>Gets the localized text for the previous button.</summary>
    public LocalizedString ButtonPreviousText { get; }

    /// <summary>Gets the command to proceed with the installation.</summary>
    public IAsyncRelayCommand OverviewProductNextButtonCommand { get; }

    /// <summary>Gets the cancel command.</summary>
    public IAsyncRelayCommand CancelCommand { get; }

    /// <summary>Gets the previous command.</summary>
    public IAsyncRelayCommand PreviousCommand { get; }

    /// <summary>Gets the load command.</summary>
    public IAsyncRelayCommand LoadCommand { get; }

    /// <summary>Gets the current list of features to install, update or remove.</summary>
    public FeatureModel FeatureModel { get; private set; }

    /// <summary>Gets the total number of features that will be installed.</summary>
    public int InstallTotal
    {
        get => _installTotal;
        private set => SetProperty(ref _installTotal, value);
    }

    /// <summary>Gets the total number of features that will be updated.</summary>
    public int UpdateTotal
    {
        get => _updateTotal;
        private set => SetProperty(ref _updateTotal, value);
    }

    /// <summary>Gets the total number of features that will be removed.</summary>
    public int RemoveTotal
    {
        get => _removeTotal;
        private set => SetProperty(ref _removeTotal, value);
    }

    /// <summary>Gets the total size of all features that will be installed or removed.</summary>
    public double SizeTotal
    {
        get => _sizeTotal;
        private set => SetProperty(ref _sizeTotal, value);
    }

    /// <summary>Gets a value indicating whether the 'Install' button of this view is enabled.</summary>
    public bool NextButtonEnabled
    {
        get => _nextButtonEnabled;
        private set => SetProperty(ref _nextButtonEnabled, value);
    }

    /// <summary>Gets a value indicating whether the loading progress bar of this view is visible.</summary>
    public bool IsLoading
    {
        get => _isLoading;
        private set => SetProperty(ref _isLoading, value);
    }

    private async Task CancelAsync()
    {
        // Release the drivers before closing, so the held resources are not left open.
        await _featureProvider.ReleaseDriversAsync();
        _navigationService.Close();
    }

    private async Task NextAsync()
    {
        // The disk check runs first, so an uninstall confirmation is never shown when space is
        // short.
        if (!CheckDiskSpace()) { return; }

        if (_isFeatureListEmpty)
        {
            if (_dialogService.YesNoMessageBox(_stringLocalizer.GetString("ProductOverviewPage_Uninstall"), _stringLocalizer.GetString("ProductOverviewPage_UninstallQuestion")))
            {
                _logger.LogDebug("Changing process to 'Uninstall'...");
                // An empty selection turns the install into a full uninstall. Declining keeps the
                // user on this page.
                _navigationService.Configure(InstallationMode.Uninstall, isPassive: false, isDowngrade: false);
            }
            else
            {
                return;
            }
        }

        // Released only once the user is committed, since every return above keeps the page open.
        await _featureProvider.ReleaseDriversAsync();

        await _navigationService.NavigateTo(ProgressViewModel.Route);
    }

    private async Task PreviousAsync() { await _navigationService.NavigateBack(); }

    private async Task LoadAsync()
    {
        _logger.LogDebug("Loading installation overview...");
        FeatureModel = await _featureProvider.GetFeatureOverviewAsync(true);

        _logger.LogDebug("Installation overview loaded.");
        _logger.LogDebug("Writing feature list...");
        // The output goes to TextWriter.Null, so nothing is written through this writer. The
        // logged path is the provider's own list.
        _featureProvider.SaveFeatureList(FeatureModel, TextWriter.Null);
        _logger.LogDebug("Feature file written to '{0}'.", _featureProvider.BurnFeatureList);

        _isFeatureListEmpty = _featureProvider.IsAllFeaturesUninstalled();
        if (_isFeatureListEmpty)
        {
            _logger.LogDebug("All features are to be uninstalled.");
            NextButtonText = _stringLocalizer.GetString("Button_Uninstall");
            // The property has a plain setter, so the change must be raised by hand.
            OnPropertyChanged(nameof(NextButtonText));
        }

        InstallTotal = FeatureModel.GetInstallTotal();
        UpdateTotal = FeatureModel.GetUpdateTotal();
        RemoveTotal = FeatureModel.GetRemoveTotal();
        SizeTotal = FeatureModel.GetRequiredSize();
        // A negative total, which means removal frees space, is clamped to zero so the disk check
        // never fails on it.
        double requiredSize = SizeTotal < 0 ? 0 : SizeTotal;

        // If no drive is found, no entry is added and CheckDiskSpace then always passes.
        DriveInfo? installDriveInfo = _installDriveProvider.GetDrive(_installFolder.Path);
        if (installDriveInfo != null)
        {
            InstallDrive drive = new InstallDrive
            {
                DriveName = installDriveInfo.Name,
                FreeDiskSpace = installDriveInfo.AvailableFreeSpace / 1000000d, //Megabytes
                RequiredSize = requiredSize
            };
            // The collection is only added to. Running Load again would add a second drive, and
            // the disk check only looks at the first.
            InstallDrives.Add(drive);
        }

        OnPropertyChanged(nameof(FeatureModel));
        IsLoading = false;
        // Next stays disabled while the list is empty, even in the uninstall case.
        NextButtonEnabled = FeatureModel.FeatureList.Count != 0;
    }
    private bool CheckDiskSpace()
    {
        var drive = InstallDrives.FirstOrDefault();

        if (drive != null && drive.RequiredSize > drive.FreeDiskSpace)
        {
            var messageBoxTitle = _stringLocalizer.GetString("Error_MsgBoxTitle", string.Empty);
            LocalizedString messageBoxText = _stringLocalizer.GetString("ErrorMessage_InvalidPath_NotEnoughDiskSpace",
                drive.DriveName, FormatData(drive.RequiredSize), FormatData(drive.FreeDiskSpace));
            _dialogService.OkMessageBox(messageBoxTitle, messageBoxText);
            return false;
        }

        return true;
    }

    private LocalizedString FormatData(double sizeInMegabytes)
    {
        // Values up to 1024 stay in MB. Above that they are shown in decimal GB, for example 2048
        // MB becomes 2.048 GB.
        if (sizeInMegabytes <= 1024)
        {
            return _stringLocalizer.GetString("General_MB", sizeInMegabytes);
        }

        double sizeInGigabytes = sizeInMegabytes * 0.001;
        return _stringLocalizer.GetString("General_GB", sizeInGigabytes);
    }
}
