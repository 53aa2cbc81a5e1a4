/*
 * Collects hardware facts. Memory comes from the Visual Basic ComputerInfo helper and the
 * GetPhysicallyInstalledSystemMemory call, processors come from the CentralProcessor registry key
 * grouped by name, and drives come from DriveInfo. GetSystemInfo and GetDrives are independent and
 * return plain data objects.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Microsoft.VisualBasic.Devices;
using Microsoft.Win32;

namespace Garranix.Classes
{
    public class Processor
    {
        public string Name;
        public int Cores;
        public int MaxClock;
    }

    public class SystemInfo
    {
        public List<Processor> Processors;
        public ulong TotalPhysicalMemory;
        public long MemoryCapacity;
    }

    public class Drive
    {
        public string Name;
        public string Letter;
        public DriveType MediaType;
    }

    public static class SystemInfoDetection
    {
        [DllImport("kernel32.dll")]
        private static extern bool GetPhysicallyInstalledSystemMemory(out long totalMemoryInKilobytes);

        public static SystemInfo GetSystemInfo()
        {
            GetPhysicallyInstalledSystemMemory(out var installedKilobytes);
            // The installed amount arrives in kilobytes and is stored in bytes, so 8388608 KB
            // becomes 8589934592.
            var info = new SystemInfo
            {
                TotalPhysicalMemory = new ComputerInfo().TotalPhysicalMemory,
                MemoryCapacity = installedKilobytes * 1024
            };
            // A subkey per logical processor.
            using (var cpus = Registry.LocalMachine.OpenSubKey(@"HARDWARE\DESCRIPTION\System\CentralProcessor"))
            {
                // Subkeys sort as numbers, so 10 follows 2. Grouping keeps first-seen order. Cores
                // counts the logical processors that share a name, and MaxClock takes their
                // highest ~MHz, e.g. two at 3400 give 2 cores at 3400.
                info.Processors = cpus.GetSubKeyNames().OrderBy(int.Parse).Select(cpus.OpenSubKey)
                    .GroupBy(cpu => (string)cpu.GetValue("ProcessorNameString"))
                    .Select(sameName => new Processor
                    {
                        Name = sameName.Key,
                        Cores = sameName.Count(),
                        MaxClock = sameName.Max(cpu => (int)cpu.GetValue("~MHz"))
                    }).ToList();
            }
            return info;
        }

        public static List<Drive> GetDrives()
        {
            // A drive that isn't ready gets an empty name, since its label can't be read.
            return DriveInfo.GetDrives().Select(drive => new Drive
            {
                Name = drive.IsReady ? drive.VolumeLabel : "",
                Letter = drive.Name,
                MediaType = drive.DriveType
            }).ToList();
        }
    }
}
