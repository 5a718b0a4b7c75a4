using System.IO;

namespace ELROVAN.IPCMessaging.Messages
{
    /// <summary>
    /// No payload.  Effectively a header only message.
    /// </summary>
    [IPCMessageType( IPCMessageType.SystemMenuRequest )]
    public class IPCSystemMenuRequestMessage : IPCBaseMessage
    {

        /// <summary>
        /// Empty body; only the markers frame it.
        /// </summary>
        protected override void DoDeserialize( BinaryReader reader ) {
           
        }

        protected override void DoSerialize( BinaryWriter writer ) {
         
        }



    }
}
