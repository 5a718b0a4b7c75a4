/*
 * Carries a WmSize value as a 64-bit integer followed by the maximized and minimized flags; this
 * flag order is the reverse of the activation messages.
 */
using System;
using System.IO;


namespace ELROVAN.IPCMessaging.Messages
{
    [IPCMessageType(IPCMessageType.WindowResized)]
    public class IPCWindowResizedMessage : IPCBaseMessage
    {
        public IntPtr WmSize { get; set; }

        public bool IsMaximized { get; set; }

        public bool IsMinimized { get; set; }

        protected override void DoDeserialize(BinaryReader reader)
        {
            // The value is widened to Int64 on write and narrowed back here, which throws on a
            // 32-bit process for values outside the Int32 range.
            this.WmSize = new IntPtr(reader.ReadInt64());
            this.IsMaximized = reader.ReadBoolean();
            this.IsMinimized = reader.ReadBoolean();
        }

        protected override void DoSerialize(BinaryWriter writer)
        {
            writer.Write(this.WmSize.ToInt64());
            writer.Write(this.IsMaximized);
            writer.Write(this.IsMinimized);
        }
    }
}
