namespace TorneLix.Messages
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using DorveLio;

	/// <summary>
	/// The Window Close Multi message is a container for multiple Window Close
	/// messages.
	/// </summary>
	[MessageType(MessageType.WindowMultiClose)]
	public class WindowMultiCloseMessage : BaseMessage
	{
		/// <summary>
		/// Gets or sets the handles of the closed windows.
		/// </summary>
		public List<IntPtr> WindowHandles { get; set; }

		/// <summary>
		/// Initializes a new instance of the <see cref="WindowMultiCloseMessage"/> class.
		/// </summary>
		public WindowMultiCloseMessage()
		{
			WindowHandles = new List<IntPtr>();
		}

		protected override void DoDeserialize(BinaryReader reader)
		{
			int num;
			int at;
			// A fresh list is created on every read, so entries from a previous deserialize never
			// carry over. The wire format is an Int32 count followed by that many Int64 handles.
			for (WindowHandles = new List<IntPtr>(), num = reader.ReadInt32(), 
				at = 0; at < num; ++at)
			{
				// Handles travel as Int64 so 32-bit and 64-bit peers share one layout; creating an
				// IntPtr from a value above 32 bits throws in a 32-bit process.
				WindowHandles.Add(new IntPtr(reader.ReadInt64()));
			}
		}

		/// <param name="writer">
		/// A <see cref="T:System.IO.BinaryWriter" /> object used for storing the data
		/// </param>
		protected override void DoSerialize(BinaryWriter writer)
		{
			// The count goes first so the reader knows how many handles follow; an empty list
			// writes only a zero count.
			writer.Write(WindowHandles.Count);
			WindowHandles.ForEach(h => writer.Write(h.ToInt64()));
		}
	}

	[MessageType(MessageType.WindowReplaced)]
	public class WindowReplacedMessage : BaseWindowMessage
	{
		/// <summary>
		/// Gets or sets the old window handle. This handle is to be replaced by the
		/// new handle.
		/// </summary>
		public IntPtr OldClientHandle { get; set; }
		/// <summary>
		/// Gets or sets the new window handle. This handle is assigned onto the old
		/// handle.
		/// </summary>
		public IntPtr NewClientHandle { get; set; }

		protected override void DoSerialize(BinaryWriter writer)
		{
			// Old handle first, then new; the reader relies on this order.
			writer.Write(OldClientHandle.ToInt64());
			writer.Write(NewClientHandle.ToInt64());
		}

		protected override void DoDeserialize(BinaryReader reader)
		{
			OldClientHandle = new IntPtr(reader.ReadInt64());
			NewClientHandle = new IntPtr(reader.ReadInt64());
			// The replaced message is addressed by its old handle, so a receiver routes it to the
			// window it already knows; only the deserialize side sets ClientHandle.
			ClientHandle = OldClientHandle;
		}

		/// <returns>- A string that represents the window handle of the old window and
		/// the window handle it was replaced with.</returns>
		public override string ToString()
			=> $"{Header.MessageType.ToString()}: " +
			$"({OldClientHandle.ToInt64()} => {NewClientHandle.ToInt64()})";
	}

	[MessageType(MessageType.WindowResized)]
	public class WindowResizedMessage : BaseWindowMessage
	{
		/// <summary>
		/// Gets or sets the side applied due to the resize.
		/// </summary>
		public IntPtr WmSize { get; set; }
		/// <summary>
		/// Gets or sets the state of the window, whether it is maximized or not.
		/// </summary>
		public bool IsMaximized { get; set; }
		/// <summary>
		/// Gets or sets the state of the window, whether it is minimized or not.
		/// </summary>
		public bool IsMinimized { get; set; }

		protected override void DoDeserialize(BinaryReader reader)
		{
			// Field order must match the writer: handle, size value, maximized flag, minimized
			// flag. Each handle is read as eight bytes, whatever the process bitness.
			ClientHandle = new IntPtr(reader.ReadInt64());
			WmSize = new IntPtr(reader.ReadInt64());
			IsMaximized = reader.ReadBoolean();
			IsMinimized = reader.ReadBoolean();
		}

		protected override void DoSerialize(BinaryWriter writer)
		{
			writer.Write(ClientHandle.ToInt64());
			writer.Write(WmSize.ToInt64());
			writer.Write(IsMaximized);
			writer.Write(IsMinimized);
		}

		/// <returns>- A string that represents this message instance.</returns>
		public override string ToString()
		=> string.Format("{0}: {1}, {2}, {3}, {4}",
					Header.MessageType.ToString(),
					ClientHandle.ToInt64(),
					WmSize.ToInt64(),
					IsMinimized,
					IsMaximized);
	}

	[MessageType(MessageType.WindowSilhouette)]
	public class WindowSilhouetteMessage : BaseMessage
	{
		/// <summary>
		///     Gets the silhouette.
		/// </summary>
		/// <value>The silhouette.</value>
		public List<WindowSilhouette> Silhouettes { get; set; }

		/// <summary>
		///     Adds the specified client window handle.
		/// </summary>
		/// <param name="clientWindowHandle">The client window handle.</param>
		/// <param name="regionData">The region data.</param>
		public void Add(IntPtr clientWindowHandle, byte[] regionData)
		{
			Silhouettes.Add(new WindowSilhouette
			{
				ClientHandle = clientWindowHandle,
				RegionData = regionData
			});
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="WindowSilhouetteMessage"/> class.
		/// </summary>
		public WindowSilhouetteMessage()
		{
			Silhouettes = new List<WindowSilhouette>();
			// Silhouette messages are sent uncompressed.
			Header.IsCompressedMessage = false;
		}

		/// <summary>
		///     Performs the deserialization of the specific message. Called from within
		///     <see cref="BaseMessage.Deserialize" />
		/// </summary>
		/// <param name="reader">The reader.</param>
		protected override void DoDeserialize(BinaryReader reader)
		{
			// Clearing first keeps a reused instance from accumulating silhouettes across reads.
			Silhouettes.Clear();

			var count = reader.ReadInt32();

			for (var i = 0; i < count; i++)
			{
				var silhouette = new WindowSilhouette();
				// Each silhouette reads its own fields in place, so the stream position must land
				// exactly after it for the next one.
				silhouette.DoDeserialize(reader);
				Silhouettes.Add(silhouette);
			}
		}

		/// <param name="writer">
		///     A <see cref="BinaryWriter" /> object used for storing the
		///     data
		/// </param>
		protected override void DoSerialize(BinaryWriter writer)
		{
			// A count of zero yields a message with no silhouettes.
			writer.Write(Silhouettes.Count);
			foreach (var silhouette in Silhouettes) silhouette.DoSerialize(writer);
		}

		/// <returns>
		/// A <see cref="System.String" /> that represents this instance.
		/// </returns>
		public override string ToString()
		{
			return string.Format(Resources.WindowSilhouetteMessage_ToString,
				Header.MessageType.ToString(),
				Silhouettes.Count);
		}
	}
}
