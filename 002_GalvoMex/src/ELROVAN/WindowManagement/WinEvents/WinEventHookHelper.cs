/*
 * Wraps the user32 SetWinEventHook and UnhookWinEvent calls; the public overloads pass no module
 * handle and zero process and thread ids, so one hook receives the chosen events from every
 * process and thread, and the returned handle is later passed to UnhookWinEvent.
 */
using System;
using System.Runtime.InteropServices;
using ELROVAN.WindowManagement.WinEvents;

namespace ELROVAN.WindowManagement.WinEvents
{
    public static class WinEventHookHelper
    {
        public const int CHILDID_SELF = 0;

        [DllImport("user32.dll")]
        public static extern bool UnhookWinEvent(IntPtr hWinEventHook);

        [DllImport("user32.dll")]
        static extern IntPtr SetWinEventHook(
            WinEvent eventMin,
            WinEvent eventMax,
            IntPtr hmodWinEventProc,
            WinEventDelegate lpfnWinEventProc,
            uint idProcess,
            uint idThread,
            WinEventHookFlags dwFlags);

        /// <summary>
        /// The unmanaged side keeps only a pointer to this callback, so the caller must hold a
        /// reference to the delegate until the hook is removed.
        /// </summary>
        public delegate void WinEventDelegate(
            IntPtr hWinEventHook,
            WinEvent eventType,
            IntPtr hwnd,
            OBJID_Types idObject,
            int idChild,
            uint dwEventThread,
            uint dwmsEventTime);

        public static IntPtr SetWinEventHook(WinEvent eventMin, WinEventDelegate winEventProc, WinEventHookFlags dwFlags = WinEventHookFlags.WINEVENT_OUTOFCONTEXT)
        {
            // eventMin serves as both bounds of the range, so exactly one event type is hooked.
            return SetWinEventHook(eventMin, eventMin, IntPtr.Zero, winEventProc, 0, 0, dwFlags);
        }

        public static IntPtr SetWinEventHook(WinEvent eventMin, WinEvent eventMax, WinEventDelegate winEventProc, WinEventHookFlags dwFlags = WinEventHookFlags.WINEVENT_OUTOFCONTEXT)
        {
            return SetWinEventHook(eventMin, eventMax, IntPtr.Zero, winEventProc, 0, 0, dwFlags);
        }
    }
}
