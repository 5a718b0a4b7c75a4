using System;

namespace ELROVAN.WindowManagement
{
    public static class KeyboardHelper
    {
        private static IntPtr _keyboardHook = IntPtr.Zero;

        /// <summary>
        /// Removes the keyboard hook if one is set.
        /// </summary>
        public static void Stop()
        {
            if (_keyboardHook != IntPtr.Zero)
            {
                Win32HookHelper.UnhookWindowsHookEx(_keyboardHook);
                _keyboardHook = IntPtr.Zero;
            }
        }
    }
}
