using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Threading;
using ELROVAN.IO.Pipes;
using ELROVAN.IPCMessaging.Messages;
using ELROVAN.MemoryMappedFile;
using ELROVAN.WindowManagement;
using GalvoMex;
using IPCMessaging.Listeners;
using Microsoft.Win32;
using TorneLix.Messages;
using Xunit;

namespace VDXClient.Tests
{
    /// <summary>
    /// The client's own events, raised as their sources raise them, reach the server.
    /// </summary>
    public class ClientEventsTests
    {
        private const BindingFlags Any = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

        private static DesktopExtensionEngine Engine
        {
            get { return (DesktopExtensionEngine)typeof(VirtualChannel).GetField("_engine", Any).GetValue(VirtualChannel.Instance); }
        }

        private static object Call(object target, string method, params object[] args)
        {
            return target.GetType().GetMethod(method, Any).Invoke(target, args);
        }

        private static byte[] Pack(IPCBaseMessage message)
        {
            var stream = new MemoryStream();
            byte[] header = message.Header.CreateHeader();
            stream.Write(header, 0, header.Length);
            message.Serialize(stream);
            return stream.ToArray();
        }

        private static string ListenerWindow()
        {
            return RegistryOperations.GetString(RegistryHive.CurrentUser, DelegatorConst.mainRegistryPath,
                DelegatorConst.SessionPath + Process.GetCurrentProcess().SessionId, string.Empty);
        }

        [Fact]
        public void EnumerationsEndInLoadingFinished()
        {
            using (var server = new ServerPeer())
            {
                server.Send(new HandshakeMessage());

                server.Expect<LoadingFinishedMessage>();
                server.ExpectNone<LoadingFinishedMessage>();
                while (DesktopExtensionEngine.VDXState != DesktopExtensionEngine.VDXStates.ConnectedEngineRunning)
                    System.Threading.Thread.Sleep(50);
            }
        }

        [Fact]
        public void ManagedWindowIsCreatedMovedAndDestroyedAndAnUnmanagedOneSendsNothing()
        {
            using (var server = new ServerPeer())
            {
                server.Handshake();
                DesktopExtensionEngine engine = Engine;
                VDXWindowInfo window = VDXWindowInfo.Create(new IntPtr(0x1234));

                engine.ManageWindow(window, true);
                Assert.Equal(window.Handle, server.Expect<WindowCreatedMessage>().ClientHandle);

                engine.TriggerServerWindowUpdate(window, new Rectangle(10, 20, 300, 200));
                Assert.Equal(window.Handle, server.Expect<WindowBoundsChangedMessage>().ClientHandle);

                Call(engine, "_windowManager_WindowDestroyed", null, new WindowDestroyedEventArgs { WindowHandle = new IntPtr(0x9999) });
                Call(engine, "_windowManager_WindowDestroyed", null, new WindowDestroyedEventArgs { WindowHandle = window.Handle });
                Assert.Equal(window.Handle, server.Expect<WindowDestroyedMessage>().ClientHandle);
            }
        }

        [Fact]
        public void UsbDeviceChangeSendsUsbInfo()
        {
            using (var server = new ServerPeer())
            {
                server.Handshake();

                Call(Engine, "_usbDriveDetector_DeviceChanged", null, null);

                server.Expect<USBInfoMessage>();
            }
        }

        [Fact]
        public void PluginKeyReachesTheServerAndAPipeMessageOfAnotherTypeIsIgnored()
        {
            using (var server = new ServerPeer())
            {
                server.Handshake();
                object interClient = typeof(InterClientCommunication).GetField("_interClientComm", Any).GetValue(null);

                Call(interClient, "_pipeServer_ClientPipeMessageReceived", null,
                    new PipeMessageReceivedEventArgs(Guid.Empty, Pack(new IPCLaunchRequestMessage { ExecutablePath = "x" })));
                Call(interClient, "_pipeServer_ClientPipeMessageReceived", null,
                    new PipeMessageReceivedEventArgs(Guid.Empty, Pack(new IPCKeyMessage { keyString = "F5" })));

                Assert.Equal("F5", server.Expect<KeyCodeMessage>().KeyString);
                Assert.Throws<TimeoutException>(() => server.Expect<ShellExecuteMessage>(500));
            }
        }

        [Fact]
        public void LaunchRequestIsForwardedWhileRunningAndDroppedAfterwards()
        {
            using (var server = new ServerPeer())
            {
                server.Handshake();
                var listener = (BelreTroListener)typeof(DesktopExtensionEngine).GetField("_belreTroListener", Any).GetValue(Engine);
                Assert.Equal(listener.GetHandle().ToString(), ListenerWindow());
                // As the Launcher does: header and body in shared memory named with the sender's
                // process id, then the registered message with the byte count and that id.
                byte[] request = Pack(new IPCLaunchRequestMessage { ExecutablePath = "/bin/true", Argument = "-a", Verb = "runas" });
                int pid = Process.GetCurrentProcess().Id;
                var memory = new SharedMemory();
                memory.OpenMemoryFile(string.Format(MemoryMappedFileConst.BelreTro_REQUEST, pid), (uint)request.Length, false);
                memory.Write(request);
                var announce = System.Windows.Forms.Message.Create(listener.GetHandle(), (int)(uint)typeof(BelreTroListener).GetField("_elrovanVDXMessageType", Any).GetValue(listener),
                    new IntPtr(request.Length), new IntPtr(pid));
                Action deliver = () => listener.Invoke(new Action(() => Call(listener, "WndProc", announce)));

                deliver();

                ShellExecuteMessage forwarded = server.Expect<ShellExecuteMessage>();
                Assert.Equal("/bin/true", forwarded.Commandline);
                Assert.Equal("-a", forwarded.Arguments);
                Assert.Equal("runas", forwarded.Verb);

                typeof(DesktopExtensionEngine).GetProperty("VDXState").SetValue(null, DesktopExtensionEngine.VDXStates.Disconnected);
                deliver();
                Assert.Throws<TimeoutException>(() => server.Expect<ShellExecuteMessage>(500));
                memory.CloseMemoryFile();
            }
        }

        [Fact]
        public void LogoffProtocolAsksTheServerToValidateTheCredentials()
        {
            const string vdx = @"SOFTWARE\ELROVAN\VDX";
            const string service = @"SYSTEM\CurrentControlSet\Services\belretro\";
            using (var server = new ServerPeer())
            {
                server.Handshake();
                // Only this call runs the watcher: a second run while validation is in progress would end the process.
                server.EngineField<System.Timers.Timer>("_subscriberTimer").Interval = TimeSpan.FromHours(1).TotalMilliseconds;
                string credentials = Encryption.Encrypt("user\tsecret", "myKey", false);
                try
                {
                    RegistryOperations.SetString(RegistryHive.LocalMachine, RegistryView.Registry64, service, "Install_Dir", Path.GetTempPath());
                    RegistryOperations.SetString(RegistryHive.CurrentUser, vdx + @"\TempLogin", "VDXUsername", "userkerberosauthentication");
                    RegistryOperations.SetString(RegistryHive.CurrentUser, RegistryView.Registry64, vdx, "BlockLogoff", credentials);

                    Call(Engine, "subscriberTimer_Elapsed", null, null);

                    Assert.Equal(credentials, server.Expect<ValidatePasswordRequestMesssage>().EncryptedCredentials);
                    server.Send(new ValidatePasswordReplyMesssage { EncryptedPassword = string.Empty });
                    Assert.True(SpinWait.SpinUntil(() => !server.EngineField<bool>("_passwordValidationInProgress"), 10000));
                }
                finally
                {
                    // Stop would end the process while a validation is in progress.
                    typeof(DesktopExtensionEngine).GetField("_passwordValidationInProgress", Any).SetValue(Engine, false);
                    RegistryOperations.DeleteValue(RegistryHive.CurrentUser, RegistryView.Registry64, vdx, "BlockLogoff");
                    RegistryOperations.DeleteKey(RegistryHive.CurrentUser, vdx + @"\TempLogin");
                    RegistryOperations.DeleteKey(RegistryHive.LocalMachine, RegistryView.Registry64, service);
                }
            }
        }

        [Fact]
        public void ShutdownStopsTheEngineAndTheClientClosesTheConnection()
        {
            using (var server = new ServerPeer())
            {
                server.Handshake();

                server.Send(new ShutdownMessage { ServerName = "server", ServerSessionID = 7 });

                // Read once the program has ended: while another thread of the process reads the
                // same key, Mono's registry can hide the value from Stop's check, which then
                // leaves it in place.
                Assert.True(server.WaitForClose());
                Assert.Equal(string.Empty, ListenerWindow());
            }
        }

        [Fact]
        public void StopRemovesTheListenerWindow()
        {
            var server = new ServerPeer();
            server.Handshake();
            Assert.NotEqual(string.Empty, ListenerWindow());

            server.Dispose();

            Assert.Equal(DesktopExtensionEngine.VDXStates.Disconnected, DesktopExtensionEngine.VDXState);
            Assert.Equal(string.Empty, ListenerWindow());
        }
    }
}
