using System;
using System.Management;
using VirtualChannelHandle=System.Int32;
using System.Windows.Forms;

namespace VDXClient
{
	/// <summary>
	///		Specifies a method that will be notified of received data of a specific channel.
	/// </summary>
	/// <param name="openHandle">The handle of the channel from where the data arrived.</param>
	/// <param name="Event">The event that causes the call.</param>
	/// <param name="data">The received data.</param>
	/// <param name="dataLength">Length in bytes  of the data in parameter <i>data</i>.</param>
	/// <param name="totalLength">The combined length in bytes of all chunks of data combined sent with one write operation.</param>
	/// <param name="dataFlags">Flags that describe how the data is to be handled.</param>
	public delegate void DataReceivedDelegate(int openHandle, VirtualChannelEvents Event, byte[] data, int dataLength, uint totalLength, VirtualChannelFlags dataFlags);

	/// <summary>
	/// A write should wait on WaitForWriteAllowed, since WriteCompleted is raised only after the
	/// last write has finished.
	/// </summary>
	public interface IVirtualChannelProvider
	{

		#region Events
		/// <summary>Raised when the virtual channel is connected.</summary>
		event EventHandler<ConnectedEventArgs> Connected;

		/// <summary>Raised when the virtual channel is disconnected.</summary>
		event EventHandler Disconnected;

		/// <summary>Raised when the last write has been completed.</summary>
		event EventHandler WriteCompleted;
		#endregion


		#region Methods
		/// <summary>
		/// Writes the data to the virtual channel.
		/// </summary>
		/// <param name="openHandle">VC Provider's virtual channel handle.</param>
		/// <param name="data">The data to be written to the virtual channel.</param>
		/// <param name="dataLength">Length in bytes  of the data in parameter <i>data</i>.</param>
		/// <param name="userData">
		/// A caller-defined block of data that identifies this write operation.
		/// </param>
		int Write(
			int openHandle,
			byte[] data,
			uint dataLength,
			byte[] userData);

		/// <summary>
		/// Wait for the previous write to finish
		/// </summary>
		void WaitForWriteAllowed();
		#endregion

	}

	/// <summary>
	/// Chunk position sits in the low two bits: a single chunk carries First and Last (3), and a
	/// middle chunk has neither, which is why Middle is 0 and HasFlag(Middle) is always true.
	/// </summary>
	[Flags]
	public enum VirtualChannelFlags
	{
		First = 1,
		Last = 2,
		Only = First | Last,
		Middle = 0,

		/// <summary>
		/// Fail, ShowProtocol, Suspend and Resume are separate bits above the chunk position, so
		/// they can be combined with any chunk value.
		/// </summary>
		Fail = 256,
		ShowProtocol = 16,
		Suspend = 32,
		Resume = 64
	}
}
