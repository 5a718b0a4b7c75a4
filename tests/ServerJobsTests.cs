using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using DesktopExtender.Configuration;
using GalvoMex;
using GalvoMex.ExceptionHandling;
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

        private static string ScreenSaverConfig(bool disabled)
        {
            return Config.Replace("</ClientConfiguration>", "</ClientConfiguration><ServerConfiguration><ServerOptions><DisableScreenSaver>" +
                (disabled ? "true" : "false") + "</DisableScreenSaver></ServerOptions></ServerConfiguration>");
        }

        /// <summary>Returns when the client has handled every message sent before.</summary>
        private static void RoundTrip(ServerPeer server)
        {
            server.Send(new RequestUSBInfoMessage());
            server.Expect<USBInfoMessage>();
        }

        /// <summary>Collects what the exception handler is given while it is added.</summary>
        private sealed class RecordingSink : ExceptionSink
        {
            public static readonly List<string> Handled = new List<string>();

            public override void LogException(string message, string source)
            {
                lock (Handled)
                    Handled.Add(message);
            }
        }

        /// <summary>Runs the jobs and asserts that no exception reached the exception handler meanwhile.</summary>
        private static void AssertNoExceptionHandled(Action jobs)
        {
            lock (RecordingSink.Handled)
                RecordingSink.Handled.Clear();
            ExceptionHandler.AddExceptionSink<RecordingSink>();
            try
            {
                jobs();
            }
            finally
            {
                ExceptionHandler.RemoveExceptionSink<RecordingSink>();
            }
            lock (RecordingSink.Handled)
                Assert.Empty(RecordingSink.Handled);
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
        public void ShellExecuteStartsTheProgramWithItsVariablesExpandedOrReportsTheFailure()
        {
            string dir = Path.Combine(Path.GetTempPath(), "jobs-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                using (var server = new ServerPeer())
                {
                    server.Handshake();
                    Environment.SetEnvironmentVariable("JOBS_DIR", dir);
                    Environment.SetEnvironmentVariable("JOBS_FILE", "started");
                    server.Send(new ShellExecuteMessage { Commandline = "/usr/bin/touch", Arguments = "%JOBS_FILE%", WorkingDirectory = "%JOBS_DIR%" });
                    WaitFor(() => File.Exists(Path.Combine(dir, "started")));
                    Assert.True(File.Exists(Path.Combine(dir, "started")));
                    server.ExpectNone<WindowCreateFailedMessage>();

                    server.Send(new ShellExecuteMessage { Commandline = "/no/such/program" });
                    Assert.Equal("/no/such/program", server.Expect<WindowCreateFailedMessage>().ProcessName);
                }
            }
            finally
            {
                Environment.SetEnvironmentVariable("JOBS_DIR", null);
                Environment.SetEnvironmentVariable("JOBS_FILE", null);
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
        public void SessionDrivesAndPrintersAreKeptAndThePrintersUndoneOnStop()
        {
            var server = new ServerPeer();
            SessionState state;
            using (server)
            {
                server.Handshake();
                var drives = new ConnectDrivesMessage();
                drives.Drives.Add(new ConnectDrivesMessage.DriveInfo { DriveLetter = "X:", UNCPath = @"\\server\share" });
                server.Send(drives);
                var printers = new ConnectPrintersMessage();
                printers.Printers.Add(new ConnectPrintersMessage.PrinterInfo { Name = @"\\server\printer1" });
                server.Send(printers);
                server.Send(new SetDefaultPrinterMessage { DefaultPrinter = new ConnectPrintersMessage.PrinterInfo { Name = @"\\server\printer2" } });
                RoundTrip(server);

                state = server.EngineField<SessionState>("_sessionState");
                Assert.True(state.SessionsDrives.ContainsDrive('X'));
                Assert.Equal(new[] { @"\\server\printer1", @"\\server\printer2" }, state.SessionPrinters.Select(p => p.FullName));
                // The stand-in has no default printer to report back.
                Assert.Null(state.SessionDefaultPrinter);
            }

            // Stopping removes the session's printers; the drive list is kept, only drives the
            // system reports as mapped are unmapped.
            Assert.Empty(state.SessionPrinters);
            Assert.Null(state.SessionDefaultPrinter);
            Assert.True(state.SessionsDrives.ContainsDrive('X'));
        }

        [Fact]
        public void StartDetectingRunsTheAlreadyRunningAppsLogicAfterTheSystemInfo()
        {
            using (var server = new ServerPeer())
            {
                server.Handshake();
                AssertNoExceptionHandled(() =>
                {
                    server.Send(new SystemInfoMessage { ServerWorkingAreas = new[] { new System.Drawing.Rectangle(0, 0, 1024, 740) }, ServerDPI = 96 });
                    server.Send(new StartDetectingLocalApplicationWindowsMessage());
                    WaitFor(() => server.Engine.ExecutedAlreadyRunningAppsLogic && server.EngineField<bool>("_allowActivate"));
                });

                Assert.True(server.Engine.ExecutedAlreadyRunningAppsLogic);
                Assert.True(server.EngineField<bool>("_allowActivate"));
            }
        }

        [Fact]
        public void SilhouetteIsTakenByTheClassicOrTheReverseLogic()
        {
            using (var server = new ServerPeer())
            {
                server.Handshake();
                AssertNoExceptionHandled(() =>
                {
                    var silhouette = new WindowSilhouetteMessage();
                    silhouette.Add(new IntPtr(0x4321), new byte[36]);
                    server.Send(silhouette);
                    RoundTrip(server);
                    server.ExpectNone<DroneContourMessage>();

                    server.SetEngineField("_useReverseSilhouetteLogic", true);
                    server.Send(new WindowSilhouetteMessage());
                    RoundTrip(server);
                    Assert.True(server.EngineField<bool>("_stopSilhouette"));

                    server.Send(silhouette);
                    RoundTrip(server);
                    Assert.False(server.EngineField<bool>("_stopSilhouette"));
                });
            }
        }

        [Fact]
        public void WindowAndTrayMessagesReachTheirHandlers()
        {
            using (var server = new ServerPeer())
            {
                server.Handshake();
                VDXWindowInfo window = VDXWindowInfo.Create(new IntPtr(0x1234));
                window.IsManaged = true;
                var windows = server.EngineField<Dictionary<IntPtr, VDXWindowInfo>>("_windows");
                lock (windows)
                    windows.Add(window.Handle, window);

                AssertNoExceptionHandled(() =>
                {
                    server.Send(new ShowSystemMenuMessage { hWnd = window.Handle });
                    server.Send(new WindowActivatedMessage { ClientHandle = window.Handle, ShowActive = true });
                    server.Send(new WindowDeactivatedMessage { ClientHandle = window.Handle });
                    server.Send(new ShowSystemTrayMessage { X = 10, Y = 20 });
                    server.Send(new HideSystemTrayMessage());
                    RoundTrip(server);
                });
            }
        }

        [Fact]
        public void ScreenSaverFollowsTheSessionUnlessDisabledAndIsRestoredOnStop()
        {
            var server = new ServerPeer();
            using (server)
            {
                server.Handshake();
                AssertNoExceptionHandled(() =>
                {
                    server.Send(new ConfigurationXMLMessage { XmlConfig = ScreenSaverConfig(true) });
                    server.Send(new ScreensaverTimeoutMessage { Timeout = "600" });
                    server.Send(new ScreensaverStartedMessage());
                    RoundTrip(server);
                    Assert.Null(server.EngineField<ScreenSaver>("_screenSaver"));

                    server.Send(new ConfigurationXMLMessage { XmlConfig = ScreenSaverConfig(false) });
                    server.Send(new ScreensaverTimeoutMessage { Timeout = "600" });
                    server.Send(new ScreensaverStartedMessage());
                    RoundTrip(server);
                    Assert.NotNull(server.EngineField<ScreenSaver>("_screenSaver"));
                });
            }

            Assert.Null(server.EngineField<ScreenSaver>("_screenSaver"));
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
