/*
 * A request that has no payload of its own; only the common envelope is written.
 */
using System.IO;

namespace TorneLix.Messages
{
    [MessageType(MessageType.RequestUSBInfo)]
    public class RequestUSBInfoMessage : BaseMessage
    {
        protected override void DoSerialize(BinaryWriter writer)
        {
            // no data
        }

        protected override void DoDeserialize(BinaryReader reader)
        {
            // no data
        }
    }
}
