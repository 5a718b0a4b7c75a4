/*
 * Sends one string of encrypted credentials as the whole payload.
 */
using System.IO;

namespace TorneLix.Messages
{
    /// <summary>
    /// Request for credentials validation
    /// </summary>
    [MessageType(MessageType.ValidatePasswordRequest)]
    public class ValidatePasswordRequestMesssage : BaseMessage
    {
        /// <summary>
        /// Written with BinaryWriter's length-prefixed string format and read back by ReadString in
        /// DoDeserialize.
        /// </summary>
        public string EncryptedCredentials { get; set; }

        protected override void DoDeserialize(BinaryReader reader)
        {
            EncryptedCredentials = reader.ReadString();
        }

        protected override void DoSerialize(BinaryWriter writer)
        {
            writer.Write(EncryptedCredentials);
        }
    }
}
