/*
 * Returns one string, EncryptedPassword, written length-prefixed and read back with ReadString.
 */
using System.IO;

namespace TorneLix.Messages
{
    [MessageType(MessageType.ValidatePasswordReply)]
    public class ValidatePasswordReplyMesssage : BaseMessage
    {
        public string EncryptedPassword { get; set; }

        protected override void DoDeserialize(BinaryReader reader)
        {
            EncryptedPassword = reader.ReadString();
        }

        protected override void DoSerialize(BinaryWriter writer)
        {
            writer.Write(EncryptedPassword);
        }
    }
}
