/*
 * Carries three window flags, visible, enabled and topmost, as one-byte booleans written and read
 * in that fixed order.
 */
using System.IO;

namespace ELROVAN.IPCMessaging.Messages
{
    [IPCMessageType(IPCMessageType.WindowPropertiesChanged)]
    public class IPCWindowPropertiesChanged : IPCBaseMessage
    {
        public bool IsVisible { get; set; }

        public bool IsEnabled { get; set; }

        public bool TopMost { get; set; }

        /// <summary>
        /// All three fields share one type, so reading them in a different order from DoSerialize
        /// would swap flags without any error.
        /// </summary>
        protected override void DoDeserialize(BinaryReader reader)
        {
            this.IsVisible = reader.ReadBoolean();
            this.IsEnabled = reader.ReadBoolean();
            this.TopMost = reader.ReadBoolean();
        }

        protected override void DoSerialize(BinaryWriter writer)
        {
            writer.Write(this.IsVisible);
            writer.Write(this.IsEnabled);
            writer.Write(this.TopMost);
        }
    }
}
