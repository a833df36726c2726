using System;
using System.Globalization;

namespace EmbeddedUI.Services
{
    /// <summary>
    /// Carries the culture that the display changed to.
    /// </summary>
    public class CultureChangedEventArgs : EventArgs
    {
        public CultureChangedEventArgs(CultureInfo culture)
        {
            Culture = culture;
        }

        public CultureInfo Culture { get; }
    }
}
