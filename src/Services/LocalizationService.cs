using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace EmbeddedUI.Services
{
    /// <summary>
    /// Keeps the display culture of the wizard among the supported ones, and tells the open pages
    /// when it changes.
    /// </summary>
    public class LocalizationService : ILocalizationService
    {
        private readonly ILogger<LocalizationService> _logger;

        public LocalizationService(ILogger<LocalizationService> logger)
        {
            _logger = logger;
            SupportedCultures = new[] { new CultureInfo("en-US"), new CultureInfo("de-DE") };
            CurrentCulture = SupportedCultures[0];
        }

        public IReadOnlyList<CultureInfo> SupportedCultures { get; }

        public CultureInfo CurrentCulture { get; private set; }

        public event EventHandler<CultureChangedEventArgs> CultureChanged;

        /// <summary>
        /// Makes the current culture the default of the process and its threads.
        /// </summary>
        public void CommitCulture()
        {
            _logger.LogDebug("Committing culture {0}.", CurrentCulture.Name);
            CultureInfo.DefaultThreadCurrentCulture = CurrentCulture;
            CultureInfo.DefaultThreadCurrentUICulture = CurrentCulture;
            CultureInfo.CurrentCulture = CurrentCulture;
            CultureInfo.CurrentUICulture = CurrentCulture;
        }

        public void SetCurrentCulture(CultureInfo culture)
        {
            if (Equals(culture, CurrentCulture))
            {
                return;
            }

            _logger.LogDebug("Current culture changes to {0}.", culture.Name);
            CurrentCulture = culture;
            CultureChanged?.Invoke(this, new CultureChangedEventArgs(culture));
        }

        /// <summary>
        /// Takes the supported culture of the same name, else the first of the same language,
        /// else the first supported culture.
        /// </summary>
        public void SetCurrentCultureToClosest(CultureInfo culture)
        {
            var closest = SupportedCultures.FirstOrDefault(supported => supported.Name == culture.Name)
                ?? SupportedCultures.FirstOrDefault(supported => supported.TwoLetterISOLanguageName == culture.TwoLetterISOLanguageName)
                ?? SupportedCultures[0];
            SetCurrentCulture(closest);
        }
    }
}
