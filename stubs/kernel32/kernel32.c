/* Stand-in for GetNativeSystemInfo of Windows' kernel32.dll, which EnvironmentInfo.GetPlatform
 * calls. Built into a shared library and preloaded (LD_PRELOAD), so Mono finds the function in its
 * own process. Only processorArchitecture is filled, from uname: x86_64 gives 9 (AMD64), i?86
 * gives 0 (Intel), anything else 0xFFFF (unknown). */
#include <string.h>
#include <sys/utsname.h>

typedef struct
{
    unsigned short processorArchitecture;
} SYSTEM_INFO;

void GetNativeSystemInfo(SYSTEM_INFO *info)
{
    struct utsname name;
    info->processorArchitecture = 0xFFFF;
    if (uname(&name) != 0)
    {
        return;
    }
    if (strcmp(name.machine, "x86_64") == 0)
    {
        info->processorArchitecture = 9;
    }
    else if (name.machine[0] == 'i' && strcmp(name.machine + 2, "86") == 0)
    {
        info->processorArchitecture = 0;
    }
}
