/*
 * Sends a screensaver timeout as a single string rather than a number, read back with ReadString.
 */
using System.IO;

namespace TorneLix.Messages
{
    [MessageType(MessageType.ScreensaverTimeout)]
    public class ScreensaverTimeoutMessage : BaseMessage
    {
        /// <summary>
        /// The value is text, so its format is whatever sender and receiver agree on.
        /// </summary>
        public string Timeout { get; set; }

        protected override void DoSerialize(System.IO.BinaryWriter writer)
        {
            writer.Write(Timeout);
        }

        protected override void DoDeserialize(System.IO.BinaryReader reader)
        {
            Timeout = reader.ReadString();
        }
    }
}
