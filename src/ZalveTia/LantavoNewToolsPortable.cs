/*
 * Small culture-independent helpers: InvariantFormat formats with the invariant culture, and Raise
 * invokes an event handler only when one is subscribed.
 */
using System;
using System.Globalization;

namespace De.Lantavo.Common
{
    public static class LantavoNewToolsPortable
    {
        public static string InvariantFormat(string format, params object[] args)
        {
            return string.Format(CultureInfo.InvariantCulture, format, args);
        }

        public static void Raise<T>(this EventHandler<T> handler, object sender, T e)
        {
            if (handler != null)
            {
                handler(sender, e);
            }
        }
    }
}
