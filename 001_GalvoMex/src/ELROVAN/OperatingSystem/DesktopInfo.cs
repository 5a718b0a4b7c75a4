/*
 * Reads and moves the desktop's icons by working on the shell's list view window, which lives in
 * another process. NativeBuffers.CreateBuffers finds that window, opens its owning process,
 * allocates one struct-sized buffer inside it and records the item count. Callers must check IsOk
 * and dispose the buffers, which frees the remote memory and closes the process handle.
 * GetSingleItemInfo writes a request into that remote buffer, sends list view messages that point
 * at its parts, then reads the whole struct back; RawSerialize produces the bytes that are
 * written. GetDesktopIconInfo and SetDesktopIconLocation loop over item indexes through this one
 * shared buffer.
 */
using GalvoMex;
using ELROVAN.OperatingSystem.Interop;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Security;
using System.Text;


namespace ELROVAN.OperatingSystem
{
    public static class DesktopInfo
    {
        /// <summary>
        /// Runs before the first use of DesktopInfo, so trace output from this class and its nested
        /// buffer class is tagged with the desktop handling category from the start.
        /// </summary>
        static DesktopInfo()
        {
            Tracer.AddCategoryAssociation(typeof(DesktopInfo), Tracer.CategoryDesktopHandling);
            Tracer.AddCategoryAssociation(typeof(NativeBuffers), Tracer.CategoryDesktopHandling);
        }

        [SuppressMessage("Dispose", "CA2000:Dispose objects before losing scope", Justification = "False positive due to: http://social.msdn.microsoft.com/forums/en-US/csharplanguage/thread/cf08dfb1-f830-4c80-9dfb-0ef1c87af390"), SuppressMessage("Dispose", "CA1031:Do not catch general exception types", Justification = "This method is intended to gracefully deal with any number of errors it may encounter.")]
        [SecuritySafeCritical]
        public static Dictionary<string, Point> GetDesktopIconInfo()
        {
            // Keys are icon labels and values are their positions; when the buffers could not be
            // set up, this stays empty and is returned as is.
            var icons = new Dictionary<string, Point>();


            // The using block frees the remote allocation and closes the process handle on every
            // exit path, including the early break below.
            using (var buffers = NativeBuffers.CreateBuffers())
            {
                var flag = buffers.IsOk;
                // The do/while(false) runs its body once and only serves as a target for break.
                do
                {
                    if (!flag)
                    {
                        break;
                    }

                    // VItemCount was captured when the buffers were created, so icons added after
                    // that point are not visited.
                    for (var i = 0; i < buffers.VItemCount; i++)
                    {
                        var result = GetSingleItemInfo(out var desktopiconinfo, buffers, i);

                        // Items whose read threw are skipped; a failed read leaves the struct at
                        // its default, so the null text check below also catches it.
                        var flag2 = !result;
                        if (!flag2)
                        {
                            var flag3 = desktopiconinfo.szTextBuffer == null;
                            if (!flag3)
                            {
                                // The fixed-size text buffer is decoded as ASCII and only trailing
                                // zero bytes are removed, e.g. "Recycle Bin" followed by padding
                                // zeros becomes "Recycle Bin".
                                var text = Encoding.ASCII.GetString(desktopiconinfo.szTextBuffer).TrimEnd('\0');
                                var point = new Point(desktopiconinfo.point.x, desktopiconinfo.point.y);
                                var flag4 = icons.ContainsKey(text);
                                // When two icons share a label, the first one found keeps its
                                // position and each later one is only logged.
                                if (flag4)
                                {
                                    Tracer.TraceWarning(string.Format("Duplicate icon name found. Skipping: {0}", text));
                                    continue;
                                }

                                icons.Add(text, point);
                            }
                        }
                    }
                } while (false);
            }

            return icons;
        }

        [SuppressMessage("Microsoft.Usage", "CA2202:Do not dispose objects multiple times"), SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "We don't really care, we don't want an error to just break when running as a screensaver."), SuppressMessage("Dispose", "CA2000:Dispose objects before losing scope", Justification = "False positive due to: http://social.msdn.microsoft.com/forums/en-US/csharplanguage/thread/cf08dfb1-f830-4c80-9dfb-0ef1c87af390"), SuppressMessage("security", "CA2108"), SuppressMessage("Microsoft.Security", "CA2136:TransparencyAnnotationsShouldNotConflict", Justification = "This method will be called by some other security-critical code."), SecuritySafeCritical]
        public static bool SetDesktopIconLocation(string label, Point location)
        {
            // Stays false unless a matching icon is written and the position message is sent
            // without an exception.
            var result = false;
            using (var buffers = NativeBuffers.CreateBuffers())
            {
                var flag = buffers.IsOk;
                do
                {
                    if (!flag)
                    {
                        break;
                    }
                    var i = 0;
                    while (i < buffers.VItemCount)
                    {
                        var singleItemInfo = GetSingleItemInfo(out var desktopiconinfo, buffers, i);
                        var flag2 = singleItemInfo;
                        if (flag2)
                        {
                            var flag3 = desktopiconinfo.szTextBuffer == null;
                            if (!flag3)
                            {
                                // The comparison is exact and case-sensitive against the same
                                // trimmed ASCII decoding used by GetDesktopIconInfo.
                                var flag4 = Encoding.ASCII.GetString(desktopiconinfo.szTextBuffer).TrimEnd('\0') == label;
                                if (flag4)
                                {
                                    // Only the position is changed; the item and text fields read
                                    // back by GetSingleItemInfo are written out unchanged.
                                    desktopiconinfo.point.x = location.X;
                                    desktopiconinfo.point.y = location.Y;
                                    var array = RawSerialize(desktopiconinfo);
                                    try
                                    {
                                        // The updated struct goes back into the remote buffer
                                        // first, because the message that follows passes VPoint,
                                        // the start of that buffer, for the list view to read.
                                        Win32.WriteProcessMemory(buffers.ProcessHandle, buffers.VBuffer, array, array.Length, out _);
                                        Win32.SendMessage(buffers.VHandle, 4145U, new IntPtr(i), buffers.VPoint);
                                    }
                                    catch (Exception ex)
                                    {
                                        // An exception only ends the attempt for this index; the
                                        // scan continues, so a later icon with the same label can
                                        // still be moved.
                                        Tracer.TraceError(ex.Message);
                                        i++;
                                        continue;
                                    }

                                    // The first successful write ends the scan, so at most one
                                    // icon is moved per call.
                                    result = true;
                                    break;
                                }
                            }
                        }
                        i++;
                    }
                } while (false);
            }

            return result;
        }

        private static bool GetSingleItemInfo(out DESKTOPICONINFO iconinfoResult, [SuppressMessage("Microsoft.Design", "CA1062:Parameter 'buffers' of type 'ELROVAN.OperatingSystem.DesktopInfo+NativeBuffers' should not be null.", Justification = "Not necessary because this method is private."), SuppressMessage("Microsoft.Performance", "CA1804:RemoveUnusedLocals", Justification = "Compiler is messing.")] NativeBuffers buffers, int j)
        {
            // Defaulting the output first means a failure returns a struct with null text, which
            // both callers test.
            iconinfoResult = default;
            var result = false;
            DESKTOPICONINFO desktopiconinfo = default;
            do
            {
                desktopiconinfo.lvitem.mask = 3;
                desktopiconinfo.lvitem.iSubItem = 0;
                desktopiconinfo.lvitem.cchTextMax = 255;
                // pszText holds the address of VText inside the other process, so the list view
                // writes the label there and not into the local byte array; cchTextMax matches the
                // 255-byte array.
                desktopiconinfo.lvitem.pszText = buffers.VText;
                desktopiconinfo.szTextBuffer = new byte[255];
                desktopiconinfo.point.x = 0;
                desktopiconinfo.point.y = 0;
                // The request is built locally and serialized so it can be copied into the remote
                // buffer in one write.
                var array = RawSerialize(desktopiconinfo);
                try
                {
                    Win32.WriteProcessMemory(buffers.ProcessHandle, buffers.VBuffer, array, array.Length, out _);
                    // Both messages take index j: the first is given VPoint and the second VItem,
                    // both addresses inside the single remote buffer.
                    Win32.SendMessage(buffers.VHandle, 4112U, new IntPtr(j), buffers.VPoint);
                    Win32.SendMessage(buffers.VHandle, 4141U, new IntPtr(j), buffers.VItem);
                }
                catch (Exception ex)
                {
                    Tracer.TraceError(ex.Message);
                    break;
                }

                var intPtr = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(DESKTOPICONINFO)));
                try
                {
                    // The whole struct is read back from VBuffer, so the point, item and text
                    // regions return in one copy.
                    Win32.ReadProcessMemory(buffers.ProcessHandle, buffers.VBuffer, intPtr, Marshal.SizeOf(typeof(DESKTOPICONINFO)), out _);
                }
                catch (Exception ex2)
                {
                    Tracer.TraceError(ex2.Message);
                    break;
                }

                // Unmarshalling rebuilds the managed struct, including a fresh byte array for the
                // text, from the local copy.
                iconinfoResult = (DESKTOPICONINFO)Marshal.PtrToStructure(intPtr, typeof(DESKTOPICONINFO));
                Marshal.FreeHGlobal(intPtr);
                result = true;
            } while (false);

            return result;
        }

        /// <summary>
        /// Returns the struct's marshalled byte image: it allocates unmanaged memory of
        /// Marshal.SizeOf bytes, marshals the object into it, copies it out and frees the block.
        /// </summary>
        private static byte[] RawSerialize(object anything)
        {
            var num = Marshal.SizeOf(anything);
            var array = new byte[num];
            var intPtr = Marshal.AllocHGlobal(num);
            Marshal.StructureToPtr(anything, intPtr, false);
            Marshal.Copy(intPtr, array, 0, num);
            Marshal.FreeHGlobal(intPtr);
            return array;
        }

        [SuppressMessage("Microsoft.Design", "CA1063:ImplementIDisposableCorrectly")]
        private class NativeBuffers : IDisposable
        {
            private IntPtr processHandle;
            private IntPtr vBuffer;
            private IntPtr vHandle;
            private int vItemCount;
            private IntPtr vPoint;
            private IntPtr vItem;
            private IntPtr vText;

            /// <summary>
            /// True only after CreateBuffers finishes every step; both public methods do nothing
            /// else when it is false.
            /// </summary>
            public bool IsOk { get; set; }

            public IntPtr ProcessHandle
            {
                [SecuritySafeCritical]
                get => processHandle;
                set => processHandle = value;
            }

            public IntPtr VBuffer
            {
                [SecuritySafeCritical]
                get => vBuffer;

                [SuppressMessage("Microsoft.Security", "CA2122:DoNotIndirectlyExposeMethodsWithLinkDemands", Justification = "Hi there, and thanks for running FXCop! If you're reading this while using FXCop 1.36 then move along, this is not a new issue. Maybe you're just less aware of it now. Linked here is a change description that indicates as to why certain calls would now be \"security-critical.\" \n\nMicrosoft Corporation, or whoever. Please CA2122-exempt constructors assigning a property and such. Seriously.\n\nIf you're reading this with FXCop 1.35 or older... \n\nWhere the hell have you been for the last four years?\n\nCheers.\n\ndevteam"), SecuritySafeCritical]
                set
                {
                    // Setting VBuffer also derives the three sub-addresses, e.g. if POINT marshals
                    // to 8 bytes and LVITEM to L bytes, vPoint is vBuffer, vItem is vBuffer+8 and
                    // vText is vBuffer+8+L.
                    vBuffer = value;
                    vPoint = vBuffer;
                    vItem = vPoint + Marshal.SizeOf(typeof(POINT));
                    vText = vItem + Marshal.SizeOf(typeof(LVITEM));
                }
            }

            public IntPtr VHandle
            {
                get => vHandle;
                set => vHandle = value;
            }

            public int VItemCount
            {
                get => vItemCount;
                set => vItemCount = value;
            }

            public IntPtr VPoint
            {
                get => vPoint;
                private set => vPoint = value;
            }

            public IntPtr VItem
            {
                get => vItem;
                private set => vItem = value;
            }

            public IntPtr VText
            {
                get => vText;
                private set => vText = value;
            }

            [SecuritySafeCritical]
            private NativeBuffers()
            {
                IsOk = false;
            }

            [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "This is our last resort for when we really don't care about error cases and just want to return, period."), SuppressMessage("Dispose", "CA2000:Dispose objects before losing scope", Justification = "False positive due to: http://social.msdn.microsoft.com/forums/en-US/csharplanguage/thread/cf08dfb1-f830-4c80-9dfb-0ef1c87af390"), SuppressMessage("security", "CA2108"), SecuritySafeCritical]
            public static NativeBuffers CreateBuffers()
            {
                // This instance is returned on every path, success or failure, so callers always
                // get an object to dispose and must check IsOk.
                var nativeBuffers = new NativeBuffers();
                NativeBuffers result;
                try
                {
                    // The list view is located through a parent/child chain of window classes, and
                    // only the final handle is checked for zero.
                    var num = Win32.FindWindow("Progman", null);
                    num = Win32.FindWindowEx(num, IntPtr.Zero, "SHELLDLL_DefView", null);
                    num = Win32.FindWindowEx(num, IntPtr.Zero, "SysListView32", null);
                    var flag = num == IntPtr.Zero;
                    if (flag)
                    {
                        Tracer.TraceError("Could not find the UI list view.");
                        result = nativeBuffers;
                        return result;
                    }

                    nativeBuffers.VHandle = num;
                    uint num2;
                    // The window's owning process id is needed to open that process for memory
                    // access.
                    Win32.GetWindowThreadProcessId(num, out num2);
                    flag = num2 == 0U;
                    if (flag)
                    {
                        Tracer.TraceError("Could not determine UI process identifier");
                        result = nativeBuffers;
                        return result;
                    }

                    var intPtr = Win32.OpenProcess(1080, false, num2);
                    var flag2 = intPtr == IntPtr.Zero;
                    if (flag2)
                    {
                        Tracer.TraceError("Could not open UI process");
                        result = nativeBuffers;
                        return result;
                    }

                    // The handle is stored before the allocation so Dispose closes it even if the
                    // allocation below fails.
                    nativeBuffers.ProcessHandle = intPtr;
                    var num3 = Marshal.SizeOf(typeof(DESKTOPICONINFO));
                    // One struct-sized block is allocated in the other process; every later
                    // request reuses it, which is why calls must not overlap.
                    var intPtr2 = Win32.VirtualAllocEx(intPtr, IntPtr.Zero, num3, 12288, 4);
                    flag2 = intPtr2 == IntPtr.Zero;
                    if (flag2)
                    {
                        Tracer.TraceError("Could not get UI process memory allocation");
                        result = nativeBuffers;
                        return result;
                    }

                    // Assigning VBuffer here also fills VPoint, VItem and VText.
                    nativeBuffers.VBuffer = intPtr2;
                    // The message result is the list view's item count, cast to int and used as
                    // the loop bound by both callers.
                    var num4 = (int)Win32.SendMessage(num, 4100U, IntPtr.Zero, IntPtr.Zero);
                    nativeBuffers.VItemCount = num4;
                    Tracer.TraceInfo(string.Format("Found {0} icons", num4));
                    nativeBuffers.IsOk = true;
                    result = nativeBuffers;
                    return result;
                }
                catch (Exception ex)
                {
                    // Any exception leaves IsOk false, while whatever handle or buffer was already
                    // stored is still released by Dispose.
                    Tracer.TraceError(ex.Message);
                    result = nativeBuffers;
                    return result;
                }
            }

            [SecuritySafeCritical]
            ~NativeBuffers()
            {
                // The finalizer runs the same cleanup for instances that were never disposed.
                Dispose(false);
            }

            [SecuritySafeCritical]
            private void Dispose(bool isDisposing)
            {
                // The remote buffer is released before the process handle is closed, because
                // VirtualFreeEx needs that handle to reach the other process.
                var flag = vBuffer != IntPtr.Zero;
                if (flag)
                {
                    Win32.VirtualFreeEx(processHandle, vBuffer, 0, 32768);
                }
                var flag2 = processHandle != IntPtr.Zero;
                if (flag2)
                {
                    Win32.CloseHandle(processHandle);
                }
            }

            [SecuritySafeCritical]
            public void Dispose()
            {
                Dispose(true);
                // Once cleanup has run, the finalizer is suppressed so it does not run the same
                // cleanup again.
                GC.SuppressFinalize(this);
            }
        }
    }
}
