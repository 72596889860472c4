/* Stand-in for Windows' kernel32.dll off Windows: only GetVolumeInformation,
 * the one function that BexKey calls. The volume serial is taken from
 * statvfs's file system id; the other out-parameters are left alone. */
#include <sys/statvfs.h>

long GetVolumeInformation(const char *path, char *volume_name, unsigned volume_name_size,
                          int *serial, unsigned *max_component_length, unsigned *flags,
                          char *file_system_name, unsigned file_system_name_size)
{
    struct statvfs info;

    if (statvfs(path, &info) != 0)
        return 0;

    *serial = (int)info.f_fsid;
    return 1;
}
