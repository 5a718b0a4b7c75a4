/*
 * Carries a single key string as one length-prefixed field.
 */
using System;
using System.IO;
using ELROVAN.IPCMessaging;

namespace ELROVAN.IPCMessaging.Messages
{
    [IPCMessageType(IPCMessageType.KeyMessage)]
    public class IPCKeyMessage : IPCBaseMessage
    {
        public IPCKeyMessage()
        {
            
        }

        public String keyString { get; set; }

        protected override void DoDeserialize( System.IO.BinaryReader reader ) {
            this.keyString = reader.ReadString();
        }

        protected override void DoSerialize( System.IO.BinaryWriter writer ) {
            // keyString has no default value, so it must be set before serializing, because
            // BinaryWriter.Write throws on a null string.
            writer.Write( this.keyString );
        }
    }
}
