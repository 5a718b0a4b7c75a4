using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using TorneLix;
using TorneLix.Messages;

namespace VDXClient.Tests
{
    /// <summary>
    /// Plays the server's part: starts the client through Program's own wiring on a thread with a
    /// message loop, against a loopback listener, and sends and receives framed messages.
    /// </summary>
    internal sealed class ServerPeer : IDisposable
    {
        private readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 0);
        private readonly BlockingCollection<BaseMessage> _received = new BlockingCollection<BaseMessage>();
        private readonly Thread _clientThread;
        private readonly ManualResetEvent _closed = new ManualResetEvent(false);
        private TcpClient _socket;
        private NetworkStream _stream;
        private object _engine;
        private readonly ManualResetEvent _programEnded = new ManualResetEvent(false);
        private readonly EventHandler _ended;

        private const BindingFlags Flags = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;

        public ServerPeer()
        {
            GalvoMex.ExceptionHandler.ClearExceptionSinks();
            _listener.Start();
            var provider = new LoopbackChannelProvider("127.0.0.1:" + ((IPEndPoint)_listener.LocalEndpoint).Port);
            var loop = new ApplicationContext();
            // Hooked after Program's own handler, so it is raised where the program ends. Under
            // Mono, Application.Exit ends only the first message loop of a process, and several
            // live message loops can miss each other's wake-ups, so each client's loop is ended
            // here too.
            _ended = (sender, e) => { loop.MainForm.BeginInvoke(new Action(loop.MainForm.Close)); _programEnded.Set(); };
            _clientThread = new Thread(() =>
            {
                Program.Connect(provider);
                loop.MainForm = new Form { ShowInTaskbar = false, WindowState = FormWindowState.Minimized };
                VirtualChannel.Instance.Disconnected += _ended;
                Application.Run(loop);
            }) { IsBackground = true };
            _clientThread.SetApartmentState(ApartmentState.STA);
            _clientThread.Start();
            _socket = _listener.AcceptTcpClient();
            _stream = _socket.GetStream();
            new Thread(Read) { IsBackground = true }.Start();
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

        /// <summary>Closes the connection and waits until the client's message loop has ended.</summary>
        public void Dispose()
        {
            _ = Engine;
            _socket.Close();
            _listener.Stop();
            _programEnded.WaitOne(10000);
            VirtualChannel.Instance.Disconnected -= _ended;
            // The program would end here, and the engine's logoff watcher with it; Stop leaves it running.
            if (_engine != null)
            {
                EngineField<System.Timers.Timer>("_subscriberTimer")?.Dispose();
                // A tick already on its way then stops at once instead of reading the registry.
                SetEngineField("_subscriberTimer", null);
            }
        }

        /// <summary>Waits until the client has closed the connection.</summary>
        public bool WaitForClose(int timeoutMs = 10000)
        {
            return _closed.WaitOne(timeoutMs);
        }
    }
}
