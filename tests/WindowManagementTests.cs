using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using ELROVAN.WindowManagement;
using Xunit;

namespace VDXClient.Tests
{
    public class WindowManagementTests
    {
        private static readonly Rectangle Left = new Rectangle(0, 0, 1920, 1080);
        private static readonly Rectangle Right = new Rectangle(1920, 0, 1280, 1024);

        [Fact]
        public void FullScreenMeansExactlyOneScreenOrTheWholeDesktop()
        {
            Rectangle[] screens = { Left, Right };

            Assert.True(FullScreenHelper.IsRunningFullScreen(Right, screens));
            Assert.True(FullScreenHelper.IsRunningFullScreen(new Rectangle(0, 0, 3200, 1080), screens));
            // A maximized window reaches past the screen by its borders.
            Assert.False(FullScreenHelper.IsRunningFullScreen(new Rectangle(-8, -8, 1936, 1096), screens));
            Assert.False(FullScreenHelper.IsRunningFullScreen(new Rectangle(100, 100, 800, 600), screens));
            Assert.False(FullScreenHelper.IsRunningFullScreen(Left, new Rectangle[0]));
        }

        [Fact]
        public void TaskbarShowsVisibleUnownedAndAppWindows()
        {
            IntPtr owner = new IntPtr(0x1234);

            Assert.True(Win32WindowHelper.IsShownInTaskbar(WindowStyles.WS_VISIBLE, 0, IntPtr.Zero));
            Assert.True(Win32WindowHelper.IsShownInTaskbar(WindowStyles.WS_VISIBLE, WindowExStyles.WS_EX_APPWINDOW, owner));
            Assert.False(Win32WindowHelper.IsShownInTaskbar(0, WindowExStyles.WS_EX_APPWINDOW, IntPtr.Zero));
            Assert.False(Win32WindowHelper.IsShownInTaskbar(WindowStyles.WS_VISIBLE, 0, owner));
            Assert.False(Win32WindowHelper.IsShownInTaskbar(WindowStyles.WS_VISIBLE, WindowExStyles.WS_EX_TOOLWINDOW, IntPtr.Zero));
        }

        [Fact]
        public void ChildProcessIsFoundUpTheParentChain()
        {
            // process -> parent
            var parents = new Dictionary<int, int> { { 30, 20 }, { 20, 10 }, { 10, 4 }, { 50, 60 }, { 60, 50 } };

            Assert.True(ProcessInformationHelper.IsChildprocess(30, 20, parents));
            Assert.True(ProcessInformationHelper.IsChildprocess(30, 4, parents));
            Assert.False(ProcessInformationHelper.IsChildprocess(10, 30, parents));
            // A reused id can close the chain into a loop; the walk still ends.
            Assert.False(ProcessInformationHelper.IsChildprocess(50, 99, parents));
        }

        [Fact]
        public void InteropStructsHaveTheWindowsLayout()
        {
            bool x64 = IntPtr.Size == 8;

            Assert.Equal(16, Marshal.SizeOf(typeof(Native.Structs.RECT)));
            Assert.Equal(x64 ? 32 : 20, Marshal.SizeOf(typeof(Native.Structs.FLASHWINFO)));
            Assert.Equal(x64 ? 568 : 556, Marshal.SizeOf(typeof(Native.Structs.PROCESSENTRY32)));
            Assert.Equal(44, WINDOWPLACEMENT.Default.Length);
        }
    }
}
