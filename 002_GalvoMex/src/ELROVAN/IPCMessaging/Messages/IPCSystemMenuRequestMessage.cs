/*
 * A message with no payload: both overrides read and write nothing, so only its type tells it
 * apart.
 */
using System.IO;

namespace ELROVAN.IPCMessaging.Messages
{
    [IPCMessageType(IPCMessageType.SystemMenuRequest)]
    public class IPCSystemMenuRequestMessage : IPCBaseMessage
    {
     
        protected override void DoDeserialize(BinaryReader reader)
        {
        
        }

        protected override void DoSerialize(BinaryWriter writer)
        {
        }
    }
}
