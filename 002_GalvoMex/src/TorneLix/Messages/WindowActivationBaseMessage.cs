/*
 * Holds the wire format shared by window activation and deactivation messages. It writes both
 * window handles as 64-bit integers, followed by four flags, and reads them back in the same
 * order. ToString puts the type, the handle and the flags on one comma-separated line.
 */
using System;
using System.IO;

namespace TorneLix.Messages
{
    public abstract class WindowActivationBaseMessage : BaseWindowMessage
    {
        public bool ShowSystemMenu { get; set; }
        public IntPtr PreviousClientHandle { get; set; }
        public bool ShowActive { get; set; }
        public bool IsMinimized { get; set; }
        public bool IsMaximized { get; set; }

        protected override void DoSerialize(BinaryWriter writer)
        {
            // Handles are widened to Int64 so the layout is eight bytes each whatever the pointer
            // size; in a 32-bit process new IntPtr(long) throws OverflowException for a value that
            // does not fit.
            writer.Write(ClientHandle.ToInt64());
            writer.Write(PreviousClientHandle.ToInt64());
            writer.Write(ShowSystemMenu);
            writer.Write(ShowActive);
            // IsMaximized goes before IsMinimized, unlike the declaration order, and DoDeserialize
            // must keep that order.
            writer.Write(IsMaximized);
            writer.Write(IsMinimized);
        }

        protected override void DoDeserialize(BinaryReader reader)
        {
            ClientHandle = new IntPtr(reader.ReadInt64());
            PreviousClientHandle = new IntPtr(reader.ReadInt64());
            ShowSystemMenu = reader.ReadBoolean();
            ShowActive = reader.ReadBoolean();
            IsMaximized = reader.ReadBoolean();
            IsMinimized = reader.ReadBoolean();
        }

        public override string ToString()
        {
            // PreviousClientHandle is not part of this text.
            return String.Format("{0},ClientHandle:{1},ShowActive:{2},IsMaximized:{3},IsMinimized:{4},ShowSystemMenu:{5}",
                Header.MessageType.ToString(), ClientHandle.ToInt64(),
                ShowActive, IsMaximized, IsMinimized, ShowSystemMenu);
        }
    }
}
