/* Stand-in for Windows' setupapi.dll (no such library off Windows): a device list that is
 * always empty. SetupDiEnumDeviceInfo fails with ERROR_NO_MORE_FILES at once, so callers
 * end their scan as they would on a machine with no devices. Mapped by dllmap in
 * GarnoVik.dll.config. */
#include <errno.h>

#define ERROR_NO_MORE_FILES 259

static int empty_list;

void *SetupDiGetClassDevsEx(void *guid, const char *enumerator, void *parent, int flags,
                            void *set, const char *machine, void *reserved)
{
    return &empty_list;
}

int SetupDiEnumDeviceInfo(void *set, int index, void *data)
{
    errno = ERROR_NO_MORE_FILES;
    return 0;
}

int SetupDiDestroyDeviceInfoList(void *set)
{
    return 1;
}
