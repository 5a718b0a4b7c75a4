/*
 * Sends a window handle, written as a 64-bit integer, as the only payload.
 */
using System;
using System.IO;

namespace TorneLix.Messages
{
    [MessageType(MessageType.ShowSystemMenu)]
    public class ShowSystemMenuMessage : BaseMessage
    {
        public IntPtr hWnd { get; set; }

        protected override void DoDeserialize(BinaryReader reader)
        {
            // The handle is always stored in 64 bits, so the layout does not depend on pointer
            // size.
            hWnd = new IntPtr(reader.ReadInt64());
        }

        protected override void DoSerialize(BinaryWriter writer)
        {
            writer.Write(hWnd.ToInt64());
        }
    }
}
