// Stand-in for the remote-desktop client that loads this program as a virtual-channel add-in and
// hands it the channel to the server: it connects to a loopback endpoint ("host:port", from the
// ChannelEndpoint setting of the program's .config), carries each message as [int32 length][bytes]
// and hands each one on as a single chunk. Disposing it closes the connection.

using System;
using System.IO;
using System.Net.Sockets;
using System.Threading;

namespace VDXClient
{
    public class LoopbackChannelProvider : IVirtualChannelProvider, IDisposable
    {
        private const int OpenChannel = 1;

        private readonly string _host;
        private readonly int _port;
        private readonly object _writeLock = new object();
        private TcpClient _client;
        private NetworkStream _stream;

        public event EventHandler<ConnectedEventArgs> Connected;
        public event EventHandler Disconnected;
        public event EventHandler WriteCompleted;

        public LoopbackChannelProvider(string endpoint)
        {
            string[] parts = endpoint.Split(':');
            _host = parts[0];
            _port = int.Parse(parts[1]);
        }

        /// <summary>
        /// Connects, raises Connected on the calling thread, and then reads the incoming messages on
        /// a thread of its own until the server closes the connection.
        /// </summary>
        public void Open(DataReceivedDelegate dataReceived)
        {
            _client = new TcpClient(_host, _port);
            _stream = _client.GetStream();
            Connected?.Invoke(this, new ConnectedEventArgs { Servername = _host, OpenChannel = OpenChannel, Protocol = SessionProtocols.Unknown.ToString() });
            new Thread(() => Read(dataReceived)) { IsBackground = true, Name = "LoopbackChannelReader" }.Start();
        }

        private void Read(DataReceivedDelegate dataReceived)
        {
            try
            {
                BinaryReader reader = new BinaryReader(_stream);
                while (true)
                {
                    int length = reader.ReadInt32();
                    byte[] data = reader.ReadBytes(length);
                    if (data.Length < length)
                        break;
                    dataReceived(OpenChannel, VirtualChannelEvents.DataReceived, data, length, (uint)length, VirtualChannelFlags.Only);
                }
            }
            catch (IOException)
            {
            }
            catch (ObjectDisposedException)
            {
            }
            _client.Close();
            Disconnected?.Invoke(this, EventArgs.Empty);
        }

        public int Write(int openHandle, byte[] data, uint dataLength, byte[] userData)
        {
            lock (_writeLock)
            {
                _stream.Write(BitConverter.GetBytes((int)dataLength), 0, 4);
                _stream.Write(data, 0, (int)dataLength);
            }
            WriteCompleted?.Invoke(this, EventArgs.Empty);
            return 0;
        }

        public void WaitForWriteAllowed()
        {
        }

        public void Dispose()
        {
            _client?.Close();
        }
    }
}
