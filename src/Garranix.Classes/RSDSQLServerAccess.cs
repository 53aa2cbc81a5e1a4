/*
 * Answers two SQL Server questions from HKLM: whether any instance is listed under
 * InstalledInstances, and what version string and service pack level the MSSQLServer
 * CurrentVersion key holds.
 */
using Microsoft.Win32;

namespace Garranix.Classes
{
    public class SQLVersionInfo
    {
        public string VersionString;
        public int SqlSPLevel;
    }

    public static class RSDSQLServerAccess
    {
        public static bool IsSqlServerInstalled()
        {
            var instances = Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Microsoft SQL Server", "InstalledInstances", null) as string[];
            // A missing value isn't a string array, so the cast gives null and the answer is
            // false.
            return instances != null && instances.Length > 0;
        }

        // SQL Server 2000's version.
        public static SQLVersionInfo GetSQLVersion()
        {
            using (var key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\MSSQLServer\MSSQLServer\CurrentVersion"))
            {
                return new SQLVersionInfo
                {
                    VersionString = (string)key.GetValue("CSDVersion", key.GetValue("CurrentVersion")),
                    SqlSPLevel = (int)key.GetValue("CSDVersionNumber", 0) >> 8
                };
            }
        }
    }
}
