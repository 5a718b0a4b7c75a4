using System.IO;

namespace ELROVAN.IPCMessaging.Messages
{
    [IPCMessageType(IPCMessageType.Close)]
    public class IPCCloseMessage : IPCBaseMessage
    {
        /// <summary>
        ///     Gets or sets a value indicating whether the window is forced closing.
        /// </summary>
        public bool ForceClose { get; set; }

        /// <summary>
        /// Reads the single boolean written by DoSerialize; the two must stay in the same order.
        /// </summary>
        protected override void DoDeserialize(BinaryReader reader)
        {
            ForceClose = reader.ReadBoolean();
        }

        protected override void DoSerialize(BinaryWriter writer)
        {
            writer.Write(ForceClose);
        }
    }
}
