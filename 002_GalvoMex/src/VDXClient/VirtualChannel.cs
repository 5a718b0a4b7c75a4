/*
 * Single client-side virtual channel: it sends byte arrays to the server through a pluggable
 * provider and rebuilds incoming messages. A provider is registered first; it gets back
 * DataReceived to call with incoming chunks, and its Connected, Disconnected and WriteCompleted
 * events drive the rest. On connect a SendMonitor queue is started, whose worker writes one item
 * at a time, each waiting for the previous WriteCompleted. Incoming chunks flagged First, Middle,
 * Last or Only are assembled by an Unpacker, whose finished messages come out as MessageReceived.
 * Disconnect stops the queue, raises Disconnected and drops the engine, so the next connect builds
 * a new one.
 */
namespace VDXClient
{
    using System;
    using GalvoMex;
    using System.Threading;
    using System.Diagnostics;

    using DesktopExtender.Configuration;
    using TorneLix;
    using GalvoMex.Collections;
    using SELLEVEL.Configuration;

    public class VirtualChannel
    {
        /// <summary>
        /// Set by RegisterChannelProvider; writing and Close use it, so a provider must be
        /// registered before any data is sent.
        /// </summary>
        private IVirtualChannelProvider _provider = null;
        /// <summary>
        /// Arguments of the latest connect; its OpenChannel is the handle that each write goes to.
        /// </summary>
        private ConnectedEventArgs _connectionInfo = null;
        public static VirtualChannel Instance { get; private set; }
        public event EventHandler Disconnected;
        public event EventHandler<RawDataReceivedEventArgs> RawDataReceived;
        public SessionProtocols Protocol { get; private set; }

        static VirtualChannel()
        {
            // Logging is set up before the single instance is built.
            ExceptionsAndLoggingSettings.Setup("vclient", true);
            Instance = new VirtualChannel();
            Tracer.AddCategoryAssociation(typeof(VirtualChannel), "VC");
        }

        /// <summary>
        /// We can only have 1 instance of the VC
        /// </summary>
        private VirtualChannel() { }

        public void Trace(string category, string message)
        {
            Tracer.TraceDebugWithCategory(category, message);
        }

        public void TraceCritical(string category, string message)
        {
            Tracer.TraceCriticalWithCategory(category, message);
        }

        public void TraceInfo(string message)
        {
            Tracer.TraceInfo(message);
        }

        /// <summary>
        /// Starts signalled so the first dequeued item can be written at once; each WriteCompleted
        /// releases exactly one further write. Each connect starts a new one, so a write that the
        /// previous connection never completed does not hold back the new queue.
        /// </summary>
        private AutoResetEvent _sendWaiter = new AutoResetEvent(true);

        #region ReadingFromVirtualChannelProvider

        /// <summary>
        /// Needs a send monitor, which exists only between a connect and a disconnect; Close checks
        /// for one before calling this.
        /// </summary>
        public void PurgeSendQueue()
        {
            _sendmonitor.PurgeQueue();
        }

        /// <summary>
        /// Closes the channel: sending stops, queued data is dropped, and a provider that holds its
        /// channel lets it go, which disconnects it.
        /// </summary>
        public void Close()
        {
            if (_sendmonitor != null)
            {
                _sendmonitor.StopMonitoring();
                PurgeSendQueue();
            }
            (_provider as IDisposable)?.Dispose();
        }

        /// <summary>
        /// Only queues the data and always returns true; the real write result is known later in
        /// ReallySend and is not reported here. Without a connection there is no queue and the
        /// data is dropped.
        /// </summary>
        public bool Send(Byte[] data)
        {
            _sendmonitor?.Enqueue(data);
            return true;
        }

        internal bool ReallySend(Byte[] data)
        {
            // A provider result of 0 means success.
            return (_provider.Write(_connectionInfo.OpenChannel, data, (UInt32)data.Length, data) == 0);
        }

        [Conditional("DEBUG")]
        private void ConditionallyLogSendBytes(Byte[] data)
        {
        }

        /// <summary>
        /// Events are hooked before the delegate is handed back, so the provider's later connect
        /// reaches provider_Connected.
        /// </summary>
        public DataReceivedDelegate RegisterChannelProvider(IVirtualChannelProvider provider)
        {
            _provider = provider;
            Tracer.TraceDebug("Virtual Channel Provider: " + provider.GetType().FullName.ToString());
            _provider.Connected += provider_Connected;
            _provider.Disconnected += provider_Disconnected;
            _provider.WriteCompleted += provider_WriteCompleted;
            return DataReceived;
        }

        /// <summary>
        /// Built only in DEBUG builds; if the process name or ID cannot be read, a generic message
        /// is shown instead.
        /// </summary>
        [Conditional("DEBUG")]
        private void InformDebuggerOption()
        {
            try
            {
                string result = System.Diagnostics.Process.GetCurrentProcess().ProcessName;
                System.Windows.Forms.MessageBox.Show("Attach Debugger to " + result + " (process Id " + System.Diagnostics.Process.GetCurrentProcess().Id.ToString() + ") NOW, before VirtualChannel::DataReceived() has a response.");
            }
            catch (Exception)
            {
                System.Windows.Forms.MessageBox.Show("Attach Debugger to the present desktopext process NOW, before VirtualChannel::DataReceived() has a response.");
            }
        }

        private SendMonitor _sendmonitor;
        private DesktopExtensionEngine _engine;

        void provider_Connected(object sender, ConnectedEventArgs e)
        {
            string message = String.Format("Virtual Channel Connected to Server={0} on OpenChannel={1} ProtocolName {2}", e.Servername, e.OpenChannel, e.Protocol);

            Tracer.TraceInfo(message);

            // Stored before the new send monitor starts, so queued writes go to the newly opened
            // channel.
            _connectionInfo = e;

            // The old queue's worker is stopped so that only one monitor dequeues and writes at a
            // time.
            if (_sendmonitor != null)
            {
                _sendmonitor.StopMonitoring();
                _sendmonitor = null;
            }

            _sendmonitor = new SendMonitor(this);
            _sendWaiter = new AutoResetEvent(true);

            // The engine and Protocol are set only when there is no engine yet, that is on the
            // first connect or after a disconnect cleared it; the protocol string is parsed with
            // SessionProtocols.Unknown passed as the fallback.
            if (_engine == null)
            {
                Protocol = e.Protocol.ToEnum(true, SessionProtocols.Unknown);
                Tracer.TraceInfo(String.Format("Session Protocol: Servername={0} OpenChannel={1} ProtocolEnum={2}", e.Servername, e.OpenChannel, Protocol));
                _engine = new DesktopExtensionEngine(e.Servername, e.OpenChannel, this);
            }
            else
            {
                Tracer.TraceInfo(String.Format("Starting Desktop Extension Engine on server {0} for channel {1}", e.Servername, e.OpenChannel));

                // A connect for a different channel while an engine exists is only traced; the
                // existing engine is kept.
                if (_engine.CurrentConnectionInfo.VirtualChannel != e.OpenChannel)
                {
                    Tracer.TraceCritical(String.Format("Another server asked DorveLio to attach? {0} /{1}", e.Servername, e.OpenChannel));
                }
            }

            // Started last, once the connection info and a signalled waiter are in place.
            _sendmonitor.StartMonitoring(ThreadPriority.Normal);
        }

        void provider_WriteCompleted(object sender, EventArgs e)
        {
            _sendWaiter.Set();
        }

        void provider_Disconnected(object sender, EventArgs e)
        {
            string message = String.Format("Virtual Channel Disconnected");

            Tracer.TraceDebug(message);

            _sendmonitor.StopMonitoring();

            // Subscribers are told before the monitor and engine are cleared; the sender is null.
            if (Disconnected != null)
                Disconnected(null, new EventArgs());

            _sendmonitor = null;
            _engine = null;
        }

        private Unpacker _unpacker = null;

        /// <summary>
        /// Assembles chunks into messages. A message sent in three chunks arrives as First, which
        /// creates an Unpacker sized by totalLength, then Middle, which appends, then Last, which
        /// appends, unpacks and clears it. Middle or Last with no Unpacker are dropped, and a new
        /// First discards any unfinished message. An Only chunk is unpacked at once by its own
        /// Unpacker, leaving a pending multi-chunk message untouched.
        /// </summary>
        void DataReceived(int openHandle, VirtualChannelEvents Event, Byte[] data, int dataLength, UInt32 totalLength, VirtualChannelFlags dataFlags)
        {
            RawDataReceivedEventArgs e = new RawDataReceivedEventArgs();

            e.TotalLength = (Int32)totalLength;      // should be <= Int32.MaxValue; TotalLength is Int
            e.DataLength = dataLength;
            e.IsFirst = false;

            // Keeps just the bits covered by Only, which all four cases compare against, so other
            // flags in dataFlags do not change the choice.
            VirtualChannelFlags dataChannelFlag = dataFlags & VirtualChannelFlags.Only;

            switch (dataChannelFlag)
            {
                case VirtualChannelFlags.First:
                    _unpacker = new Unpacker(totalLength);
                    _unpacker.Unpacked += unpack_Unpacked;
                    _unpacker.DataReceived(data, dataLength);
                    e.IsFirst = true;
                    break;
                case VirtualChannelFlags.Middle:
                    if (_unpacker != null)
                        _unpacker.DataReceived(data, dataLength);
                    break;
                case VirtualChannelFlags.Last:
                    if (_unpacker != null)
                        _unpacker.DataReceived(data, dataLength);
                    if (_unpacker != null)
                        _unpacker.Unpack();
                    _unpacker = null;
                    break;
                case VirtualChannelFlags.Only:
                    Unpacker up = new Unpacker(totalLength);
                    up.Unpacked += unpack_Unpacked;
                    up.DataReceived(data, dataLength);
                    up.Unpack();
                    e.IsFirst = true;
                    break;
            }

            // Raised for every chunk, after any unpacking it caused; IsFirst is true only for
            // First and Only chunks.
            RawDataReceived?.Invoke(null, e);
        }

        void unpack_Unpacked(object sender, MessageReceivedEventArgs e)
        {
            MessageReceived?.Invoke(null, e);
        }

        public event EventHandler<MessageReceivedEventArgs> MessageReceived;

        #endregion ReadingFromVirtualChannelProvider

        #region SendMonitor
        /// <summary>
        /// Queue whose worker writes each dequeued byte array through the owning channel, in order.
        /// </summary>
        public class SendMonitor : MonitoredQueue<Byte[]>
        {
            private VirtualChannel _vc = null;

            static SendMonitor()
            {
                Tracer.AddCategoryAssociation(typeof(SendMonitor), "VVS");
            }

            public SendMonitor(VirtualChannel vc)
            {
                _vc = vc;
            }

            /// <summary>
            /// The first item passes the signalled waiter at once; each later item waits until
            /// WriteCompleted sets it again, then until the provider allows a write.
            /// </summary>
            protected override void ItemDequeued(byte[] entry)
            {
                _vc._sendWaiter.WaitOne();
                _vc._provider.WaitForWriteAllowed();
                _vc.ReallySend(entry);
            }
        }
        #endregion
    }

    /// <summary>
    /// Protocol arrives as a string and is parsed into SessionProtocols on connect; OpenChannel is
    /// compared with the engine's channel on reconnects.
    /// </summary>
    public class ConnectedEventArgs : EventArgs
    {
        public string Servername { get; set; }
        public int OpenChannel { get; set; }
        public string Protocol { get; set; }
    }
}
