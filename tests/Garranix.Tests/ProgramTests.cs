/*
 * Runs the SystemInfo tool end to end under Mono against a copied registry tree and checks its
 * report. Run gives each test a fresh copy and applies key deletions or value overrides. It then
 * launches the executable with that tree and a preloaded kernel32 library and returns standard
 * output. Each Fact matches one report section.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

namespace Garranix.Tests
{
    public class ProgramTests
    {
        private static readonly string Output = AppDomain.CurrentDomain.BaseDirectory;

        // Runs the tool on a copy of the sample machine, where "-key" is deleted and "key|Name=value|..." replaced.
        private static string Run(params string[] keys)
        {
            // A new GUID folder keeps each run's edits apart.
            var registry = Path.GetTempPath() + Guid.NewGuid();
            Process.Start("cp", $"-r \"{Output}/../../../../../stubs/registry\" {registry}").WaitForExit();
            foreach (var key in keys)
            {
                var values = key.Split('|');
                // Mono keeps each registry key as a folder under LocalMachine, so a key path maps
                // to a directory.
                var path = Path.Combine(registry, "LocalMachine", values[0].TrimStart('-'));
                // Values that parse as integers are written with type int so the tool's int casts
                // hold, and the rest are written as strings.
                if (key[0] == '-')
                    Directory.Delete(path, true);
                else
                    File.WriteAllText(Directory.CreateDirectory(path).FullName + "/values.xml", "<values>" + string.Concat(
                        values.Skip(1).Select(value => value.Split('=')).Select(value =>
                            $"<value name=\"{value[0]}\" type=\"{(int.TryParse(value[1], out _) ? "int" : "string")}\">{value[1]}</value>"))
                        + "</values>");
            }
            // The working directory is the build output, where SystemInfo.exe, libkernel32.so and
            // the log file sit. ReadToEnd returns once the tool closes its output.
            return Process.Start(new ProcessStartInfo("env", $"MONO_REGISTRY_PATH={registry} LD_LIBRARY_PATH=. LD_PRELOAD=./libkernel32.so mono SystemInfo.exe")
                { UseShellExecute = false, RedirectStandardOutput = true, WorkingDirectory = Output }).StandardOutput.ReadToEnd();
        }

        [Fact]
        public void WritesWindowsSectionToConsoleAndLog()
        {
            var report = Run();
            Assert.Contains("\nWindows  : Windows 7 Professional Service Pack 1 (x64)\nVersion  : Windows 7 Professional\nEdition  : Professional\n"
                + "SP       : Service Pack 1\nOS Ver   : 6.1\nSP Ver   : 1.0\nBuild    : 7601.0\nPlatform : Unix\nMSI Ver  : 5.0.7601\n", report);
            // The log file must match the console output exactly.
            Assert.Equal(report, File.ReadAllText(Path.Combine(Output, "SystemInfo.log")));
        }

        [Fact]
        public void ErrorStopsTheReport()
        {
            // Deleting the Windows NT key makes the Windows section fail, which must end the
            // report before IIS.
            var report = Run("-software/microsoft/windows nt");
            Assert.Contains("\nERROR: ", report);
            Assert.DoesNotContain("IIS", report);
        }

        [Fact]
        public void ListsEachSqlServerInstance()
        {
            var report = Run();
            // Both instances report version 10.50.1600.1, with paths built from the instance name.
            foreach (var instance in new[] { "MSSQLSERVER", "SQLEXPRESS" })
                Assert.Contains(string.Format("   Version : 10.50.1600.1\n  Instance : {0}\n  Path : D:\\{0}\\MSSQL\n"
                    + "  DefaultData : D:\\{0}\\Data\n  DefaultLog : E:\\{0}\\Log\n  BackupDirectory : F:\\{0}\\Backup\n", instance), report);
        }

        [Fact]
        public void ReportsIisWithAspAndAspNet()
        {
            Assert.Contains("\nIIS 7.5\nASP registered.\nASP.Net 2.0\nASP.Net 4.0\n-", Run());
        }

        [Fact]
        public void ReportsSqlServer2000AndNoIis()
        {
            // With the instance names and InetStp deleted, the SQL Server 2000 key is read: 1024
            // >> 8 gives SP4, and IIS reads 0.0.
            var report = Run("-software/microsoft/microsoft sql server/instance names", "-software/microsoft/inetstp",
                "software/microsoft/mssqlserver/mssqlserver/currentversion|CSDVersion=8.00.2039|CSDVersionNumber=1024");
            Assert.Contains("-\nSQL Server : SQL Server 2000 SP4\n   Version : 8.00.2039\n-", report);
            Assert.Contains("\nIIS 0.0\n-", report);
        }

        [Fact]
        public void ListsVcRuntimesOnTheirPlatforms()
        {
            // The x86 2008 runtime shows SP1, so its highest build is at least 30729.
            Assert.Contains("-\nVC 8.0 \nVC 10.0 \nVC x86 9.0 SP1\n\n", Run());
        }

        [Fact]
        public void ListsFoundationLibrariesUnderNet30()
        {
            Assert.Contains("-\n.NET Framework 2.0.50727.5420 SP2\n.NET Framework 3.0.30729.5420 SP2\n   Windows Foundation WCF\n"
                + "   Windows Foundation WPF\n.NET Framework 4.8.3761\n\n", Run());
        }

        [Fact]
        public void GroupsProcessorsByNameAndReportsMemoryAndDrives()
        {
            // Overwriting processor 2's values splits the group: the two others keep their shared
            // name at 3400 MHz, and processor 2 forms its own group.
            var report = Run("hardware/description/system/centralprocessor/2|ProcessorNameString=Other CPU|~MHz=2000");
            Assert.Contains("-\nName   : Intel(R) Core(TM) i5-2400 CPU @ 3.10GHz\nCores  : 2x3400Mhz\nName   : Other CPU\nCores  : 1x2000Mhz\n", report);
            // Memory figures are checked only as positive numbers of megabytes.
            Assert.Matches(@"\nTotal Memory : [1-9]\d*Mb\nMemory Capacity : [1-9]\d*Mb\n", report);
            Assert.Matches(@"\n\S* / Fixed\n", report);
        }
    }
}
