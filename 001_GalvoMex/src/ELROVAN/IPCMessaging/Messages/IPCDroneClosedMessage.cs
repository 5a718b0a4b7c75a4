/*
 * Header-only message: both overrides read and write nothing, so its body is just the start and
 * end markers.
 */
using System.IO;

namespace ELROVAN.IPCMessaging.Messages
{
    [IPCMessageType(IPCMessageType.DroneClosed)]
    public class IPCDroneClosedMessage : IPCBaseMessage
    {
        protected override void DoDeserialize( System.IO.BinaryReader reader ) {
           
        }

        protected override void DoSerialize( System.IO.BinaryWriter writer ) {
           
        }
    }
}
