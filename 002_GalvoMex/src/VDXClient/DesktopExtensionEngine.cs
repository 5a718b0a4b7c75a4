/*
 * Brings a given top-level window, or its last active popup, to the foreground and top of the
 * z-order using Win32 calls, returning whether that worked. It looks up the threads that own the
 * current foreground window, the target window and the caller, and joins their input queues with
 * AttachThreadInput. Then it restores an iconic window or sends a system command to a zoomed one,
 * adjusts foreground locking and calls SetForegroundWindow. A finally block undoes each input
 * attachment using the same conditions that created it, so the threads are separated again even
 * after an early return or exception.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Native;
using Enums = Native.Enums;
using GalvoMex;

namespace VDXClient
{
    public partial class DesktopExtensionEngine
    {
        public static bool BringFormToTopExtenderVersion(IntPtr mainWindowHandle)
        {
            // Only the catch block sets this to false. The early failure paths return `result`
            // (false) directly instead.
            bool success = true;
            uint threadProcessId = 0;
            uint foregroundProcessId = 0;
            uint currentProcessId = 0;
            int NativeError = 0;
            bool result = false;
            // Tells the finally block whether step 2 was entered, so detaching is attempted only
            // when attaching might have happened.
            bool attached = false;

            try
            {
                // ***
                // 0) Get handles
                IntPtr foregroundWindowHandle = User32.GetForegroundWindowAPI();
                uint processId;
                // A missing foreground window is only logged. The zero handle still goes to the
                // thread lookup below, and a zero thread id from it skips the attach step.
                if (foregroundWindowHandle.Equals(IntPtr.Zero))
                {
                    Tracer.TraceError(EncryptedStrings.Get(37929), new object[] { mainWindowHandle.ToInt64() });
                }

                // ***
                // 1) Retrieve threads of the windows that are currently active and our form
                foregroundProcessId = User32.GetWindowThreadProcessId(foregroundWindowHandle, out processId);

                Tracer.TraceDebug(EncryptedStrings.Get(38100), new object[] { processId, foregroundProcessId.ToString(), mainWindowHandle.ToInt64() });

                // GetWindowThreadProcessId returns the owning thread id and writes the process id
                // to `processId`, so the `...ProcessId` locals hold thread ids. The out value is
                // overwritten here and not used afterwards.
                threadProcessId = User32.GetWindowThreadProcessId(mainWindowHandle, out processId);
                // This is the native id of the calling thread, so it can be compared with the ids
                // returned by GetWindowThreadProcessId.
                currentProcessId = (uint)AppDomain.GetCurrentThreadId();

                // check that the threads are able to receive messages
                if (!User32.PostThreadMessage(threadProcessId, 0, UIntPtr.Zero, IntPtr.Zero))
                {
                    NativeError = Marshal.GetLastWin32Error();
                    Tracer.TraceError(EncryptedStrings.Get(38027), new object[] { NativeError, mainWindowHandle.ToInt64() });
                    // A zero id excludes this thread from both the attach and the detach blocks.
                    threadProcessId = 0;
                }
                if (!User32.PostThreadMessage(currentProcessId, 0, UIntPtr.Zero, IntPtr.Zero))
                {
                    NativeError = Marshal.GetLastWin32Error();
                    Tracer.TraceError(EncryptedStrings.Get(38251), new object[] { NativeError, mainWindowHandle.ToInt64() });
                    currentProcessId = 0;
                }
                // If the foreground thread fails this check, the error is only logged; its id is
                // kept and can still be attached.
                if (!User32.PostThreadMessage(foregroundProcessId, 0, UIntPtr.Zero, IntPtr.Zero))
                {
                    NativeError = Marshal.GetLastWin32Error();
                    Tracer.TraceError(EncryptedStrings.Get(38344), new object[] { NativeError, mainWindowHandle.ToInt64() });
                }

                // ***
                // 2) Attach the foreground thread to our threads
                if ((foregroundProcessId != 0) && ((foregroundProcessId != threadProcessId) || (foregroundProcessId != currentProcessId)))
                {
                    // This is set before any AttachThreadInput call, so the finally block also
                    // tries to detach when an attach fails or throws partway through.
                    attached = true;

                    // The calling thread is attached only when it is known and differs from both
                    // the window's thread and the foreground thread. AttachThreadInput fails when
                    // a thread is attached to itself.
                    if ((threadProcessId != 0) && (currentProcessId != 0) && (threadProcessId != currentProcessId) && (foregroundProcessId != currentProcessId))
                    {
                        Tracer.TraceDebug(EncryptedStrings.Get(38318), new object[] { mainWindowHandle.ToInt64() });
                        if (!User32.AttachThreadInput(foregroundProcessId, currentProcessId, true))
                        {
                            NativeError = Marshal.GetLastWin32Error();
                            Tracer.TraceError(EncryptedStrings.Get(38514), new object[] { NativeError, mainWindowHandle.ToInt64() });
                        }
                    }
                    if (threadProcessId != 0)
                    {
                        Tracer.TraceDebug(EncryptedStrings.Get(38451), new object[] { mainWindowHandle.ToInt64() });
                        if (!User32.AttachThreadInput(foregroundProcessId, threadProcessId, true))
                        {
                            NativeError = Marshal.GetLastWin32Error();
                            Tracer.TraceError(EncryptedStrings.Get(38646), new object[] { NativeError, mainWindowHandle.ToInt64() });
                        }
                    }
                }

                // ***
                // 3) If window is iconified -> Restore it
                IntPtr popupWindowHandle = User32.GetLastActivePopup(mainWindowHandle);
                bool IsPopup = false;

                // Per Win32, GetLastActivePopup returns the window itself when it has no active
                // popup, so these checks act on whichever window was last active.
                if (User32.IsIconic(popupWindowHandle))
                {
                     Tracer.TraceDebug(EncryptedStrings.Get(38583), new object[] { });
                     if (!IsPopup)
                     {
                        // SMTO_ABORTIFHUNG with a 1000 ms timeout means a hung target window
                        // cannot block this thread for more than about a second.
                        User32.SendMessageTimeout(popupWindowHandle, WindowMessage.WM_SYSCOMMAND, new UIntPtr((uint)Constants.SC_RESTORE), UIntPtr.Zero, Enums.SENDMESSAGETIMEOUTFLAGS.SMTO_ABORTIFHUNG, 1000u, out _);
                     }
                     else
                     {
                        User32.SendMessageTimeout(popupWindowHandle, WindowMessage.WM_SYSCOMMAND, new UIntPtr(61488u), UIntPtr.Zero, Enums.SENDMESSAGETIMEOUTFLAGS.SMTO_ABORTIFHUNG, 1000u, out _);
                     }
                }
                else if (User32.IsZoomed(popupWindowHandle))
                {
                    Tracer.TraceDebug(EncryptedStrings.Get(38725), new object[] { });
                    User32.SendMessageTimeout(popupWindowHandle, WindowMessage.WM_SYSCOMMAND, new UIntPtr(61488u), UIntPtr.Zero, Enums.SENDMESSAGETIMEOUTFLAGS.SMTO_ABORTIFHUNG, 1000u, out _);
                }
                else if (User32.IsWindowEnabled(popupWindowHandle))
                {
                     // NOSIZE and NOMOVE keep the window's bounds, so this call only raises it to
                     // the top of the z-order and shows it.
                     User32.SetWindowPos(popupWindowHandle, Constants.HWND_TOP, 0, 0, 0, 0, Enums.SETWINDOWPOSFLAGS.SWP_NOSIZE | Enums.SETWINDOWPOSFLAGS.SWP_NOMOVE | Enums.SETWINDOWPOSFLAGS.SWP_SHOWWINDOW);
                }

                // ***
                // 4) set the window to foreground for our process
                if (!User32.LockSetForegroundWindow(2))
                { 
                   NativeError = Marshal.GetLastWin32Error();
                   Tracer.TraceError(EncryptedStrings.Get(38739), new object[] { NativeError, mainWindowHandle.ToInt64() });
                }

                // A failure here returns false at once. The finally block still runs and detaches
                // the input queues.
                if (!User32.AllowSetForegroundWindow(-1))
                {
                    NativeError = Marshal.GetLastWin32Error();
                    Tracer.TraceError(EncryptedStrings.Get(38681), new object[] { NativeError, mainWindowHandle.ToInt64() });
                    result = false;
                    return result;
                }

                // NativeError is not refreshed before this log, so it carries the last value
                // recorded earlier, or 0.
                if (!User32.SetForegroundWindow(popupWindowHandle))
                { 
                   Tracer.TraceError(EncryptedStrings.Get(38866), new object[] { NativeError, mainWindowHandle.ToInt64() });
                   result = false;
                   return result;
                }

                // The second raise happens after the foreground change and applies only to an
                // enabled window.
                if (User32.IsWindowEnabled(popupWindowHandle))
                {
                    // one more time, so it will be the window on top
                    User32.SetWindowPos(popupWindowHandle, Constants.HWND_TOP, 0, 0, 0, 0, Enums.SETWINDOWPOSFLAGS.SWP_NOSIZE | Enums.SETWINDOWPOSFLAGS.SWP_NOMOVE | Enums.SETWINDOWPOSFLAGS.SWP_SHOWWINDOW);
                }

                // This pumps this thread's pending messages before the finally block detaches the
                // input queues.
                Application.DoEvents();
            }
            catch (Exception e)
            {
                // Any exception in steps 0–4 ends up here. It is logged with the window handle and
                // turns the result into false, and detaching still follows.
                Tracer.TraceCritical(EncryptedStrings.Get(38788), new object[] { e.Message, mainWindowHandle.ToInt64() });

                success = false;
            }
            finally
            {
                // ***
                // always detach windows in finally section to ensure deatching in case of an exception
                if (attached)
                {
                    // The condition is identical to the attach in step 2, and none of the three
                    // ids change after it, so each detach matches exactly one attempted attach.
                    if ((threadProcessId != 0) && (currentProcessId != 0) && (threadProcessId != currentProcessId) && (foregroundProcessId != currentProcessId))
                    {
                        Tracer.TraceDebug(EncryptedStrings.Get(38843), new object[] { mainWindowHandle.ToInt64() });
                        if (!User32.AttachThreadInput(foregroundProcessId, currentProcessId, false))
                        {
                            NativeError = Marshal.GetLastWin32Error();
                            Tracer.TraceError(EncryptedStrings.Get(39038), new object[] { NativeError, mainWindowHandle.ToInt64() });
                        }
                    }
                    if (threadProcessId != 0)
                    {
                        Tracer.TraceDebug(EncryptedStrings.Get(38975), new object[] { mainWindowHandle.ToInt64() });
                        if (!User32.AttachThreadInput(foregroundProcessId, threadProcessId, false))
                        {
                            NativeError = Marshal.GetLastWin32Error();
                            Tracer.TraceError(EncryptedStrings.Get(39045), new object[] { NativeError, mainWindowHandle.ToInt64() });
                        }
                    }
                }
            }

            // This is reached only when the try block completed or threw. The two early returns
            // above exit with false before this line.
            return success;
        }
    }
}
