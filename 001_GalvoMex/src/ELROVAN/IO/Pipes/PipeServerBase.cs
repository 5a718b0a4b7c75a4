using System;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Security.AccessControl;
using System.Security.Principal;
using GalvoMex;

namespace ELROVAN.IO.Pipes
{
	public abstract class PipeServerBase : IDisposable
	{
		#region Constructor
		/// <summary>
		/// Associates this type with a trace category for the Tracer calls below.
		/// </summary>
		static PipeServerBase()
		{
			Tracer.AddCategoryAssociation(typeof(PipeServerBase), "RESCPipe");
		}
		/// <summary>
		/// Creates a new Pipe out of the PipeIDGenerator and PipeInstanceManager instances.
		/// </summary>
		/// <param name="pipeIDGenerator">The IPipeIDGenerator instance we are using to create the pipe.</param>
		/// <param name="instanceManager">The PipeServerInstanceManager instance we are using to create the pipe.</param>
		internal PipeServerBase(IPipeIDGenerator pipeIDGenerator, PipeServerInstanceManager instanceManager)
		{
			// This ID's string form becomes the pipe name.
			Guid pipeID = pipeIDGenerator.NextID();

			_instanceManager = instanceManager;
			_pipeStream = CreateNewServerPipeStream(pipeID, pipeIDGenerator.MaxPipeInstances);
			// A null stream means creation failed; then no wait starts, no event fires and
			// HasValidPipe is false.
			bool exists = (_pipeStream != null);
			if (exists)
			{
				_cps = new ConnectedPipeState(pipeID, _pipeStream, pipeIDGenerator);
				_pipeStream.BeginWaitForConnection(new AsyncCallback(ClientConnected), null);
				_instanceManager.FireServerPipeInstanceCreated(this, new PipeConnectedEventArgs(pipeID));
			}
		}
		#endregion

		#region CreateNewServerPipeStream
		protected virtual NamedPipeServerStream CreateNewServerPipeStream(Guid pipeID, int maxInstances)
		{
			SecurityIdentifier sid = null;
			NamedPipeServerStream serverPipeStream = null;

			try
			{
				// Everyone may read and write data and attributes; only the current user gets
				// FullControl.
				PipeSecurity security = new PipeSecurity();
				sid = new SecurityIdentifier(WellKnownSidType.WorldSid, null);
				security.AddAccessRule(new PipeAccessRule(sid,
					PipeAccessRights.ReadData |
					PipeAccessRights.WriteData |
					PipeAccessRights.ReadAttributes |
					PipeAccessRights.WriteAttributes |
					PipeAccessRights.ReadExtendedAttributes |
					PipeAccessRights.WriteExtendedAttributes |
					PipeAccessRights.ReadPermissions,
					AccessControlType.Allow));
				using (WindowsIdentity currentIdentity = WindowsIdentity.GetCurrent())
				{
					security.AddAccessRule(new PipeAccessRule(currentIdentity.User,
						PipeAccessRights.FullControl,
						AccessControlType.Allow));
				}

				// Create an instance of a NamedPipeServerStream (limited instances = maxInstances/MaxPipeInstances)
				serverPipeStream = new NamedPipeServerStream(
					pipeID.ToString(),
					PipeDirection.InOut,
					maxInstances,
					PipeTransmissionMode.Message,
					PipeOptions.Asynchronous | PipeOptions.WriteThrough,
					512,
					512,
					security);
			}
			catch (Exception ex)
			{
				// Failures are traced and the method returns null.
				Tracer.TraceCritical(GetType().Name + ".CreateNewServerPipeStream Exception: #e", ex);
			}

			return serverPipeStream;
		}
		#endregion

		#region ClientConnected
		/// <summary>
		/// Here will connect the pipe on BeginWaitForConnection callback.
		/// </summary>
		/// <param name="result">AsyncCallback result,</param>
		private void ClientConnected(IAsyncResult result)
		{
			//Fire the event that a server instance is ready and waiting.
			try
			{
				// A replacement instance is requested first, so one is asked for even if
				// EndWaitForConnection throws.
				_instanceManager.CreateNewAfterClientConnect(_cps.IDGenerator);

				// End the waiting.
				_pipeStream.EndWaitForConnection(result);

				// Fire the event a client has connected to the pipe server.
				_instanceManager.FireClientPipeConnected(this, new PipeConnectedEventArgs(_cps.ID));

				// Start reading data from the pipe.
				_pipeStream.BeginRead(_cps.ReadBuffer, 0, _cps.ReadBuffer.Length, new AsyncCallback(DataReceived), _cps);
			}
			catch (ObjectDisposedException ode)
			{
				Tracer.TraceWarning(GetType().Name + ".ClientConnected Exception: #e", ode);
			}
			catch (IOException ioe)
			{
				Tracer.TraceWarning(GetType().Name + ".ClientConnected Exception: #e", ioe);
			}
			catch (OperationCanceledException oce)
			{
				Tracer.TraceWarning(GetType().Name + ".ClientConnected Exception: #e", oce);
			}
			catch (Exception ex)
			{
				ExceptionHandler.HandleException(ex);
			}
		}
		#endregion

		#region DataReceived
		/// <summary>
		/// Occurs when the AsyncCallback of BeginRead has fired.
		/// </summary>
		/// <param name="result">The state of the pipe, the passed in object.</param>
		private void DataReceived(IAsyncResult result)
		{
			// Zero bytes means the client closed its end, so no further read is issued.
			int numBytesRead = _pipeStream.EndRead(result);
			// we have a client sending data to our server pipe
			if (numBytesRead > 0)
			{
				// add the partial buffer to our byte collection
				_cps.Message.AddRange(_cps.ReadBuffer.ToList().GetRange(0, numBytesRead));
				// is this the FULL buffer
				if (_pipeStream.IsMessageComplete)
				{
					// handle our event interactions
					try
					{
						// Handler exceptions are caught so ResetBuffer still runs.
						_instanceManager.FireClientPipeMessageReceived(
							this, new PipeMessageReceivedEventArgs(_cps.ID, _cps.Message.ToArray(), this));
					}
					catch (Exception ex)
					{
						ExceptionHandler.HandleException(ex);
					}
					// No further read is started after a complete message.
					_cps.ResetBuffer();
				}
				else
				{
					// read again
					_pipeStream.BeginRead(_cps.ReadBuffer, 0, _cps.ReadBuffer.Length, new AsyncCallback(DataReceived), _cps);
				}
			}
		}
		#endregion

		#region SendMessage
		/// <summary>
		/// Sends the message.
		/// </summary>
		/// <param name="message">The message.</param>
		public Result SendMessage(byte[] message)
		{
			// Stays null when there is no stream, which yields the last failure code.
			Result status = null;
			bool failed = true;

			try
			{
				if (_pipeStream != null)
				{
					_pipeStream.BeginWrite(message, 0, message.Length, new AsyncCallback(WriteDone), _cps);
					// OK only means the write was started; completion is handled in WriteDone.
					failed = false;
				}
			}
			catch (ObjectDisposedException)
			{
				status = new FailedResult("0ADC");
			}
			catch (InvalidOperationException)
			{
				status = new FailedResult("15AD");
			}
			catch (IOException)
			{
				status = new FailedResult("11AD");
			}
			catch
			{
				status = new FailedResult("1FB8");
			}

			if (failed == false)
			{
				status = Result.OKResult;
			}
			if (status == null)
			{
				status = new FailedResult("1FB8");
			}

			return status;
		}
		#endregion

		#region WriteDone
		/// <summary>
		/// Completes the write, waits until the client has read it and closes the pipe.
		/// </summary>
		/// <param name="result">The result.</param>
		private void WriteDone(IAsyncResult result)
		{
			try
			{
				// The pipe closes after the client has drained the data, so each instance carries
				// one reply.
				_pipeStream.EndWrite(result);
				_pipeStream.WaitForPipeDrain();
				_pipeStream.Close();
			}
			catch (Exception)
			{ }
		}
		#endregion

		#region Dispose
		/// <summary>
		/// Clean up the pipe.
		/// </summary>
		public void Dispose()
		{
			bool exists = _pipeStream != null;
			if (exists)
			{
				_pipeStream.Close();
				_pipeStream.Dispose();
			}
		}
		#endregion

		#region Properties
		#region HasValidPipe
		internal bool HasValidPipe { get { return _pipeStream != null; } }
		#endregion

		readonly PipeServerInstanceManager _instanceManager = null;

		readonly NamedPipeServerStream _pipeStream = null;

		readonly ConnectedPipeState _cps = null;

		#region DefaultAccessRights
		/// <summary>
		/// Returns no rights (value zero) unless a subclass overrides it.
		/// </summary>
		protected virtual PipeAccessRights DefaultAccessRights
		{
			get
			{
				return default(PipeAccessRights);
			}
		}
		#endregion
		#endregion
	}
}
