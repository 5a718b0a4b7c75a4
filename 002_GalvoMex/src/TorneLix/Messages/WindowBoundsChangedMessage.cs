/*
 * Reports a window's new bounds together with its maximized and minimized flags. The payload is
 * the handle as an Int64, the rectangle through SerializationHelper, then the two flags.
 */
using System;
using System.Drawing;
using System.IO;

namespace TorneLix.Messages
{
    [MessageType(MessageType.WindowBoundsChanged)]
    public class WindowBoundsChangedMessage : BaseWindowMessage
    {
        public bool IsMaximized { get; set; }
        public bool IsMinimized { get; set; }
        public Rectangle Bounds { get; set; }

        public WindowBoundsChangedMessage()
        {
            // Clears the header's compression flag for every instance of this message type.
            Header.IsCompressedMessage = false;
        }

        /// <summary>
        /// The reads follow the write order in DoSerialize below: handle, bounds, IsMaximized,
        /// IsMinimized.
        /// </summary>
        protected override void DoDeserialize(BinaryReader reader)
        {
            ClientHandle = new IntPtr(reader.ReadInt64());
            Bounds = SerializationHelper.Deserialize(reader);
            IsMaximized = reader.ReadBoolean();
            IsMinimized = reader.ReadBoolean();
        }

        protected override void DoSerialize(BinaryWriter writer)
        {
            writer.Write(ClientHandle.ToInt64());
            SerializationHelper.Serialize(Bounds, writer);
            writer.Write(IsMaximized);
            writer.Write(IsMinimized);
        }

        public override string ToString()
        {
            // Bounds prints through Rectangle.ToString, so an 800 by 600 window at the origin
            // shows as {X=0,Y=0,Width=800,Height=600}.
            return String.Format("{0},ClientHandle:{1},Bounds:{2},IsMaximized:{3},IsMinimized:{4}",
                                 Header.MessageType.ToString(), ClientHandle.ToInt64(),
                                 Bounds, IsMaximized, IsMinimized);
        }
    }
}
