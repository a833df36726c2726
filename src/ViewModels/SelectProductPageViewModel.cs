/*
 * Backs the feature selection page. On load it acquires drivers through the feature provider
 * unless they are already held, then shows a feature model grouped by protocol that the user can
 * regroup. Next saves the feature list and opens the pre-installation summary; Previous and Cancel
 * first release the drivers. In cleanup mode the first load shows a message, releases the drivers
 * and moves on through the summary to the progress page without showing features. Every model
 * shown, including the initial placeholder, has its menu labels and column headers filled in by
 * BuildStrings.
 */
namespace EmbeddedUI.ViewModels
{
    using System.Threading.Tasks;
    using System.Windows.Input;
    using CommunityToolkit.Mvvm.ComponentModel;
    using CommunityToolkit.Mvvm.Input;
    using EmbeddedUI.Models;
    using EmbeddedUI.Services;
    using Microsoft.Extensions.Localization;
    using Microsoft.Extensions.Logging;

    public class SelectProductPageViewModel : ObservableObject
    {
        public const string Route = "page:select";
        private readonly SetupApplicationInfo _setupApplicationInfo;
        private readonly IDialogService _dialogService;
        private readonly IStringLocalizer _stringLocalizer;
        private readonly IFeatureProvider _featureProvider;
        private readonly INavigationService _navigationService;
        private readonly ILogger<SelectProductPageViewModel> _logger;
        private bool _isLoading;
        /// <summary>
        /// The grouping is stored as the integer value of FeatureListGrouping and starts at
        /// Protocol.
        /// </summary>
        private int _featureGrouping = (int)FeatureListGrouping.Protocol;

        public SelectProductPageViewModel(
            SetupApplicationInfo setupApplicationInfo,
            IDialogService dialogService,
            IStringLocalizer stringLocalizer,
            IFeatureProvider featureProvider,
            INavigationService navigationService,
            ILogger<SelectProductPageViewModel> logger)
        {
            Title = stringLocalizer.GetString( "ProductSelectionPage_TitleText");
            GroupingText = stringLocalizer.GetString( "ProductSelectionPage_GroupingText");
            SearchText = stringLocalizer.GetString( "ProductSelectionPage_SearchText");

            // The items are ordered Measuring, Protocol, State. FeatureGrouping holds the cast
            // enum value, which matches an index into this array only if the enum values follow
            // the same order.
            FeatureGroupingOptions = new[]
            {
                new ComboboxItem(
                    stringLocalizer.GetString( "ProductSelectionPage_Grouping_Measuring"),
                    FeatureListGrouping.Measuring),

                new ComboboxItem(
                    stringLocalizer.GetString( "ProductSelectionPage_Grouping_Protocol"),
                    FeatureListGrouping.Protocol),

                new ComboboxItem(
                    stringLocalizer.GetString( "ProductSelectionPage_Grouping_State"),
                    FeatureListGrouping.State)
            };

            // This is the same value as the field initializer, so SetProperty finds no change and
            // raises no notification.
            FeatureGrouping = (int)FeatureListGrouping.Protocol;

            ButtonCancelText = stringLocalizer.GetString( "Button_Cancel");
            ButtonPreviousText = stringLocalizer.GetString( "Button_Previous");
            NextButtonText = stringLocalizer.GetString( "Button_Next");

            CancelCommand = new AsyncRelayCommand(CancelAsync);
            PreviousCommand = new AsyncRelayCommand(PreviousAsync);
            FeatureSelectionNextButtonCommand = new AsyncRelayCommand(NextAsync);
            LoadCommand = new AsyncRelayCommand(LoadAsync);

            // GroupBy maps a null parameter to Protocol.
            GroupByCommand = new RelayCommand<FeatureListGrouping?>(GroupBy);

            // This placeholder model carries labels but no features until LoadAsync replaces it
            // through GroupBy.
            FeatureModel = new FeatureModel();
            BuildStrings(FeatureModel, stringLocalizer);

            // The fields are assigned after the commands are built; the commands read them only
            // when they execute, which is after the constructor has finished.
            _setupApplicationInfo = setupApplicationInfo;
            _dialogService = dialogService;
            _stringLocalizer = stringLocalizer;
            _featureProvider = featureProvider;
            _navigationService = navigationService;
            _logger = logger;
        }

        public bool IsLoading
        {
            get => _isLoading;
            private set => SetProperty(ref _isLoading, value);
        }

        /// <summary>
        /// This is static and constantly true, so this view model never disables the Next button.
        /// </summary>
        public static bool NextButtonEnabled => true;

        public LocalizedString ButtonCancelText { get; }

        public LocalizedString ButtonPreviousText { get; }

        public LocalizedString NextButtonText { get; }

        public LocalizedString Title { get; }

        public LocalizedString GroupingText { get; }

        public ComboboxItem[] FeatureGroupingOptions { get; }

        public int FeatureGrouping
        {
            get => _featureGrouping;
            set => SetProperty(ref _featureGrouping, value);
        }

        public FeatureModel FeatureModel { get; set; }

        public IAsyncRelayCommand FeatureSelectionNextButtonCommand { get; }

        public IAsyncRelayCommand PreviousCommand { get; }

        public IAsyncRelayCommand CancelCommand { get; }

        public IAsyncRelayCommand LoadCommand { get; }

        public ICommand GroupByCommand { get; }

        public LocalizedString SearchText { get; set; }

        public string SearchName { get; set; }

        private async Task CancelAsync()
        {
            // The drivers are released before the wizard closes, to pair with the acquisition made
            // in LoadAsync.
            await _featureProvider.ReleaseDriversAsync();
            _navigationService.Close();
        }

        /// <summary>
        /// IsLoading is set and cleared around a synchronous save with no await in between, so the
        /// summary page is reached only after SaveFeatureList returns.
        /// </summary>
        private async Task NextAsync()
        {
            IsLoading = true;
            _featureProvider.SaveFeatureList(FeatureModel);
            IsLoading = false;
            await _navigationService.NavigateTo(
                PreInstallationSummaryViewModel.Route);
        }

        private async Task PreviousAsync()
        {
            // The drivers are released before navigating back, so a later load of this page
            // acquires them again.
            await _featureProvider.ReleaseDriversAsync();
            await _navigationService.NavigateBack();
        }

        /// <summary>
        /// Drivers are acquired only when the provider does not already hold them, so returning
        /// from a later page keeps the existing acquisition. The cleanup check sits inside that
        /// branch and runs only on a load that acquires.
        /// </summary>
        private async Task LoadAsync()
        {
            IsLoading = true;
            if (!_featureProvider.IsAcquired)
            {
                await _featureProvider.AcquireDriversAsync();

                if (_setupApplicationInfo.IsCleanup)
                {
                    // In cleanup mode the user only sees a message; the drivers are released
                    // straight away and the feature list is skipped.
                    _dialogService.OkMessageBox(
                        _stringLocalizer.GetString( "Cleanup_Hint"),
                        _stringLocalizer.GetString( "Cleanup_Text"));

                    await _featureProvider.ReleaseDriversAsync();

                    IsLoading = false;
                    // Both navigations are awaited in order, so the summary page is passed through
                    // without user input before the progress page opens.
                    await _navigationService.NavigateTo(
                        PreInstallationSummaryViewModel.Route);

                    await _navigationService.NavigateTo(ProgressViewModel.Route);
                    return;
                }
            }

            // This point is reached when the drivers were already held or cleanup mode is off. The
            // model is always rebuilt with Protocol grouping, which replaces any grouping chosen
            // earlier.
            GroupBy(FeatureListGrouping.Protocol);
            IsLoading = false;
        }

        /// <summary>
        /// Asks the provider for a newly grouped model, fills in its labels, and publishes it.
        /// FeatureGrouping is updated first so the selector shows the chosen key.
        /// </summary>
        private void GroupBy(FeatureListGrouping? key)
        {
            var featureListGrouping = key ?? FeatureListGrouping.Protocol;
            FeatureGrouping = (int)featureListGrouping;
            _logger.LogDebug( "Grouping features by {0}...", featureListGrouping);
            var featureModel = _featureProvider.GroupBy(featureListGrouping);
            BuildStrings(featureModel, _stringLocalizer);

            // FeatureModel is an auto-property, so its notifications are raised by hand. Setting
            // null first means bindings see two changes, to null and then to the new model, even
            // if the provider returns the same instance.
            OnPropertyChanging(nameof(FeatureModel));
            FeatureModel = null;
            OnPropertyChanged(nameof(FeatureModel));

            OnPropertyChanging(nameof(FeatureModel));
            FeatureModel = featureModel;
            OnPropertyChanged(nameof(FeatureModel));
        }

        /// <summary>
        /// Entries are appended to ContextMenuEntries without clearing it, so each call adds six
        /// labels to whatever the model already holds.
        /// </summary>
        private static void BuildStrings(FeatureModel featureModel, IStringLocalizer stringLocalizer)
        {
            featureModel.ContextMenuEntries.Add(
                new MenuLabel
                {
                    Text = stringLocalizer.GetString( "ProductSelectionPage_InstallAction_Skip")
                });

            featureModel.ContextMenuEntries.Add(
                new MenuLabel
                {
                    Text = stringLocalizer.GetString( "ProductSelectionPage_InstallAction_Install")
                });

            featureModel.ContextMenuEntries.Add(
                new MenuLabel
                {
                    Text = stringLocalizer.GetString( "ProductSelectionPage_InstallAction_Update")
                });

            featureModel.ContextMenuEntries.Add(
                new MenuLabel
                {
                    Text = stringLocalizer.GetString( "ProductSelectionPage_InstallAction_Uninstall")
                });

            featureModel.ContextMenuEntries.Add(
                new MenuLabel
                {
                    Text = stringLocalizer.GetString( "ProductSelectionPage_InstallAction_Migrate")
                });

            // The sixth label is fixed text and is not looked up through the localizer.
            featureModel.ContextMenuEntries.Add(new MenuLabel { Text = "Indeterminate" });

            featureModel.ColumnHeader1 =
                stringLocalizer.GetString("ProductSelectionPage_ColumnHeader_Name");

            featureModel.ColumnHeader2 =
                stringLocalizer.GetString( "ProductSelectionPage_ColumnHeader_Installed");

            featureModel.ColumnHeader3 =
                stringLocalizer.GetString( "ProductSelectionPage_ColumnHeader_Available");
        }

        /// <summary>
        /// Pairs a localized display name with its grouping value for the grouping selector; both
        /// are set only through the constructor.
        /// </summary>
        public class ComboboxItem
        {
            public ComboboxItem(LocalizedString name, FeatureListGrouping value)
            {
                Name = name;
                Value = value;
            }

            public LocalizedString Name { get; private set; }

            public FeatureListGrouping Value { get; private set; }
        }
    }
}
