/* Stand-in for Windows' kernel32.dll: this machine's memory. */
#include <unistd.h>

int GetPhysicallyInstalledSystemMemory(unsigned long long *totalMemoryInKilobytes)
{
    *totalMemoryInKilobytes = (unsigned long long)sysconf(_SC_PHYS_PAGES) * sysconf(_SC_PAGESIZE) / 1024;
    return 1;
}
