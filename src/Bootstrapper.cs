/*
 * Composes and starts the setup wizard from what the setup engine hands in. AddEmbeddedUI
 * registers the launch facts, the installer callbacks and the wizard's services. Run adds the WPF
 * dialog services, builds the provider and shows the main window, with the NavigationService
 * singleton as its data context. Once the window has loaded, StartAsync configures navigation and
 * the culture and picks the first page. StartAsync resolves INavigationService and
 * ILocalizationService, so it needs a provider built with AddEmbeddedUI.
 */
using EmbeddedUI.Models;
using EmbeddedUI.Services;
using EmbeddedUI.Services.SystemValidation;
using EmbeddedUI.ViewModels;
using EmbeddedUI.Views;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Localization;
using System;
using System.Globalization;
using System.Threading.Tasks;
using System.Windows;

namespace EmbeddedUI
{
    /// <summary>
    /// The start of the wizard, called by the setup engine with what it hands in.
    /// </summary>
    public static class Bootstrapper
    {
        /// <summary>
        /// Registers every class of the wizard but the WPF views and dialogs: the view models
        /// transient, the rest single.
        /// </summary>
        public static IServiceCollection AddEmbeddedUI(this IServiceCollection services, SetupApplicationInfo applicationInfo, IInstaller installer, SetInstallerProperty setInstallerProperty, string featureListPath)
        {
            // Logging is added so that the ILogger<T> parameters of FeatureProvider and
            // InstallFolderHandler can be resolved.
            services.AddLogging();
            // The launch facts and the installer callbacks are registered as the very instances
            // passed in, so every consumer shares them.
            services.AddSingleton(applicationInfo);
            services.AddSingleton(installer);
            services.AddSingleton(setInstallerProperty);

            services.AddSingleton<ILocalizationService, LocalizationService>();
            services.AddSingleton<StringLocalizer>();
            // IStringLocalizer and IStringLocalizerFactory both forward to the one StringLocalizer
            // singleton; registering each interface with its own implementation type would give
            // each a separate object.
            services.AddSingleton<IStringLocalizer>(provider => provider.GetRequiredService<StringLocalizer>());
            services.AddSingleton<IStringLocalizerFactory>(provider => provider.GetRequiredService<StringLocalizer>());
            services.AddSingleton<NavigationService>();
            // INavigationService forwards to the concrete registration, so Run, which resolves
            // NavigationService for the window, and the view models share one instance.
            services.AddSingleton<INavigationService>(provider => provider.GetRequiredService<NavigationService>());
            // ActivatorUtilities passes featureListPath as the string constructor argument the
            // container cannot resolve and takes the localizer and loggers from the provider; the
            // factory runs on first resolution.
            services.AddSingleton<IFeatureProvider>(provider => ActivatorUtilities.CreateInstance<FeatureProvider>(provider, featureListPath));
            // The validator is built with its defaults, which reject network, read-only and
            // removable locations.
            services.AddSingleton<IInstallFolderValidator>(new InstallFolderValidator());
            services.AddSingleton<InstallFolderHandler>();
            // Both interfaces resolve to the single InstallFolderHandler, so a path set through
            // IInstallFolderHandler is the one read through IReadOnlyInstallFolder.
            services.AddSingleton<IInstallFolderHandler>(provider => provider.GetRequiredService<InstallFolderHandler>());
            services.AddSingleton<IReadOnlyInstallFolder>(provider => provider.GetRequiredService<InstallFolderHandler>());
            services.AddSingleton<IDriveInfoProvider, DriveInfoProvider>();
            services.AddSingleton<IResourceReader, ResourceReader>();
            services.AddSingleton<IPrerequisiteCheck, AdministratorRightsCheck>();

            // View models are transient, so each resolution yields a new instance with fresh page
            // state.
            services.AddTransient<LanguageSelectionViewModel>();
            services.AddTransient<LicenseAgreementViewModel>();
            services.AddTransient<SystemValidationPageViewModel>();
            services.AddTransient<SelectProductPageViewModel>();
            services.AddTransient<PreInstallationSummaryViewModel>();
            services.AddTransient<ProgressViewModel>();
            services.AddTransient<ExitViewModel>();
            services.AddTransient<FatalErrorViewModel>();
            services.AddTransient<HelpPageViewModel>();
            services.AddTransient<MaintenanceViewModel>();
            return services;
        }

        /// <summary>
        /// Configures navigation from the launch facts, takes the supported culture closest to
        /// the system's and shows the first page for the mode.
        /// </summary>
        public static Task StartAsync(IServiceProvider serviceProvider)
        {
            var applicationInfo = serviceProvider.GetRequiredService<SetupApplicationInfo>();
            var navigationService = serviceProvider.GetRequiredService<INavigationService>();
            // The mode and the passive flag are handed to navigation before the first NavigateTo
            // call below.
            navigationService.Configure(applicationInfo.InstallationMode, applicationInfo.IsPassive);
            // The culture is set before any page is shown, so the first page already appears in
            // the supported culture closest to the system's UI culture.
            serviceProvider.GetRequiredService<ILocalizationService>().SetCurrentCultureToClosest(CultureInfo.CurrentUICulture);

            // A passive run goes straight to the progress page whatever the mode.
            if (applicationInfo.IsPassive)
            {
                return navigationService.NavigateTo(ProgressViewModel.Route);
            }

            // Example: Modify opens the maintenance page, Repair goes straight to progress, and
            // Install, Undefined or Help fall through the discard arm to language selection.
            return navigationService.NavigateTo(applicationInfo.InstallationMode switch
            {
                InstallationMode.Modify => MaintenanceViewModel.Route,
                InstallationMode.Uninstall or InstallationMode.Repair or InstallationMode.Layout or InstallationMode.UpdateReplace => ProgressViewModel.Route,
                _ => LanguageSelectionViewModel.Route,
            });
        }

        /// <summary>
        /// Shows the wizard's window on the composed services until it closes, and sends an
        /// unhandled exception of the window to the error page. Call it on an STA thread.
        /// </summary>
        public static void Run(SetupApplicationInfo applicationInfo, IInstaller installer, SetInstallerProperty setInstallerProperty, string featureListPath)
        {
            // The provider is disposed only when Run returns, after application.Run has ended, so
            // the singletons live as long as the window; the three dialog services are added here
            // because they use WPF.
            using var serviceProvider = new ServiceCollection()
                .AddEmbeddedUI(applicationInfo, installer, setInstallerProperty, featureListPath)
                .AddSingleton<IDialogService, DialogService>()
                .AddSingleton<IFolderBrowserDialogService, FolderBrowserDialogService>()
                .AddSingleton<ICancelDialogBox, CancelDialogBox>()
                .BuildServiceProvider();
            // The concrete type resolves to the same singleton that stands behind
            // INavigationService.
            var navigationService = serviceProvider.GetRequiredService<NavigationService>();
            var window = new MainWindow { DataContext = navigationService, Title = applicationInfo.ProductName };
            // Closing the window ends application.Run, which makes Run return.
            navigationService.CloseRequested += (sender, e) => window.Close();
            var application = new Application();
            application.DispatcherUnhandledException += (sender, e) =>
            {
                // Marking the exception handled keeps WPF from ending the application; its message
                // is shown on the error page instead.
                e.Handled = true;
                navigationService.NavigateToErrorPage(e.Exception.Message);
            };
            // StartAsync waits for Loaded so the window exists before the first page is shown;
            // since the handler is async void, an exception from StartAsync is rethrown on the
            // dispatcher and reaches the handler above.
            window.Loaded += async (sender, e) => await StartAsync(serviceProvider);
            // This call blocks until the window closes.
            application.Run(window);
        }
    }
}
