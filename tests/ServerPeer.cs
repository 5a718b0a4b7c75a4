using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Forms;
using TorneLix;
using TorneLix.Messages;

namespace VDXClient.Tests
{
    /// <summary>
    /// Plays the server's part: has the client host start the client through Program's own
    /// wiring against a loopback listener, and sends and receives framed messages.
    /// </summary>
    internal sealed class ServerPeer : IDisposable
    {
        private static readonly BlockingCollection<ServerPeer> Clients = new BlockingCollection<ServerPeer>();

        private readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 0);
        private readonly BlockingCollection<BaseMessage> _received = new BlockingCollection<BaseMessage>();
        private readonly LoopbackChannelProvider _provider;
        private readonly ManualResetEvent _closed = new ManualResetEvent(false);
        private readonly ManualResetEvent _programEnded = new ManualResetEvent(false);
        private TcpClient _socket;
        private NetworkStream _stream;
        private object _engine;
        private Exception _programFault;

        private const BindingFlags Flags = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;

        /// <summary>
        /// Starts, as the test assembly loads, the one thread that hosts every client of the test
        /// run, one after another, as Program.Main hosts its one client. It begins as Main
        /// begins, so, as in the program, it is the first thread of the process to use Windows
        /// Forms, and the Application.Exit that the program calls on the channel's thread when
        /// it is disconnected ends this thread's message loop.
        /// </summary>
        [ModuleInitializer]
        internal static void StartClientHost()
        {
            var ready = new ManualResetEvent(false);
            var host = new Thread(() =>
            {
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
                ready.Set();
                foreach (ServerPeer peer in Clients.GetConsumingEnumerable())
                    peer.RunProgram();
            }) { IsBackground = true, Name = "ClientHost" };
            host.SetApartmentState(ApartmentState.STA);
            host.Start();
            ready.WaitOne();
        }

        public ServerPeer()
        {
            GalvoMex.ExceptionHandler.ClearExceptionSinks();
            _listener.Start();
            _provider = new LoopbackChannelProvider("127.0.0.1:" + ((IPEndPoint)_listener.LocalEndpoint).Port);
            var accepted = _listener.AcceptTcpClientAsync();
            Clients.Add(this);
            if (!accepted.Wait(10000))
                throw new TimeoutException("the client did not connect", _programFault);
            _socket = accepted.Result;
            _stream = _socket.GetStream();
            new Thread(Read) { IsBackground = true }.Start();
        }

        /// <summary>
        /// What Program.Main does after its start, on the client host: connects and runs the
        /// message loop until the program ends it. The program's process would end after the
        /// channel has handled the disconnect; its handlers go with it.
        /// </summary>
        private void RunProgram()
        {
            FieldInfo disconnected = typeof(VirtualChannel).GetField("Disconnected", Flags);
            object handlersBefore = disconnected.GetValue(VirtualChannel.Instance);
            var channelClosed = new ManualResetEvent(false);
            try
            {
                Program.Connect(_provider);
                // Raised after the channel's own handler, which lets the stopped engine go.
                _provider.Disconnected += (sender, e) => channelClosed.Set();
                Application.Run();
                channelClosed.WaitOne();
            }
            catch (Exception e)
            {
                _programFault = e;
            }
            disconnected.SetValue(VirtualChannel.Instance, handlersBefore);
            _programEnded.Set();
        }

        /// <summary>Sends the server's handshake and returns the client's answer.</summary>
        public HandshakeMessage Handshake()
        {
            var handshake = new HandshakeMessage();
            handshake.ServerInfo.ServerName = "server";
            handshake.ServerInfo.ServerSessionID = 7;
            handshake.ServerInfo.ServerInterfaceVersion = 3;
            Send(handshake);
            var answer = Expect<HandshakeMessage>();
            _ = Engine;
            if (answer.Header.CorrelationID != handshake.Header.MessageID)
                throw new InvalidDataException("the answer does not carry the handshake's id");
            return answer;
        }

        public void Send(BaseMessage message)
        {
            SendRaw(Packer.Pack(message));
        }

        public void SendRaw(byte[] data)
        {
            _stream.Write(BitConverter.GetBytes(data.Length), 0, 4);
            _stream.Write(data, 0, data.Length);
        }

        /// <summary>Waits for the next message of the given type; messages of other types are skipped.</summary>
        public T Expect<T>(int timeoutMs = 10000) where T : BaseMessage
        {
            DateTime end = DateTime.UtcNow.AddMilliseconds(timeoutMs);
            BaseMessage message;
            while (_received.TryTake(out message, Math.Max(0, (int)(end - DateTime.UtcNow).TotalMilliseconds)))
            {
                if (message is T)
                    return (T)message;
            }
            throw new TimeoutException("no " + typeof(T).Name + " from the client");
        }

        /// <summary>Asserts that no message of the given type arrives within the time.</summary>
        public void ExpectNone<T>(int timeoutMs = 1000) where T : BaseMessage
        {
            try
            {
                T message = Expect<T>(timeoutMs);
                throw new InvalidDataException("unexpected " + message);
            }
            catch (TimeoutException)
            {
            }
        }

        /// <summary>The engine that the channel started (kept after it stops).</summary>
        public DesktopExtensionEngine Engine
        {
            get
            {
                if (_engine == null)
                    _engine = typeof(VirtualChannel).GetField("_engine", Flags).GetValue(VirtualChannel.Instance);
                return (DesktopExtensionEngine)_engine;
            }
        }

        /// <summary>A private field of the engine that the channel started (kept after it stops).</summary>
        public T EngineField<T>(string name)
        {
            return (T)typeof(DesktopExtensionEngine).GetField(name, Flags).GetValue(Engine);
        }

        /// <summary>Sets a private field of the engine.</summary>
        public void SetEngineField(string name, object value)
        {
            typeof(DesktopExtensionEngine).GetField(name, Flags).SetValue(Engine, value);
        }

        private void Read()
        {
            try
            {
                var reader = new BinaryReader(_stream);
                while (true)
                {
                    int length = reader.ReadInt32();
                    var unpacker = new Unpacker((uint)length);
                    unpacker.Unpacked += (s, e) => _received.Add(MessageManager.CreateMessage(e.Header, e.MessageBodyStream));
                    unpacker.DataReceived(reader.ReadBytes(length), length);
                    unpacker.Unpack();
                }
            }
            catch (Exception)
            {
            }
            _closed.Set();
        }

        /// <summary>Closes the connection and waits until the client's program has ended.</summary>
        public void Dispose()
        {
            _ = Engine;
            _socket.Close();
            _listener.Stop();
            bool ended = _programEnded.WaitOne(10000);
            // The program would end here, and the engine's logoff watcher with it; Stop leaves it running.
            if (_engine != null)
            {
                EngineField<System.Timers.Timer>("_subscriberTimer")?.Dispose();
                // A tick already on its way then stops at once instead of reading the registry.
                SetEngineField("_subscriberTimer", null);
            }
            if (!ended)
                throw new TimeoutException("the client's program did not end on the disconnect");
            if (_programFault != null)
                throw new InvalidOperationException("the client's program failed", _programFault);
        }

        /// <summary>Waits until the client has closed the connection and its program has ended.</summary>
        public bool WaitForClose(int timeoutMs = 10000)
        {
            return _closed.WaitOne(timeoutMs) && _programEnded.WaitOne(timeoutMs);
        }
    }
}

namespace System.Runtime.CompilerServices
{
    /// <summary>Marks a method that runs as the assembly loads (the compiler's module initializer).</summary>
    [AttributeUsage(AttributeTargets.Method)]
    internal sealed class ModuleInitializerAttribute : Attribute
    {
    }
}
