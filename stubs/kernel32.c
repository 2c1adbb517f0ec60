/* Stand-in for Windows' kernel32.dll: only LoadLibrary and FreeLibrary, which
 * ComUtilV3.FindComsAsync calls to probe for FTDI's driver, over dlopen and dlclose.
 * Mono reaches it through the dllmap in src/FirmwareUpdate/App.config. */
#include <dlfcn.h>

void *LoadLibrary(const char *name)
{
    return dlopen(name, RTLD_NOW);
}

int FreeLibrary(void *handle)
{
    return handle != 0 && dlclose(handle) == 0;
}
