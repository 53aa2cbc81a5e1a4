/*
 * Finds Visual C++ 2005 to 2012 runtimes by scanning the uninstall entries of the 32- or 64-bit
 * registry view. Find matches display names to an index into Years. GetInstalledRedistributables
 * turns those indexes into flags, and HighestBuild uses them to pick one year's highest build for
 * the service pack checks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;

namespace Garranix.Classes
{
    [Flags]
    public enum VcRedistributables { VC8 = 1, VC9 = 2, VC10 = 4, VC11 = 8 }

    public static class VcRedistributablesDetection
    {
        // VC8 to VC11.
        private static readonly string[] Years = { "2005", "2008", "2010", "2012" };

        public static VcRedistributables GetInstalledRedistributables(bool x86 = true)
        {
            return Find(x86 ? RegistryView.Registry32 : RegistryView.Registry64)
                .Aggregate((VcRedistributables)0, (found, runtime) => found | (VcRedistributables)(1 << runtime.Year));
        }

        // RTM is 8.0.50727.42; SP1 and its updates have higher builds.
        public static int GetVCRedist2005SPLevel(RegistryView view = RegistryView.Registry32)
        {
            return HighestBuild(view, 0) > 50727 ? 1 : 0;
        }

        // RTM is 9.0.21022.8, SP1 9.0.30729.x.
        public static int GetVCRedist2008SPLevel(RegistryView view = RegistryView.Registry32)
        {
            return HighestBuild(view, 1) >= 30729 ? 1 : 0;
        }

        private static int HighestBuild(RegistryView view, int year)
        {
            // With no match, DefaultIfEmpty yields build 0, so the service pack level is 0.
            return Find(view).Where(runtime => runtime.Year == year)
                .Select(runtime => new Version(runtime.Version).Build).DefaultIfEmpty().Max();
        }

        // The runtimes of the view's platform.
        private static List<(int Year, string Version)> Find(RegistryView view)
        {
            using (var uninstall = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, view)
                .OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall"))
            {
                // An entry counts when its name starts with a listed year, contains
                // Redistributable, and mentions x64 exactly when the view is 64-bit. An entry
                // without a DisplayName reads as empty and never matches.
                return (from name in uninstall.GetSubKeyNames()
                        let entry = uninstall.OpenSubKey(name)
                        let displayName = entry.GetValue("DisplayName") as string ?? ""
                        let year = Array.FindIndex(Years, y => displayName.StartsWith("Microsoft Visual C++ " + y))
                        where year >= 0 && displayName.Contains("Redistributable")
                            && displayName.Contains("x64") == (view == RegistryView.Registry64)
                        select (year, (string)entry.GetValue("DisplayVersion"))).ToList();
            }
        }
    }
}
