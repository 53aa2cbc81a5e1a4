/* Stand-in for Windows' msi.dll: the Windows Installer of Windows 7 SP1, 5.0.7601. */
typedef struct { unsigned int cbSize, dwMajorVersion, dwMinorVersion, dwBuildNumber, dwPlatformID; } DLLVERSIONINFO;

int DllGetVersion(DLLVERSIONINFO *info)
{
    info->dwMajorVersion = 5;
    info->dwMinorVersion = 0;
    info->dwBuildNumber = 7601;
    return 0;
}
