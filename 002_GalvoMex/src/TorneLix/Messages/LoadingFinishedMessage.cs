using System.IO;
using System.Linq;

namespace TorneLix.Messages
{
    /// <remarks>
    /// This message is send from the client->server
    /// when the client has finished doing the loading action
    /// </remarks>
    [MessageType(MessageType.LoadingFinished)]
    public class LoadingFinishedMessage : BaseMessage
    {
        /// <summary>
        /// The message carries no body; only the header matters.
        /// </summary>
        protected override void DoDeserialize(BinaryReader reader)
        {
            //Nothing to do
        }

        protected override void DoSerialize(BinaryWriter writer)
        {
            //Nothing to do
        }

    }
}
