/*
 * Returns two plain strings from the runtime: the application's version and the current culture's
 * name, such as en-US.
 */
using UnityEngine;

namespace BraviNor.PlatformUtils
{
    public static class Common
    {
        public static string GetAppVersionString()
        {
            return Application.version;
        }

        public static string GetDeviceLocale()
        {
            return System.Globalization.CultureInfo.CurrentCulture.Name;
        }
    }
}
