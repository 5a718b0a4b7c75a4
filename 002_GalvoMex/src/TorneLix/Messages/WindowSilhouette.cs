using System;
using System.IO;

namespace TorneLix.Messages
{
    /// <summary>
    /// The region of one client window, carried in a WindowSilhouetteMessage.
    /// </summary>
    public class WindowSilhouette : IBinarySerialize
    {
        public IntPtr ClientHandle { get; set; }

        public byte[] RegionData { get; set; }

        public void DoSerialize(BinaryWriter writer)
        {
            writer.Write(ClientHandle.ToInt64());

            bool hasRegionData = (RegionData != null);
            writer.Write(hasRegionData);

            if (hasRegionData)
            {
                writer.Write((long)RegionData.Length);
                writer.Write(RegionData);
            }
        }

        public void DoDeserialize(BinaryReader reader)
        {
            ClientHandle = new IntPtr(reader.ReadInt64());

            bool hasRegionData = reader.ReadBoolean();
            if (hasRegionData)
            {
                RegionData = reader.ReadBytes((int)reader.ReadInt64());
            }
        }
    }
}
