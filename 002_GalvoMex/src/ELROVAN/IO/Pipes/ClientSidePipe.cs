#define TRACE

using System;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Text;
using System.IO.Pipes;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

using GalvoMex;

namespace ELROVAN.IO.Pipes
{
	/// <summary>
	/// Client end of a named pipe that connects to a server pipe and exchanges messages with it.
	/// </summary>
	public class ClientSidePipe
	{
		#region --- Public Events

		/// <summary>
		/// An event that is triggered when the pipe has disconnected. This event will be triggered
		/// to indicate that the server has dropped the connection to the client.
		/// </summary>
		public event EventHandler<PipeConnectedEventArgs> ServerPipeDisconnected;

		/// <summary>
		/// An event that will trigger when the pipe-client connects to the server.
		/// at this stage connection has been successfully established and all end-points should
		/// be reachable.
		/// </summary>
		public event EventHandler<PipeConnectedEventArgs> ServerPipeConnected;

		/// <summary>
		/// An event that is triggered when the client could not connect to the server
		/// after all of its connection attempts.
		/// </summary>
		public event EventHandler<PipeConnectedEventArgs> ServerPipeConnectionTimedout;

		/// <summary>
		/// An event that is fired when the client has received a message. 
		/// </summary>
		public event EventHandler<PipeMessageReceivedEventArgs> ServerPipeMessageReceived;

		/// <summary>
		/// An event that is fired when a message has been written to the server. 
		/// </summary>
		public event EventHandler<PipeConnectedEventArgs> ServerPipeWriteCompleted;

		#endregion

		/// <summary>
		/// Get an indication of if the pipe is connected
		/// </summary>
		public bool IsConnected
		{
			get
			{
				if( _cps != null )
					return _cps.Pipe.IsConnected;

				return false;
			}
		}

		#region --- Constructors / Destructors

		/// <summary>
		/// Constructs an instance of the ClientSidePipe
		/// </summary>
		public ClientSidePipe()
		{
			// Starts stopped so the first Start call passes its guard; a second Start while
			// running returns true without reconnecting.
			_isStopped = true;
			_id = Guid.NewGuid();
		}
	
		#endregion

		#region --- Pipe operations

		/// <summary>
		/// Starts the pipe-client and attempts to connect to the server
		/// </summary>
		public bool Start(Guid clientID)
		{
			bool ret = false;
			int connectionAttempts = 5;

			if (!_isStopped)
				return true;

			_isStopped = false;

			string pipeName = clientID.ToString();
			NamedPipeClientStream pipe = new NamedPipeClientStream(".", pipeName, PipeDirection.InOut, PipeOptions.Asynchronous);

			while (!pipe.IsConnected && !_isStopped && connectionAttempts != 0)
			{
				try
				{
					// Each attempt blocks up to 5000 ms, so with five attempts Start can block the
					// caller for about 25 seconds before reporting a timeout.
					pipe.Connect(5000);
				}
				catch (Exception e)
				{
					// The counter is decremented only after this check and the loop exits at zero,
					// so a failed Connect is swallowed and the next attempt runs.
					if (connectionAttempts == 0)
						throw e;
				}
				
				connectionAttempts--;
			}

			if (pipe.IsConnected)
			{
				// Message mode is set only after connecting, so IsMessageComplete in
				// PipeReadCompleted can split the stream back into whole messages.
				pipe.ReadMode = PipeTransmissionMode.Message;

				_cps = new ConnectedPipeState(clientID, pipe);

				// The connected event fires before the first BeginRead, so handlers run before any
				// message can arrive.
				if (ServerPipeConnected != null)
					ServerPipeConnected(this, new PipeConnectedEventArgs(clientID));

				pipe.BeginRead(_cps.ReadBuffer, 0, _cps.ReadBuffer.Length, PipeReadCompleted, _cps);

				ret = true;
			}
			else
			{
				_isStopped = true;

				if (ServerPipeConnectionTimedout != null)
					ServerPipeConnectionTimedout(this, new PipeConnectedEventArgs(clientID));

				Tracer.TraceWarning("Server has not responded within the timeout thus closing the client pipe with client ID [{0}]", clientID);
			}

			return ret;
		}

		/// <summary>
		/// This function will Stop the pipe instance. This will close down the
		/// named-pipe and notify a disconnect.
		/// </summary>
		public void Stop()
		{
			// notify a pipe-disconnect
			try
			{
				// The _isStopped check lets the several error paths all call Stop, while the pipe
				// is closed and the disconnect event raised only once.
				if (!_isStopped)
				{
					_isStopped = true;

					_cps.Pipe.Close();

					if (ServerPipeDisconnected != null)
						ServerPipeDisconnected(this, new PipeConnectedEventArgs(_cps.ID));
				}
			}
			catch (Exception)
			{

			}
		}

		/// <summary>Sends a message to the server over the pipe.</summary>
		public void SendMessage(byte[] message)
		{
			try
			{
				if (_cps != null)
				{
					if (_cps.Pipe.IsConnected)
						_cps.Pipe.BeginWrite(message, 0, message.Length, PipeWriteCompleted, _cps);
				}
			}
			catch (ObjectDisposedException)
			{
				Stop();
			}
		}

		private void PipeWriteCompleted(IAsyncResult ar)
		{
			ConnectedPipeState cps = (ConnectedPipeState)ar.AsyncState;

			try
			{
				cps.Pipe.EndWrite(ar);

				if (ServerPipeWriteCompleted != null)
					ServerPipeWriteCompleted(this, new PipeConnectedEventArgs(cps.ID));
			}
			catch (System.IO.IOException)
			{
				Stop();
			}
			catch (ObjectDisposedException)
			{
				Stop();
			}
		}

		private void PipeReadCompleted(IAsyncResult ar)
		{
			ConnectedPipeState cps = (ConnectedPipeState)ar.AsyncState;

			try
			{
				int readBytes = cps.Pipe.EndRead(ar);

				// A message larger than ReadBuffer spans several reads; chunks are appended to
				// Message until IsMessageComplete is true.
				if (readBytes > 0)
					cps.Message.AddRange(cps.ReadBuffer.ToList().GetRange(0, readBytes));

				// have we read the whole message
				if (cps.Pipe.IsMessageComplete)
				{
					// The handler gets a copy from ToArray, so clearing the buffer afterwards does
					// not change the array it was given.
					if (ServerPipeMessageReceived != null)
						ServerPipeMessageReceived( this, new PipeMessageReceivedEventArgs(cps.ID, cps.Message.ToArray()) );

					// reset the pool-buffer and continue reading...
					cps.ResetBuffer();
				}

				// A read of zero bytes with the pipe closed leaves IsConnected false, which ends
				// the read loop here instead of reissuing BeginRead.
				if (cps.Pipe.IsConnected)
				{
					Tracer.TraceDebug("Request pipe read.");
					
					cps.Pipe.BeginRead(cps.ReadBuffer, 0, cps.ReadBuffer.Length, PipeReadCompleted, cps);
				}
				else
				{
					Tracer.TraceDebug("Pipe has disconnected, close pipe.");

					// Stop sets _isStopped and raises ServerPipeDisconnected after the close.
					cps.Pipe.Close();
					Stop();
				}
			}
			catch (System.IO.IOException)
			{
				Stop();
			}
			catch (ObjectDisposedException)
			{
				Stop();
			}
		}


		#endregion

		#region --- Pinging

		/// <summary>
		/// Start a thread to ping the server
		/// </summary>
		public void StartPinging()
		{
			// Uses _cps as it is now; if Start has not connected, no worker is queued.
			if (_cps == null)
				return;

			ThreadPool.QueueUserWorkItem(new WaitCallback(PingOfLifeLoop), _cps);
		}

		private void PingOfLifeLoop(object x)
		{
			ConnectedPipeState cps = (ConnectedPipeState)x;

			var encoding = new System.Text.UTF8Encoding();

			// The ping has the form "P:<instance id>:<tick count>", using this instance's _id
			// rather than the clientID passed to Start.
			byte[] pingMessage = encoding.GetBytes( String.Format("P:{0}:{1}", _id, Environment.TickCount) );
			cps.Pipe.BeginWrite(pingMessage, 0, pingMessage.Length, PipePingWriteCompleted, cps);

			// This only holds the pool thread until Stop; the pings continue through
			// PipePingWriteCompleted, each callback queuing the next write.
			while (!_isStopped)
			{
				Thread.Sleep(10);
			}
		}

		private void PipePingWriteCompleted(IAsyncResult ar)
		{
			ConnectedPipeState cps = (ConnectedPipeState)ar.AsyncState;

			try
			{
				cps.Pipe.EndWrite(ar);

				// Sleeps on the write-completion thread, giving about 700 ms between pings plus
				// the write time.
				System.Threading.Thread.Sleep(700);

				var encoding = new System.Text.UTF8Encoding();
				byte[] pingMessage = encoding.GetBytes(String.Format("P:{0}:{1}", _id, Environment.TickCount));

				cps.Pipe.BeginWrite(pingMessage, 0, pingMessage.Length, PipePingWriteCompleted, cps);
			}
			catch (System.IO.IOException)
			{
				Stop();
			}
			catch (ObjectDisposedException)
			{
				Stop();
			}
		}


		private bool _isStopped;
		
		private Guid _id;

		// state connected pipe
		private ConnectedPipeState _cps;

		#endregion
	}
}
