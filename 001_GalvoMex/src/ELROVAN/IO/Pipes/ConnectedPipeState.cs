/*
 * Holds the state of one server pipe connection: its ID, the stream, a 100-byte read buffer that
 * each asynchronous read fills, and a growing Message list that gathers those chunks until the
 * pipe reports a complete message. ResetBuffer, run by the constructor and after each delivered
 * message, starts the next message empty.
 */
using System;
using System.Collections.Generic;
using System.IO.Pipes;

namespace ELROVAN.IO.Pipes
{
	internal class ConnectedPipeState
	{
		#region Fields
		public Guid ID { get; private set; }

		public PipeStream Pipe { get; private set; }
		#endregion

		#region Constructor
		internal ConnectedPipeState(Guid pipeId, PipeStream pipe)
			: this(pipeId, pipe, null)
		{ }
		/// <summary>
		/// With the two-argument constructor, idGenerator is null, so IDGenerator returns null.
		/// </summary>
		internal ConnectedPipeState(Guid pipeId, PipeStream pipe, IPipeIDGenerator idGenerator)
		{
			ID = pipeId;
			Pipe = pipe;
			_pipeIdGenerator = idGenerator;
			ResetBuffer();
		}
		#endregion

		#region Properties
		byte[] _readBuffer = null;
		public byte[] ReadBuffer { get { return _readBuffer; } }

		byte[] _sendBuffer = null;
		public byte[] SendBuffer
		{
			get { return _sendBuffer; }
			set { _sendBuffer = value; }
		}
		public List<byte> Message { get; set; }

		readonly IPipeIDGenerator _pipeIdGenerator = null;
		internal IPipeIDGenerator IDGenerator { get { return _pipeIdGenerator; } }
		#endregion

		#region Methods
		public void ResetBuffer()
		{
			Message = new List<byte>();
			// A message longer than 100 bytes arrives over several reads, each appended to
			// Message.
			_readBuffer = new byte[100];
		}
		#endregion
	}
}
