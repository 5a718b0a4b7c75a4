/*
 * Signal with no payload, so serialization writes only the base class's two markers around an
 * empty body.
 */
using System.IO;

namespace ELROVAN.IPCMessaging.Messages
{
    [IPCMessageType( IPCMessageType.DroneClosingEvent )]
    public class IPCDroneClosingEventMessage : IPCBaseMessage
    {
        protected override void DoDeserialize( BinaryReader reader ) {

        }

        protected override void DoSerialize( BinaryWriter writer ) {

        }
    }
}
