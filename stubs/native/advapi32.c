/* Stand-in for the advapi32.dll calls the console makes: the service-recovery calls (OpenSCManager,
   LockServiceDatabase, OpenService, ChangeServiceConfig2, UnlockServiceDatabase, CloseServiceHandle),
   which act on the service stand-in's records (Services/NAME.txt under the install folder), and the
   account-rights calls (LookupAccountName on this machine's accounts, LsaOpenPolicy,
   LsaAddAccountRights, LsaClose, LsaNtStatusToWinError), which record granted rights in
   Services/AccountRights.lsa; and CryptoAPI's CryptAcquireContext, with which the crypto library's
   Win32 provider looks for a cryptographic service provider: there is none on this machine, so it
   fails as it does for a provider that is not installed. Signatures follow the code's P/Invoke declarations; errors go to errno,
   which Mono hands to Marshal.GetLastWin32Error. */
#define _GNU_SOURCE
#include <ctype.h>
#include <errno.h>
#include <pwd.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <unistd.h>

#define ERROR_FILE_NOT_FOUND 2
#define ERROR_ACCESS_DENIED 5
#define ERROR_INVALID_HANDLE 6
#define ERROR_INVALID_PARAMETER 87
#define ERROR_INSUFFICIENT_BUFFER 122
#define ERROR_MR_MID_NOT_FOUND 317
#define ERROR_SERVICE_DOES_NOT_EXIST 1060
#define ERROR_NONE_MAPPED 1332
#define NTE_PROV_TYPE_NOT_DEF 0x80090017u
#define STATUS_SUCCESS 0u
#define STATUS_ACCESS_DENIED 0xC0000022u
#define STATUS_INVALID_HANDLE 0xC0000008u
#define STATUS_INVALID_PARAMETER 0xC000000Du
#define SERVICE_CONFIG_DESCRIPTION 1
#define SERVICE_CONFIG_FAILURE_ACTIONS 2

enum { SC_MANAGER = 1, SC_LOCK, SC_SERVICE, LSA_POLICY };
typedef struct { int kind; char name[256]; } HANDLE_DATA;

/* As the code declares them (MainForm.SERVICE_FAILURE_ACTIONS, SERVICE_DESCRIPTION, LSA_UNICODE_STRING). */
typedef struct { int32_t dwResetPeriod; char *lpRebootMsg; char *lpCommand; int32_t cActions; int32_t lpsaActions; } SERVICE_FAILURE_ACTIONS;
typedef struct { char *lpDescription; } SERVICE_DESCRIPTION;
typedef struct { uint16_t Length; uint16_t MaximumLength; uint16_t *Buffer; } LSA_UNICODE_STRING;

static HANDLE_DATA *new_handle(int kind, const char *name)
{
    HANDLE_DATA *h = calloc(1, sizeof *h);
    h->kind = kind;
    if (name)
        snprintf(h->name, sizeof h->name, "%s", name);
    return h;
}

static int is_handle(void *h, int kind)
{
    return h != NULL && ((HANDLE_DATA *)h)->kind == kind;
}

/* PATH of NAME in the Services folder under the install folder, found as the programs find it: the
   InstallDir value of HKLM\Software\Robo-FTP Server 3.5 in Mono's registry, else TEMP/Robo-FTP Server 3.5. */
static void records_path(const char *name, char *path, size_t size)
{
    char file[4096], text[8192], dir[4096];
    const char *root = getenv("MONO_REGISTRY_PATH"), *tmp = getenv("TMPDIR");
    snprintf(file, sizeof file, "%s/LocalMachine/software/robo-ftp server 3.5/values.xml", root ? root : "/etc/mono/registry");
    FILE *f = fopen(file, "r");
    size_t n = f ? fread(text, 1, sizeof text - 1, f) : 0;
    if (f)
        fclose(f);
    text[n] = 0;
    char *value = strstr(text, "name=\"InstallDir\"");
    char *start = value ? strchr(value, '>') : NULL;
    char *end = start ? strchr(start, '<') : NULL;
    if (end)
        snprintf(dir, sizeof dir, "%.*s", (int)(end - start - 1), start + 1);
    else
        snprintf(dir, sizeof dir, "%s/Robo-FTP Server 3.5", tmp ? tmp : "/tmp");
    for (size_t len = strlen(dir); len > 1 && (dir[len - 1] == '\\' || dir[len - 1] == '/'); len--)
        dir[len - 1] = 0;
    snprintf(path, size, "%s/Services/%s", dir, name);
}

/* Sets KEY=VALUE in the service's record, keeping its other lines. */
static int set_record(const char *service, const char *key, const char *value)
{
    char path[4400], file[4400], line[2048], *text = NULL;
    size_t len = 0, keylen = strlen(key);
    snprintf(file, sizeof file, "%s.txt", service);
    records_path(file, path, sizeof path);
    FILE *f = fopen(path, "r");
    if (!f)
        return 0;
    FILE *out = open_memstream(&text, &len);
    while (fgets(line, sizeof line, f))
        if (!(strncasecmp(line, key, keylen) == 0 && line[keylen] == '='))
            fputs(line, out);
    fclose(f);
    fprintf(out, "%s=%s\n", key, value);
    fclose(out);
    f = fopen(path, "w");
    if (f) {
        fwrite(text, 1, len, f);
        fclose(f);
    }
    free(text);
    return f != NULL;
}

void *OpenSCManager(const char *lpMachineName, const char *lpDatabaseName, int32_t dwDesiredAccess)
{
    if (lpMachineName != NULL && *lpMachineName != 0) {
        errno = ERROR_ACCESS_DENIED; /* only this machine's service database is here */
        return NULL;
    }
    return new_handle(SC_MANAGER, NULL);
}

void *LockServiceDatabase(void *hSCManager)
{
    if (!is_handle(hSCManager, SC_MANAGER)) {
        errno = ERROR_INVALID_HANDLE;
        return NULL;
    }
    return new_handle(SC_LOCK, NULL);
}

int32_t UnlockServiceDatabase(void *hLock)
{
    if (!is_handle(hLock, SC_LOCK)) {
        errno = ERROR_INVALID_HANDLE;
        return 0;
    }
    free(hLock);
    return 1;
}

void *OpenService(void *hSCManager, const char *lpServiceName, int32_t dwDesiredAccess)
{
    char path[4400], file[300];
    if (!is_handle(hSCManager, SC_MANAGER)) {
        errno = ERROR_INVALID_HANDLE;
        return NULL;
    }
    snprintf(file, sizeof file, "%s.txt", lpServiceName);
    records_path(file, path, sizeof path);
    if (access(path, F_OK) != 0) {
        errno = ERROR_SERVICE_DOES_NOT_EXIST;
        return NULL;
    }
    return new_handle(SC_SERVICE, lpServiceName);
}

int32_t ChangeServiceConfig2(void *hService, int32_t dwInfoLevel, void *lpInfo)
{
    char value[2048];
    if (!is_handle(hService, SC_SERVICE)) {
        errno = ERROR_INVALID_HANDLE;
        return 0;
    }
    if (lpInfo == NULL) {
        errno = ERROR_INVALID_PARAMETER;
        return 0;
    }
    if (dwInfoLevel == SERVICE_CONFIG_DESCRIPTION) {
        SERVICE_DESCRIPTION *d = lpInfo;
        snprintf(value, sizeof value, "%s", d->lpDescription ? d->lpDescription : "");
        return set_record(((HANDLE_DATA *)hService)->name, "Description", value);
    }
    if (dwInfoLevel == SERVICE_CONFIG_FAILURE_ACTIONS) {
        SERVICE_FAILURE_ACTIONS *a = lpInfo;
        snprintf(value, sizeof value, "reset %d s, %d actions", a->dwResetPeriod, a->cActions);
        return set_record(((HANDLE_DATA *)hService)->name, "FailureActions", value);
    }
    errno = ERROR_INVALID_PARAMETER;
    return 0;
}

int32_t CloseServiceHandle(void *hSCObject)
{
    if (!is_handle(hSCObject, SC_MANAGER) && !is_handle(hSCObject, SC_SERVICE)) {
        errno = ERROR_INVALID_HANDLE;
        return 0;
    }
    free(hSCObject);
    return 1;
}

/* A local account's SID: S-1-5-21-<host id>-0-0-<1000 + uid>. */
#define SID_SIZE 28

int32_t LookupAccountName(const char *lpSystemName, const char *lpAccountName, uint8_t *Sid, uint32_t *cbSid,
                          char *ReferencedDomainName, uint32_t *cchReferencedDomainName, int32_t *peUse)
{
    char host[256] = "";
    const char *user = lpAccountName, *slash = lpAccountName ? strchr(lpAccountName, '\\') : NULL;
    gethostname(host, sizeof host - 1);
    for (char *c = host; *c; c++)
        *c = (char)toupper((unsigned char)*c);
    if (lpAccountName == NULL || cbSid == NULL || cchReferencedDomainName == NULL) {
        errno = ERROR_INVALID_PARAMETER;
        return 0;
    }
    if (slash) {
        size_t dlen = (size_t)(slash - lpAccountName);
        if (!((dlen == 1 && lpAccountName[0] == '.') || (dlen == strlen(host) && strncasecmp(lpAccountName, host, dlen) == 0))) {
            errno = ERROR_NONE_MAPPED; /* no domain here */
            return 0;
        }
        user = slash + 1;
    }
    struct passwd *pw = getpwnam(user);
    if (pw == NULL) {
        errno = ERROR_NONE_MAPPED;
        return 0;
    }
    if (Sid == NULL || *cbSid < SID_SIZE || ReferencedDomainName == NULL || *cchReferencedDomainName < strlen(host) + 1) {
        *cbSid = SID_SIZE;
        *cchReferencedDomainName = (uint32_t)strlen(host) + 1;
        errno = ERROR_INSUFFICIENT_BUFFER;
        return 0;
    }
    uint32_t sub[5] = { 21, (uint32_t)gethostid(), 0, 0, 1000u + (uint32_t)pw->pw_uid };
    Sid[0] = 1;
    Sid[1] = 5;
    memset(Sid + 2, 0, 5);
    Sid[7] = 5; /* NT authority */
    memcpy(Sid + 8, sub, sizeof sub);
    *cbSid = SID_SIZE;
    strcpy(ReferencedDomainName, host);
    *cchReferencedDomainName = (uint32_t)strlen(host);
    if (peUse)
        *peUse = 1; /* SidTypeUser */
    return 1;
}

uint32_t LsaOpenPolicy(LSA_UNICODE_STRING *SystemName, void *ObjectAttributes, uint32_t DesiredAccess, void **PolicyHandle)
{
    if (PolicyHandle == NULL)
        return STATUS_INVALID_PARAMETER;
    if (SystemName != NULL && SystemName->Length != 0)
        return STATUS_ACCESS_DENIED; /* only this machine's policy is here */
    *PolicyHandle = new_handle(LSA_POLICY, NULL);
    return STATUS_SUCCESS;
}

uint32_t LsaAddAccountRights(void *PolicyHandle, const uint8_t *Sid, const LSA_UNICODE_STRING *UserRights, uint32_t CountOfRights)
{
    char path[4400], sid[160], entry[512], line[512];
    if (!is_handle(PolicyHandle, LSA_POLICY))
        return STATUS_INVALID_HANDLE;
    if (Sid == NULL || Sid[0] != 1 || UserRights == NULL || CountOfRights == 0)
        return STATUS_INVALID_PARAMETER;
    int n = snprintf(sid, sizeof sid, "S-1-%u", Sid[7]);
    for (int i = 0; i < Sid[1] && i < 15; i++) {
        uint32_t s;
        memcpy(&s, Sid + 8 + 4 * i, 4);
        n += snprintf(sid + n, sizeof sid - n, "-%u", s);
    }
    records_path("AccountRights.lsa", path, sizeof path);
    for (uint32_t r = 0; r < CountOfRights; r++) {
        int len = snprintf(entry, sizeof entry, "%s ", sid);
        for (int c = 0; c < UserRights[r].Length / 2 && len < (int)sizeof entry - 2; c++)
            entry[len++] = (char)UserRights[r].Buffer[c];
        entry[len] = 0;
        int found = 0;
        FILE *f = fopen(path, "r");
        if (f) {
            while (!found && fgets(line, sizeof line, f))
                found = strncmp(line, entry, strlen(entry)) == 0 && (line[strlen(entry)] == '\n' || line[strlen(entry)] == 0);
            fclose(f);
        }
        if (!found && (f = fopen(path, "a")) != NULL) {
            fprintf(f, "%s\n", entry);
            fclose(f);
        }
        if (f == NULL)
            return STATUS_ACCESS_DENIED;
    }
    return STATUS_SUCCESS;
}

uint32_t LsaClose(void *ObjectHandle)
{
    if (!is_handle(ObjectHandle, LSA_POLICY))
        return STATUS_INVALID_HANDLE;
    free(ObjectHandle);
    return STATUS_SUCCESS;
}

uint32_t LsaNtStatusToWinError(uint32_t Status)
{
    switch (Status) {
    case STATUS_SUCCESS: return 0;
    case STATUS_ACCESS_DENIED: return ERROR_ACCESS_DENIED;
    case STATUS_INVALID_HANDLE: return ERROR_INVALID_HANDLE;
    case STATUS_INVALID_PARAMETER: return ERROR_INVALID_PARAMETER;
    default: return ERROR_MR_MID_NOT_FOUND;
    }
}

uint32_t CryptAcquireContext(void **phProv, const char *pszContainer, const char *pszProvider, uint32_t dwProvType,
                             uint32_t dwFlags)
{
    errno = (int)NTE_PROV_TYPE_NOT_DEF;
    return 0;
}
