/*
 * Stand-in for the Windows system libraries that the code calls through P/Invoke, for Mono on
 * Linux only (mapped by the <dllmap> lines in App.config). It holds only the entry points that
 * a job needs, and answers as a Windows machine with no network connections would.
 */

#define ERROR_NOT_CONNECTED 2250

/* mpr: a local path is on no network connection, so it has no universal name. */
int WNetGetUniversalName(const void *localPath, int infoLevel, void *buffer, int *bufferSize)
{
    return ERROR_NOT_CONNECTED;
}
