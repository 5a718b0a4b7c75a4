using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using SystemTray;
using Xunit;

namespace VDXClient.Tests
{
    public class SystemTrayTests
    {
        private const BindingFlags Instance = BindingFlags.Instance | BindingFlags.NonPublic;

        private static string Quadrant(VDXSystemTray tray, Rectangle workArea, int x, int y)
        {
            MethodInfo getQuadrant = typeof(VDXSystemTray).GetMethod("GetQuadrant", Instance);
            return getQuadrant.Invoke(tray, new object[] { workArea, new Point(x, y) }).ToString();
        }

        // The point reaches the pop-up as the client sends it: the registered message, X in
        // WParam and Y in LParam.
        private static void SendPoint(VDXSystemTray tray, Point point)
        {
            int message = (int)typeof(VDXSystemTray).GetField("VDX_WM_STARTMENU", Instance).GetValue(tray);
            object[] args = { Message.Create(tray.Handle, message, new IntPtr(point.X), new IntPtr(point.Y)) };
            typeof(VDXSystemTray).GetMethod("WndProc", Instance).Invoke(tray, args);
        }

        private static VDXSystemTray NewTray()
        {
            // The handler starts with a message-box sink, which would block a test run.
            GalvoMex.ExceptionHandler.ClearExceptionSinks();
            VDXSystemTray tray = new VDXSystemTray();
            tray.Show();
            Application.DoEvents();
            return tray;
        }

        [Fact]
        public void QuadrantsSplitOnTheMidlinesWhichCountAsLeftAndUpper()
        {
            using (VDXSystemTray tray = NewTray())
            {
                Rectangle workArea = new Rectangle(0, 0, 1920, 1040);

                Assert.Equal("LeftUpper", Quadrant(tray, workArea, 0, 0));
                Assert.Equal("RightUpper", Quadrant(tray, workArea, 1919, 0));
                Assert.Equal("LeftLower", Quadrant(tray, workArea, 0, 1039));
                Assert.Equal("RightLower", Quadrant(tray, workArea, 1919, 1039));
                Assert.Equal("LeftUpper", Quadrant(tray, workArea, 960, 520));
                Assert.Equal("RightLower", Quadrant(tray, workArea, 961, 521));
                Assert.Equal("RightUpper", Quadrant(tray, workArea, 961, 520));
                Assert.Equal("LeftLower", Quadrant(tray, workArea, 960, 521));
                // Outside: left of the area is the right-hand branch, above or below is lower.
                Assert.Equal("RightUpper", Quadrant(tray, workArea, -1, 10));
                Assert.Equal("LeftLower", Quadrant(tray, workArea, 10, -1));
                Assert.Equal("LeftLower", Quadrant(tray, workArea, 10, 1040));
                // A second screen's work area counts from its own corner.
                Rectangle second = new Rectangle(1920, 0, 1280, 1024);
                Assert.Equal("LeftUpper", Quadrant(tray, second, 1920 + 640, 512));
                Assert.Equal("RightLower", Quadrant(tray, second, 1920 + 641, 513));
            }
        }

        [Fact]
        public void PopUpOpensFromThePointTowardsTheMiddleOfTheWorkArea()
        {
            using (VDXSystemTray tray = NewTray())
            {
                Rectangle workArea = Screen.PrimaryScreen.WorkingArea;
                Point[] points =
                {
                    new Point(workArea.Left + 10, workArea.Top + 10),
                    new Point(workArea.Right - 10, workArea.Top + 10),
                    new Point(workArea.Left + 10, workArea.Bottom - 10),
                    new Point(workArea.Right - 10, workArea.Bottom - 10),
                };
                Point[] corners =
                {
                    points[0],
                    new Point(points[1].X - tray.Width, points[1].Y),
                    new Point(points[2].X, points[2].Y - tray.Height),
                    new Point(points[3].X - tray.Width, points[3].Y - tray.Height),
                };

                for (int i = 0; i < points.Length; i++)
                {
                    SendPoint(tray, points[i]);
                    Assert.True(tray.Visible);
                    Assert.Equal(corners[i], tray.Location);
                }
            }
        }

        [Fact]
        public void PointsOnTheEdgesKeepThePopUpInsideTheWorkArea()
        {
            using (VDXSystemTray tray = NewTray())
            {
                Rectangle workArea = Screen.PrimaryScreen.WorkingArea;
                Point[] edges =
                {
                    workArea.Location,
                    new Point(workArea.Right - 1, workArea.Top),
                    new Point(workArea.Left, workArea.Bottom - 1),
                    new Point(workArea.Right - 1, workArea.Bottom - 1),
                    new Point(workArea.Left + workArea.Width / 2, workArea.Top + workArea.Height / 2),
                };

                foreach (Point edge in edges)
                {
                    SendPoint(tray, edge);
                    Assert.True(tray.Visible);
                    Assert.True(workArea.Contains(tray.Bounds), edge + " gives " + tray.Bounds);
                }
            }
        }

        [Fact]
        public void PointOutsideEveryWorkAreaHidesThePopUpUntilAPointInsideComes()
        {
            using (VDXSystemTray tray = NewTray())
            {
                Rectangle workArea = Screen.PrimaryScreen.WorkingArea;

                SendPoint(tray, new Point(-25000, -25000));
                Assert.False(tray.Visible);
                SendPoint(tray, new Point(workArea.Right, workArea.Top + 10));
                Assert.False(tray.Visible);

                SendPoint(tray, new Point(workArea.Left + 10, workArea.Top + 10));
                Assert.True(tray.Visible);
                Assert.Equal(new Point(workArea.Left + 10, workArea.Top + 10), tray.Location);
            }
        }

        [Fact]
        public void ResizeKeepsThePopUpBesideTheLastPointSent()
        {
            using (VDXSystemTray tray = NewTray())
            {
                Rectangle workArea = Screen.PrimaryScreen.WorkingArea;
                Point point = new Point(workArea.Right - 10, workArea.Bottom - 10);
                SendPoint(tray, point);

                NotifyIconBar bar = (NotifyIconBar)typeof(VDXSystemTray).GetField("notifyIconBar", Instance).GetValue(tray);
                bar.HorizontalSpacing = 2;
                bar.SetIcons(new[] { SystemIcons.Information, SystemIcons.Warning, SystemIcons.Error });

                Size iconSize = SystemInformation.SmallIconSize;
                Assert.Equal(new Size(2 + 3 * (iconSize.Width + 2), iconSize.Height), bar.Size);
                Assert.Equal(point, new Point(tray.Right, tray.Bottom));
            }
        }

        // The pop-up writes its handle where the client's SystemTrayManager reads it.
        [Fact]
        public void PopUpWritesItsHandleWhereTheClientLooksForIt()
        {
            using (VDXSystemTray tray = NewTray())
            {
                int handle = GalvoMex.RegistryOperations.GetDWord(Microsoft.Win32.RegistryHive.CurrentUser, Microsoft.Win32.RegistryView.Registry64,
                    VDXRegistry.REG_VDXSECTION_MACHINE, VDXRegistry.REG_VDXHWND, 0);
                Assert.Equal((int)tray.Handle, handle);
            }
        }
    }
}
