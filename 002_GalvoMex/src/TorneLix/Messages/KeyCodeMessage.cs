/*
 * Sends a single string, KeyString, written with BinaryWriter's length-prefixed string format and
 * read back with ReadString.
 */
using System.IO;

namespace TorneLix.Messages
{
    [MessageType(MessageType.KeyCode)]
    public class KeyCodeMessage : BaseMessage
    {
        public string KeyString { get; set; }

        protected override void DoDeserialize(BinaryReader reader)
        {
            KeyString = reader.ReadString();
        }

        protected override void DoSerialize(BinaryWriter writer)
        {
            writer.Write(KeyString);
        }
    }
}
