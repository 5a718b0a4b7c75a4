/*
 * Payload-free message: both overrides are empty, so only the header and the body's start and end
 * markers are sent.
 */
using System.IO;

namespace ELROVAN.IPCMessaging.Messages
{
    [IPCMessageType( IPCMessageType.WindowFlash )]
    public class IPCWindowFlashMessage : IPCBaseMessage
    {
        protected override void DoDeserialize( BinaryReader reader ) {
           
        }

        protected override void DoSerialize( BinaryWriter writer ) {
           
        }
    }

}
