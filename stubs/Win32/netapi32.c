/*
 * Stand-in for Netapi32.dll (NetServerEnum, NetServerGetInfo, NetApiBufferFree), which Linux
 * lacks. This machine is the only server on its network: its host name, the kernel version and a
 * workstation and server type, in a SERVER_INFO_101 with UTF-16 strings, allocated for the caller.
 */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <sys/utsname.h>
#include <unistd.h>

#define NERR_Success 0
#define ERROR_BAD_NETPATH 53
#define ERROR_INVALID_LEVEL 124
#define PLATFORM_ID_NT 500
#define SV_TYPE_WORKSTATION 0x1
#define SV_TYPE_SERVER 0x2

typedef struct
{
    int32_t sv101_platform_id;
    uint16_t *sv101_name;
    int32_t sv101_version_major;
    int32_t sv101_version_minor;
    int32_t sv101_type;
    uint16_t *sv101_comment;
} SERVER_INFO_101;

static uint16_t *CopyUtf16(uint16_t *pTarget, const char *sText)
{
    size_t n = strlen(sText);
    for (size_t i = 0; i <= n; i++)
        pTarget[i] = (unsigned char)sText[i];
    return pTarget + n + 1;
}

/* One block: the structure, then its two strings. */
static SERVER_INFO_101 *NewLocalInfo(void)
{
    char sHost[256] = "";
    struct utsname uts;
    gethostname(sHost, sizeof(sHost) - 1);
    uname(&uts);
    char sComment[sizeof(uts.sysname) + sizeof(uts.release) + 2];
    strcpy(sComment, uts.sysname);
    strcat(sComment, " ");
    strcat(sComment, uts.release);

    size_t nChars = strlen(sHost) + 1 + strlen(sComment) + 1;
    SERVER_INFO_101 *pInfo = malloc(sizeof(SERVER_INFO_101) + nChars * sizeof(uint16_t));
    if (pInfo == NULL)
        return NULL;
    int nMajor = 0, nMinor = 0;
    nMajor = atoi(uts.release);
    const char *pDot = strchr(uts.release, '.');
    if (pDot)
        nMinor = atoi(pDot + 1);
    pInfo->sv101_platform_id = PLATFORM_ID_NT;
    pInfo->sv101_version_major = nMajor;
    pInfo->sv101_version_minor = nMinor;
    pInfo->sv101_type = SV_TYPE_WORKSTATION | SV_TYPE_SERVER;
    pInfo->sv101_name = (uint16_t *)(pInfo + 1);
    pInfo->sv101_comment = CopyUtf16(pInfo->sv101_name, sHost);
    CopyUtf16(pInfo->sv101_comment, sComment);
    return pInfo;
}

/* Whether a UTF-16 server name (a leading \\ allowed) names this host, case ignored. */
static int IsLocalName(const uint16_t *sServer)
{
    char sHost[256] = "", sName[256];
    size_t n = 0;
    gethostname(sHost, sizeof(sHost) - 1);
    while (sServer[0] == '\\')
        sServer++;
    for (; sServer[n] && n < sizeof(sName) - 1; n++)
        sName[n] = sServer[n] < 128 ? (char)sServer[n] : '?';
    sName[n] = 0;
    return strcasecmp(sName, sHost) == 0;
}

int32_t NetServerEnum(const uint16_t *sServerName, int32_t nLevel, void **ppBuf, int32_t nPrefMaxLen,
                      int32_t *pnEntriesRead, int32_t *pnTotalEntries, int32_t nServerType,
                      const uint16_t *sDomain, int32_t *pnResumeHandle)
{
    *ppBuf = NULL;
    *pnEntriesRead = 0;
    *pnTotalEntries = 0;
    if (nLevel != 101)
        return ERROR_INVALID_LEVEL;
    if ((nServerType & (SV_TYPE_WORKSTATION | SV_TYPE_SERVER)) == 0)
        return NERR_Success;
    *ppBuf = NewLocalInfo();
    if (*ppBuf != NULL)
        *pnEntriesRead = *pnTotalEntries = 1;
    return NERR_Success;
}

int32_t NetServerGetInfo(const uint16_t *sServerName, int32_t nLevel, void **ppBuf)
{
    *ppBuf = NULL;
    if (nLevel != 101)
        return ERROR_INVALID_LEVEL;
    if (sServerName != NULL && sServerName[0] != 0 && !IsLocalName(sServerName))
        return ERROR_BAD_NETPATH;
    *ppBuf = NewLocalInfo();
    return NERR_Success;
}

int32_t NetApiBufferFree(void *pBuf)
{
    free(pBuf);
    return NERR_Success;
}
