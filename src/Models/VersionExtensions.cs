using System;

namespace EmbeddedUI.Models
{
    public static class VersionExtensions
    {
        /// <summary>
        /// Gives an empty text for a missing or 0.0 version, which means "not present".
        /// </summary>
        public static string ToStringOrEmpty(this Version? version)
        {
            return version == null || version == new Version() ? string.Empty : version.ToString();
        }
    }
}
