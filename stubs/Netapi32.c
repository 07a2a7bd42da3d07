/*
 * Stand-in for the Windows account list that DrataNia.WHSUser reads through Netapi32.dll.
 * Built as libNetapi32.so, which Mono loads for [DllImport("Netapi32.dll")]. It answers
 * NetUserEnum (level 11), NetUserGetInfo (level 20), NetUserGetLocalGroups (level 0) and
 * NetApiBufferFree from a text file named by the environment variable NETAPI32_ACCOUNTS, one
 * account a line:
 *     name|full name|privilege|flags|group,group
 * privilege: 0 guest, 1 user, 2 administrator; flags: the UF_ bits (2 disabled, 16 locked out),
 * given at level 20 (level 11 carries operator privileges instead, none here).
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

typedef uint16_t wchar16;

typedef struct {
    wchar16 *usri11_name, *usri11_comment, *usri11_usr_comment, *usri11_full_name;
    uint32_t usri11_priv, usri11_auth_flags, usri11_password_age;
    wchar16 *usri11_home_dir, *usri11_parms;
    uint32_t usri11_last_logon, usri11_last_logoff, usri11_bad_pw_count, usri11_num_logons;
    wchar16 *usri11_logon_server;
    uint32_t usri11_country_code;
    wchar16 *usri11_workstations;
    uint32_t usri11_max_storage, usri11_units_per_week;
    void *usri11_logon_hours;
    uint32_t usri11_code_page;
} USER_INFO_11;

typedef struct {
    wchar16 *usri20_name, *usri20_full_name, *usri20_comment;
    uint32_t usri20_flags, usri20_user_rid;
} USER_INFO_20;

typedef struct { wchar16 *groupname; } LOCALGROUP_USERS_INFO_0;

#define MAX_ACCOUNTS 64
#define ERROR_ACCESS_DENIED 5
#define NERR_UserNotFound 2221

typedef struct { char name[128], full[256], groups[512]; unsigned priv, flags; } account;

static int read_accounts(account *list)
{
    const char *path = getenv("NETAPI32_ACCOUNTS");
    FILE *f = path ? fopen(path, "r") : NULL;
    char line[1024];
    int n = 0;
    if (!f)
        return -1;
    while (n < MAX_ACCOUNTS && fgets(line, sizeof line, f)) {
        account *a = &list[n];
        char *field[5] = { 0 };
        int i = 0;
        char *p = line;
        line[strcspn(line, "\r\n")] = 0;
        if (!*line)
            continue;
        for (field[0] = p; i < 4 && (p = strchr(p, '|')); ) {
            *p++ = 0;
            field[++i] = p;
        }
        memset(a, 0, sizeof *a);
        snprintf(a->name, sizeof a->name, "%s", field[0]);
        snprintf(a->full, sizeof a->full, "%s", field[1] ? field[1] : "");
        a->priv = field[2] ? (unsigned)strtoul(field[2], NULL, 10) : 1;
        a->flags = field[3] ? (unsigned)strtoul(field[3], NULL, 10) : 0;
        snprintf(a->groups, sizeof a->groups, "%s", field[4] ? field[4] : "");
        n++;
    }
    fclose(f);
    return n;
}

/* Copies an ASCII or UTF-8 string as UTF-16 into *pool and returns where it starts. */
static wchar16 *put_string(char **pool, const char *s)
{
    wchar16 *w = (wchar16 *)*pool;
    size_t i, len = strlen(s);
    for (i = 0; i < len; i++)
        w[i] = (unsigned char)s[i];
    w[len] = 0;
    *pool += (len + 1) * sizeof(wchar16);
    return w;
}

static int same_name(const wchar16 *w, const char *s)
{
    while (*w && *s && *w == (unsigned char)*s) {
        w++;
        s++;
    }
    return *w == 0 && *s == 0;
}

int NetUserEnum(const wchar16 *servername, int level, int filter, void **bufptr, int prefmaxlen,
                int *entriesread, int *totalentries, int *resume_handle)
{
    account list[MAX_ACCOUNTS];
    int i, n = read_accounts(list);
    USER_INFO_11 *info;
    char *pool;
    *bufptr = NULL;
    *entriesread = *totalentries = 0;
    if (resume_handle)
        *resume_handle = 0;
    if (n < 0 || level != 11)
        return ERROR_ACCESS_DENIED;
    info = calloc(1, n * sizeof(USER_INFO_11) + n * (128 + 256) * sizeof(wchar16) + 1);
    pool = (char *)(info + n);
    for (i = 0; i < n; i++) {
        info[i].usri11_name = put_string(&pool, list[i].name);
        info[i].usri11_full_name = put_string(&pool, list[i].full);
        info[i].usri11_priv = list[i].priv;
    }
    *bufptr = info;
    *entriesread = *totalentries = n;
    return 0;
}

/* The index of the account named username, or -1. */
static int find_account(account *list, int n, const wchar16 *username)
{
    int i;
    for (i = 0; i < n; i++)
        if (same_name(username, list[i].name))
            return i;
    return -1;
}

int NetUserGetInfo(const wchar16 *servername, const wchar16 *username, int level, void **bufptr)
{
    account list[MAX_ACCOUNTS];
    int i, n = read_accounts(list);
    USER_INFO_20 *info;
    char *pool;
    *bufptr = NULL;
    if (n < 0 || level != 20)
        return ERROR_ACCESS_DENIED;
    if ((i = find_account(list, n, username)) < 0)
        return NERR_UserNotFound;
    info = calloc(1, sizeof *info + (128 + 256) * sizeof(wchar16));
    pool = (char *)(info + 1);
    info->usri20_name = put_string(&pool, list[i].name);
    info->usri20_full_name = put_string(&pool, list[i].full);
    info->usri20_flags = list[i].flags;
    info->usri20_user_rid = 1000 + i;
    *bufptr = info;
    return 0;
}

int NetUserGetLocalGroups(const wchar16 *servername, const wchar16 *username, int level, int flags,
                          void **bufptr, int prefmaxlen, int *entriesread, int *totalentries)
{
    account list[MAX_ACCOUNTS];
    int i, count = 0, n = read_accounts(list);
    char *g, *save = NULL, *pool;
    LOCALGROUP_USERS_INFO_0 *groups;
    *bufptr = NULL;
    *entriesread = *totalentries = 0;
    if (n < 0 || level != 0)
        return ERROR_ACCESS_DENIED;
    if ((i = find_account(list, n, username)) < 0)
        return NERR_UserNotFound;
    for (g = list[i].groups; *g; g++)
        count += *g == ',';
    count += list[i].groups[0] != 0;
    groups = calloc(1, count * sizeof *groups + 512 * sizeof(wchar16) + 1);
    pool = (char *)(groups + count);
    count = 0;
    for (g = strtok_r(list[i].groups, ",", &save); g; g = strtok_r(NULL, ",", &save))
        groups[count++].groupname = put_string(&pool, g);
    *bufptr = groups;
    *entriesread = *totalentries = count;
    return 0;
}

int NetApiBufferFree(void *buffer)
{
    free(buffer);
    return 0;
}
