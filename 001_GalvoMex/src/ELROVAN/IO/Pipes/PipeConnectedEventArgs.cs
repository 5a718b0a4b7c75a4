/*
 * Event data naming the pipe ID when an instance is created or a client connects.
 */
using System;

namespace ELROVAN.IO.Pipes
{
	public class PipeConnectedEventArgs : EventArgs
	{
		public Guid PipeID { get; private set; }

		internal PipeConnectedEventArgs(Guid pipeID)
		{
			PipeID = pipeID;
		}
	}
}
