/* Stand-in for Windows' setupapi.dll under Mono: only the calls that the core makes to read a setup
   class's description and the list of present devices. This machine has neither: every description is
   unknown (the core then uses the class's registry name) and the set of present devices is empty, so
   every device reads as unplugged. Mono finds libsetupapi.so beside the core for "setupapi.dll". */
#include <stdint.h>

int SetupDiGetClassDescriptionA(const void *guid, char *description, int size, uint32_t required)
{
    if (description && size > 0)
        description[0] = 0;
    return 0;
}

int SetupDiGetClassDescriptionW(const void *guid, uint16_t *description, int size, int *required)
{
    if (required)
        *required = 0;
    return 0;
}

static int device_set;

void *SetupDiGetClassDevsA(const void *guid, const char *enumerator, void *parent, uint32_t flags)
{
    return &device_set;
}

void *SetupDiGetClassDevsW(const void *guid, const uint16_t *enumerator, void *parent, uint32_t flags)
{
    return &device_set;
}

int SetupDiEnumDeviceInfo(void *set, uint32_t index, void *data)
{
    return 0;
}

int SetupDiDestroyDeviceInfoList(void *set)
{
    return 1;
}
