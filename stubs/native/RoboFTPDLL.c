/* Stand-in for the product's licence DLL RoboFTPDLL.dll (Windows only, not in the commit), built as libRoboFTPDLL.so.
   It holds no licence: the details call fails, no site key is accepted, and it makes no site key, serial or removal
   code. Only the entry points RoboLicenseInternals (FenvaRen) calls. */
#include <string.h>

#define LW_OK 0
#define LW_NO_LICENSE 1 /* what RoboLicenseInternals starts with: "license not loaded" */

static const char *c_szCurrentVersion = "3.11";

int LWGetLicenseDetails(char *szSiteCode, char *szSerialNumber, char *szRemovalCode, unsigned int *nNumDays,
                        int *nNumCopies, unsigned int *nMaxInstances, unsigned int *nOpLevel, const char *szVersion)
{
    szSiteCode[0] = '\0';
    szSerialNumber[0] = '\0';
    szRemovalCode[0] = '\0';
    *nNumDays = 0;
    *nNumCopies = 0;
    *nMaxInstances = 0;
    *nOpLevel = 0;
    return LW_NO_LICENSE;
}

int LWSaveSiteKey(const char *szSiteKey, const char *szVersion)
{
    return LW_NO_LICENSE;
}

int LWKillLicense(char *szRemovalCode, const char *szVersion)
{
    szRemovalCode[0] = '\0';
    return LW_NO_LICENSE;
}

int SetSerialNumber(const char *strSerialNumber, const char *strVersion)
{
    return 0;
}

int DeleteRemovalCode(const char *strVersion)
{
    return LW_OK;
}

void GetCurrentVersion(char *szCurrentVersion)
{
    strcpy(szCurrentVersion, c_szCurrentVersion);
}

int LWAreSiteCodePathsWritable(void)
{
    return 0;
}
