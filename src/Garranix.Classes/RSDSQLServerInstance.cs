/*
 * Lists SQL Server instances and their paths from the registry. GetInstances maps each value under
 * Instance Names\SQL, an instance name pointing to an instance id, to that id's Setup and
 * MSSQLServer settings. GetPath repeats the lookup for another service type. Read fetches one
 * string value below the shared SQL Server key.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;

namespace Garranix.Classes
{
    public enum InstanceType { SQL, OLAP, RS }

    public class RSDSQLServerInstance
    {
        private const string SqlServerKey = @"SOFTWARE\Microsoft\Microsoft SQL Server\";

        public string Instance { get; set; }
        public string SQLVersion { get; set; }
        public string DefaultData { get; set; }
        public string DefaultLog { get; set; }
        public string BackupDirectory { get; set; }

        // None where Instance Names\SQL is absent, as with SQL Server 2000.
        public static IEnumerable<RSDSQLServerInstance> GetInstances()
        {
            using (var names = Registry.LocalMachine.OpenSubKey(SqlServerKey + @"Instance Names\SQL"))
            {
                if (names == null)
                    return Enumerable.Empty<RSDSQLServerInstance>();
                // ToList runs the lazy Select while names is still open.
                return names.GetValueNames().Select(name =>
                {
                    var id = (string)names.GetValue(name);
                    return new RSDSQLServerInstance
                    {
                        Instance = name,
                        SQLVersion = Read(id + @"\Setup", "Version"),
                        DefaultData = Read(id + @"\MSSQLServer", "DefaultData"),
                        DefaultLog = Read(id + @"\MSSQLServer", "DefaultLog"),
                        BackupDirectory = Read(id + @"\MSSQLServer", "BackupDirectory")
                    };
                }).ToList();
            }
        }

        public string GetPath(InstanceType type)
        {
            // The enum name picks the subkey, e.g. Instance Names\RS, whose value for Instance is
            // the id that holds SQLPath.
            return Read(Read(@"Instance Names\" + type, Instance) + @"\Setup", "SQLPath");
        }

        private static string Read(string key, string name)
        {
            // Yields null when the key or the value is absent.
            return (string)Registry.GetValue(@"HKEY_LOCAL_MACHINE\" + SqlServerKey + key, name, null);
        }
    }
}
