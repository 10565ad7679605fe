/*
 * A stand-in for the Windows device and driver APIs under Mono: setupapi, newdev and cfgmgr32
 * (the device list, driver install and uninstall, class descriptions) and kernel32's private-profile reads (every
 * INF read). Only the functions that the project's files call. dllmap entries in the .dll.config
 * beside each assembly point the Windows DLL names at this library.
 *
 * Settings (environment variables):
 *   BELRARIO_DEVICES       the device list: one device a line, "hardware id<TAB>present (1/0)<TAB>bound INF"
 *   BELRARIO_DRIVER_STORE  the driver store: a folder that holds the installed oemN.inf files
 *   BELRARIO_REBOOT        "1": an install reports that a restart is needed
 * Strings are UTF-8, as Mono passes them for CharSet.Ansi and CharSet.Auto.
 */
#include <ctype.h>
#include <errno.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <unistd.h>

typedef int BOOL;
typedef unsigned int DWORD;

#define ERROR_FILE_NOT_FOUND 2
#define ERROR_NO_MORE_ITEMS 259
#define ERROR_INVALID_PARAMETER 87
#define ERROR_NOT_AN_INSTALLED_OEM_INF 0xE000023C
#define ERROR_NO_SUCH_DEVINST 0xE000020B
#define DIGCF_PRESENT 0x2
#define SPDRP_HARDWAREID 0x1
#define DIF_REMOVE 0x5
#define MAX_DEVICES 256
#define LINE 1024
#define NAME 64

typedef struct { DWORD cbSize; unsigned char ClassGuid[16]; DWORD DevInst; void *Reserved; } SP_DEVINFO_DATA;
typedef struct { char id[512]; int present; char inf[256]; } device;
typedef struct { int count; int index[MAX_DEVICES]; } device_set;

/* Under Mono on Linux, a DllImport with SetLastError takes the last error from errno after the call. */
static void set_error(DWORD code) { errno = (int)code; }

static const char *setting(const char *name, const char *fallback)
{
    const char *value = getenv(name);
    return value && *value ? value : fallback;
}

static int load_devices(device *devices)
{
    FILE *f = fopen(setting("BELRARIO_DEVICES", "/tmp/belrario-devices.txt"), "r");
    char line[3 * LINE];
    int n = 0;
    if (!f) return 0;
    while (n < MAX_DEVICES && fgets(line, sizeof line, f)) {
        char *rest, *id = strtok_r(line, "\t\r\n", &rest), *present = strtok_r(NULL, "\t\r\n", &rest), *inf = strtok_r(NULL, "\t\r\n", &rest);
        if (!id) continue;
        snprintf(devices[n].id, sizeof devices[n].id, "%s", id);
        devices[n].present = present ? atoi(present) : 1;
        snprintf(devices[n].inf, sizeof devices[n].inf, "%s", inf ? inf : "");
        n++;
    }
    fclose(f);
    return n;
}

static void save_devices(device *devices, int n)
{
    FILE *f = fopen(setting("BELRARIO_DEVICES", "/tmp/belrario-devices.txt"), "w");
    if (!f) return;
    for (int i = 0; i < n; i++)
        fprintf(f, "%s\t%d\t%s\n", devices[i].id, devices[i].present, devices[i].inf);
    fclose(f);
}

static void store_path(char *path, const char *inf_name)
{
    const char *name = strrchr(inf_name, '\\');
    name = name ? name + 1 : inf_name;
    snprintf(path, LINE, "%s/%s", setting("BELRARIO_DRIVER_STORE", "/tmp/belrario-driver-store"), name);
}

/* Copies an INF into the store under the next free oemN.inf name, which goes into name. */
static BOOL copy_to_store(const char *source, char *name)
{
    char path[LINE], buffer[4096];
    size_t read;
    FILE *in = fopen(source, "rb"), *out = NULL;
    if (!in) { set_error(ERROR_FILE_NOT_FOUND); return 0; }
    for (int i = 0; !out; i++) {
        snprintf(name, NAME, "oem%d.inf", i);
        store_path(path, name);
        if (access(path, F_OK) != 0) out = fopen(path, "wb");
        if (!out && access(path, F_OK) != 0) { fclose(in); set_error(errno); return 0; }
    }
    while ((read = fread(buffer, 1, sizeof buffer, in)) > 0) fwrite(buffer, 1, read, out);
    fclose(in);
    fclose(out);
    return 1;
}

/* setupapi: the device list */

void *SetupDiGetClassDevs(void *class_guid, const char *enumerator, void *parent, DWORD flags)
{
    device devices[MAX_DEVICES];
    device_set *set = calloc(1, sizeof *set);
    int n = load_devices(devices);
    for (int i = 0; i < n; i++)
        if (!(flags & DIGCF_PRESENT) || devices[i].present) set->index[set->count++] = i;
    return set;
}

BOOL SetupDiEnumDeviceInfo(device_set *set, DWORD member, SP_DEVINFO_DATA *data)
{
    if (member >= (DWORD)set->count) { set_error(ERROR_NO_MORE_ITEMS); return 0; }
    data->DevInst = (DWORD)set->index[member];
    return 1;
}

BOOL SetupDiGetDeviceRegistryProperty(device_set *set, SP_DEVINFO_DATA *data, DWORD property, DWORD *type,
                                      char *buffer, DWORD size, DWORD *required)
{
    device devices[MAX_DEVICES];
    int n = load_devices(devices);
    if (property != SPDRP_HARDWAREID || (int)data->DevInst >= n) { set_error(ERROR_INVALID_PARAMETER); return 0; }
    /* REG_MULTI_SZ: the ID, then an empty string. */
    DWORD length = (DWORD)strlen(devices[data->DevInst].id) + 2;
    *type = 7;
    *required = length;
    if (length > size) { set_error(122); return 0; }
    memcpy(buffer, devices[data->DevInst].id, length - 1);
    buffer[length - 1] = 0;
    return 1;
}

BOOL SetupDiCallClassInstaller(DWORD function, device_set *set, SP_DEVINFO_DATA *data)
{
    device devices[MAX_DEVICES];
    int n = load_devices(devices);
    if (function != DIF_REMOVE || (int)data->DevInst >= n) { set_error(ERROR_INVALID_PARAMETER); return 0; }
    memmove(&devices[data->DevInst], &devices[data->DevInst + 1], (n - data->DevInst - 1) * sizeof(device));
    save_devices(devices, n - 1);
    return 1;
}

BOOL SetupDiDestroyDeviceInfoList(device_set *set)
{
    free(set);
    return 1;
}

/* setupapi: a device class's description and icon, which this machine doesn't have. The description is
   exported under its A and W names only, so that Mono picks the one for the charset each caller declares. */

BOOL SetupDiGetClassDescriptionA(const void *guid, char *description, DWORD size, DWORD *required)
{
    if (description && size > 0) description[0] = 0;
    set_error(ERROR_INVALID_PARAMETER);
    return 0;
}

BOOL SetupDiGetClassDescriptionW(const void *guid, unsigned short *description, DWORD size, DWORD *required)
{
    if (required) *required = 0;
    set_error(ERROR_INVALID_PARAMETER);
    return 0;
}

BOOL SetupDiLoadClassIcon(const void *guid, void **large_icon, void **mini_icon_index)
{
    set_error(ERROR_INVALID_PARAMETER);
    return 0;
}

/* setupapi: the driver store */

BOOL SetupCopyOEMInf(const char *source, const char *media_location, DWORD media_type, DWORD copy_style,
                     char *destination, DWORD destination_size, DWORD *required, char **component)
{
    char name[NAME];
    if (!copy_to_store(source, name)) return 0;
    if (destination && destination_size > strlen(name)) strcpy(destination, name);
    return 1;
}

BOOL SetupUninstallOEMInf(const char *inf_name, DWORD flags, void *reserved)
{
    char path[LINE];
    const char *name = strrchr(inf_name, '\\');
    name = name ? name + 1 : inf_name;
    if (strncasecmp(name, "oem", 3) != 0) { set_error(ERROR_NOT_AN_INSTALLED_OEM_INF); return 0; }
    store_path(path, name);
    if (remove(path) != 0) { set_error(ERROR_FILE_NOT_FOUND); return 0; }
    return 1;
}

/* newdev: installs an INF on the present devices that have the hardware ID */

BOOL UpdateDriverForPlugAndPlayDevices(void *parent, const char *hardware_id, const char *inf_path, DWORD flags, BOOL *reboot)
{
    device devices[MAX_DEVICES];
    char name[NAME];
    int n = load_devices(devices), found = 0;
    for (int i = 0; i < n; i++)
        found |= devices[i].present && strcasecmp(devices[i].id, hardware_id) == 0;
    if (!found) { set_error(ERROR_NO_SUCH_DEVINST); return 0; }
    if (!copy_to_store(inf_path, name)) return 0;
    for (int i = 0; i < n; i++)
        if (devices[i].present && strcasecmp(devices[i].id, hardware_id) == 0) snprintf(devices[i].inf, sizeof devices[i].inf, "%s", name);
    save_devices(devices, n);
    if (reboot) *reboot = strcmp(setting("BELRARIO_REBOOT", "0"), "1") == 0;
    return 1;
}

/* cfgmgr32: a rescan drops the binding of each device whose INF has left the store */

int CM_Locate_DevNodeA(int *dev_inst, const char *device_id, int flags)
{
    *dev_inst = 0;
    return 0;
}

int CM_Reenumerate_DevNode(int dev_inst, int flags)
{
    device devices[MAX_DEVICES];
    char path[LINE];
    int n = load_devices(devices);
    for (int i = 0; i < n; i++) {
        store_path(path, devices[i].inf);
        if (devices[i].inf[0] && access(path, F_OK) != 0) devices[i].inf[0] = 0;
    }
    save_devices(devices, n);
    return 0;
}

/* kernel32: an INI-style read of one value, with the surrounding blanks and a pair of double quotes removed */

static char *trim(char *text)
{
    char *end = text + strlen(text);
    while (isspace((unsigned char)*text)) text++;
    while (end > text && isspace((unsigned char)end[-1])) *--end = 0;
    return text;
}

DWORD GetPrivateProfileString(const char *section, const char *key, const char *fallback, char *buffer, DWORD size, const char *file)
{
    char path[LINE];
    snprintf(path, sizeof path, "%s", file);
    for (char *c = path; *c; c++) if (*c == '\\') *c = '/'; /* a Windows path, such as %SystemRoot%\INF\oem3.inf */
    FILE *f = fopen(path, "r");
    char line[4 * LINE], *value = NULL;
    int in_section = 0;
    while (f && !value && fgets(line, sizeof line, f)) {
        char *text = trim(line), *equals;
        if (*text == '[') {
            char *close = strchr(text, ']');
            if (close) *close = 0;
            in_section = strcasecmp(trim(text + 1), section) == 0;
        } else if (in_section && *text != ';' && (equals = strchr(text, '='))) {
            *equals = 0;
            if (strcasecmp(trim(text), key) == 0) value = trim(equals + 1);
        }
    }
    if (!value) value = (char *)(fallback ? fallback : "");
    size_t length = strlen(value);
    if (length >= 2 && value[0] == '"' && value[length - 1] == '"') { value++; length -= 2; }
    if (size == 0) { if (f) fclose(f); return 0; }
    if (length > size - 1) length = size - 1;
    memcpy(buffer, value, length);
    buffer[length] = 0;
    if (f) fclose(f);
    return (DWORD)length;
}
