/*
 * Defines a message with no body: only its MessageType tag identifies it, and its serialize and
 * deserialize steps write and read nothing.
 */
using System.IO;

namespace TorneLix.Messages {

    [MessageType(MessageType.ScreensaverStarted)]
    public class ScreensaverStartedMessage : BaseMessage {

        protected override void DoSerialize(BinaryWriter writer) {
        }

        protected override void DoDeserialize(BinaryReader reader) {
        }
    }
}
