using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Reflection;
using ELROVAN.OperatingSystem;
using ELROVAN.OperatingSystem.DriveManagement;
using ELROVAN.OperatingSystem.FileSystem;
using ELROVAN.OperatingSystem.Networking;
using Xunit;

namespace VDXClient.Tests
{
    public class ElrovanTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "elrovan_" + Guid.NewGuid().ToString("N"));

        public ElrovanTests()
        {
            // The handler starts with a message-box sink, which would block a test run.
            GalvoMex.ExceptionHandler.ClearExceptionSinks();
            Directory.CreateDirectory(_folder);
        }

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }

        private string WriteFile(string name, string content = "")
        {
            string path = Path.Combine(_folder, name);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, content);
            return path;
        }

        private static List<FileSystemShortcut> Traverse(Type manager, string method, string root)
        {
            var traverse = manager.GetMethod(method, BindingFlags.NonPublic | BindingFlags.Static);
            return ((IEnumerable<FileSystemShortcut>)traverse.Invoke(null, new object[] { new DirectoryInfo(root) })).ToList();
        }

        [Fact]
        public void MacAddressParsesWithItsDelimiterAndFormatsUpperCaseHex()
        {
            var mac = new MACAddress("00-1a-2B-3c-4D-5e", '-');
            Assert.True(mac.IsValid());
            Assert.Equal("00-1A-2B-3C-4D-5E", mac.ToString());
            Assert.Equal("00:1A:2B:3C:4D:5E", mac.Address.ConvertToMAC(':'));
            Assert.False(new MACAddress("not a mac").IsValid());
            Assert.Equal(string.Empty, PhysicalAddress.None.ConvertToMAC(':'));
        }

        [Fact]
        public void IpInfoValidatesIPv4AndComputesBroadcast()
        {
            var info = new IPInfo { IPAddress = IPAddress.Parse("192.168.10.37"), IPSubnet = IPAddress.Parse("255.255.255.0") };
            Assert.True(info.IsValid());
            Assert.Equal("192.168.10.255", info.CalculateBroadcastAddress());
            Assert.False(new IPInfo { IPAddress = IPAddress.Parse("0.0.0.0"), IPSubnet = IPAddress.Parse("255.0.0.0") }.IsValid());
            Assert.False(new IPInfo { IPAddress = IPAddress.IPv6Loopback, IPSubnet = IPAddress.Parse("255.0.0.0") }.IsValid());
            Assert.Equal(string.Empty, new IPInfo().CalculateBroadcastAddress());
        }

        [Fact]
        public void IpAddressListJoinsAddressesWithinMaxLength()
        {
            var list = new IPAddressList(new[] { IPAddress.Parse("10.0.0.1"), IPAddress.Parse("10.0.0.2") });
            Assert.Equal("10.0.0.1,10.0.0.2", list.ToString());
            Assert.Equal("10.0.0.1", list.ToString(12));
        }

        [Fact]
        public void NetworkInterfaceInfoRoundTripsThroughXml()
        {
            var adapter = new NetworkAdapterInfo { MACAddress = new MACAddress("00:11:22:33:44:55") };
            adapter.IPAddresses.Add(new IPInfo { IPAddress = IPAddress.Parse("10.1.2.3"), IPSubnet = IPAddress.Parse("255.255.0.0") });
            adapter.IPGateways.Add(IPAddress.Parse("10.1.0.1"));
            adapter.IPGateways.Add(IPAddress.Parse("10.1.0.2"));
            var info = new NetworkInterfaceInfo();
            info.Adapters.Add(adapter);

            var copy = new NetworkInterfaceInfo();
            Assert.True(copy.FromXml(info.ToXmlDocument().DocumentElement));

            var read = Assert.Single(copy.Adapters);
            Assert.Equal("00:11:22:33:44:55", read.MACAddress.ToString());
            Assert.Equal(new[] { IPAddress.Parse("10.1.0.1"), IPAddress.Parse("10.1.0.2") }, read.IPGateways);
            Assert.Equal(new[] { "10.1.255.255" }, read.BroadcastAddresses);
            Assert.Equal("10.1.2.3", copy.IPAddresses.ToString());
        }

        [Fact]
        public void DesktopCollectsVisibleLinksAndFoldersThoughTheSharedDesktopIsMissing()
        {
            WriteFile("Editor.lnk");
            WriteFile(".Hidden.lnk");
            WriteFile("notes.txt");
            Directory.CreateDirectory(Path.Combine(_folder, "Projects"));

            // Under Mono the user's desktop follows XDG_DESKTOP_DIR; the shared desktop does not exist.
            string desktop = Environment.GetEnvironmentVariable("XDG_DESKTOP_DIR");
            Environment.SetEnvironmentVariable("XDG_DESKTOP_DIR", _folder);
            List<FileSystemShortcut> shortcuts;
            try
            {
                Assert.Equal("", Environment.GetFolderPath(Environment.SpecialFolder.CommonDesktopDirectory));
                shortcuts = DesktopManager.Collect(new List<string>()).ToList();
            }
            finally
            {
                Environment.SetEnvironmentVariable("XDG_DESKTOP_DIR", desktop);
            }

            Assert.Equal(new[] { "Editor", "Projects" }, shortcuts.Select(s => s.ShortcutName).OrderBy(n => n));
            var link = shortcuts.Single(s => s.ShortcutName == "Editor");
            Assert.Equal(Path.Combine(_folder, "Editor.lnk"), link.ExecutablePath);
            Assert.Equal(_folder, link.Location);
            Assert.Equal(Path.Combine(_folder, "Projects"), shortcuts.Single(s => s.ShortcutName == "Projects").ExecutablePath);
        }

        [Fact]
        public void StartMenuTraversalCollectsShortcutsOfAllSubfolders()
        {
            WriteFile("Setup.bat");
            WriteFile("Tools/Legacy.pif");
            WriteFile("Tools/readme.txt");
            WriteFile("Tools/.hidden.bat");
            WriteFile("Tools/Admin/Check.BAT");

            var shortcuts = Traverse(typeof(StartMenuManager), "TraverseStartMenu", _folder);

            Assert.Equal(new[] { "Setup", "Legacy", "Check" }, shortcuts.Select(s => s.ShortcutName));
            Assert.Equal(Path.Combine(_folder, "Tools"), shortcuts[1].Location);
            Assert.Equal(Path.Combine(_folder, "Tools", "Admin", "Check.BAT"), shortcuts[2].ExecutablePath);
            Assert.All(shortcuts, s => Assert.Equal("", s.Arguments));
        }

        [Fact]
        public void FileRedirectionIsOnlyAvailableToA32BitProcessOnA64BitSystem()
        {
            using (var redirection = new FileRedirection())
            {
                Assert.Equal(Environment.Is64BitOperatingSystem && !Environment.Is64BitProcess, redirection.Available);
                Assert.Equal(redirection.Available, redirection.Disable());
                Assert.Equal(redirection.Available, redirection.RedirectionDisabled);
            }
            Environment.SetEnvironmentVariable("ELROVAN_TEST_DIR", _folder);
            Assert.Equal(Path.Combine(_folder, "app.exe"), FileSystemRedirection.MapToWow64(Path.Combine("%ELROVAN_TEST_DIR%", "app.exe"), true));
        }

        [Fact]
        public void DriveTypesComeFromTheVirtualDriveOrTheSystem()
        {
            var substitute = new DriveSubstitute("x", @"c:\Data");
            var mapping = new DriveMapping("H:", @"\\server\share");
            var drives = new VirtualDriveList(new VirtualDrive[] { substitute, mapping });

            // GetMappedDrives keeps only two-character devices such as "x:".
            Assert.Equal("x:", substitute.LocalDevice);
            var x = TwentySixDrives.GetDriveInfo('x', drives);
            Assert.Equal(ELROVAN.OperatingSystem.DriveManagement.DriveType.UnknownSubst, x.DriveType);
            Assert.Equal(new[] { 'C' }, x.Dependencies);
            var h = TwentySixDrives.GetDriveInfo('H', drives);
            Assert.Equal(ELROVAN.OperatingSystem.DriveManagement.DriveType.Remote, h.DriveType);
            Assert.Empty(h.Dependencies);

            char free = Enumerable.Range('D', 23).Select(c => (char)c).Last(c => !Environment.GetLogicalDrives().Any(d => char.ToUpperInvariant(d[0]) == c));
            Assert.Equal(ELROVAN.OperatingSystem.DriveManagement.DriveType.Unknown, TwentySixDrives.GetDriveInfo(free, null).DriveType);
        }

        [Fact]
        public void FastDriveMappingUnmapsWithoutANetworkConnection()
        {
            var mapping = new DriveMapping("Q:", @"\\server\" + Guid.NewGuid().ToString("N"), "Label", DeviceConnectMethod.Fast);
            Assert.True(DriveMapping.TryMapDrive(mapping, false));
            Assert.Equal("Label", DriveMapping.GetFriendlyName(mapping.TargetPath));

            // The letter has no network connection, only the registry keys of the fast mapping.
            Assert.True(DriveMapping.TryUnmapDrive(mapping, true));
            Assert.Null(DriveMapping.GetFriendlyName(mapping.TargetPath));
        }

        [Fact]
        public void IconBytesKeepOnlyTheRequestedSizes()
        {
            byte[] icon = MakeIcon(16, 32, 0);
            string path = Path.Combine(_folder, "app.ico");
            File.WriteAllBytes(path, icon);

            byte[] small = IconExtractor.GetSubIconBytes(icon, 16);
            Assert.Equal(1, BitConverter.ToUInt16(small, 4));
            Assert.Equal(16, small[6]);
            Assert.Equal(new byte[] { 16, 16, 16 }, small.Skip(22).ToArray());

            byte[] fromFile = IconExtractor.GetIconForFile(path, 0, 32, 256);
            Assert.Equal(2, BitConverter.ToUInt16(fromFile, 4));
            Assert.Equal(new byte[] { 32, 32, 32, 0, 0, 0 }, fromFile.Skip(38).ToArray());

            Assert.Null(IconExtractor.GetSubIconBytes(icon, 48));
            Assert.Empty(IconExtractor.GetIconForFile(Path.Combine(_folder, "missing.ico"), 0, 16));
        }

        /// <summary>
        /// An .ico with one 3-byte image per width, each filled with its width byte.
        /// </summary>
        private static byte[] MakeIcon(params byte[] widths)
        {
            var stream = new MemoryStream();
            var writer = new BinaryWriter(stream);
            writer.Write((ushort)0);
            writer.Write((ushort)1);
            writer.Write((ushort)widths.Length);
            for (int i = 0; i < widths.Length; i++)
            {
                writer.Write(new byte[] { widths[i], widths[i], 0, 0 });
                writer.Write((ushort)1);
                writer.Write((ushort)32);
                writer.Write(3);
                writer.Write(6 + 16 * widths.Length + 3 * i);
            }
            foreach (byte width in widths)
            {
                writer.Write(new[] { width, width, width });
            }
            return stream.ToArray();
        }
    }
}
