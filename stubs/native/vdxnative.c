/*
 * Stand-in for the Windows system libraries (user32, gdi32, kernel32, advapi32, mpr, winspool,
 * setupapi) and the project's BelreTro helper library that the code calls through P/Invoke, for
 * Mono on Linux only (mapped by the <dllmap> lines in App.config and in the Launcher's
 * App.config). It holds only the entry points that the start or a job needs, and answers as a
 * Windows desktop with no other windows, no network connections and 96 dpi would: calls succeed,
 * lookups find nothing.
 */

#include <stdint.h>

#define ERROR_NOT_CONNECTED 2250

/* Names arrive as UTF-8 or UTF-16 depending on the declaration; both give the same hash for the
 * same ASCII name. */
static unsigned int hash_name(const unsigned char *name)
{
    unsigned int hash = 2166136261u;
    int wide = name[0] != 0 && name[1] == 0;
    for (; *name; name += wide ? 2 : 1)
        hash = (hash ^ *name) * 16777619u;
    return hash;
}

/* mpr: a local path is on no network connection, so it has no universal name. */
int WNetGetUniversalName(const void *localPath, int infoLevel, void *buffer, int *bufferSize)
{
    return ERROR_NOT_CONNECTED;
}

/* gdi32: a 1024x768 screen at 96 dpi, not scaled. */
int GetDeviceCaps(void *hdc, int index)
{
    switch (index)
    {
    case 8: case 118: return 1024;   /* HORZRES, DESKTOPHORZRES */
    case 10: case 117: return 768;   /* VERTRES, DESKTOPVERTRES */
    case 88: case 90: return 96;     /* LOGPIXELSX, LOGPIXELSY */
    default: return 0;
    }
}

/* user32: registered messages are numbered from the name, the same in every process. */
unsigned int RegisterWindowMessage(const unsigned char *name) { return 0xC000 + hash_name(name) % 0x3FFF; }
unsigned int RegisterWindowMessageW(const unsigned char *name) { return RegisterWindowMessage(name); }
intptr_t ChangeWindowMessageFilter(unsigned int message, unsigned int flag) { return 1; }

static intptr_t next_hook = 1;
intptr_t SetWinEventHook(unsigned int eventMin, unsigned int eventMax, void *module, void *proc,
                         unsigned int processId, unsigned int threadId, unsigned int flags) { return next_hook++; }
int UnhookWinEvent(intptr_t hook) { return 1; }
int RegisterShellHookWindow(void *hwnd) { return 1; }
int DeregisterShellHookWindow(void *hwnd) { return 1; }

/* user32: no other window is found. */
void *FindWindow(const void *className, const void *windowName) { return 0; }
void *FindWindowW(const void *className, const void *windowName) { return 0; }
void *FindWindowEx(void *parent, void *childAfter, const void *className, const void *windowName) { return 0; }
void *FindWindowExW(void *parent, void *childAfter, const void *className, const void *windowName) { return 0; }
int ShowWindow(void *hwnd, int command) { return 0; }
void *SetParent(void *child, void *newParent) { return 0; }
int EnumWindows(void *callback, intptr_t param) { return 1; }
int EnumChildWindows(void *parent, void *callback, intptr_t param) { return 1; }
int GetClassName(void *hwnd, char *buffer, int size) { if (size > 0) buffer[0] = 0; return 0; }
int GetClassNameW(void *hwnd, uint16_t *buffer, int size) { if (size > 0) buffer[0] = 0; return 0; }
int IsWindow(void *hwnd) { return 0; }
int GetWindowInfo(void *hwnd, void *info) { return 0; }
int SetForegroundWindow(void *hwnd) { return 1; }
int SetWindowPos(void *hwnd, void *insertAfter, int x, int y, int cx, int cy, unsigned int flags) { return 1; }

/* user32: the input desktop opens (the workstation is not locked); screen saver settings are taken. */
static intptr_t next_handle = 0x1000;
void *OpenInputDesktop(unsigned int flags, int inherit, unsigned int access) { return (void *)next_handle++; }
int CloseDesktop(void *desktop) { return 1; }
int SystemParametersInfo(unsigned int action, unsigned int param, void *pvParam, unsigned int winIni) { return 1; }
int SystemParametersInfoW(unsigned int action, unsigned int param, void *pvParam, unsigned int winIni) { return 1; }
void *GetDesktopWindow(void) { return (void *)0x10010; }
intptr_t SendMessage(void *hwnd, unsigned int msg, intptr_t wParam, intptr_t lParam) { return 0; }
intptr_t SendMessageW(void *hwnd, unsigned int msg, intptr_t wParam, intptr_t lParam) { return 0; }
int SetWindowRgn(void *hwnd, void *region, int redraw) { return 1; }
int GetWindowPlacement(void *hwnd, void *placement) { return 0; }
int GetWindowRect(void *hwnd, int *rect) { rect[0] = rect[1] = rect[2] = rect[3] = 0; return 0; }
void *GetParent(void *hwnd) { return 0; }
void *GetWindow(void *hwnd, unsigned int command) { return 0; }
void *GetAncestor(void *hwnd, unsigned int flags) { return 0; }
unsigned int GetWindowThreadProcessId(void *hwnd, unsigned int *processId) { if (processId) *processId = 0; return 0; }
int IsIconic(void *hwnd) { return 0; }
int BringWindowToTop(void *hwnd) { return 1; }
int IsZoomed(void *hwnd) { return 0; }
int IsWindowVisible(void *hwnd) { return 0; }
int IsWindowEnabled(void *hwnd) { return 1; }
intptr_t GetWindowLong(void *hwnd, int index) { return 0; }
intptr_t GetWindowLongPtr(void *hwnd, int index) { return 0; }
int GetWindowTextLength(void *hwnd) { return 0; }
int GetWindowText(void *hwnd, char *buffer, int size) { if (size > 0) buffer[0] = 0; return 0; }
int GetWindowTextW(void *hwnd, uint16_t *buffer, int size) { if (size > 0) buffer[0] = 0; return 0; }
int UnhookWindowsHookEx(void *hook) { return 1; }
intptr_t SendMessageTimeout(void *hwnd, unsigned int msg, uintptr_t wParam, const void *lParam, unsigned int flags, unsigned int timeout, uintptr_t *result) { if (result) *result = 0; return 1; }

/* user32: no window is in the foreground; a window has no system menu or popup of its own and
 * was not flashing; foreground and z-order changes succeed; threads other than 0 take messages. */
void *GetForegroundWindow(void) { return 0; }
void *GetSystemMenu(void *hwnd, int revert) { return 0; }
void *GetLastActivePopup(void *hwnd) { return hwnd; }
int FlashWindowEx(void *flashInfo) { return 0; }
int PostThreadMessage(unsigned int thread, unsigned int msg, uintptr_t wParam, intptr_t lParam) { return thread != 0; }
int LockSetForegroundWindow(unsigned int lockCode) { return 1; }
int AllowSetForegroundWindow(int processId) { return 1; }

/* gdi32: regions are handles that are made and deleted. */
void *CreateRectRgn(int left, int top, int right, int bottom) { return (void *)next_handle++; }
int DeleteObject(void *object) { return 1; }

/* mpr: connections are made and cancelled; none is enumerated. */
int WNetAddConnection2A(void *netResource, const char *password, const char *username, unsigned int flags) { return 0; }
int WNetCancelConnection2A(const char *name, unsigned int flags, int force) { return 0; }
int WNetGetConnection(const void *localDrive, void *remoteName, int *length) { return ERROR_NOT_CONNECTED; }
int WNetOpenEnum(int scope, int type, int usage, void *netResource, intptr_t *handle) { *handle = next_handle++; return 0; }
int WNetEnumResource(intptr_t handle, int *count, void *buffer, int *bufferSize) { *count = 0; return 259; /* ERROR_NO_MORE_ITEMS */ }
int WNetCloseEnum(intptr_t handle) { return 0; }

/* winspool: no printer is installed and none is the default; connections are made and deleted. */
int AddPrinterConnection(const void *name) { return 1; }
int DeletePrinterConnection(const void *name) { return 1; }
int GetDefaultPrinter(void *buffer, int *size) { *size = 0; return 0; }
int SetDefaultPrinter(const void *name) { return 1; }
int EnumPrinters(unsigned int flags, const void *name, unsigned int level, void *buffer, unsigned int size, unsigned int *needed, unsigned int *returned) { *needed = 0; *returned = 0; return 1; }
int OpenPrinter(const void *name, void **printer, void *defaults) { *printer = 0; return 0; }
int GetPrinter(void *printer, unsigned int level, void *buffer, unsigned int size, unsigned int *needed) { *needed = 0; return 0; }
int ClosePrinter(void *printer) { return 1; }

/* setupapi: the device sets are empty. */
void *SetupDiGetClassDevs(void *classGuid, const void *enumerator, void *parent, unsigned int flags) { return (void *)next_handle++; }
void *SetupDiGetClassDevsW(void *classGuid, const void *enumerator, void *parent, unsigned int flags) { return SetupDiGetClassDevs(classGuid, enumerator, parent, flags); }
int SetupDiEnumDeviceInterfaces(void *set, void *info, void *guid, int index, void *data) { return 0; }
int SetupDiGetDeviceInterfaceDetail(void *set, void *interfaceData, void *detail, int size, int *required, void *info) { if (required) *required = 0; return 0; }
int SetupDiEnumDeviceInfo(void *set, int index, void *data) { return 0; }
int SetupDiDestroyDeviceInfoList(void *set) { return 1; }

/* kernel32: no named event exists; handles close; the file system is not redirected. */
void *OpenEvent(unsigned int access, int inherit, const void *name) { return 0; }
void *OpenEventW(unsigned int access, int inherit, const void *name) { return 0; }
int SetEvent(void *event) { return 1; }
int CloseHandle(void *handle) { return 1; }
int Wow64DisableWow64FsRedirection(void **oldValue) { *oldValue = 0; return 1; }
int Wow64RevertWow64FsRedirection(void *oldValue) { return 1; }
unsigned int GetPrivateProfileString(const void *section, const void *key, const void *def, void *buffer, unsigned int size, const void *file) { if (size > 0) *(char *)buffer = 0; return 0; }
int QueryDosDevice(const void *deviceName, void *targetPath, int max) { return 0; }

/* advapi32: a registry key opens for watching; no change is ever reported. */
int RegOpenKeyEx(void *key, const void *subKey, unsigned int options, int access, intptr_t *result) { *result = next_handle++; return 0; }
int RegNotifyChangeKeyValue(intptr_t key, int subtree, unsigned int filter, void *event, int asynchronous) { return 0; }
int RegCloseKey(intptr_t key) { return 0; }

/* BelreTro (the project's helper library): no window of the session is visible, so the mask is empty. */
int GetSessionMask(void **windows, void *region) { return 0; }
