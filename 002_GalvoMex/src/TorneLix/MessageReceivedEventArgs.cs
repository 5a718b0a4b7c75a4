using System;
using System.IO;

namespace TorneLix
{
	/// <summary>
	/// Message received event arguments class.
	/// </summary>
	public class MessageReceivedEventArgs : RawMessageReceivedEventArgs
	{
		/// <summary>
		/// Raw header content as byte array.
		/// </summary>
		public byte[] Header { get; private set; }

		/// <summary>
		/// Constructs event arguments for incoming messages that are serialized to file.
		/// </summary>
		/// <param name="header">Raw header content as byte array.</param>
		/// <param name="filename">File which contains message body.</param>
		public MessageReceivedEventArgs(byte[] header, String filename)
			: base(filename)
        {
			// The array is stored as given, so later changes by the caller show through Header.
			Header = header;
        }

		/// <summary>
		/// Constructs event arguments for incoming messages that are serialized in memory.
		/// </summary>
		/// <param name="header">Raw header content as byte array.</param>
		/// <param name="bodyStream">Memory stream from which message is deserialized.</param>
		public MessageReceivedEventArgs(byte[] header, Stream bodyStream)
            : base(bodyStream)
        {
			// Same as the file-based constructor: the raw header bytes are kept as given and not
			// parsed here.
			Header = header;
        }
    }
}
