using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using DesktopExtender.Configuration;
using TorneLix.Messages;
using Xunit;

namespace VDXClient.Tests
{
    public class ServerJobsTests
    {
        private const string Config =
            "<DesktopExtenderConfiguration schemaVersion=\"1.1\" xmlns=\"http://tempuri.org/DEConfiguration.xsd\">" +
            "<ClientConfiguration><ClientOptions><IgnoredApplications>Calc.exe;paint.exe</IgnoredApplications>" +
            "</ClientOptions></ClientConfiguration></DesktopExtenderConfiguration>";

        private static void WaitFor(Func<bool> condition)
        {
            DateTime end = DateTime.UtcNow.AddSeconds(10);
            while (!condition() && DateTime.UtcNow < end)
                Thread.Sleep(50);
        }

        [Fact]
        public void CheckFilesListsOnlyTheFilesThatExist()
        {
            using (var server = new ServerPeer())
            {
                server.Handshake();
                var request = new CheckFilesMessage();
                request.Files.Add(new CheckFilesMessage.FileInfo { Path = typeof(ServerJobsTests).Assembly.Location });
                request.Files.Add(new CheckFilesMessage.FileInfo { Path = "/no/such/file.exe" });
                server.Send(request);

                var reply = server.Expect<CheckFilesMessage>();
                Assert.Equal(request.Header.MessageID, reply.Header.CorrelationID);
                Assert.Equal(typeof(ServerJobsTests).Assembly.Location, Assert.Single(reply.Files).Path);
            }
        }

        [Fact]
        public void ShellExecuteStartsTheProgramInItsWorkingDirectoryOrReportsTheFailure()
        {
            string dir = Path.Combine(Path.GetTempPath(), "jobs-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                using (var server = new ServerPeer())
                {
                    server.Handshake();
                    server.Send(new ShellExecuteMessage { Commandline = "/usr/bin/touch", Arguments = "started", WorkingDirectory = dir });
                    WaitFor(() => File.Exists(Path.Combine(dir, "started")));
                    Assert.True(File.Exists(Path.Combine(dir, "started")));
                    server.ExpectNone<WindowCreateFailedMessage>();

                    server.Send(new ShellExecuteMessage { Commandline = "/no/such/program" });
                    Assert.Equal("/no/such/program", server.Expect<WindowCreateFailedMessage>().ProcessName);
                }
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void ConfigurationIsAppliedAndAnUnparsableOneLeavesItInForce()
        {
            using (var server = new ServerPeer())
            {
                server.Handshake();
                server.Send(new ConfigurationXMLMessage { XmlConfig = Config });
                WaitFor(() => server.EngineField<List<string>>("_ignoredApplications").Count == 2);
                Assert.Equal(new[] { "calc.exe", "paint.exe" }, server.EngineField<List<string>>("_ignoredApplications"));

                server.Send(new ConfigurationXMLMessage { XmlConfig = "<DesktopExtenderConfiguration><broken" });
                server.Send(new LicenseMessage());
                server.Expect<LicenseMessage>();

                Assert.Equal("Calc.exe;paint.exe", ConfigurationHelper.Instance.CurrentConfiguration.ClientConfiguration.ClientOptions.IgnoredApplications);
                Assert.Equal(2, server.EngineField<List<string>>("_ignoredApplications").Count);
            }
        }

        [Fact]
        public void SystemInfoCountsAsReceived()
        {
            using (var server = new ServerPeer())
            {
                server.Handshake();
                server.Send(new SystemInfoMessage { ServerWorkingAreas = new[] { new System.Drawing.Rectangle(0, 0, 1024, 740) }, ServerDPI = 96 });

                Assert.True(server.EngineField<ManualResetEvent>("_systemInfoReceived").WaitOne(10000));
            }
        }

        [Fact]
        public void LicenseAndUsbRequestsAreAnsweredWithTheirIds()
        {
            using (var server = new ServerPeer())
            {
                server.Handshake();
                var license = new LicenseMessage();
                server.Send(license);
                var licenseReply = server.Expect<LicenseMessage>();
                Assert.Equal(license.Header.MessageID, licenseReply.Header.CorrelationID);
                Assert.False(licenseReply.LicenseInfo.IsTrial);

                var usb = new RequestUSBInfoMessage();
                server.Send(usb);
                var usbReply = server.Expect<USBInfoMessage>();
                Assert.Equal(usb.Header.MessageID, usbReply.Header.CorrelationID);
                Assert.Empty(usbReply.UsbDevices);
            }
        }

        [Fact]
        public void ConnectedDriveIsKeptInTheSessionState()
        {
            using (var server = new ServerPeer())
            {
                server.Handshake();
                var drives = new ConnectDrivesMessage();
                drives.Drives.Add(new ConnectDrivesMessage.DriveInfo { DriveLetter = "X:", UNCPath = @"\\server\share" });
                server.Send(drives);

                var state = server.EngineField<SessionState>("_sessionState");
                WaitFor(() => state.SessionsDrives.ContainsDrive('X'));
                Assert.True(state.SessionsDrives.ContainsDrive('X'));
            }
        }

        [Fact]
        public void PasswordReplyEndsTheValidation()
        {
            using (var server = new ServerPeer())
            {
                server.Handshake();
                server.Send(new ValidatePasswordReplyMesssage { EncryptedPassword = "secret" });
                server.Send(new LicenseMessage());
                server.Expect<LicenseMessage>();

                Assert.False(server.EngineField<bool>("_passwordValidationInProgress"));
            }
        }

        [Fact]
        public void ShutdownIsTakenAsRequested()
        {
            using (var server = new ServerPeer())
            {
                server.Handshake();
                server.EngineField<bool>("_shutdownRequested");
                server.Send(new ShutdownMessage { ServerName = "server", ServerSessionID = 7 });

                WaitFor(() => server.EngineField<bool>("_shutdownRequested"));
                Assert.True(server.EngineField<bool>("_shutdownRequested"));
            }
        }
    }
}
