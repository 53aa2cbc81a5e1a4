/*
 * Reads IIS facts from the InetStp registry keys: the installed IIS version, whether the ASP
 * component is flagged, and whether a given ASP.NET major and minor version has a registration
 * subkey.
 */
using System;
using System.Linq;
using Microsoft.Win32;

namespace Garranix.Classes
{
    public static class InternetInformationServicesDetection
    {
        public static Version GetIISVersion()
        {
            using (var key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\InetStp"))
            {
                // Without the InetStp key the version is 0.0.
                return key == null
                    ? new Version(0, 0)
                    : new Version((int)key.GetValue("MajorVersion"), (int)key.GetValue("MinorVersion"));
            }
        }

        public static bool IsAspRegistered()
        {
            return (int?)Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\InetStp\Components", "ASP", 0) == 1;
        }

        // A subkey per registered version, e.g. 2.0.50727.0.
        public static bool IsAspNetRegistered(Version version)
        {
            using (var key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\ASP.NET"))
            {
                // Only Major and Minor are compared, so 4.0 matches a subkey named 4.0.30319.0.
                // Names that don't parse are ignored.
                return key != null && key.GetSubKeyNames().Any(name => Version.TryParse(name, out var registered)
                    && registered.Major == version.Major && registered.Minor == version.Minor);
            }
        }
    }
}
