/*
 * A signal message with no payload of its own; only the common envelope is written.
 */
using System.IO;

namespace TorneLix.Messages
{
    [MessageType(MessageType.StartDetectingLocalApplicationWindows)]
    public class StartDetectingLocalApplicationWindowsMessage : BaseMessage
    {
        protected override void DoDeserialize(BinaryReader reader)
        {
            //No data
        }

        protected override void DoSerialize(BinaryWriter writer)
        {
            //No data
        }
    }
}
