/*
 * Announces that a window was destroyed, carrying a Guid and the client handle as an Int64.
 */
using System;
using System.IO;

namespace TorneLix.Messages
{
    [MessageType(MessageType.WindowDestroyed)]
    public class WindowDestroyedMessage : BaseWindowMessage
    {
        public Guid ID { get; set; }

        protected override void DoDeserialize(BinaryReader br)
        {
            // Guid.ToByteArray gives 16 bytes; if the stream ends early ReadBytes returns fewer,
            // and the Guid constructor throws ArgumentException.
            ID = new Guid(br.ReadBytes(16));
            ClientHandle = new IntPtr(br.ReadInt64());
        }

        protected override void DoSerialize(BinaryWriter bw)
        {
            bw.Write(ID.ToByteArray());
            bw.Write(ClientHandle.ToInt64());
        }

        public override string ToString()
        {
            // ID is not part of this text.
            return String.Format("{0},ClientHandle:{1}",
                Header.MessageType.ToString(), ClientHandle.ToInt64());
        }
    }
}
