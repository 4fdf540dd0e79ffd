/*
 * Stand-in for the Windows kernel32 calls that Melledor.VideoServer.SharedMemoryManager imports:
 * CreateMutex, WaitForSingleObject, ReleaseMutex, CloseHandle, CreateFileMapping, OpenFileMapping,
 * MapViewOfFile, UnmapViewOfFile and CopyMemory. Built into libkernel32.so, which Mono loads for
 * DllImport("kernel32") and DllImport("kernel32.dll") from the program's folder.
 *
 * Named objects live in POSIX shared memory (shm_open name "/" + name, '/' in a name becomes '_'), so
 * that processes share them by name:
 * - a file mapping is a shm object of the mapping's size;
 * - a mutex is an empty shm object "/" + name whose byte 0 is locked with an open-file-description
 *   record lock (F_OFD_SETLK), which the kernel drops if the holder dies.
 * Like Windows, a named object lives while some handle (or view) holds it: every open holds a shared
 * lock on byte 1 of its object, and whoever closes last (takes the exclusive lock) unlinks the name.
 *
 * Errors: Mono saves errno after a DllImport with SetLastError=true, which Marshal.GetLastWin32Error
 * then reads. CreateFileMapping and CreateMutex set errno = 183 (ERROR_ALREADY_EXISTS) when the named
 * object already existed and 0 otherwise; OpenFileMapping of a missing name sets 2 (ERROR_FILE_NOT_FOUND).
 * Other failures leave the POSIX errno.
 *
 * Mono marshals string as UTF-8 char* and bool as a 4-byte int.
 */
#define _GNU_SOURCE
#include <errno.h>
#include <fcntl.h>
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/mman.h>
#include <sys/stat.h>
#include <time.h>
#include <unistd.h>

#define EXPORT __attribute__((visibility("default")))

#define ERROR_FILE_NOT_FOUND 2
#define ERROR_INVALID_HANDLE 6
#define ERROR_ALREADY_EXISTS 183

#define WAIT_OBJECT_0 0x00000000
#define WAIT_TIMEOUT 0x00000102
#define WAIT_FAILED (-1)
#define INFINITE (-1)

#define FILE_MAP_WRITE 0x0002
#define FILE_MAP_READ 0x0004
#define PAGE_READONLY 0x02

#define MUTEX_BYTE 0 /* the byte a mutex owner locks exclusively */
#define REF_BYTE 1   /* the byte every holder locks shared */

enum kind { KIND_MUTEX = 1, KIND_MAPPING = 2 };

/* One open named object in this process; a handle and each of its views hold a reference. */
struct object {
    int fd;
    char *shm_name; /* NULL once unlinked (unnamed objects are unlinked at once) */
    size_t size;
    int refs;
};

struct handle {
    int kind;
    struct object *obj;
    int owned; /* mutex: locked by this handle */
};

struct view {
    void *addr;
    size_t length;
    struct object *obj;
    struct view *next;
};

static pthread_mutex_t g_lock = PTHREAD_MUTEX_INITIALIZER;
static struct view *g_views;
static unsigned long g_unnamed;

static char *shm_name_of(const char *name)
{
    size_t n = strlen(name);
    char *s = malloc(n + 2);
    if (!s) return NULL;
    s[0] = '/';
    for (size_t i = 0; i < n; i++) s[i + 1] = (name[i] == '/') ? '_' : name[i];
    s[n + 1] = '\0';
    return s;
}

static int lock_byte(int fd, short type, off_t byte, int wait)
{
    struct flock fl;
    memset(&fl, 0, sizeof fl);
    fl.l_type = type;
    fl.l_whence = SEEK_SET;
    fl.l_start = byte;
    fl.l_len = 1;
    int r;
    do {
        r = fcntl(fd, wait ? F_OFD_SETLKW : F_OFD_SETLK, &fl);
    } while (r < 0 && errno == EINTR && wait);
    return r;
}

/* Does the name still lead to the object open on fd? */
static int name_is_fd(const char *shm_name, int fd)
{
    struct stat a, b;
    int fd2 = shm_open(shm_name, O_RDWR, 0);
    if (fd2 < 0) return 0;
    int same = fstat(fd, &a) == 0 && fstat(fd2, &b) == 0 && a.st_dev == b.st_dev && a.st_ino == b.st_ino;
    close(fd2);
    return same;
}

/*
 * Open (create_ok: or create) the named object and take a reference on it.
 * size > 0: a new object gets that size, a smaller existing one grows to it.
 * Returns NULL with errno set on failure; *existed tells if the name was there before.
 */
static struct object *object_open(const char *name, size_t size, int create_ok, int *existed)
{
    char *shm_name;
    int unnamed = (name == NULL || name[0] == '\0');
    *existed = 0;

    if (unnamed) {
        char buf[64];
        pthread_mutex_lock(&g_lock);
        snprintf(buf, sizeof buf, "kernel32-unnamed-%ld-%lu", (long)getpid(), ++g_unnamed);
        pthread_mutex_unlock(&g_lock);
        shm_name = shm_name_of(buf);
    } else {
        shm_name = shm_name_of(name);
    }
    if (!shm_name) { errno = ENOMEM; return NULL; }

    int fd = -1;
    for (int attempt = 0; attempt < 1000; attempt++) {
        int was_there = 0;
        fd = create_ok ? shm_open(shm_name, O_RDWR | O_CREAT | O_EXCL, 0666) : -1;
        if (fd < 0) {
            if (create_ok && errno != EEXIST) break;
            fd = shm_open(shm_name, O_RDWR, 0);
            if (fd < 0) {
                if (errno == ENOENT && create_ok) continue; /* closed and unlinked meanwhile: create it */
                break;
            }
            was_there = 1;
        }
        /* hold a reference while the object is open */
        if (lock_byte(fd, F_RDLCK, REF_BYTE, 1) < 0) { int e = errno; close(fd); fd = -1; errno = e; break; }
        /* the last holder may have unlinked the name before our lock: then start again */
        if (!unnamed && !name_is_fd(shm_name, fd)) { close(fd); fd = -1; if (!create_ok) { errno = ENOENT; break; } continue; }
        *existed = was_there;
        break;
    }
    if (fd < 0) { int e = errno; free(shm_name); errno = e; return NULL; }

    struct stat st;
    if (fstat(fd, &st) < 0) { int e = errno; close(fd); free(shm_name); errno = e; return NULL; }
    if (size > 0 && (size_t)st.st_size < size) {
        if (ftruncate(fd, (off_t)size) < 0) { int e = errno; close(fd); free(shm_name); errno = e; return NULL; }
        st.st_size = (off_t)size;
    }

    struct object *obj = calloc(1, sizeof *obj);
    if (!obj) { close(fd); free(shm_name); errno = ENOMEM; return NULL; }
    obj->fd = fd;
    obj->size = (size_t)st.st_size;
    obj->refs = 1;
    if (unnamed) {
        shm_unlink(shm_name);
        free(shm_name);
        obj->shm_name = NULL;
    } else {
        obj->shm_name = shm_name;
    }
    return obj;
}

/* Drop a reference (caller holds g_lock); the last one in the last process unlinks the name. */
static void object_release(struct object *obj)
{
    if (--obj->refs > 0) return;
    if (obj->shm_name) {
        if (lock_byte(obj->fd, F_WRLCK, REF_BYTE, 0) == 0 && name_is_fd(obj->shm_name, obj->fd))
            shm_unlink(obj->shm_name);
        free(obj->shm_name);
    }
    close(obj->fd);
    free(obj);
}

static struct handle *handle_new(int kind, struct object *obj)
{
    struct handle *h = calloc(1, sizeof *h);
    if (!h) return NULL;
    h->kind = kind;
    h->obj = obj;
    return h;
}

static int try_lock_mutex(struct handle *h)
{
    if (lock_byte(h->obj->fd, F_WRLCK, MUTEX_BYTE, 0) == 0) {
        h->owned = 1;
        return 1;
    }
    return 0;
}

/* HANDLE CreateMutex(LPSECURITY_ATTRIBUTES, BOOL bInitialOwner, LPCSTR lpName) */
EXPORT void *CreateMutex(void *sec, int bInitialOwner, const char *lpName)
{
    (void)sec;
    int existed;
    struct object *obj = object_open(lpName, 0, 1, &existed);
    if (!obj) return NULL;
    struct handle *h = handle_new(KIND_MUTEX, obj);
    if (!h) { pthread_mutex_lock(&g_lock); object_release(obj); pthread_mutex_unlock(&g_lock); errno = ENOMEM; return NULL; }
    if (bInitialOwner) {
        while (!try_lock_mutex(h)) usleep(1000);
    }
    errno = existed ? ERROR_ALREADY_EXISTS : 0;
    return h;
}

/* DWORD WaitForSingleObject(HANDLE, DWORD dwMilliseconds): mutexes only */
EXPORT int WaitForSingleObject(void *handle, int ms)
{
    struct handle *h = handle;
    if (!h || h->kind != KIND_MUTEX) { errno = ERROR_INVALID_HANDLE; return WAIT_FAILED; }

    struct timespec start, now;
    clock_gettime(CLOCK_MONOTONIC, &start);
    for (;;) {
        if (try_lock_mutex(h)) { errno = 0; return WAIT_OBJECT_0; }
        if (errno != EAGAIN && errno != EACCES) return WAIT_FAILED;
        if (ms != INFINITE) {
            clock_gettime(CLOCK_MONOTONIC, &now);
            long long elapsed = (now.tv_sec - start.tv_sec) * 1000LL + (now.tv_nsec - start.tv_nsec) / 1000000;
            if (elapsed >= (unsigned int)ms) { errno = 0; return WAIT_TIMEOUT; }
        }
        usleep(1000);
    }
}

/* BOOL ReleaseMutex(HANDLE) */
EXPORT int ReleaseMutex(void *handle)
{
    struct handle *h = handle;
    if (!h || h->kind != KIND_MUTEX) { errno = ERROR_INVALID_HANDLE; return 0; }
    if (!h->owned) { errno = EPERM; return 0; }
    h->owned = 0;
    return lock_byte(h->obj->fd, F_UNLCK, MUTEX_BYTE, 0) == 0;
}

/* BOOL CloseHandle(HANDLE): the program declares an IntPtr result */
EXPORT intptr_t CloseHandle(void *handle)
{
    struct handle *h = handle;
    if (!h || (h->kind != KIND_MUTEX && h->kind != KIND_MAPPING)) { errno = ERROR_INVALID_HANDLE; return 0; }
    if (h->kind == KIND_MUTEX && h->owned) lock_byte(h->obj->fd, F_UNLCK, MUTEX_BYTE, 0);
    pthread_mutex_lock(&g_lock);
    object_release(h->obj);
    pthread_mutex_unlock(&g_lock);
    h->kind = 0;
    free(h);
    return 1;
}

/* HANDLE CreateFileMapping(HANDLE hFile, LPSECURITY_ATTRIBUTES, DWORD flProtect, DWORD dwMaximumSizeHigh,
 *                          DWORD dwMaximumSizeLow, LPCSTR lpName): paging-file backed (hFile = -1) only */
EXPORT void *CreateFileMapping(int hFile, void *sec, int flProtect, int dwMaxSizeHigh, int dwMaxSizeLow, const char *lpName)
{
    (void)sec;
    (void)flProtect;
    if (hFile != -1) { errno = ERROR_INVALID_HANDLE; return NULL; }
    size_t size = (size_t)(((uint64_t)(uint32_t)dwMaxSizeHigh << 32) | (uint32_t)dwMaxSizeLow);
    if (size == 0) { errno = EINVAL; return NULL; }
    int existed;
    struct object *obj = object_open(lpName, size, 1, &existed);
    if (!obj) return NULL;
    struct handle *h = handle_new(KIND_MAPPING, obj);
    if (!h) { pthread_mutex_lock(&g_lock); object_release(obj); pthread_mutex_unlock(&g_lock); errno = ENOMEM; return NULL; }
    errno = existed ? ERROR_ALREADY_EXISTS : 0;
    return h;
}

/* HANDLE OpenFileMapping(DWORD dwDesiredAccess, BOOL bInheritHandle, LPCSTR lpName) */
EXPORT void *OpenFileMapping(int access, int inheritHandle, const char *name)
{
    (void)access;
    (void)inheritHandle;
    if (!name || !name[0]) { errno = ERROR_FILE_NOT_FOUND; return NULL; }
    int existed;
    struct object *obj = object_open(name, 0, 0, &existed);
    if (!obj) { if (errno == ENOENT) errno = ERROR_FILE_NOT_FOUND; return NULL; }
    struct handle *h = handle_new(KIND_MAPPING, obj);
    if (!h) { pthread_mutex_lock(&g_lock); object_release(obj); pthread_mutex_unlock(&g_lock); errno = ENOMEM; return NULL; }
    errno = 0;
    return h;
}

/* LPVOID MapViewOfFile(HANDLE, DWORD dwDesiredAccess, DWORD dwFileOffsetHigh, DWORD dwFileOffsetLow,
 *                      SIZE_T dwNumberOfBytesToMap): 0 bytes maps from the offset to the end */
EXPORT void *MapViewOfFile(void *handle, int dwAccess, int dwFileOffsetHigh, int dwFileOffsetLow, int bytesToMap)
{
    struct handle *h = handle;
    if (!h || h->kind != KIND_MAPPING) { errno = ERROR_INVALID_HANDLE; return NULL; }
    size_t offset = (size_t)(((uint64_t)(uint32_t)dwFileOffsetHigh << 32) | (uint32_t)dwFileOffsetLow);
    if (offset % (size_t)sysconf(_SC_PAGESIZE) != 0 || offset >= h->obj->size) { errno = EINVAL; return NULL; }
    size_t length = bytesToMap ? (size_t)(uint32_t)bytesToMap : h->obj->size - offset;
    if (offset + length > h->obj->size) { errno = EINVAL; return NULL; }

    int prot = PROT_READ;
    if (dwAccess & FILE_MAP_WRITE) prot |= PROT_WRITE;
    void *addr = mmap(NULL, length, prot, MAP_SHARED, h->obj->fd, (off_t)offset);
    if (addr == MAP_FAILED) return NULL;

    struct view *v = calloc(1, sizeof *v);
    if (!v) { munmap(addr, length); errno = ENOMEM; return NULL; }
    v->addr = addr;
    v->length = length;
    v->obj = h->obj;
    pthread_mutex_lock(&g_lock);
    h->obj->refs++; /* a view keeps the mapping alive after its handle is closed */
    v->next = g_views;
    g_views = v;
    pthread_mutex_unlock(&g_lock);
    errno = 0;
    return addr;
}

/* BOOL UnmapViewOfFile(LPCVOID lpBaseAddress) */
EXPORT int UnmapViewOfFile(void *addr)
{
    pthread_mutex_lock(&g_lock);
    struct view **pv = &g_views;
    while (*pv && (*pv)->addr != addr) pv = &(*pv)->next;
    struct view *v = *pv;
    if (!v) { pthread_mutex_unlock(&g_lock); errno = EINVAL; return 0; }
    *pv = v->next;
    munmap(v->addr, v->length);
    object_release(v->obj);
    pthread_mutex_unlock(&g_lock);
    free(v);
    return 1;
}

/* void CopyMemory(PVOID Destination, const VOID *Source, SIZE_T Length) */
EXPORT void CopyMemory(void *destination, const void *source, int length)
{
    if (length > 0) memmove(destination, source, (size_t)length);
}
