/*
 * Exposes the supported cultures and the current culture and raises CultureChanged. A culture can
 * be set directly or by closest match, and there is a separate commit step.
 */
using Microsoft.Extensions.Localization;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace EmbeddedUI.Services
{
    public interface ILocalizationService
    {
        IReadOnlyList<CultureInfo> SupportedCultures { get; }

        CultureInfo CurrentCulture { get; }

        event EventHandler<CultureChangedEventArgs> CultureChanged;

        void CommitCulture();

        void SetCurrentCulture(CultureInfo culture);

        void SetCurrentCultureToClosest(CultureInfo culture);
    }
}
