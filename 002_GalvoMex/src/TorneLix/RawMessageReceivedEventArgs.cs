using System;
using System.IO;

namespace TorneLix
{
	/// <summary>
	/// Data arguments for raw message receive event
	/// </summary>
    public class RawMessageReceivedEventArgs : EventArgs
    {
		/// <summary>
		/// True if body is in memory stream.
		/// </summary>
		public Boolean InMemory
		{
			get
			{
				// A body is in memory exactly when a stream was given; the file-based constructor
				// leaves the stream null.
				return (MessageBodyStream != null);
			}
		}

		/// <summary>
		/// Stream which contains message body.
		/// </summary>
		public Stream MessageBodyStream { get; protected set; }

		/// <summary>
		/// Filename which contains message body.
		/// </summary>
		public string Filename { get; protected set; }

		/// <summary>
		/// Constructs message body-in-file news arguments.
		/// </summary>
		/// <param name="filename">File which contains message body.</param>
		public RawMessageReceivedEventArgs(String filename)
        {
			Filename = filename;
			MessageBodyStream = null;
        }

		/// <summary>
		/// Builds arguments for a body held in a stream. Filename is set to String.Empty rather
		/// than null here.
		/// </summary>
		public RawMessageReceivedEventArgs(Stream bodyStream)
        {
			Filename = String.Empty;
			MessageBodyStream = bodyStream;
        }

    }
}
