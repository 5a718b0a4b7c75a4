using System.IO;

namespace ELROVAN.IPCMessaging.Messages
{
    /// <summary>
    /// To inform a window that it should close
    /// </summary>
    [IPCMessageType( IPCMessageType.Close )]
    public class IPCCloseMessage : IPCBaseMessage
    {

        /// <summary>
        /// True to force close the window; false allows the app to be closed nicely
        /// </summary>
        public bool ForceClose { get; set; }
        /// <summary>
        /// One bool payload; true asks for a forced close.
        /// </summary>
        protected override void DoDeserialize( BinaryReader reader ) {
            this.ForceClose = reader.ReadBoolean();
        }

        protected override void DoSerialize( BinaryWriter writer ) {
            writer.Write( this.ForceClose );
        }
    }
}
