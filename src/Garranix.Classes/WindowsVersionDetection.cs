/*
 * Reads Windows identity once, in the constructor, from the NT CurrentVersion key and the service
 * pack word under Control\Windows, and exposes the values as read-only properties. The 64-bit flag
 * and the platform come from Environment on each access.
 */
using System;
using Microsoft.Win32;

namespace Garranix.Classes
{
    public class WindowsVersionDetection
    {
        public WindowsVersionDetection()
        {
            using (var key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion"))
            {
                WindowsVersion = (string)key.GetValue("ProductName");
                WindowsEdition = (string)key.GetValue("EditionID");
                ServicePack = (string)key.GetValue("CSDVersion", "");
                // CurrentVersion holds major.minor, e.g. 6.1.
                var version = new Version((string)key.GetValue("CurrentVersion"));
                MajorVersion = version.Major;
                MinorVersion = version.Minor;
                BuildNumber = (string)key.GetValue("CurrentBuildNumber");
                // UBR falls back to 0 where the value is absent.
                Revision = (int)key.GetValue("UBR", 0);
            }
            // Registry.GetValue returns null when the key itself is absent, hence ?? 0.
            var spVersion = (int)(Registry.GetValue(@"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Control\Windows", "CSDVersion", 0) ?? 0);
            // The high byte is the major and the low byte the minor, so 0x100 gives 1.0.
            SPMajorVersion = spVersion >> 8;
            SPMinorVersion = spVersion & 0xFF;
        }

        public string WindowsVersion { get; }
        public string WindowsEdition { get; }
        public string ServicePack { get; }
        public string WindowsVersionAndSP => (WindowsVersion + " " + ServicePack).Trim();
        public int MajorVersion { get; }
        public int MinorVersion { get; }
        public int SPMajorVersion { get; }
        public int SPMinorVersion { get; }
        public string BuildNumber { get; }
        public int Revision { get; }
        public bool Is64BitPlatform => Environment.Is64BitOperatingSystem;
        public PlatformID PlatformID => Environment.OSVersion.Platform;
    }
}
