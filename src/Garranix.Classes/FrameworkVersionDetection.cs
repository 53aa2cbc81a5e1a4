/*
 * Detects installed .NET Framework versions and the .NET 3.0 foundation libraries from the NDP
 * setup keys under HKLM. GetInstalledNetFrameworks walks each version subkey and builds
 * NetFramework records sorted by version. IsInstalled checks one library's InstallSuccess flag.
 * NdpKey is the shared root for both.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;

namespace Garranix.Classes
{
    public enum WindowsFoundationLibrary { CardSpace, WCF, WF, WPF }

    public class NetFramework
    {
        public Version Version;
        public int ServicePack;

        public override string ToString()
        {
            // A zero service pack is left out, giving e.g. ".NET Framework 4.8.3761".
            return ".NET Framework " + Version + (ServicePack > 0 ? " SP" + ServicePack : "");
        }
    }

    public static class FrameworkVersionDetection
    {
        private const string NdpKey = @"SOFTWARE\Microsoft\NET Framework Setup\NDP";

        // In the order of WindowsFoundationLibrary.
        private static readonly string[] FoundationKeys =
        {
            "Windows CardSpace", "Windows Communication Foundation",
            "Windows Workflow Foundation", "Windows Presentation Foundation"
        };

        public static IEnumerable<NetFramework> GetInstalledNetFrameworks()
        {
            var found = new List<NetFramework>();
            using (var ndp = Registry.LocalMachine.OpenSubKey(NdpKey))
            {
                foreach (var name in ndp.GetSubKeyNames().Where(n => n.StartsWith("v")))
                {
                    // v4 keeps its values in Full or Client.
                    var key = ndp.OpenSubKey(name);
                    // Full is preferred over Client, and a key with neither is read directly.
                    key = key.OpenSubKey("Full") ?? key.OpenSubKey("Client") ?? key;
                    // A missing Install value casts to null, so the entry is skipped.
                    if ((int?)key.GetValue("Install") == 1)
                        found.Add(new NetFramework
                        {
                            Version = new Version((string)key.GetValue("Version") ?? name.Substring(1)),
                            ServicePack = (int)key.GetValue("SP", 0)
                        });
                }
            }
            // Versions sort numerically per component, not as text.
            return found.OrderBy(framework => framework.Version);
        }

        public static bool IsInstalled(WindowsFoundationLibrary library)
        {
            // FoundationKeys is indexed by the enum's value. A missing key reads as null and a
            // missing value as 0, so either gives false.
            return (int?)Registry.GetValue(@"HKEY_LOCAL_MACHINE\" + NdpKey + @"\v3.0\Setup\" + FoundationKeys[(int)library], "InstallSuccess", 0) == 1;
        }
    }
}
