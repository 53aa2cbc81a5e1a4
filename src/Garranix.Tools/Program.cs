/*
 * Collects a snapshot of the machine's environment and writes it through TheLog: Windows and MSI
 * versions, SQL Server, IIS with ASP and ASP.NET registration, VC redistributables, .NET Framework
 * versions, processors and memory, and drives. Main opens the log with RSDLog.InitLog in a using
 * block and calls WriteSystemInfoToConsole inside it. That method runs the sections in a fixed
 * order, each written as a title, a dashed rule and detail lines. A single try/catch wraps every
 * section, so an exception stops the remaining sections and is logged as an error rather than
 * ending the process.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;
using Garranix.Classes;

namespace Garranix.Tools
{
    internal static class Program
    {
        /// <summary>
        /// The args are not read. The object returned by InitLog is disposed only after the whole
        /// report, including any error from the catch, has been written.
        /// </summary>
        static void Main(string[] args)
        {
            using (RSDLog.InitLog())
            {
                WriteSystemInfoToConsole();
            }
        }

        /// <summary>
        /// Sections print in a fixed order, and some are conditional: the SQL Server section prints
        /// only when SQL Server is detected, and the drives section only when drives are found.
        /// Lines already written stay in the log if a later section throws.
        /// </summary>
        private static void WriteSystemInfoToConsole()
        {
            try
            {
                TheLog.WriteLine("------------------------------------------------");
                TheLog.WriteLine("              ACA System Info 0.2");
                TheLog.WriteLine("------------------------------------------------");

                // This one instance is reused in the VC section, where Is64BitPlatform decides
                // whether the 64-bit redistributable list is queried.
                WindowsVersionDetection windowsVersion = new WindowsVersionDetection();

                TheLog.WriteLine("Windows Version Info");
                TheLog.WriteLine("-----------");
                TheLog.WriteLine(string.Format("Windows  : {0} ({1})", windowsVersion.WindowsVersionAndSP,
                    windowsVersion.Is64BitPlatform ? "x64" : "x86"));
                TheLog.WriteLine(string.Format("Version  : {0}", windowsVersion.WindowsVersion));
                TheLog.WriteLine(string.Format("Edition  : {0}", windowsVersion.WindowsEdition));
                TheLog.WriteLine(string.Format("SP       : {0}", windowsVersion.ServicePack));
                TheLog.WriteLine(string.Format("OS Ver   : {0}.{1}", windowsVersion.MajorVersion,
                    windowsVersion.MinorVersion));
                TheLog.WriteLine(string.Format("SP Ver   : {0}.{1}", windowsVersion.SPMajorVersion,
                    windowsVersion.SPMinorVersion));
                TheLog.WriteLine(string.Format("Build    : {0}.{1}", windowsVersion.BuildNumber, windowsVersion.Revision));
                TheLog.WriteLine(string.Format("Platform : {0}", windowsVersion.PlatformID));
                TheLog.WriteLine(string.Format("MSI Ver  : {0}", AcaMsiFunctions.Msi_Version()));
                TheLog.WriteLine("---------");

                // If this returns false, the SQL Server section is left out entirely, header
                // included.
                if (RSDSQLServerAccess.IsSqlServerInstalled())
                {
                    TheLog.WriteLine();
                    TheLog.WriteLine("SQL Server");
                    TheLog.WriteLine("-----------");

                    IEnumerable<RSDSQLServerInstance> instances = RSDSQLServerInstance.GetInstances();
                    // A null or empty instance list falls back to GetSQLVersion, whose result is
                    // always labelled SQL Server 2000. For example, an SqlSPLevel of 4 prints "SQL
                    // Server 2000 SP4".
                    if ((instances != null) && instances.Any())
                    {
                        foreach (RSDSQLServerInstance instance in instances)
                        {
                            TheLog.WriteLine("   Version : " + instance.SQLVersion);
                            TheLog.WriteLine("  Instance : " + instance.Instance);
                            TheLog.WriteLine("  Path : " + instance.GetPath(InstanceType.SQL));
                            TheLog.WriteLine("  DefaultData : " + instance.DefaultData);
                            TheLog.WriteLine("  DefaultLog : " + instance.DefaultLog);
                            TheLog.WriteLine("  BackupDirectory : " + instance.BackupDirectory);
                        }
                    }
                    else
                    {
                        SQLVersionInfo ver = RSDSQLServerAccess.GetSQLVersion();
                        TheLog.WriteLine("SQL Server : SQL Server 2000 SP" + ver.SqlSPLevel);
                        TheLog.WriteLine("   Version : " + ver.VersionString);
                    }
                    TheLog.WriteLine("-----------");
                }

                TheLog.WriteLine();
                TheLog.WriteLine("IIS Information");
                TheLog.WriteLine("---------");
                // The IIS header and version line are always written, and the version prints
                // through Version.ToString, for example "IIS 7.5".
                Version iisVersion = InternetInformationServicesDetection.GetIISVersion();
                TheLog.WriteLine("IIS " + iisVersion);
                // ASP and ASP.NET are checked only when the major version is above 3. A 7.5 result
                // is checked, but 3.0 is not.
                if (iisVersion.Major > 3)
                {
                    TheLog.WriteLine(InternetInformationServicesDetection.IsAspRegistered()
                        ? "ASP registered."
                        : "ASP NOT registered.");
                    // Each ASP.NET version is tested on its own, so several of these lines can
                    // print.
                    if (InternetInformationServicesDetection.IsAspNetRegistered(new Version(1, 0)))
                        TheLog.WriteLine("ASP.Net 1.0");
                    if (InternetInformationServicesDetection.IsAspNetRegistered(new Version(1, 1)))
                        TheLog.WriteLine("ASP.Net 1.1");
                    if (InternetInformationServicesDetection.IsAspNetRegistered(new Version(2, 0)))
                        TheLog.WriteLine("ASP.Net 2.0");
                    if (InternetInformationServicesDetection.IsAspNetRegistered(new Version(4, 0)))
                        TheLog.WriteLine("ASP.Net 4.0");
                }
                TheLog.WriteLine("---------");

                TheLog.WriteLine();
                TheLog.WriteLine("VC Redistributables");
                TheLog.WriteLine("---------");
                VcRedistributables vc32Installed = VcRedistributablesDetection.GetInstalledRedistributables();
                // On an x86 platform, the literal 0 converts to an empty VcRedistributables set
                // instead of querying. The call with false gives the list used for the 64-bit
                // lines below.
                VcRedistributables vc64Installed = windowsVersion.Is64BitPlatform
                    ? VcRedistributablesDetection.GetInstalledRedistributables(false)
                    : 0;
                // The 2005 and 2008 service-pack levels are read from the 64-bit registry view
                // whatever the platform. The overloads without an argument feed the x86 lines.
                int spLevelVC8R64 = VcRedistributablesDetection.GetVCRedist2005SPLevel(RegistryView.Registry64);
                int spLevelVC9R64 = VcRedistributablesDetection.GetVCRedist2008SPLevel(RegistryView.Registry64);
                int spLevelVC8R32 = VcRedistributablesDetection.GetVCRedist2005SPLevel();
                int spLevelVC9R32 = VcRedistributablesDetection.GetVCRedist2008SPLevel();

                // Write vc installations.
                if (vc64Installed.HasFlag(VcRedistributables.VC8))
                    TheLog.WriteLine("VC 8.0 " + (spLevelVC8R64 > 0 ? "SP" + spLevelVC8R64 : ""));
                // A service pack is appended only when the level is above 0. A level of 1 prints
                // "VC 9.0 SP1", and 0 prints "VC 9.0 " with a trailing space.
                if (vc64Installed.HasFlag(VcRedistributables.VC9))
                    TheLog.WriteLine("VC 9.0 " + (spLevelVC9R64 > 0 ? "SP" + spLevelVC9R64 : ""));
                if (vc64Installed.HasFlag(VcRedistributables.VC10))
                    TheLog.WriteLine("VC 10.0 ");
                if (vc64Installed.HasFlag(VcRedistributables.VC11))
                    TheLog.WriteLine("VC 11.0 ");
                // The x86 lines come from vc32Installed, which is queried on every platform. Only
                // the 8.0 and 9.0 lines carry a service-pack suffix.
                if (vc32Installed.HasFlag(VcRedistributables.VC8))
                    TheLog.WriteLine("VC x86 8.0 " + (spLevelVC8R32 > 0 ? "SP" + spLevelVC8R32 : ""));
                if (vc32Installed.HasFlag(VcRedistributables.VC9))
                    TheLog.WriteLine("VC x86 9.0 " + (spLevelVC9R32 > 0 ? "SP" + spLevelVC9R32 : ""));
                if (vc32Installed.HasFlag(VcRedistributables.VC10))
                    TheLog.WriteLine("VC x86 10.0");
                if (vc32Installed.HasFlag(VcRedistributables.VC11))
                    TheLog.WriteLine("VC x86 11.0");

                // Get .Net framework info
                TheLog.WriteLine();
                TheLog.WriteLine(".Net Framework");
                TheLog.WriteLine("---------");
                // Each framework entry prints through its own ToString.
                var installedNetFrameworks = FrameworkVersionDetection.GetInstalledNetFrameworks();
                foreach (var installedNetFramework in installedNetFrameworks)
                {
                    TheLog.WriteLine(installedNetFramework.ToString());

                    // The four foundation libraries are checked only under an entry whose version
                    // is exactly 3.0. IsInstalled does not take the loop entry, so it answers the
                    // same for any such entry.
                    if (installedNetFramework.Version.Major == 3 && installedNetFramework.Version.Minor == 0)
                    {
                        if (FrameworkVersionDetection.IsInstalled(WindowsFoundationLibrary.CardSpace))
                            TheLog.WriteLine("   Windows Foundation CardSpace");
                        if (FrameworkVersionDetection.IsInstalled(WindowsFoundationLibrary.WCF))
                            TheLog.WriteLine("   Windows Foundation WCF");
                        if (FrameworkVersionDetection.IsInstalled(WindowsFoundationLibrary.WF))
                            TheLog.WriteLine("   Windows Foundation WF");
                        if (FrameworkVersionDetection.IsInstalled(WindowsFoundationLibrary.WPF))
                            TheLog.WriteLine("   Windows Foundation WPF");
                    }
                }

                // Get system details
                var systemInfo = SystemInfoDetection.GetSystemInfo();
                TheLog.WriteLine();
                TheLog.WriteLine("System Info");
                TheLog.WriteLine("-----------");
                foreach (var cpu in systemInfo.Processors)
                {
                    TheLog.WriteLine(string.Format("Name   : {0}", cpu.Name));
                    // The core count and MaxClock are joined with "x". For example, 4 cores at
                    // 2400 print "Cores  : 4x2400Mhz".
                    TheLog.WriteLine(string.Format("Cores  : {0}x{1}Mhz", cpu.Cores, cpu.MaxClock));
                }
                // The value is treated as bytes and divided by 1024 twice before Math.Round, which
                // rounds halves to even. For example, 8589934592 bytes prints "8192Mb".
                TheLog.WriteLine(string.Format("Total Memory : {0}Mb", Math.Round(systemInfo.TotalPhysicalMemory / 1024d / 1024d)));
                // MemoryCapacity goes through the same byte-to-Mb conversion as the total physical
                // memory.
                TheLog.WriteLine(string.Format("Memory Capacity : {0}Mb", Math.Round(systemInfo.MemoryCapacity / 1024d / 1024d)));
                TheLog.WriteLine("-----------");

                // Get Drive details
                var drives = SystemInfoDetection.GetDrives();
                // An empty list skips the section and its header, so no "Drives" title appears.
                if (drives.Count > 0)
                {
                    TheLog.WriteLine();
                    TheLog.WriteLine("Drives");
                    TheLog.WriteLine("---------");
                    foreach (var driveInfo in drives)
                    {
                        // Name, letter and media type are separated by single spaces, with no
                        // labels.
                        TheLog.WriteLine(string.Format("{0} {1} {2}", driveInfo.Name, driveInfo.Letter, driveInfo.MediaType));
                    }
                    TheLog.WriteLine("---------");
                }
            }
            catch (Exception e)
            {
                // The exception object is passed as the only format argument, logged with
                // LogType.Error. Any sections after the one that threw are not written.
                TheLog.WriteLine(LogType.Error, "{0}", e);
            }
        }        
    }
}
