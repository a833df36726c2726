/*
 * Guards arguments: throws ArgumentNullException carrying the given parameter name when the object
 * is null, otherwise returns silently.
 */
using System;

namespace EmbeddedUI
{
    public static class ThrowHelper
    {
        public static void ThrowIfNull(object argument, string paramName)
        {
            if (argument == null)
            {
                throw new ArgumentNullException(paramName);
            }
        }
    }
}
