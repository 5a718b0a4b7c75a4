/*
 * Carries an optional byte array, writing null as a single false flag and anything else as a true
 * flag, an Int32 length and the raw bytes.
 */
using System.IO;

namespace ELROVAN.IPCMessaging.Messages
{
    [IPCMessageType(IPCMessageType.Silhouette)]
    public class IPCSilhouetteMessage : IPCBaseMessage
    {
        /// <summary>
        ///     Gets or sets a value containing the region data.
        /// </summary>
        public byte[] RegionData { get; set; }

        protected override void DoSerialize(BinaryWriter writer)
        {
            bool includesData = this.RegionData != null;

            writer.Write(includesData);
          

            // An empty array still writes true and a zero length, so it reads back as an empty
            // array rather than null.
            if (includesData)
            {
                writer.Write(this.RegionData.Length);
                writer.Write(this.RegionData);
            }
        }

        protected override void DoDeserialize(BinaryReader reader)
        {
            bool includesData = reader.ReadBoolean();
          

            // When the flag is false, RegionData is not assigned, so a newly created message keeps
            // null.
            if (includesData)
            {
                int length = reader.ReadInt32();
                this.RegionData = reader.ReadBytes(length);
            }
        }
    }
}
