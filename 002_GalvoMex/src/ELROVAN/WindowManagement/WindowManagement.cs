using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Management;
using System.Runtime.InteropServices;
using GalvoMex;
using ELROVAN.OperatingSystem.Interop;
using ELROVAN.WindowManagement.Interop;
using Native.Structs;

namespace ELROVAN.WindowManagement
{
    /// <summary>
    /// Obtained through the GetWindowInfo() function
    /// </summary>
    internal struct WINDOWINFO
    {
        /// size of the structure
        public uint cbSize;

        /// window borders
        public RECT rcWindow;
        /// inner rectangle
        public RECT rcClient;
        /// window styles
        public uint dwStyle;
        /// extended window styles
        public uint dwExStyle;
        /// window status
        public uint dwWindowStatus;
        /// width of the window border
        public uint cxWindowBorders;
        /// height of the window border
        public uint cyWindowBorders;
        /// window class
        public ushort atomWindowType;
        /// window creator
        public ushort wCreatorVersion;

        /// <summary>
        /// Not really a constructor, but this sets the size variable correct
        /// </summary>
        public WINDOWINFO(Boolean? filler)
            : this()   // Allows automatic initialization of "all Other variables"
        {
            // The argument is ignored. A parameter is needed because a C# struct here cannot
            // declare a parameterless constructor.
            cbSize = (UInt32)(Marshal.SizeOf(typeof(WINDOWINFO)));
        }
    }

    /// <summary>
    /// Contains information about the placement of a window on the screen.
    /// </summary>
    
    [Serializable]
    public struct WINDOWPLACEMENT
    {
        /// <summary>
        /// The length of the structure, in bytes. Before calling the GetWindowPlacement or SetWindowPlacement functions, set this member to sizeof(WINDOWPLACEMENT). 
        /// <para>
        /// GetWindowPlacement and SetWindowPlacement fail if this member is not set correctly. 
        /// </para>
        /// </summary>
        public int Length;

        /// <summary>
        /// Specifies flags that control the position of the minimized window and the method by which the window is restored.
        /// </summary>
        public int Flags;

        /// <summary>
        /// The current show state of the window.
        /// </summary>
        public ShowWindowCommand ShowCmd;

        /// <summary>
        /// The coordinates of the window's upper-left corner when the window is minimized.
        /// </summary>
        public POINT MinPosition;

        /// <summary>
        /// The coordinates of the window's upper-left corner when the window is maximized.
        /// </summary>
        public POINT MaxPosition;

        /// <summary>
        /// The window's coordinates when the window is in the restored position.
        /// </summary>
        public RECT NormalPosition;

        /// <summary>
        /// Gets the default (empty) value.
        /// </summary>
        public static WINDOWPLACEMENT Default
        {
            get
            {
                WINDOWPLACEMENT result = new WINDOWPLACEMENT();
                result.Length = Marshal.SizeOf(result);
                return result;
            }
        }
    }

    public partial class TaskbarHelper
    {

        /// <summary>
        /// Values count up from 0 and are sent as raw shell message numbers (ABM_SETSTATE is 10),
        /// so members must not be reordered or inserted.
        /// </summary>
        private enum ABMsg : int
        {
            ABM_NEW = 0,
            ABM_REMOVE,
            ABM_QUERYPOS,
            ABM_SETPOS,
            ABM_GETSTATE,
            ABM_GETTASKBARPOS,
            ABM_ACTIVATE,
            ABM_GETAUTOHIDEBAR,
            ABM_SETAUTOHIDEBAR,
            ABM_WINDOWPOSCHANGED,
            ABM_SETSTATE
        }
        /// <summary>
        /// Field order and types must match the native layout. The IntPtr fields make its size
        /// differ between 32-bit and 64-bit processes, so cbSize is measured at run time.
        /// </summary>
        private struct APPBARDATA
        {
            public int cbSize;
            public IntPtr hWnd;
            public int uCallbackMessage;
            public int uEdge;
            public RECT rc;
            public IntPtr lParam;
        }
        [DllImport("shell32.dll", CallingConvention = CallingConvention.StdCall)]
        private static extern uint SHAppBarMessage(int dwMessage, ref APPBARDATA pData);

        /// <summary>
        /// Methods must stay in vtable order after the IUnknown slots. Reordering or inserting one
        /// would call the wrong entry.
        /// </summary>
        [ComImport,  Guid("56fdf342-fd6d-11d0-958a-006097c9a090"),  InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        private interface ITaskbarList
        {
            void HrInit();

            void AddTab([In] IntPtr hWnd);

            void DeleteTab([In] IntPtr hWnd);

            void ActivateTab([In] IntPtr hWnd);

            void SetActiveAlt([In] IntPtr hWnd);
        }

        private ITaskbarList _taskbarList;

        public TaskbarHelper()
        {
            _taskbarList = (ITaskbarList)(object)new CoTaskbarList();
            // HrInit must be called before any other method of the interface is used.
            _taskbarList.HrInit();
        }

        public void AddTab(IntPtr hWnd)
        {
            _taskbarList.AddTab(hWnd);
        }

        public void DeleteTab(IntPtr hWnd)
        {
            _taskbarList.DeleteTab(hWnd);
        }

        public void ActivateTab(IntPtr hWnd)
        {
            _taskbarList.ActivateTab(hWnd);
        }

        public void SetActiveAlt(IntPtr hWnd)
        {
            _taskbarList.SetActiveAlt(hWnd);
        }

        public static Point GetLocation()
        {
            APPBARDATA abd = new APPBARDATA();
            Point p = new Point();
            try
            {
                abd.hWnd = Win32WindowHelper.FindWindow("Shell_TrayWnd", "");
                // cbSize must be set before the call, because the shell reads it to know the
                // structure's size.
                abd.cbSize = Marshal.SizeOf(abd);
                SHAppBarMessage((int)ABMsg.ABM_GETTASKBARPOS, ref abd);

                Tracer.TraceInfoWithCategory("ELROVAN.WindowManagement", "Bar Position X : {0}, Y : {1}", abd.rc.Left, abd.rc.Top);
                p = new Point(abd.rc.Left, abd.rc.Top);
            }
            catch (Exception ex)
            {
                // After an exception the result stays (0,0), the same value as a bar placed at the
                // origin.
                Tracer.TraceErrorWithCategory("ELROVAN.WindowManagement", "Exception in GetLocation as : {0}", ex.Message);
            }

            return p;
        }

        public static void SetTaskbarVisibility(bool show)
        {
            IntPtr hWndTray = Win32WindowHelper.FindWindow("Shell_TrayWnd", "");
            IntPtr hWndSecondaryTray = Win32WindowHelper.FindWindow("Shell_SecondaryTrayWnd", null);
            // Each tray is checked on its own, so a missing secondary tray, as on a single screen,
            // does not stop the primary one from changing.
            if (hWndTray != IntPtr.Zero)
            {
                Win32WindowHelper.ShowWindow(hWndTray, show ? ShowWindowCommand.SW_SHOWNORMAL : ShowWindowCommand.SW_HIDE);
            }
            if (hWndSecondaryTray != IntPtr.Zero)
            {
                Win32WindowHelper.ShowWindow(hWndSecondaryTray, show ? ShowWindowCommand.SW_SHOWNORMAL : ShowWindowCommand.SW_HIDE);
            }
        }

        public static bool SetState(bool autoHide)
        {
            bool returnValue = false;
            try
            {
                Tracer.TraceDebugWithCategory("ELROVAN.WindowManagement", "Setting autohide to '{0}'", autoHide ? "ON" : "OFF");
                IntPtr hWnd = Win32WindowHelper.FindWindow("Shell_TrayWnd", "");
                if (hWnd != IntPtr.Zero)
                {
                    APPBARDATA abd = new APPBARDATA();
                    abd.hWnd = hWnd;
                    abd.cbSize = Marshal.SizeOf(abd);

                    // ABM_GETSTATE returns the flags from before the change. Comparing with 1 is
                    // true only when auto-hide is the sole flag set, so this records whether
                    // auto-hide was already on.
                    returnValue = SHAppBarMessage((int)ABMsg.ABM_GETSTATE, ref abd) == 1u;

                    // The new state goes in lParam: 1 sets auto-hide and zero sets no flags. The
                    // result of the following ABM_SETSTATE call is not checked.
                    abd.lParam = autoHide == true ? new IntPtr(1) : IntPtr.Zero;

                    SHAppBarMessage((int)ABMsg.ABM_SETSTATE, ref abd);

                    // Returns the state found before this call, not the one just requested.
                    return returnValue;
                }

                // No taskbar window was found, so nothing was changed.
                return false;
            }
            catch (Exception ex)
            {
                Tracer.TraceErrorWithCategory("ELROVAN.WindowManagement", "Exception in SetState as : {0}", ex.Message);
            }

            return returnValue;
        }
    }

}
