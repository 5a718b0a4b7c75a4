using System;
using System.Runtime.InteropServices;
using GalvoMex;
using ELROVAN.WindowManagement;
using Native;

namespace VDXClient
{
    public class Helpers
    {
        /// <summary>
        /// Value passed to GetRandomRgn to copy the system clipping region.
        /// </summary>
        private const int SYSRGN = 4;

        public enum RgnResult
        {
            ERROR = 0, 
            NULLREGION = 1, 
            SIMPLEREGION = 2, 
            COMPLEXREGION = 3
        }

        /// <summary>
        /// This structure is used to return coordinates of a 
        /// rectangle. The WIN32 API uses structures heavily, 
        /// and the corresponding .NET structure would be of type RECT.
        /// Left is the X coordinate of upper left corner, top is the Y 
        /// coordinate of the upper left corner, right is the X coordinate  
        /// of the lower right corner, bottom is the Y coordinate of lower 
        /// right corner
        /// </summary>
        private struct RECT
        {
            #region Fields

            public int left;
            public int top;
            public int right;
            public int bottom;

            #endregion
        }

        public enum CombineRgnStyles
        {
            RGN_AND = 1, 
            RGN_OR, 
            RGN_XOR, 
            RGN_DIFF, 
            RGN_COPY, 
            RGN_MIN = RGN_AND, 
            RGN_MAX = RGN_COPY, 
        } ;

        #region Methods

        /// <summary>
        /// The CombineRgn function combines two regions and stores the result in a third region. 
        /// The three regions must have been previously created by using one of the region creation functions 
        /// </summary>
        /// <param name="hrgnDest">Handle to a new region with dimensions defined by combining 
        /// two other regions. (This region must exist before CombineRgn is called.)</param>
        /// <param name="hrgnSrc1">Handle to the first of two regions to be combined</param>
        /// <param name="hrgnSrc2">Handle to the second of two regions to be combined.</param>
        /// <param name="fnCombineMode">Specifies a mode indicating how the two regions will be combined</param>
        /// <returns>
        /// NULLREGION|SIMPLEREGION|COMPLEXREGION|ERROR
        /// </returns>
        [DllImport("gdi32.dll")]
        public static extern int CombineRgn(IntPtr hrgnDest, IntPtr hrgnSrc1, IntPtr hrgnSrc2, 
                                            CombineRgnStyles fnCombineMode);

        /// <summary>
        /// The CreateRectRgn function creates a rectangular region.
        /// </summary>
        /// <param name="X1">Specifies the x-coordinate of the upper-left corner of the region in device units</param>
        /// <param name="Y1">Specifies the y-coordinate of the upper-left corner of the region in device units</param>
        /// <param name="X2">Specifies the x-coordinate of the lower-right corner of the region in device units</param>
        /// <param name="Y2">Specifies the y-coordinate of the lower-right corner of the region in device units</param>
        /// <returns>
        /// hrgn - Identifies a new rectangular region.
        /// </returns>
        [DllImport("gdi32.dll")]
        public static extern IntPtr CreateRectRgn(int X1, int Y1, int X2, int Y2);

        /// <summary>
        /// The GetRandomRgn function copies the system clipping region of a specified 
        /// device context to a specific region
        /// </summary>
        /// <param name="hdc">Identifies the device context</param>
        /// <param name="hrgn">Identifies an existing region. Before the function call, 
        /// the region identified by the hrgn parameter is initialized to a null region.</param>
        /// <param name="iNum">If equal to SYSRGN, the random region is copied to hrgn, and the 
        /// return value specifies the success or failure of the function. If -1,
        /// the clipping region specified by hdc is copied. If 1, the function 
        /// retrieves the meta clip region.</param>
        /// <returns>
        /// 1 - The function succeeded.<br/>
        /// 0 - The function succeeded, but the clipping region for the specified 
        /// device context is not set or exists outside current system clipping region.<br/>
        /// -1 - The function failed.<br/>
        /// </returns>
        [DllImport("gdi32.dll")]
        private static extern int GetRandomRgn(IntPtr hdc, IntPtr hrgn, int iNum);

        /// <summary>
        /// The GetSessionMask function retrieves a mask of the visible enabled windows 
        /// of the session.
        /// </summary>
        /// <param name="ptr">Array of intPtr windows handles of provided by reference</param>
        /// <param name="hRgn">Handle to a region that must have been previously created</param>
        /// <returns>
        /// Zero for no windows are enabled or visible, otherwise the number of handles in the array
        /// </returns>
        [DllImport("BelreTro_x64.dll", EntryPoint = "GetSessionMask")]
        static extern int GetSessionMask_x64(IntPtr[] ptr, IntPtr hRgn);

        /// <summary>
        /// The GetSessionMask function retrieves a mask of the visible enabled windows 
        /// of the session.
        /// </summary>
        /// <param name="ptr">Array of intPtr windows handles of provided by reference</param>
        /// <param name="hRgn">Handle to a region that must have been previously created</param>
        /// <returns>
        /// Zero for no windows are enabled or visible, otherwise the number of handles in the array
        /// </returns>
        [DllImport("BelreTro_x86.dll", EntryPoint = "GetSessionMask")]
        static extern int GetSessionMask_x86(IntPtr[] ptr, IntPtr hRgn);

        public static int GetSessionMask(IntPtr[] ptr, IntPtr hRgn)
        {
            if (IntPtr.Size == 8)
            {
                // 64 bit
                return GetSessionMask_x64(ptr, hRgn);
            }
            else
            {
                // 32 bit
                return GetSessionMask_x86(ptr, hRgn);
            }
        }

        /// <summary>
        /// The GetWindowDC function retrieves the device context (DC) for the entire 
        /// window, including title bar, menus, and scroll bars. 
        /// A window device context permits painting anywhere in a window, 
        /// because the origin of the device context is the upper-left corner of the window instead of 
        /// the client area.
        /// GetWindowDC assigns default attributes to the window device context each time it retrieves the DC. 
        /// Previous attributes are lost.
        /// Be sure to call the ReleaseDC function to release the window Device Context after painting. 
        /// Unreleased DC's cause memory leaks. There are only five common device contexts and they are 
        /// seldom freed by Windows until your program releases them.
        /// </summary>
        /// <param name="hwnd">Handle to the window with a device context that is to be retrieved</param>
        /// <returns>If the function succeeds, the return value is the window device context.<br/>
        /// If the function fails, the return value is NULL, indicating an error or 
        /// an invalid hwnd parameter.
        /// </returns>
        [DllImport("user32.dll")]
        private static extern IntPtr GetWindowDC(IntPtr hwnd);

        /// <summary>
        /// The GetWindowRect function retrieves the dimensions of the bounding rectangle of 
        /// the specified window. The dimensions are given in screen coordinates that 
        /// are relative to the upper-left corner of the screen.
        /// </summary>
        /// <param name="hwnd">Handle to the window.</param>
        /// <param name="rect">Receives the screen coordinates of the window.</param>
        /// <returns>True/False depending on success or failure</returns>
        [DllImport("user32.dll", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern bool GetWindowRect(IntPtr hwnd, ref RECT rect);

        /// <summary>
        /// Retrieves a handle identifying a copy of the complete region that is 
        /// clipped within a window's boundaries. 
        /// </summary>
        /// <param name="hWnd">Handle to the window</param>
        /// <param name="hRgn">Handle to the region that receives the copy</param>
        /// <returns>NULLREGION|SIMPLEREGION|COMPLEXREGION|ERROR</returns>
        [DllImport("user32.dll")]
        public static extern int GetWindowRgn(IntPtr hWnd, IntPtr hRgn);

        /// <summary>
        /// The OffsetRgn function moves a region by the specified offsets
        /// </summary>
        /// <param name="hrgn">Identifies the region to be moved.</param>
        /// <param name="nXOffset">Specifies the number of logical units to move left 
        /// or right.</param>
        /// <param name="nYOffset">Specifies the number of logical units to move up or down.</param>
        /// <returns>
        /// NULLREGION|SIMPLEREGION|COMPLEXREGION|ERROR
        /// </returns>
        [DllImport("gdi32.dll")]
        public static extern int OffsetRgn(IntPtr hrgn, int nXOffset, int nYOffset);

        /// <summary>
        /// The ReleaseDC function releases a device context (DC), 
        /// freeing it for use by other applications. 
        /// The effect of ReleaseDC depends on the type of device context.
        /// </summary>
        /// <param name="hwnd">Handle the window whose device context is to be released</param>
        /// <param name="hdc">Handle of the device context to be released</param>
        /// <returns>The return value indicates whether the device context is released. 
        /// If the device context is released, the return value is 1.<br/>
        /// If the device context is not released, the return value is zero.</returns>
        [DllImport("user32.dll")]
        private static extern IntPtr ReleaseDC(IntPtr hwnd, IntPtr hdc);

        /// <summary>
        /// Enables or disables Desktop Window Manager composition.
        /// </summary>
        /// <param name="fEnable">True enable composition, false to disable composition</param>
        /// <returns>A successful function call if no error</returns>
        [DllImport("dwmapi.dll", PreserveSig = false)]
        private static extern int DwmEnableComposition(bool fEnable);

        /// <summary>
        /// The EqualRgn function determines whether two regions are equal. Two regions are equal 
        /// if they are the same size and shape.
        /// </summary>
        /// <param name="hSrcRgn1">Identifies the first region to be compared</param>
        /// <param name="hSrcRgn2">Identifies the second region to be compared</param>
        /// <returns>True if equal; False if not equal</returns>
        [DllImport("gdi32.dll")]
        public static extern bool EqualRgn(IntPtr hSrcRgn1, IntPtr hSrcRgn2);

        /// <summary>
        /// The DeleteObject function deletes a logical pen, brush, font, bitmap, region, or palette, 
        /// freeing all system resources associated with the object. 
        /// After the object is deleted, the specified handle is no longer valid.
        /// </summary>
        /// <param name="hObject">Identifies a logical pen, brush, font, bitmap, region, or palette</param>
        /// <returns>True if function success.<br/>
        /// False if the specified handle is not valid or is currently selected into a DC. 
        /// </returns>
        [DllImport("gdi32.dll")]
        public static extern bool DeleteObject(IntPtr hObject);

        [DllImport("gdi32.dll")]
        public static extern bool SetRectRgn(IntPtr hrgn, int nLeftRect, int nTopRect, int nRightRect, int nBottomRect);

        /// <summary>
        /// This function sets the window region of a window.
        /// </summary>
        /// <param name="hWnd">Handle to the window whose window region is to be set</param>
        /// <param name="hRgn">Handle to a region. The function sets the window region of the window 
        /// to this region. If hRgn is NULL, the function sets the window region to NULL.</param>
        /// <param name="bRedraw">Specifies whether the window is redrawn once the new window region is set</param>
        /// <returns>The return value is 1 if the function is successful. 
        /// Otherwise, it is 0 or an error value (such as SYSRGN) 
        /// </returns>
        [DllImport("user32.dll")]
        public static extern int SetWindowRgn(IntPtr hWnd, IntPtr hRgn, bool bRedraw);

        /// <summary>
        /// Remove the region on the supplied hWnd
        /// </summary>
        /// <param name="hWnd">IntPtr window handle</param>
        public static void RemoveWindowRegion(IntPtr hWnd)
        {
            if (Win32WindowHelper.IsWindow(hWnd))
            {
                SetWindowRgn(hWnd, IntPtr.Zero, true);
            }
        }

        /// <summary>
        /// Applies the region onto the window
        /// </summary>
        /// <param name="hWnd">IntPtr window handle</param>
        /// <param name="region">Region</param>
        public static void SetWindowRegion(IntPtr hWnd, System.Drawing.Region region)
        {
            // Check if the window is available, we need to do this to avoid crash if other process
            // has started closing the window we are working with
            if (Win32WindowHelper.IsWindow(hWnd))
            {
                try
                {
                    using (System.Drawing.Graphics g = System.Drawing.Graphics.FromHwnd(hWnd))
                    {
                        IntPtr hregion = region.GetHrgn(g);
                        if (SetWindowRgn(hWnd, hregion, true) == 0)
                        {
                            Tracer.TraceDebug("Failed bind region to window.");
                        }

                        if (hregion != IntPtr.Zero)
                        {
                            // Free the allocated region handle
                            region.ReleaseHrgn(hregion);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Tracer.Trace("Failed Setting Region on window handle: {0}", ex.Message);
                }
            }
        }

        /// <summary>
        /// Copies the system clipping region of the device context of the 
        /// specified window into a newly created region.
        /// </summary>
        /// <param name="hWnd">The handle of the window to get the visible bounds of.</param>
        /// <returns>
        /// hrgn - Handle to the visible region of the window
        /// </returns>
        public static IntPtr GetVisibleRgn(IntPtr hWnd)
        {
            IntPtr result = CreateRectRgn(0, 0, 0, 0);
            IntPtr hdc = GetWindowDC(hWnd);
            GetRandomRgn(hdc, result, SYSRGN);
            ReleaseDC(hWnd, hdc);
            return result;
        }
        #endregion
    }
}
