/*
 * Stand-in for the Windows system libraries (user32, gdi32, kernel32, mpr) that the code calls
 * through P/Invoke, for Mono on Linux only (mapped by the <dllmap> lines in App.config). It holds
 * only the entry points that the start or a job needs, and answers as a Windows desktop with no
 * other windows, no network connections and 96 dpi would: calls succeed, lookups find nothing.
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

/* issue-12 jobs */
int IsIconic(void *hwnd) { return 0; }
static intptr_t next_region = 1;
intptr_t CreateRectRgn(int left, int top, int right, int bottom) { return next_region++; }
int DeleteObject(intptr_t handle) { return 1; }
int BringWindowToTop(void *hwnd) { return 1; }
unsigned int GetWindowThreadProcessId(void *hwnd, unsigned int *processId) { if (processId) *processId = 0; return 0; }
int GetWindowPlacement(void *hwnd, void *placement) { return 0; }
void *GetParent(void *hwnd) { return 0; }
void *GetWindow(void *hwnd, unsigned int command) { return 0; }
void *GetAncestor(void *hwnd, unsigned int flags) { return 0; }
int GetWindowRect(void *hwnd, int *rect) { return 0; }
int IsZoomed(void *hwnd) { return 0; }
int IsWindowVisible(void *hwnd) { return 0; }
int IsWindowEnabled(void *hwnd) { return 1; }
intptr_t GetWindowLong(void *hwnd, int index) { return 0; }
intptr_t GetWindowLongPtr(void *hwnd, int index) { return 0; }
int GetWindowTextLength(void *hwnd) { return 0; }
int GetWindowText(void *hwnd, char *buffer, int size) { if (size > 0) buffer[0] = 0; return 0; }
int GetWindowTextW(void *hwnd, uint16_t *buffer, int size) { if (size > 0) buffer[0] = 0; return 0; }
