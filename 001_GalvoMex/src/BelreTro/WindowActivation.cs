/*
 * Tries to bring a given window, or its last active popup, to the foreground. It reads the Win32
 * thread ids of the current foreground window, the target window and the calling thread. Each id
 * is probed with a zero message, and the form or callee id is cleared when its post fails. The
 * foreground thread's input is then attached to the other threads, the popup is restored or
 * raised, foreground locking is released, and SetForegroundWindow is called. The finally block
 * repeats the attach conditions with detach calls. The method returns false on an exception or
 * when AllowSetForegroundWindow or SetForegroundWindow fails; most other failures are only traced.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using Native;
using Enums = Native.Enums;

using GalvoMex;

namespace BelreTro
{
    public static class WindowActivation
    {
        /// <summary>
        /// Uses new Win32 API's to bring the form to the top.
        /// </summary>
        public static Boolean BringFormToTopExtenderVersion(IntPtr mainWindowHandle)
        {
            // Stays true unless the catch runs; the two early returns give false directly and
            // still pass through finally.
            var success = true;

            // Declared outside the try so the finally block can reuse the same ids to detach.
            var foregroundW32ThreadId = 0U;
            var f = 0;
            var formW32ThreadId = 0U;
            var calleeW32ThreadId = 0U;

            // Set before any attach call, so finally attempts detaching even when an attach
            // failed.
            var threadsAreAttached = false;
            try
            {
                // get the handle of the foreground window  
                var foregroundWindow = User32.GetForegroundWindowAPI();
                // A zero handle is only traced. GetWindowThreadProcessId then returns 0, and the
                // attach block is skipped.
                if (foregroundWindow.Equals(IntPtr.Zero))
                {
                    Tracer.TraceError("GetForegroundWindow failed for {0}", mainWindowHandle.ToInt64());
                }
                
                // processId is first the foreground window's process and is overwritten by the
                // target's on the next call.
                foregroundW32ThreadId = User32.GetWindowThreadProcessId(foregroundWindow, out var processId);
                Tracer.TraceError("currentProc.StartInfo.FileName = {0}, foregroundW32ThreadId = {1}, formThreadId = {2} that PostThreadMessage failed for {3}", processId, foregroundW32ThreadId.ToString(), formW32ThreadId.ToString(), mainWindowHandle.ToInt64());
                formW32ThreadId = User32.GetWindowThreadProcessId(mainWindowHandle, out processId);
                // A native OS thread id, because AttachThreadInput and PostThreadMessage take
                // Win32 ids, not managed thread ids.
                calleeW32ThreadId = (uint)AppDomain.GetCurrentThreadId();

                // Message 0 (WM_NULL) acts as a probe: a failed post clears the id so no attach is
                // tried for that thread.
                if (!User32.PostThreadMessage(formW32ThreadId, 0, UIntPtr.Zero, IntPtr.Zero))
                {
                    f = Marshal.GetLastWin32Error();
                    Tracer.TraceError("GetLastError returned {0} for formThreadId = {1} that PostThreadMessageformThreadId = {1} failed for {2}", f, formW32ThreadId, mainWindowHandle.ToInt64());
                    formW32ThreadId = 0;
                }
                if (!User32.PostThreadMessage(calleeW32ThreadId, 0, UIntPtr.Zero, IntPtr.Zero))
                {
                    f = Marshal.GetLastWin32Error();
                    Tracer.TraceError("GetLastError returned {0} for formThreadId = {1} that PostThreadMessageformThreadId = {1} failed for {2}", f, calleeW32ThreadId, mainWindowHandle.ToInt64());
                    calleeW32ThreadId = 0U;
                }
                // Unlike the form and callee probes, a failure here does not clear
                // foregroundW32ThreadId.
                if (!User32.PostThreadMessage(foregroundW32ThreadId, 0, UIntPtr.Zero, IntPtr.Zero))
                {
                    f = Marshal.GetLastWin32Error();
                    Tracer.TraceError("GetLastError returned {0} for currentProc.StartInfo.FileName = {1}, foregroundW32ThreadId = {2} that PostThreadMessage failed for {3}", f, processId, foregroundW32ThreadId, mainWindowHandle.ToInt64());
                }
                if (foregroundW32ThreadId != 0U)
                {
                    // True unless all three ids are equal. With foreground 10, form 10 and callee
                    // 10 nothing is attached; with foreground 10, form 20 and callee 20 the block
                    // runs.
                    if (foregroundW32ThreadId != formW32ThreadId || foregroundW32ThreadId != calleeW32ThreadId)
                    {
                        threadsAreAttached = true;
                        if (formW32ThreadId != 0U)
                        {
                            if (calleeW32ThreadId != 0U)
                            {
                                // The callee is attached only when it differs from both other
                                // threads. With foreground 10, form 20 and callee 30, both
                                // attachments are made.
                                if (formW32ThreadId != calleeW32ThreadId && foregroundW32ThreadId != calleeW32ThreadId)
                                {
                                    // This trace runs before the call, so it is logged on every
                                    // attempt, not only on failure.
                                    Tracer.TraceError("GetLastError returned {0} that AttachThreadInput failed for {1}", f, mainWindowHandle.ToInt64());
                                    if (!User32.AttachThreadInput(foregroundW32ThreadId, calleeW32ThreadId, true))
                                    {
                                        f = Marshal.GetLastWin32Error();
                                        Tracer.TraceError("GetLastError returned {0} that AttachThreadInput failed for {1}", f, mainWindowHandle.ToInt64());
                                    }
                                }
                            }
                        }
                        if (formW32ThreadId != 0U)
                        {
                            Tracer.TraceError("GetLastError returned {0} that AttachThreadInput that AttachThreadInput failed for {1}", f, mainWindowHandle.ToInt64());
                            if (!User32.AttachThreadInput(foregroundW32ThreadId, formW32ThreadId, true))
                            {
                                f = Marshal.GetLastWin32Error();
                                Tracer.TraceError("GetLastError returned {0} that AttachThreadInput that AttachThreadInput failed for {1}", f, mainWindowHandle.ToInt64());
                            }
                        }
                    }
                }

                // GetLastActivePopup returns the window itself when it owns no active popup, so a
                // modal dialog comes forward instead of its disabled owner.
                var formPopup = User32.GetLastActivePopup(mainWindowHandle);

                // Constant false, so an iconic window always takes the SC_RESTORE branch below.
                const bool isRunningOnVista = false;

                if (User32.IsIconic(formPopup))
                {
                    // SMTO_ABORTIFHUNG with a 1000 ms timeout limits how long a hung target can
                    // block this thread.
                    if (!isRunningOnVista)
                        User32.SendMessageTimeout(formPopup, WindowMessage.WM_SYSCOMMAND, new UIntPtr((uint)Constants.SC_RESTORE), UIntPtr.Zero, Enums.SENDMESSAGETIMEOUTFLAGS.SMTO_ABORTIFHUNG, 1000, out _);
                    else
                        User32.SendMessageTimeout(formPopup, WindowMessage.WM_SYSCOMMAND, new UIntPtr((uint)Constants.SC_MAXIMIZE), UIntPtr.Zero, Enums.SENDMESSAGETIMEOUTFLAGS.SMTO_ABORTIFHUNG, 1000, out _);
                }
                else if (User32.IsZoomed(formPopup))
                {
                    // A maximized window gets SC_MAXIMIZE again, which keeps it maximized while it
                    // is activated.
                    User32.SendMessageTimeout(formPopup, WindowMessage.WM_SYSCOMMAND, new UIntPtr((uint)Constants.SC_MAXIMIZE), UIntPtr.Zero, Enums.SENDMESSAGETIMEOUTFLAGS.SMTO_ABORTIFHUNG, 1000, out _);
                }
                else if (User32.IsWindowEnabled(formPopup))
                {
                    // NOSIZE and NOMOVE keep the window's geometry; only its z-order and
                    // visibility change.
                    User32.SetWindowPos(formPopup, Constants.HWND_TOP, 0, 0, 0, 0, Enums.SETWINDOWPOSFLAGS.SWP_NOSIZE | Enums.SETWINDOWPOSFLAGS.SWP_NOMOVE | Enums.SETWINDOWPOSFLAGS.SWP_SHOWWINDOW);
                }

                // The value 2 is LSFW_UNLOCK; a failure here is traced and the method carries on.
                if (!User32.LockSetForegroundWindow(2))
                {
                    f = Marshal.GetLastWin32Error();
                    Tracer.TraceError("GetLastError returned {0} that LockSetForegroundWindow failed for {1}", f, mainWindowHandle.ToInt64());
                }

                // The value -1 is ASFW_ANY. A failure returns false, but the finally block still
                // detaches.
                if (!User32.AllowSetForegroundWindow(-1))
                {
                    f = Marshal.GetLastWin32Error();
                    Tracer.TraceError("GetLastError returned {0} that AllowSetForegroundWindow failed for {1}", f, mainWindowHandle.ToInt64());
                    return false;
                }

                if (!User32.SetForegroundWindow(formPopup))
                {
                    Tracer.TraceError("GetLastError returned {0} that SetForegroundWindow failed for {1}", f, mainWindowHandle.ToInt64());
                    return false;
                }
                // Raises the popup again after activation, with the same flags as before.
                if (User32.IsWindowEnabled(formPopup))
                {
                    User32.SetWindowPos(formPopup, Constants.HWND_TOP, 0, 0, 0, 0, Enums.SETWINDOWPOSFLAGS.SWP_NOSIZE | Enums.SETWINDOWPOSFLAGS.SWP_NOMOVE | Enums.SETWINDOWPOSFLAGS.SWP_SHOWWINDOW);
                }
                // Pumps the calling thread's pending messages before detaching in finally.
                Application.DoEvents();
            }
            catch (Exception ex)
            {
                Tracer.TraceCritical("GetLastError returned {0} that Unexpected exception ocurred for {1}", ex.Message, mainWindowHandle.ToInt64());
                success = false;
            }
            finally
            {
                // Uses the same conditions as the attach block with false, so each pair attached
                // earlier is detached; the ids are not changed in between.
                if (threadsAreAttached)
                {
                    if (formW32ThreadId != 0U)
                    {
                        if (calleeW32ThreadId != 0U)
                        {
                            if (formW32ThreadId != calleeW32ThreadId && foregroundW32ThreadId != calleeW32ThreadId)
                            {
                                Tracer.TraceError("GetLastError returned {0} that AttachThreadInput failed for {1}", f, mainWindowHandle.ToInt64());
                                if (!User32.AttachThreadInput(foregroundW32ThreadId, calleeW32ThreadId, false))
                                {
                                    f = Marshal.GetLastWin32Error();
                                    Tracer.TraceError("GetLastError returned {0} that AttachThreadInput failed for {1}", f, mainWindowHandle.ToInt64());
                                }
                            }
                        }
                    }
                    if (formW32ThreadId != 0U)
                    {
                        Tracer.TraceError("GetLastError returned {0} that AttachThreadInput that AttachThreadInput failed for {1}", f, mainWindowHandle.ToInt64());
                        if (!User32.AttachThreadInput(foregroundW32ThreadId, formW32ThreadId, false))
                        {
                            f = Marshal.GetLastWin32Error();
                            Tracer.TraceError("GetLastError returned {0} that AttachThreadInput that AttachThreadInput failed for {1}", f, mainWindowHandle.ToInt64());
                        }
                    }
                }
            }
            return success;
        }
    }
}
