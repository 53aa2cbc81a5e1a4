/*
 * Reads the Windows Installer library's version by calling its exported DllGetVersion and turns
 * the filled structure into a Version of major, minor and build, such as 5.0.7601.
 */
using System;
using System.Runtime.InteropServices;

namespace Garranix.Classes
{
    public static class AcaMsiFunctions
    {
        [StructLayout(LayoutKind.Sequential)]
        private struct DLLVERSIONINFO
        {
            public int cbSize, dwMajorVersion, dwMinorVersion, dwBuildNumber, dwPlatformID;
        }

        [DllImport("msi.dll")]
        private static extern int DllGetVersion(ref DLLVERSIONINFO versionInfo);

        public static Version Msi_Version()
        {
            // cbSize must hold the structure's size before the call.
            var info = new DLLVERSIONINFO { cbSize = Marshal.SizeOf(typeof(DLLVERSIONINFO)) };
            DllGetVersion(ref info);
            return new Version(info.dwMajorVersion, info.dwMinorVersion, info.dwBuildNumber);
        }
    }
}
