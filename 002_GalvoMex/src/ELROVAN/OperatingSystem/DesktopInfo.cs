/*
 * Reads and moves the icons of the Windows desktop by working inside the memory of the process
 * that owns the desktop list view. NativeBuffers.CreateBuffers finds that list view, opens its
 * process and reserves one remote block. GetSingleItemInfo writes a request struct into that
 * block, sends list-view messages that point at parts of it, and reads the block back.
 * GetDesktopIconInfo walks every item to build a label-to-position map, and SetDesktopIconLocation
 * finds the first item whose label matches and sends it a new position. Each public call creates
 * and disposes its own NativeBuffers, so nothing is kept between calls.
 */
using GalvoMex;
using ELROVAN.OperatingSystem.Interop;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Text;

namespace ELROVAN.OperatingSystem
{
    public static partial class DesktopInfo
    {
        /// <summary>
        /// Returns an empty dictionary when the buffers could not be set up, because IsOk stays
        /// false and the loop never runs; an item whose read fails is skipped and does not end the
        /// walk.
        /// </summary>
        public static Dictionary<string, Point> GetDesktopIconInfo()
        {
            DESKTOPICONINFO iconInfo;
            Dictionary<string, Point> dictionary = new Dictionary<string, Point>();
            using (NativeBuffers nativeBuffers = NativeBuffers.CreateBuffers())
            {
                if (nativeBuffers.IsOk)
                {
                    // VItemCount was taken when the buffers were created, so icons added or
                    // removed during the walk are not reflected.
                    for (int j = 0; j < nativeBuffers.VItemCount; j++)
                    {
                        if (!GetSingleItemInfo(out iconInfo, nativeBuffers, j))
                        {
                            continue;
                        }
                        if (iconInfo.szTextBuffer != null)
                        {
                            // The text buffer is a fixed 255 bytes, so trailing zero padding is
                            // cut off; for example, "Notes" followed by 250 zero bytes yields the
                            // key "Notes".
                            string text = Encoding.ASCII.GetString(iconInfo.szTextBuffer).TrimEnd('\0');
                            Point value = new Point(iconInfo.point.x, iconInfo.point.y);
                            // When two items share a label, the first one read keeps its position
                            // and later ones are only logged.
                            bool flag = !dictionary.ContainsKey(text);
                            if (flag)
                            {
                                dictionary.Add(text, value);
                            }
                            else
                            {
                                Tracer.TraceWarning(string.Format("Icon {0} already exists in desktop layout. Found a temporary icon?", text));
                            }
                        }
                    }
                }
            }
            return dictionary;
        }

        /// <summary>
        /// Returns false when the buffers are not usable, when no item's label equals label
        /// exactly, or when writing the new position throws.
        /// </summary>
        public static bool SetDesktopIconLocation(string label, Point location)
        {
            bool result = false;
            DESKTOPICONINFO icon = default(DESKTOPICONINFO);
            using (NativeBuffers nativeBuffers = NativeBuffers.CreateBuffers())
            {
                if (nativeBuffers.IsOk)
                {
                    for (int i = 0; i < nativeBuffers.VItemCount; i++)
                    {
                        if (!GetSingleItemInfo(out icon, nativeBuffers, i))
                        {
                            continue;
                        }
                        // The comparison is case-sensitive and uses the same trimming as
                        // GetDesktopIconInfo, so keys from that method can be passed back here.
                        if (icon.szTextBuffer != null
                            && Encoding.ASCII.GetString(icon.szTextBuffer).TrimEnd('\0') == label)
                        {
                            // Only the point is changed; the rest of the struct read back for this
                            // item is written out unchanged, so the remote point slot at the start
                            // of VBuffer now holds the new coordinates.
                            icon.point.x = location.X;
                            icon.point.y = location.Y;
                            byte[] array = RawSerialize(icon);
                            try
                            {
                                Win32.WriteProcessMemory(nativeBuffers.ProcessHandle, nativeBuffers.VBuffer, array, (UIntPtr)array.Length, out var _);
                                // The message takes the item index and the remote point slot, so
                                // the list view reads the coordinates just written into its own
                                // process memory.
                                Win32.SendMessage(nativeBuffers.VHandle, 4145u, new IntPtr(i), nativeBuffers.VPoint);
                                result = true;
                                // Stops at the first matching item, so later items with the same
                                // label keep their positions.
                                break;
                            }
                            catch (Exception ex)
                            {
                                Tracer.TraceError(ex.Message);
                            }
                        }
                    }
                }
            }
            return result;
        }

        static DesktopInfo()
        {
            Tracer.AddCategoryAssociation(typeof(DesktopInfo), "#copyright; restricted");
            Tracer.AddCategoryAssociation(typeof(NativeBuffers), "#copyright; restricted");
        }

        /// <summary>
        /// Three steps must stay in this order: write a fresh request into the remote block, ask
        /// the list view to fill the point and item slots for index j, then read the whole block
        /// back. Returns false with a default struct when a step throws.
        /// </summary>
        private static bool GetSingleItemInfo(out DESKTOPICONINFO iconinfoResult, NativeBuffers buffers, int j)
        {
            iconinfoResult = default(DESKTOPICONINFO);
            DESKTOPICONINFO iconInfo = default(DESKTOPICONINFO);
            iconInfo.lvitem.mask = 1;
            iconInfo.lvitem.iSubItem = 0;
            // pszText holds the remote text address rather than a local one, because the list view
            // writes the text inside its own process; cchTextMax matches the 255-byte local
            // buffer.
            iconInfo.lvitem.pszText = buffers.VText;
            iconInfo.szTextBuffer = new byte[255];
            iconInfo.lvitem.cchTextMax = 255;
            iconInfo.point.y = 0;
            iconInfo.point.x = 0;
            byte[] array = RawSerialize(iconInfo);
            try
            {
                Win32.WriteProcessMemory(buffers.ProcessHandle, buffers.VBuffer, array, (UIntPtr)array.Length, out var _);
                // Both messages pass a slot inside VBuffer as lParam, so whatever the list view
                // writes lands in the remote block that is read below.
                Win32.SendMessage(buffers.VHandle, 4112u, new IntPtr(j), buffers.VPoint);
                Win32.SendMessage(buffers.VHandle, 4141u, new IntPtr(j), buffers.VItem);
            }
            catch (Exception ex)
            {
                Tracer.TraceError(ex.Message);
                return false;
            }
            // The local buffer is sized as the whole struct, so the point, item and text come back
            // in one read.
            IntPtr intPtr = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(DESKTOPICONINFO)));
            try
            {
                Win32.ReadProcessMemory(buffers.ProcessHandle, buffers.VBuffer, intPtr, (UIntPtr)Marshal.SizeOf(typeof(DESKTOPICONINFO)), out var _);
            }
            catch (Exception ex)
            {
                Tracer.TraceError(ex.Message);
                return false;
            }
            iconinfoResult = (DESKTOPICONINFO)Marshal.PtrToStructure(intPtr, typeof(DESKTOPICONINFO));
            Marshal.FreeHGlobal(intPtr);
            return true;
        }

        /// <summary>
        /// Copies a marshalable struct into a byte array in its unmanaged layout, the form
        /// WriteProcessMemory takes; the temporary unmanaged block is freed before returning.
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

        private partial class NativeBuffers : IDisposable
        {
            /// <summary>
            /// Zero until OpenProcess succeeds; Dispose only closes it when it is non-zero.
            /// </summary>
            private IntPtr processHandle;

            /// <summary>
            /// Start of the remote block; zero until allocation succeeds, which Dispose relies on.
            /// </summary>
            private IntPtr vBuffer;

            private IntPtr vHandle;

            private int vItemCount;

            private IntPtr vPoint;

            private IntPtr vItem;

            private IntPtr vText;

            public bool IsOk { get; set; }

            public IntPtr ProcessHandle
            {
                get { return processHandle; }
                set { processHandle = value; }
            }

            public IntPtr VBuffer
            {
                get { return vBuffer; }
                set
                {
                    // Setting the base also derives the three slot addresses: the point slot at
                    // the start, the item slot one POINT further, and the text slot one LVITEM
                    // after that, all within the single block allocated as a DESKTOPICONINFO.
                    vBuffer = value;
                    vPoint = vBuffer;
                    vItem = vPoint + Marshal.SizeOf(typeof(POINT));
                    vText = vItem + Marshal.SizeOf(typeof(LVITEM));
                }
            }

            public IntPtr VHandle
            {
                get { return vHandle; }
                set { vHandle = value; }
            }

            public int VItemCount
            {
                get { return vItemCount; }
                set { vItemCount = value; }
            }

            public IntPtr VPoint
            {
                get { return vPoint; }
                private set { vPoint = value; }
            }

            public IntPtr VItem
            {
                get { return vItem; }
                private set { vItem = value; }
            }

            public IntPtr VText
            {
                get { return vText; }
                private set { vText = value; }
            }

            private NativeBuffers()
            {
            }

            /// <summary>
            /// Always returns an object, even on failure: each failed step logs and returns early
            /// with IsOk still false, so callers must check IsOk and still dispose the object to
            /// release whatever was acquired.
            /// </summary>
            public static NativeBuffers CreateBuffers()
            {
                var nativeBuffers = new NativeBuffers();
                NativeBuffers result;
                try
                {
                    // Follows the window chain Progman, SHELLDLL_DefView, SysListView32 to reach
                    // the desktop list view; only the final handle is checked for zero.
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

                    nativeBuffers.ProcessHandle = intPtr;
                    var num3 = Marshal.SizeOf(typeof(DESKTOPICONINFO));
                    // One block the size of DESKTOPICONINFO is reserved in the other process, and
                    // the VBuffer setter then splits it into slots.
                    var intPtr2 = Win32.VirtualAllocEx(intPtr, IntPtr.Zero, (UIntPtr)num3, 12288, 4);
                    flag2 = intPtr2 == IntPtr.Zero;
                    if (flag2)
                    {
                        Tracer.TraceError("Could not get UI process memory allocation");
                        result = nativeBuffers;
                        return result;
                    }

                    nativeBuffers.VBuffer = intPtr2;
                    // The item count is read once here and serves as the loop bound for both
                    // public methods.
                    var num4 = (int)Win32.SendMessage(num, 4100U, IntPtr.Zero, IntPtr.Zero);
                    nativeBuffers.VItemCount = num4;
                    Tracer.TraceInfo(string.Format("Found {0} icons", num4));
                    nativeBuffers.IsOk = true;
                    result = nativeBuffers;
                    return result;
                }
                catch (Exception ex)
                {
                    Tracer.TraceError(ex.Message);
                    result = nativeBuffers;
                    return result;
                }
            }

            /// <summary>
            /// Releases the same resources whether called from Dispose or the finalizer; the remote
            /// block is freed before the handle is closed because freeing it needs that handle.
            /// </summary>
            private void Dispose(bool isDisposing)
            {
                var flag = vBuffer != IntPtr.Zero;
                if (flag)
                {
                    Win32.VirtualFreeEx(processHandle, vBuffer, UIntPtr.Zero, 32768);
                }
                var flag2 = processHandle != IntPtr.Zero;
                if (flag2)
                {
                    Win32.CloseHandle(processHandle);
                }
            }

            ~NativeBuffers()
            {
                Dispose(false);
            }

            public void Dispose()
            {
                Dispose(true);
                GC.SuppressFinalize(this);
            }
        }
    }
}
