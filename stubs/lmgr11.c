/*
 * Stand-in for the licence-manager library lmgr11.dll, which cannot be had here.
 * It plays a licence server that serves nothing: every checkout is refused, the
 * heartbeat finds no server and no feature is held. The host id is real: this
 * machine's Ethernet addresses, read from /sys/class/net.
 * Built by lmgr11.targets as lmgr11.dll.so, the name .NET loads for "lmgr11.dll".
 */
#include <dirent.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define LM_NOSERVER         (-3)
#define LM_NOFEATURE        (-5)
#define LM_A_LICENSE_DEFAULT 56

static char error_string[512];
static char license_path[256];
static char host_ids[1024];

int lt_flexinit(void) { return 0; }
int lt_flexcleanup(void) { return 0; }
int lt_new_job(void) { error_string[0] = '\0'; return 0; }
void lt_free_job(void) { license_path[0] = '\0'; }
void lt_set_attr_int(int attr, int value) { (void)attr; (void)value; }

void lt_set_attr_string(int attr, const char *value)
{
    if (attr == LM_A_LICENSE_DEFAULT && value != NULL)
        snprintf(license_path, sizeof license_path, "%s", value);
}

int lt_checkout(const char *feature, const char *version, int licenses, int flag, int group)
{
    (void)flag; (void)group;
    snprintf(error_string, sizeof error_string,
             "No license server serves %s %s (%d) for the license files in %s.",
             feature, version, licenses, license_path);
    return LM_NOFEATURE;
}

void lt_checkin(const char *feature, int keepConnection) { (void)feature; (void)keepConnection; }

int lt_heartbeat(void)
{
    snprintf(error_string, sizeof error_string, "No license server is running.");
    return LM_NOSERVER;
}

const char *lt_get_error_string(void) { return error_string; }

const char *lt_get_hostid_of_feature(const char *feature) { (void)feature; return NULL; }

/* Each address "aa:bb:cc:dd:ee:ff" becomes "aabbccddeeff"; several are quoted and space-separated. */
const char *lt_get_hostid(void)
{
    struct dirent **entries;
    int n = scandir("/sys/class/net", &entries, NULL, alphasort);
    int count = 0;
    size_t length = 1;

    host_ids[0] = '"';
    for (int i = 0; i < n; i++) {
        char path[512], address[64], id[13];
        snprintf(path, sizeof path, "/sys/class/net/%s/address", entries[i]->d_name);
        free(entries[i]);
        FILE *file = fopen(path, "r");
        if (file == NULL)
            continue;
        int read = fgets(address, sizeof address, file) != NULL;
        fclose(file);
        address[strcspn(address, "\n")] = '\0';
        if (!read || strlen(address) != 17)
            continue;
        for (int j = 0, k = 0; j < 17; j++)
            if (address[j] != ':')
                id[k++] = address[j];
        id[12] = '\0';
        if (strcmp(id, "000000000000") == 0 || length + 14 >= sizeof host_ids)
            continue;
        length += sprintf(host_ids + length, "%s%s", count++ ? " " : "", id);
    }
    if (n >= 0)
        free(entries);
    if (count == 0)
        return NULL;
    if (count == 1)
        return host_ids + 1;
    strcpy(host_ids + length, "\"");
    return host_ids;
}
