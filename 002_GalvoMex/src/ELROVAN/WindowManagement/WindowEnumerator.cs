/*
 * Collects the visible top-level windows on the desktop and returns them ordered so that owner
 * windows come before the windows they own. EnumerateAllWindows makes a fresh instance for each
 * call. Enumerate clears the handle list and lets the Win32 enumeration fill it through the
 * EnumTopLevelWindows callback. It then turns each handle into an ELROVANWindowInfo, drops child
 * and hidden windows, and sorts the rest. The callback and Enumerate share the handle list, and
 * one lock guards it.
 */
using System;
using System.Collections.Generic;
using GalvoMex;

namespace ELROVAN.WindowManagement
{
    public class WindowEnumerator
    {
        static WindowEnumerator()
        {
            // Runs once, before the type is first used, so all tracing from this class falls under
            // the WindowManagement category.
            Tracer.AddCategoryAssociation(typeof (WindowEnumerator), "WindowManagement");
        }

        private readonly object _lockMe = new object();
        private readonly List<IntPtr> _windowList = new List<IntPtr>();

        /// <summary>
        /// Private so that instances are only made by EnumerateAllWindows, which gives every call
        /// its own handle list.
        /// </summary>
        private WindowEnumerator()
        {

        }

        public static List<ELROVANWindowInfo> EnumerateAllWindows()
        {
            var win = new WindowEnumerator();
            return win.Enumerate();
        }

        private List<ELROVANWindowInfo> Enumerate()
        {
            lock (_lockMe)
            {
                _windowList.Clear();
            }

            try
            {
                // A failure here goes to the exception handler, and the method carries on with
                // whatever handles the callback had already added.
                Win32WindowHelper.EnumWindows(EnumTopLevelWindows, IntPtr.Zero);
            }
            catch (Exception e)
            {
                ExceptionHandler.HandleException(e);
            }

            List<ELROVANWindowInfo> windowInfoList = new List<ELROVANWindowInfo>();

            lock (_lockMe)
            {
                foreach (var intPtr in _windowList)
                {
                    // Returns null for windows with the WS_CHILD style or without WS_VISIBLE, so
                    // those are logged and left out.
                    ELROVANWindowInfo wi = ValidateTopLevelWindow(intPtr);
                    if (wi != null)
                    {
                        lock (_lockMe)
                        {
                            Tracer.TraceDebug("Adding window Z_{0}.", intPtr.ToInt64());
                            windowInfoList.Add(wi);
                        }
                    }
                    else
                    {
                        Tracer.TraceDebug("Window Z_{0} threw an error.", intPtr.ToInt64());
                    }
                }

                // Sort empties its argument while it builds the result, so windowInfoList is
                // replaced by the returned list.
                windowInfoList = Sort(windowInfoList);
            }

            return windowInfoList;
        }

        private bool EnumTopLevelWindows(IntPtr handle, IntPtr pointer)
        {
            lock (_lockMe)
            {
                _windowList.Add(handle);
            }
            // As with a Win32 EnumWindows callback, returning true asks for the next window, so
            // every top-level handle is collected and filtering happens later.
            return true;
        }

        /// <summary>
        /// Orders windows so that each one follows its owner. Windows with a zero
        /// FirstParentlessOwnerHandle go first. Each later pass adds every remaining window whose
        /// owner is no longer in source, then removes those windows. Example: A (owner zero), B
        /// (owner A), C (owner B) puts A first; pass one adds B because A is gone but skips C
        /// because B remains; pass two adds C, giving A, B, C. A window whose owner was never in
        /// the list is added on the first pass.
        /// </summary>
        private static List<ELROVANWindowInfo> Sort(List<ELROVANWindowInfo> source)
        {
            List<ELROVANWindowInfo> result = new List<ELROVANWindowInfo>(source.Count);

            // Move all the parentless windows up front.
            List<ELROVANWindowInfo> parentless = source.FindAll(wi => wi.FirstParentlessOwnerHandle == IntPtr.Zero);
            if (parentless != null)
            {
                result.AddRange(parentless);
            }

            source.RemoveAll(wi => wi.FirstParentlessOwnerHandle == IntPtr.Zero);

            while (source.Count != 0)
            {
                foreach (ELROVANWindowInfo wi in source)
                {
                    if (source.Find(x => x.Handle == wi.FirstParentlessOwnerHandle) == null)
                    {
                        result.Add(wi);
                    }
                }

                // Removal waits until after the foreach because a List cannot be changed while it
                // is being enumerated.
                source.RemoveAll(x => result.Exists(d => d.Handle == x.Handle));
            }

            return result;
        }

        private static ELROVANWindowInfo ValidateTopLevelWindow(IntPtr hWnd)
        {
            ELROVANWindowInfo wi = ELROVANWindowInfo.CreateFromWindowHandle(hWnd);

            // Only windows lacking WS_CHILD and having WS_VISIBLE are kept, and the title is
            // refreshed just for those before they are returned.
            if (!wi.Style.HasFlag(WindowStyles.WS_CHILD))
            {
                if (wi.Style.HasFlag(WindowStyles.WS_VISIBLE))
                {
                    wi.TitleRefresh();
                    return wi;
                }
            }

            return null;
        }

    }
}
