using System.IO;

namespace TorneLix.Messages
{
    /// <summary>
    /// Indicates to the VCClient that a local UI contour is active. When active the VDX session shouldn't draw a contour.
    /// </summary>
    [MessageType(MessageType.SilhouetteActive)]
    public class SilhouetteActiveMessage : BaseMessage
    {
        /// <summary>
        /// If true a silhouette is active on the client
        /// </summary>
        public bool Active { get; private set; }

        /// <summary>
        /// Parameterless form defaults to inactive and lets the message be created before
        /// deserializing.
        /// </summary>
        public SilhouetteActiveMessage() : this(false) { }

        public SilhouetteActiveMessage(bool active)
        {
            this.Active = active;
        }

        protected override void DoDeserialize(BinaryReader reader)
        {
            // The setter is private, so deserialization is the only way besides the constructor to
            // set it.
            Active = reader.ReadBoolean();
        }

        protected override void DoSerialize(BinaryWriter writer)
        {
            // One Boolean is the whole body.
            writer.Write(Active);

        }

        public override string ToString()
        {
            return $"{this.Header.MessageType.ToString()} Active: {this.Active}";
        }
    }
}
