/*
 * Smallest window message: its whole payload is the client handle as an Int64, and ToString shows
 * only the type and the handle.
 */
using System;
using System.IO;

namespace TorneLix.Messages
{
    [MessageType(MessageType.WindowFlashed)]
    public class WindowFlashedMessage:BaseWindowMessage
    {
        protected override void DoSerialize(BinaryWriter writer)
        {
            // Eight bytes whatever the pointer size, matching the ReadInt64 in DoDeserialize.
            writer.Write(ClientHandle.ToInt64());
        }
		
        protected override void DoDeserialize(BinaryReader reader)
        {
            ClientHandle = new IntPtr(reader.ReadInt64());
        }
		
        public override string ToString()
        {
            return String.Format("{0},ClientHandle:{1}",
                Header.MessageType.ToString(), ClientHandle.ToInt64());
        }
    }
}
