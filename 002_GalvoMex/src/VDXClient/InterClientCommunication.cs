/*
 * Keeps one instance per process that adds a client GUID to a shared memory-mapped registry and
 * listens on a pipe server keyed by that GUID. Register builds the instance, whose constructor
 * first writes the registry entry and then starts the pipe listener. Key messages that arrive on
 * the pipe are turned into KeyCodeMessage objects and passed to every handler attached to the
 * static SendMessageToServer event. UnRegister stops the instance and clears it, which lets
 * Register create a new one.
 */
using System;
using System.IO;
using System.IO.MemoryMappedFiles;
using System.Security.AccessControl;
using System.Security.Principal;

using GalvoMex;
using ELROVAN.IO.Pipes;
using ELROVAN.IPCMessaging;
using ELROVAN.IPCMessaging.Messages;

using TorneLix.Messages;

namespace VDXClient
{
    public class InterClientCommunication
    {
        public class ClientMessageReceivedEventArgs : EventArgs
        {
            public IPCBaseMessage Message { get; set; }
        }

        /// <summary>
        /// Guards creation and teardown of the single instance so concurrent Register and
        /// UnRegister calls cannot both act on it.
        /// </summary>
        private static object _lockMe = new object();
        private static InterClientCommunication _interClientComm = null;
        /// <summary>
        /// Backing delegate for the static SendMessageToServer event; the pipe handler invokes it
        /// directly and skips the call when no handler is attached.
        /// </summary>
        private static sendMessageToServer ie;
        private Guid _clientIdentifier = Guid.Empty;
		/// <summary>
		/// Counts pipe connections; it is incremented with Interlocked because the connect event
		/// may fire on pipe threads.
		/// </summary>
		private int numberOfPipeConnects = 0;
        private bool _isStopped;
        private MemoryMappedFile mmf;
		public delegate void sendMessageToServer(TorneLix.Messages.BaseMessage msg);

		public static event sendMessageToServer SendMessageToServer
		{
			add { ie += value; }
			remove { ie -= value; }
		}

		/// <summary>
		/// Returns true only when no instance existed beforehand; a second call while one is
		/// registered leaves the existing instance alone and returns false.
		/// </summary>
		public static bool Register(Guid clientIdentifier)
		{
			bool returnValue = false;
			lock (_lockMe)
			{
				if (_interClientComm == null)
				{
					try
					{
						_interClientComm = new InterClientCommunication(clientIdentifier);
					}
					catch (Exception ex)
					{
						ExceptionHandler.HandleException(ex);
					}
					returnValue = true;
				}
				else
				{
					Tracer.TraceCritical("Singleton has an instance already.");
				}
			}

			return returnValue;
		}
		
        public static void UnRegister()
        {
            lock (_lockMe)
            {
                if (_interClientComm != null)
                {
                    _interClientComm.Stop();
                    _interClientComm = null;
                }
                else
                {
                    Tracer.TraceWarning("Singleton is already gone.");
                }
            }
        }

		private InterClientCommunication(Guid clientIdentifier)
		{
			this._isStopped = false;


            _clientIdentifier = clientIdentifier;
            AddToClientRegistry();
            SetupPipe();
        }

        

		

		/// <summary>
		/// The shared block holds a 4-byte client count at offset 0, followed by one 16-byte Guid
		/// per client starting at offset 4. This method reads every stored Guid, appends this
		/// client's Guid and writes the count and the full array back.
		/// </summary>
		private void AddToClientRegistry()
        {

			try
			{
				MemoryMappedFileSecurity fSecurity = new MemoryMappedFileSecurity();
				SecurityIdentifier networkSid = new SecurityIdentifier(WellKnownSidType.WorldSid, null);
				fSecurity.AddAccessRule(new AccessRule<MemoryMappedFileRights>(networkSid, MemoryMappedFileRights.ReadWrite, AccessControlType.Allow));
				mmf = MemoryMappedFile.CreateOrOpen("VCClientRegistry", 1024, MemoryMappedFileAccess.ReadWrite, MemoryMappedFileOptions.None, fSecurity, System.IO.HandleInheritability.None);
				using (MemoryMappedViewAccessor accessor = mmf.CreateViewAccessor())
				{
					int num = accessor.ReadInt32(0);
					// With a 1024-byte view this gives (1024 - 4) / 16 = 63 slots. Rejecting num
					// >= maxEntries means the count after appending is at most maxEntries, so the
					// write cannot run past the view.
					long maxEntries = (accessor.Capacity - sizeof(int)) / 16;
					if (num < 0 || num >= maxEntries)
					{
						Tracer.TraceCritical("VCClientRegistry holds an invalid client count: " + num);
						return;
					}

					// The array has one extra slot so that the existing entries and the new Guid
					// can be written back in a single WriteArray call.
					Guid[] guids = new Guid[num + 1];

					if (num > 0)
					{
						accessor.ReadArray<Guid>(4, guids, 0, num);
					}

					guids[num] = this._clientIdentifier;

					accessor.Write(0, num + 1);

					accessor.WriteArray<Guid>(4, guids, 0, num + 1);
					accessor.Flush();
				}
			}
			catch (System.IO.FileNotFoundException)
			{
				Tracer.TraceCritical("VCClientRegistry not found.");
			}
			catch (Exception ex)
			{
				Tracer.TraceCritical("An expcetion occured!" + ex.ToString());
			}
		}

        /// <summary>
        /// Only the memory-mapped handle is released here; this client's Guid stays in the registry
        /// block.
        /// </summary>
        private void Stop()
        {
            this._isStopped = true;
            if (this.mmf != null)
            {
                this.mmf.Dispose();
                this.mmf = null;
            }

        }

		private void SetupPipe()
		{
		
			this.StartPipeListener();
		}

		private void StartPipeListener()
		{
			PipeServerInstanceManager clientPipe = new PipeServerInstanceManager();


			clientPipe.ClientPipeConnected += _pipeServer_ClientPipeConnected;
			clientPipe.ClientPipeMessageReceived += _pipeServer_ClientPipeMessageReceived;

			clientPipe.Start(this._clientIdentifier);
		}

		/// <summary>
		/// The header is parsed first, which leaves the stream positioned at the message body, so
		/// the key message deserializes from the bytes that follow it. When CreateInstanceFor
		/// returns null for the header's type, the message is dropped silently.
		/// </summary>
		private void _pipeServer_ClientPipeMessageReceived(object sender, PipeMessageReceivedEventArgs e)
		{
			try
			{
				using (MemoryStream stream = new MemoryStream(e.Message))
				{
					var header = IPCMessageHeader.FromStream(stream);

					var message = IPCMessageManager.CreateInstanceFor(header.MessageType);

					if (message == null)
					{
						return;
					}

					switch (header.MessageType)
					{
						case IPCMessageType.Unknown:
							Tracer.TraceError("IPC-Message stucture is unknown and causing a parsing issue.");
							break;
						case IPCMessageType.KeyMessage:
							IPCKeyMessage ipc_keyMsg = new IPCKeyMessage();

							ipc_keyMsg.Deserialize(stream);

							Tracer.TraceInfo("Incoming key {0} from plugin client.", ipc_keyMsg.keyString);
							if (ie != null)
							{


								KeyCodeMessage kcMsg = new KeyCodeMessage() { KeyString = ipc_keyMsg.keyString };
								ie(kcMsg);
							}

							break;
						default:
							Tracer.TraceWarning("IPC-Message type not implemented!");
							break;
					}
				}
			}
			catch (Exception ex)
			{
				Tracer.TraceError(ex.Message);

			}
		}

        private void _pipeServer_ClientPipeConnected(object sender, PipeConnectedEventArgs e)
        {
            System.Threading.Interlocked.Increment(ref this.numberOfPipeConnects);
        }

		/// <summary>
		/// The wire format is the header bytes followed directly by the serialized body, the same
		/// order the receive handler parses.
		/// </summary>
		private void SendThroughPipe(PipeServerBase pipe, ELROVAN.IPCMessaging.Messages.IPCBaseMessage message)
		{
			try
			{
				MemoryStream stream = new MemoryStream();

				message.Serialize(stream);

				byte[] headerAsBytes = message.Header.CreateHeader();

				byte[] complete = new byte[headerAsBytes.Length + stream.Length];

				headerAsBytes.CopyTo(complete, 0);

				// Serialize leaves the position at the end of the stream, so it is rewound here;
				// otherwise Read would copy nothing into the body part of the buffer.
				stream.Position = 0;

				stream.Read(complete, headerAsBytes.Length, (int)stream.Length);

				if (!pipe.SendMessage(complete))
				{
					Tracer.TraceWarning("Given message type {0} has not been sent. Connections could not be established.", message.Header.MessageType.ToString());
				}
			}
			catch (Exception ex)
			{
				Tracer.TraceCritical("SendThroughPipe failed.");
				ExceptionHandler.HandleException(ex);
			}			

		}
	}
}
