/*
 * Runs one instance of an asynchronous, message-mode named pipe server whose pipe name is a GUID
 * taken from an ID generator. The constructor creates the stream, starts waiting for a client and
 * reports the new instance to the instance manager. On connection, ClientConnected asks the
 * manager for another instance, raises a connected event and starts reading. DataReceived gathers
 * reads of up to 100 bytes in a per-connection state object until the pipe reports the message
 * complete, then raises a message-received event carrying this server so a handler can reply
 * through SendMessage. WriteDone closes the stream once that reply has been written and drained.
 */
using GalvoMex;
using System;
using System.Collections.Generic;
using System.IO.Pipes;
using System.Linq;
using System.Security.AccessControl;
using System.Security.Principal;

namespace ELROVAN.IO.Pipes
{
    /// <summary>
    /// The current state of a single pipe connection.
    /// Only two reading buffers (mostly short commands) are here, as they are synchronous, 
    /// and the sending buffer is here just to make sure the data is not garbage collected before the async write operation finishes.
    /// The other necessary thing for the read operation is the set of data from the WaitforConnection() method.
    /// </summary>
    internal class ConnectedPipeState
    {
        /// <summary>
        /// Gets the ID of this pipe connection
        /// </summary>
        public Guid ID { get; private set; }

        /// <summary>
        /// Gets the current reading buffer
        /// </summary>
        public byte[] ReadBuffer { get { return _readBuffer; } }

        /// <summary>
        /// Gets or sets the current sending buffer
        /// </summary>
        public byte[] SendBuffer { get { return _sendBuffer; } set { _sendBuffer = value; } }

        /// <summary>
        /// Gets the underlying pipe stream of this connection
        /// </summary>
        public PipeStream Pipe { get; private set; }

        /// <summary>
        /// Gets or sets the current message built by multiple reads from the read buffer
        /// </summary>
        public List<byte> Message { get; set; }

        /// <summary>
        /// Resets the message and the read buffers
        /// </summary>
        public void ResetBuffer()
        {
            // A new array is allocated rather than the old one cleared.
            _readBuffer = new byte[READBUFFERLENGTH];
            // Replacing the list starts the next message empty, while the array already handed to
            // event handlers was copied out of the old list.
            Message = new List<byte>();
        }



        byte[] _readBuffer = null;
        byte[] _sendBuffer = null;
        /// <summary>
        /// Caps each single read, so a message longer than 100 bytes arrives over several
        /// DataReceived calls.
        /// </summary>
        const int READBUFFERLENGTH = 100;
        /// <summary>
        /// Stays null when the two-argument constructor is used.
        /// </summary>
        readonly IPipeIDGenerator _pipeIdGenerator = null;

        /// <summary>
        /// Read by ClientConnected so the next server instance is created with the same generator.
        /// </summary>
        internal IPipeIDGenerator IDGenerator { get { return _pipeIdGenerator; } }

        internal ConnectedPipeState(Guid pipeId, PipeStream pipe) : this(pipeId, pipe, null)
        { 

        }

        internal ConnectedPipeState(Guid pipeId, PipeStream pipe, IPipeIDGenerator idGenerator)
        {
            // ResetBuffer runs here, so ReadBuffer and Message are never null once the object
            // exists.
            Pipe = pipe; ID = pipeId; ResetBuffer(); _pipeIdGenerator = idGenerator;
        }
    }

    /// <summary>
    /// Carries only the ID of the pipe instance that was created or connected.
    /// </summary>
    public class PipeConnectedEventArgs : EventArgs
    {
        public Guid PipeID { get; private set; }

        internal PipeConnectedEventArgs(Guid pipeID)
        {
            PipeID = pipeID;
        }
    }

    public class PipeMessageReceivedEventArgs : EventArgs
    {
        /// <summary>
        /// Set to the receiving server by DataReceived, so a handler can answer the sender with
        /// Pipe.SendMessage; the two-argument constructor leaves it null.
        /// </summary>
        public PipeServerBase Pipe { get; private set; }
        public Guid PipeID { get; private set; }
        public byte[] Message { get; private set; }

        internal PipeMessageReceivedEventArgs(Guid pipeID, byte[] message) : this(pipeID, message, null)
        {
        }

        internal PipeMessageReceivedEventArgs(Guid pipeID, byte[] message, PipeServerBase pipe)
        {
            PipeID = pipeID; Message = message; Pipe = pipe;
        }
    }

    /// <summary>
    /// Provides an easy to use named pipe server for the client's controls
    /// </summary>
    /// <exception cref="System.IO.IOException">IO Exceptions</exception>
    /// <exception cref="System.ObjectDisposedException">Object disposed exceptions</exception>   
    /// <exception cref="System.Exception">Any other exceptions</exception>   
    public abstract class PipeServerBase : IDisposable
    {
        static PipeServerBase()
        {
            // Registers a tracer category for this type once, before any instance or static member
            // is used.
            Tracer.AddCategoryAssociation(typeof(PipeServerBase), @"IO Pipes");
        }

        #region Server Pipe Vars and Properties
        readonly PipeServerInstanceManager _instanceManager = null;
        readonly NamedPipeServerStream _pipeStream = null;
        /// <summary>
        /// Holds the single connection state for this instance, including the ID, buffers and the
        /// generator.
        /// </summary>
        readonly ConnectedPipeState _cps = null;

        protected virtual PipeAccessRights DefaultAccessRights
        {
            get
            {
                return 0;
            }
        }

        /// <summary>
        /// False when CreateNewServerPipeStream returned null, in which case the constructor set up
        /// nothing else.
        /// </summary>
        internal bool HasValidPipe        
        {
            get
            {
                return _pipeStream != null;
            }
        }
        #endregion 

        #region Client Actions (methods and callbacks)
        void ClientConnected(IAsyncResult result)
        {
            try
            {
                // Called before EndWaitForConnection, so the next instance is requested even when
                // ending the wait throws.
                _instanceManager.CreateNewAfterClientConnect(_cps.IDGenerator);
                _pipeStream.EndWaitForConnection(result);

                _instanceManager.FireClientPipeConnected(this, new PipeConnectedEventArgs(_cps.ID));

                //We need to add another listener to read the data
                _pipeStream.BeginRead(_cps.ReadBuffer, 0, _cps.ReadBuffer.Length, new AsyncCallback(DataReceived), _cps);
            }
            catch (ObjectDisposedException ex)
            {
                Tracer.TraceWarning(@"Pipe - Exception in PipeServerBase.ClientConnected : {0}", ex);
            }
            catch (System.IO.IOException ex)
            {
                Tracer.TraceWarning(@"Pipe - Exception in PipeServerBase.ClientConnected : {0}", ex);
            }
            catch (OperationCanceledException ex)
            {
                Tracer.TraceWarning(@"Pipe - Exception in PipeServerBase.ClientConnected : {0}", ex);
            }
            catch (Exception e)
            {
                ExceptionHandler.HandleException(e);
            }
        }

        #endregion

        #region Server Actions (read and write methods and callbacks)
        void DataReceived(IAsyncResult result)
        {
            int itemsRead = _pipeStream.EndRead(result);
            // A read of zero bytes ends the read loop without raising an event.
            if (itemsRead > 0)
            {
                // Only the bytes actually read are appended; the rest of the 100-byte buffer is
                // ignored.
                _cps.Message.AddRange(_cps.ReadBuffer.ToList().GetRange(0, itemsRead));

                // Works because the pipe is created in message transmission mode. For a 250-byte
                // message this appends 100, then 100, then 50 bytes, and IsMessageComplete is true
                // only after the third read.
                if (_pipeStream.IsMessageComplete)
                {
                    try
                    {
                        // ToArray gives handlers a copy, so the ResetBuffer that follows does not
                        // change what they received.
                        _instanceManager.FireClientPipeMessageReceived(this, new PipeMessageReceivedEventArgs(_cps.ID, _cps.Message.ToArray(), this));
                    }
                    catch (Exception e)
                    {
                        ExceptionHandler.HandleException(e);
                    }

                    // After a complete message no further read is started, so the instance then
                    // waits for a SendMessage reply.
                    _cps.ResetBuffer();
                }
                else
                {
                    _pipeStream.BeginRead(_cps.ReadBuffer, 0, _cps.ReadBuffer.Length, new AsyncCallback(DataReceived), _cps);
                }
            }
        }

        /// <summary>
        /// Returns OKResult as soon as the write has been started, not when it finishes. A null
        /// stream leaves ret null and falls through to the FailedResult below.
        /// </summary>
        public Result SendMessage(byte[] message)
        {
            Result ret = null;

            try
            {
                if (_pipeStream != null)
                {
                    // Passes the caller's array straight to BeginWrite; _cps.SendBuffer is not set
                    // here.
                    _pipeStream.BeginWrite(message, 0, message.Length, new AsyncCallback(WriteDone), _cps);
                    ret = Result.OKResult;
                }
            }
            catch (ObjectDisposedException)
            {
                ret = new FailedResult(@"Pipe - Named pipe stream was disposed, could not write to the background process client");
            }
            catch (System.InvalidOperationException)
            {
                ret = new FailedResult(@"Pipe - Named pipe stream connection with the background process client was broken");
            }
            catch (System.IO.IOException)
            {
                ret = new FailedResult(@"Pipe - Cannot send data to the background process - pipe was broken");
            }
            catch
            {
                ret = new FailedResult(@"Failed sending message to pipe");
            }

            if (ret == null)
            {
                ret = new FailedResult(@"Failed sending message to pipe");
            }

            return ret;
        }

        /// <summary>
        /// Failures while ending the write, draining or closing are caught here and not reported.
        /// </summary>
        void WriteDone(IAsyncResult result)
        {
            try
            {
                _pipeStream.EndWrite(result);
                // Blocks until the client has read everything written, so closing afterwards does
                // not discard unread data.
                _pipeStream.WaitForPipeDrain();
                // Closing ends this instance's connection, so each instance serves one request and
                // one reply.
                _pipeStream.Close();
            }
            catch (Exception)
            {

            }
        }
        #endregion

        internal PipeServerBase(IPipeIDGenerator pipeIDGenerator, PipeServerInstanceManager instanceManager) 
        {
            // The GUID becomes both the pipe name and the connection ID reported in events.
            Guid newId = pipeIDGenerator.NextID();
            _pipeStream = CreateNewServerPipeStream(newId, pipeIDGenerator.MaxPipeInstances);

            // When stream creation failed, the instance manager, state and wait are never set up.
            if(_pipeStream != null)
            {
                _instanceManager = instanceManager;
                _cps = new ConnectedPipeState(newId, _pipeStream, pipeIDGenerator);
                // No async state is passed; ClientConnected uses the instance fields instead.
                _pipeStream.BeginWaitForConnection(new AsyncCallback(ClientConnected), null);
                _instanceManager.FireServerPipeInstanceCreated(this, new PipeConnectedEventArgs(newId));
            }            
        }

        /// <summary>
        /// Returns null rather than throwing when creation fails, after tracing the exception.
        /// </summary>
        protected virtual NamedPipeServerStream CreateNewServerPipeStream(Guid pipeID, int maxInstances)
        {
            NamedPipeServerStream ret = null;
            try
            {
                var pipeSecurity = new PipeSecurity();
                // The world SID gets read and write access to data, attributes and extended
                // attributes plus permission reading, but not full control.
                var user = new SecurityIdentifier(WellKnownSidType.WorldSid, null);
                pipeSecurity.AddAccessRule(new PipeAccessRule(user, PipeAccessRights.ReadData | PipeAccessRights.WriteData |
                                                            PipeAccessRights.ReadAttributes | PipeAccessRights.WriteAttributes |
                                                            PipeAccessRights.ReadExtendedAttributes | PipeAccessRights.WriteExtendedAttributes |
                                                            PipeAccessRights.ReadPermissions, AccessControlType.Allow));

                using (var currentIdentity = WindowsIdentity.GetCurrent())
                {
                    // The process's own user gets full control; the identity is disposed once its
                    // SID has been read.
                    pipeSecurity.AddAccessRule(new PipeAccessRule(currentIdentity.User, PipeAccessRights.FullControl, AccessControlType.Allow));
                }

                //currently using the HandleInheritability.None because giving the SS the readdata and readattributes privileges causes access denied on XP (using the GetCurrentProcessHandle() for AnonymousClient) and 10 says - You cannot call WaitForConnections on an anonymous client pipe
                ret = new NamedPipeServerStream(
                    pipeID.ToString(),
                    PipeDirection.InOut,
                    maxInstances,
                    PipeTransmissionMode.Message,
                    PipeOptions.WriteThrough | PipeOptions.Asynchronous,
                    512, 512,
                    pipeSecurity,
                    System.IO.HandleInheritability.None
                    );
            }
            catch (Exception e)
            {
                Tracer.TraceCritical(@"IO Pipes - Exception in PipeServerBase.CreateNewServerPipeStream : {0}", e);
            }

            return ret;
        }

        /// <summary>
        /// Disposes this pipe server
        /// </summary>
        public void Dispose()
        {
            // Dispose only closes the stream; it raises no event and leaves the instance manager
            // unchanged.
            if (_pipeStream != null)
            {
                _pipeStream.Close();
                _pipeStream.Dispose();
            }            
        }
    }

    /// <summary>
    /// Adds no members, so it behaves exactly like PipeServerInstanceManager.
    /// </summary>
    [Obsolete(@"Use the PipeServerInstanceManager (formerly called PipeServerEventHandlers) instead, usage: ctor, attach eventhandlers, then Start(pipeID)...Dispose when finished.")]
    public class PipeServerEventHandlers : PipeServerInstanceManager
    {
    }
}
