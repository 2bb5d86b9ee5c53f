/* Stand-in for Windows' iphlpapi.dll: GetExtendedTcpTable (IPv4, TCP_TABLE_OWNER_PID_ALL), answered
   from this machine's TCP table (/proc/net/tcp), each socket's owner found through /proc/PID/fd. */
#include <ctype.h>
#include <dirent.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>

#define NO_ERROR 0
#define ERROR_INVALID_PARAMETER 87
#define ERROR_INSUFFICIENT_BUFFER 122
#define AF_INET_WIN 2
#define TCP_TABLE_OWNER_PID_ALL 5

typedef struct {
    uint32_t dwState, dwLocalAddr, dwLocalPort, dwRemoteAddr, dwRemotePort, dwOwningPid;
} MIB_TCPROW_OWNER_PID;

typedef struct {
    MIB_TCPROW_OWNER_PID row;
    unsigned long inode;
} ROW;

/* Linux TCP states (1 ESTABLISHED .. 11 CLOSING) as MIB_TCP_STATE values. */
static const uint32_t mib_state[] = { 0, 5, 3, 4, 6, 7, 11, 1, 8, 10, 2, 9 };

static int row_order(const void *a, const void *b)
{
    const MIB_TCPROW_OWNER_PID *x = &((const ROW *)a)->row, *y = &((const ROW *)b)->row;
    uint32_t kx[4] = { __builtin_bswap32(x->dwLocalAddr), __builtin_bswap16(x->dwLocalPort), __builtin_bswap32(x->dwRemoteAddr), __builtin_bswap16(x->dwRemotePort) };
    uint32_t ky[4] = { __builtin_bswap32(y->dwLocalAddr), __builtin_bswap16(y->dwLocalPort), __builtin_bswap32(y->dwRemoteAddr), __builtin_bswap16(y->dwRemotePort) };
    for (int i = 0; i < 4; i++)
        if (kx[i] != ky[i])
            return kx[i] < ky[i] ? -1 : 1;
    return 0;
}

static size_t read_rows(ROW **rows)
{
    size_t n = 0, cap = 64;
    char line[512];
    FILE *f = fopen("/proc/net/tcp", "r");
    *rows = malloc(cap * sizeof(ROW));
    if (!f)
        return 0;
    fgets(line, sizeof line, f); /* header */
    while (fgets(line, sizeof line, f)) {
        unsigned int laddr, lport, raddr, rport, st;
        unsigned long inode;
        if (sscanf(line, " %*d: %8X:%4X %8X:%4X %2X %*X:%*X %*X:%*X %*X %*d %*d %lu", &laddr, &lport, &raddr, &rport, &st, &inode) != 6)
            continue;
        if (n == cap)
            *rows = realloc(*rows, (cap *= 2) * sizeof(ROW));
        ROW *r = &(*rows)[n++];
        r->row.dwState = st < sizeof mib_state / sizeof mib_state[0] ? mib_state[st] : 0;
        r->row.dwLocalAddr = laddr; /* already in network order in memory */
        r->row.dwLocalPort = __builtin_bswap16((uint16_t)lport);
        r->row.dwRemoteAddr = raddr;
        r->row.dwRemotePort = __builtin_bswap16((uint16_t)rport);
        /* No inode (TIME_WAIT) means no owner, PID 0 as on Windows; an owner not found reads as -1. */
        r->row.dwOwningPid = inode == 0 ? 0 : (uint32_t)-1;
        r->inode = inode;
    }
    fclose(f);
    return n;
}

static void find_owners(ROW *rows, size_t n)
{
    DIR *proc = opendir("/proc");
    struct dirent *p;
    if (!proc)
        return;
    while ((p = readdir(proc))) {
        if (!isdigit((unsigned char)p->d_name[0]))
            continue;
        char path[600], link[64];
        snprintf(path, sizeof path, "/proc/%s/fd", p->d_name);
        DIR *fds = opendir(path);
        struct dirent *fd;
        if (!fds)
            continue;
        while ((fd = readdir(fds))) {
            unsigned long inode;
            snprintf(path, sizeof path, "/proc/%s/fd/%s", p->d_name, fd->d_name);
            ssize_t len = readlink(path, link, sizeof link - 1);
            if (len <= 0)
                continue;
            link[len] = 0;
            if (sscanf(link, "socket:[%lu]", &inode) != 1)
                continue;
            for (size_t i = 0; i < n; i++)
                if (rows[i].inode == inode)
                    rows[i].row.dwOwningPid = (uint32_t)atoi(p->d_name);
        }
        closedir(fds);
    }
    closedir(proc);
}

uint32_t GetExtendedTcpTable(void *pTcpTable, int32_t *pdwSize, int32_t bOrder, int32_t ulAf, int32_t TableClass, int32_t Reserved)
{
    ROW *rows;
    if (pdwSize == NULL || ulAf != AF_INET_WIN || TableClass != TCP_TABLE_OWNER_PID_ALL || Reserved != 0)
        return ERROR_INVALID_PARAMETER;
    size_t n = read_rows(&rows);
    int32_t needed = (int32_t)(sizeof(uint32_t) + n * sizeof(MIB_TCPROW_OWNER_PID));
    if (pTcpTable == NULL || *pdwSize < needed) {
        *pdwSize = needed;
        free(rows);
        return ERROR_INSUFFICIENT_BUFFER;
    }
    find_owners(rows, n);
    if (bOrder)
        qsort(rows, n, sizeof(ROW), row_order);
    *(uint32_t *)pTcpTable = (uint32_t)n;
    MIB_TCPROW_OWNER_PID *table = (MIB_TCPROW_OWNER_PID *)((char *)pTcpTable + sizeof(uint32_t));
    for (size_t i = 0; i < n; i++)
        table[i] = rows[i].row;
    free(rows);
    return NO_ERROR;
}
