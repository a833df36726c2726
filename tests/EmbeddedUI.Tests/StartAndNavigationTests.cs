/*
 * Checks the wizard's start-up and back navigation, the localization service's culture fallback
 * and install-folder validation. The first two build a Wizard and run Bootstrapper.StartAsync; the
 * others construct LocalizationService and InstallFolderValidator directly, without a service
 * provider.
 */
using EmbeddedUI.Models;
using EmbeddedUI.Services;
using EmbeddedUI.ViewModels;
using Microsoft.Extensions.Logging.Abstractions;
using System;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;

namespace EmbeddedUI.Tests
{
    public class StartAndNavigationTests
    {
        /// <summary>
        /// Passive install and repair skip every question page and start on progress, while modify
        /// starts on maintenance and an interactive install on language selection.
        /// </summary>
        [Theory]
        [InlineData(InstallationMode.Install, false, typeof(LanguageSelectionViewModel))]
        [InlineData(InstallationMode.Modify, false, typeof(MaintenanceViewModel))]
        [InlineData(InstallationMode.Repair, false, typeof(ProgressViewModel))]
        [InlineData(InstallationMode.Install, true, typeof(ProgressViewModel))]
        public async Task StartOpensTheFirstPageOfTheMode(InstallationMode mode, bool isPassive, Type page)
        {
            using var wizard = new Wizard(mode);
            wizard.Info.IsPassive = isPassive;

            await Bootstrapper.StartAsync(wizard.Services);

            Assert.IsType(page, wizard.Navigation.CurrentViewModel);
            // The passive flag set on Info before start reaches the navigation service.
            Assert.Equal(isPassive, wizard.Navigation.IsPassive);
        }

        [Fact]
        public async Task NavigateBackShowsAFreshPreviousPage()
        {
            using var wizard = new Wizard();
            await Bootstrapper.StartAsync(wizard.Services);
            var first = wizard.Page<LanguageSelectionViewModel>();
            await wizard.Navigation.NavigateTo(HelpPageViewModel.Route);

            // Two steps back from help still end on the language route, with a new view model
            // rather than the one shown first.
            await wizard.Navigation.NavigateBack();
            await wizard.Navigation.NavigateBack();

            Assert.NotSame(first, wizard.Page<LanguageSelectionViewModel>());
            Assert.Equal(LanguageSelectionViewModel.Route, wizard.Navigation.CurrentSource);
        }

        [Theory]
        [InlineData("de-AT", "de-DE")]
        [InlineData("en-US", "en-US")]
        [InlineData("fr-FR", "en-US")]
        public void ClosestCultureIsOfTheSameLanguageOrEnglish(string requested, string expected)
        {
            var service = new LocalizationService(NullLogger<LocalizationService>.Instance);
            // Starting from de-DE shows that an unmatched language falls back to English, not to
            // the current culture.
            service.SetCurrentCulture(new CultureInfo("de-DE"));

            service.SetCurrentCultureToClosest(new CultureInfo(requested));

            Assert.Equal(expected, service.CurrentCulture.Name);
        }

        [Fact]
        public void FolderValidatorRefusesRelativeMalformedAndNetworkPaths()
        {
            var validator = new InstallFolderValidator();

            Assert.True(validator.ValidatePath(Path.GetTempPath()).IsValid);
            Assert.False(validator.ValidatePath("relative/folder").IsValid);
            Assert.False(validator.ValidatePath("").IsValid);
            // A NUL character makes an otherwise absolute path invalid; UNC paths fail with a
            // fixed message unless networkAllowed is passed.
            Assert.False(validator.ValidatePath(Path.GetTempPath() + "bad\0name").IsValid);
            Assert.Equal("Network locations are not allowed.", validator.ValidatePath(@"\\server\share\drivers").FailureMessage);
            Assert.True(new InstallFolderValidator(networkAllowed: true).ValidatePath(@"\\server\share").IsValid);
        }
    }
}
