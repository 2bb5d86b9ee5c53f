/* Stand-in for Windows' rasapi32.dll: RasEnumEntries. This machine has no dial-up phonebook, so it
   reports no entries. */
#include <stdint.h>
#include <stddef.h>

#define ERROR_INVALID_PARAMETER 87

uint32_t RasEnumEntries(void *reserved, void *lpszPhonebook, void *lprasentryname, int32_t *lpcb, int32_t *lpcEntries)
{
    if (reserved != NULL || lpcb == NULL || lpcEntries == NULL)
        return ERROR_INVALID_PARAMETER;
    *lpcb = 0;
    *lpcEntries = 0;
    return 0;
}
