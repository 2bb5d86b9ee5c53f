/* Stand-in for Windows' kernel32.dll: the module-loader calls through which the crypto library
   looks up optional Windows DLLs (ncrypt and the like) before it uses them. No Windows DLL is on
   this machine, so every lookup finds nothing, as LoadLibrary does for an absent DLL. */
#include <errno.h>
#include <stddef.h>

#define ERROR_MOD_NOT_FOUND 126
#define ERROR_PROC_NOT_FOUND 127

void *LoadLibrary(const char *lpLibFileName)
{
    errno = ERROR_MOD_NOT_FOUND;
    return NULL;
}

void *GetModuleHandle(const char *lpModuleName)
{
    errno = ERROR_MOD_NOT_FOUND;
    return NULL;
}

void *GetProcAddress(void *hModule, const char *lpProcName)
{
    errno = ERROR_PROC_NOT_FOUND;
    return NULL;
}
