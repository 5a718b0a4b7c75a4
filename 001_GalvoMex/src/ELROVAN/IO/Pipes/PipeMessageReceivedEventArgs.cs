/*
 * Event data for one complete received message: the pipe ID, the assembled bytes, and the server
 * that read them, so a handler can reply through it.
 */
using System;

namespace ELROVAN.IO.Pipes
{
	public class PipeMessageReceivedEventArgs : EventArgs
	{
		public PipeServerBase Pipe { get; private set; }

		public Guid PipeID { get; private set; }

		public byte[] Message { get; private set; }

		/// <summary>
		/// This overload leaves Pipe null.
		/// </summary>
		internal PipeMessageReceivedEventArgs(Guid pipeID, byte[] message) : this(pipeID, message, null)
		{ }
		internal PipeMessageReceivedEventArgs(Guid pipeID, byte[] message, PipeServerBase pipe)
		{
			PipeID = pipeID;
			Pipe = pipe;
			Message = message;
		}
	}
}
