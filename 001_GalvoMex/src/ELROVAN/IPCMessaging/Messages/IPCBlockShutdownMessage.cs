using System.IO;

namespace ELROVAN.IPCMessaging.Messages
{
    /// <summary>
    /// Payload is Sid then Lock; a null Sid throws on serialize because the constructor leaves it
    /// unset.
    /// </summary>
    [IPCMessageType(IPCMessageType.BlockShutdown)]
    public class IPCBlockShutdownMessage : IPCBaseMessage

    {
        /// <summary>
        /// Arbitrary id to track the client
        /// </summary>
        public string Sid { get; set; }

        /// <summary>
        /// True to block or get the block; false to unblock
        /// </summary>
        public bool Lock { get; set; }

        public IPCBlockShutdownMessage() {

        }

        protected override void DoDeserialize( BinaryReader reader ) {
            this.Sid = reader.ReadString();
            this.Lock = reader.ReadBoolean();
        }

        protected override void DoSerialize( BinaryWriter writer ) {
            writer.Write( this.Sid );
            writer.Write( this.Lock );
        }
    }
}
