/*
 * Looks up each text by key in one static ResourceManager, using the localization service's
 * CurrentCulture as read at the moment of the call. A culture change therefore affects the next
 * lookup without creating new localizers. Both factory methods return this same instance. The
 * formatted indexer builds on the plain one, so both treat a missing key the same way.
 */
using Microsoft.Extensions.Localization;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Resources;

namespace EmbeddedUI.Services
{
    /// <summary>
    /// Looks the wizard's texts up in Resources/Strings.resx at the time of each call, in the
    /// current culture of the localization service. Every base name and location gives this same
    /// localizer.
    /// </summary>
    public class StringLocalizer : IStringLocalizer, IStringLocalizerFactory
    {
        private static readonly ResourceManager Resources = new ResourceManager("EmbeddedUI.Resources.Strings", typeof(StringLocalizer).Assembly);

        private readonly ILocalizationService _localizationService;

        public StringLocalizer(ILocalizationService localizationService)
        {
            _localizationService = localizationService;
        }

        public LocalizedString this[string name]
        {
            get
            {
                var value = Resources.GetString(name, _localizationService.CurrentCulture);
                // A missing key gives the key itself as the text. For example, "Foo" shows as Foo,
                // with ResourceNotFound set to true.
                return new LocalizedString(name, value ?? name, resourceNotFound: value == null);
            }
        }

        public LocalizedString this[string name, params object[] arguments]
        {
            get
            {
                var text = this[name];
                // Formatting uses the current culture, so numbers and dates follow the chosen
                // language. For a missing key, the key itself becomes the format string.
                return new LocalizedString(name, string.Format(_localizationService.CurrentCulture, text.Value, arguments), text.ResourceNotFound);
            }
        }

        public IEnumerable<LocalizedString> GetAllStrings(bool includeParentCultures)
        {
            // Passing true for createIfNotExists loads the set on demand, and a null set becomes
            // an empty sequence. Each key is then looked up again through the indexer.
            var set = Resources.GetResourceSet(_localizationService.CurrentCulture, true, includeParentCultures);
            return set == null
                ? Enumerable.Empty<LocalizedString>()
                : set.Cast<System.Collections.DictionaryEntry>().Select(entry => this[(string)entry.Key]);
        }

        public IStringLocalizer Create(System.Type resourceSource) => this;

        public IStringLocalizer Create(string baseName, string location) => this;
    }
}
