/*
 * Stand-in for the registry and event entry points of advapi32.dll and kernel32.dll, which do
 * not exist on Linux. Each export hands the call on to the C# stand-in (Win32Stub.cs in this
 * folder), which keeps keys in Mono's Microsoft.Win32.Registry. On the first call the library
 * loads that assembly from its own folder through the embedding API of the running mono, and the
 * assembly fills the table of function pointers below.
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <libgen.h>
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <string.h>

typedef struct
{
    int32_t (*RegOpenKeyEx)(uint32_t hKey, const char *sSubKey, uint32_t nOptions, uint32_t nAccess, uint32_t *phKey);
    int32_t (*RegQueryValueEx)(uint32_t hKey, const char *sValueName, uint32_t nReserved, uint32_t *pnType, uint8_t *pData, uint32_t *pnSize);
    int32_t (*RegSetValueEx)(uint32_t hKey, const char *sValueName, uint32_t nReserved, uint32_t nType, const uint8_t *pData, uint32_t nSize);
    int32_t (*RegCloseKey)(uint32_t hKey);
    int32_t (*RegNotifyChangeKeyValue)(uint32_t hKey, int32_t bWatchSubtree, uint32_t nFilter, uint32_t hEvent, int32_t bAsynchronous);
    uint32_t (*CreateEvent)(uint32_t nAttributes, int32_t bManualReset, int32_t bInitialState, const char *sName);
    int32_t (*SetEvent)(uint32_t hEvent);
    int32_t (*WaitForSingleObject)(uint32_t hHandle, uint32_t nMilliseconds);
    int32_t (*CloseHandle)(uint32_t hObject);
} StubTable;

static StubTable s_table;
static pthread_once_t s_once = PTHREAD_ONCE_INIT;

typedef void *(*DomainGet)(void);
typedef void *(*ThreadAttach)(void *);
typedef void *(*AssemblyOpen)(void *, const char *);
typedef void *(*AssemblyGetImage)(void *);
typedef void *(*ClassFromName)(void *, const char *, const char *);
typedef void *(*MethodFromName)(void *, const char *, int);
typedef void *(*RuntimeInvoke)(void *, void *, void **, void **);

/* Loads Quest.Compare.General.Sys.Win32Stub.dll beside this library and calls Win32Stub.Register. */
static void LoadManagedStub(void)
{
    Dl_info info;
    char sPath[4096];
    if (!dladdr((void *)&LoadManagedStub, &info) || info.dli_fname == NULL)
        return;
    strncpy(sPath, info.dli_fname, sizeof(sPath) - 1);
    sPath[sizeof(sPath) - 1] = 0;
    char sFile[4200];
    snprintf(sFile, sizeof(sFile), "%s/Quest.Compare.General.Sys.Win32Stub.dll", dirname(sPath));

    DomainGet domainGet = (DomainGet)dlsym(RTLD_DEFAULT, "mono_domain_get");
    ThreadAttach threadAttach = (ThreadAttach)dlsym(RTLD_DEFAULT, "mono_thread_attach");
    AssemblyOpen assemblyOpen = (AssemblyOpen)dlsym(RTLD_DEFAULT, "mono_domain_assembly_open");
    AssemblyGetImage getImage = (AssemblyGetImage)dlsym(RTLD_DEFAULT, "mono_assembly_get_image");
    ClassFromName classFromName = (ClassFromName)dlsym(RTLD_DEFAULT, "mono_class_from_name");
    MethodFromName methodFromName = (MethodFromName)dlsym(RTLD_DEFAULT, "mono_class_get_method_from_name");
    RuntimeInvoke runtimeInvoke = (RuntimeInvoke)dlsym(RTLD_DEFAULT, "mono_runtime_invoke");
    if (!domainGet || !threadAttach || !assemblyOpen || !getImage || !classFromName || !methodFromName || !runtimeInvoke)
        return;

    void *domain = domainGet();
    threadAttach(domain);
    void *assembly = assemblyOpen(domain, sFile);
    if (assembly == NULL)
        return;
    void *klass = classFromName(getImage(assembly), "Quest.Compare.General.Sys.Stubs", "Win32Stub");
    void *method = klass ? methodFromName(klass, "Register", 1) : NULL;
    if (method == NULL)
        return;
    void *pTable = &s_table;
    void *args[1] = { &pTable };
    runtimeInvoke(method, NULL, args, NULL);
}

static StubTable *Table(void)
{
    pthread_once(&s_once, LoadManagedStub);
    return &s_table;
}

/* Where the managed part could not be loaded each call fails (ERROR_INVALID_FUNCTION for the registry). */
#define STUB_CALL(name, fail, ...) (Table()->name ? Table()->name(__VA_ARGS__) : (fail))

int32_t RegOpenKeyEx(uint32_t hKey, const char *sSubKey, uint32_t nOptions, uint32_t nAccess, uint32_t *phKey)
{
    return STUB_CALL(RegOpenKeyEx, 1, hKey, sSubKey, nOptions, nAccess, phKey);
}

int32_t RegQueryValueEx(uint32_t hKey, const char *sValueName, uint32_t nReserved, uint32_t *pnType, uint8_t *pData, uint32_t *pnSize)
{
    return STUB_CALL(RegQueryValueEx, 1, hKey, sValueName, nReserved, pnType, pData, pnSize);
}

int32_t RegSetValueEx(uint32_t hKey, const char *sValueName, uint32_t nReserved, uint32_t nType, const uint8_t *pData, uint32_t nSize)
{
    return STUB_CALL(RegSetValueEx, 1, hKey, sValueName, nReserved, nType, pData, nSize);
}

int32_t RegCloseKey(uint32_t hKey)
{
    return STUB_CALL(RegCloseKey, 1, hKey);
}

int32_t RegNotifyChangeKeyValue(uint32_t hKey, int32_t bWatchSubtree, uint32_t nFilter, uint32_t hEvent, int32_t bAsynchronous)
{
    return STUB_CALL(RegNotifyChangeKeyValue, 1, hKey, bWatchSubtree, nFilter, hEvent, bAsynchronous);
}

uint32_t CreateEvent(uint32_t nAttributes, int32_t bManualReset, int32_t bInitialState, const char *sName)
{
    return STUB_CALL(CreateEvent, 0, nAttributes, bManualReset, bInitialState, sName);
}

int32_t SetEvent(uint32_t hEvent)
{
    return STUB_CALL(SetEvent, 0, hEvent);
}

int32_t WaitForSingleObject(uint32_t hHandle, uint32_t nMilliseconds)
{
    return STUB_CALL(WaitForSingleObject, -1, hHandle, nMilliseconds);
}

int32_t CloseHandle(uint32_t hObject)
{
    return STUB_CALL(CloseHandle, 0, hObject);
}
