/*
 * Carries a new window title as one length-prefixed string.
 */
using System;
using System.IO;

namespace ELROVAN.IPCMessaging.Messages
{
    [IPCMessageType(IPCMessageType.ChangeWindowTitle)]
    public class IPCChangeWindowTitleMessage : IPCBaseMessage
    {
        public String WindowTitle { get; set; }

        public IPCChangeWindowTitleMessage() : base() {
            // Starts empty rather than null because BinaryWriter.Write(string) throws on null, so
            // a message whose title is never set still serializes.
            this.WindowTitle = string.Empty;
        }

        protected override void DoDeserialize( BinaryReader reader ) {
            this.WindowTitle = reader.ReadString();
        }

        protected override void DoSerialize( BinaryWriter writer ) {
            writer.Write( this.WindowTitle );
        }
    }
}
