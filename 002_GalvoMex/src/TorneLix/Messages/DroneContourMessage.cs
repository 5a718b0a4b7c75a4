using System;
using System.IO;

namespace TorneLix.Messages
{
    /// <summary>
    /// Sends an UI contour to the crosswindows host application so that the boundaries of the remote application
    /// are shown and drawn as expected
    /// </summary>
    [MessageType(MessageType.DroneContour)]
    public class DroneContourMessage : BaseWindowMessage
    {
        public override string ToString()
        {
            // A null RegionData is logged as length zero.
            return $"{this.Header.MessageType.ToString()} ClientHandle: {this.ClientHandle.ToInt64()} Region data length: {(RegionData != null ? RegionData.Length : 0)}";
        }

        /// <summary>
        /// Contains a zipped NAPIInterop.SAIRegionData struct
        /// </summary>
        public byte[] RegionData { get; set; }

        protected override void DoDeserialize(BinaryReader br)
        {
            // The handle is always sent as 64 bits.
            ClientHandle = new IntPtr(br.ReadInt64());

            // When false no length or bytes follow, and RegionData keeps its earlier value.
            bool useMultiByteLength = br.ReadBoolean();
            if (useMultiByteLength)
            {
                var length = br.ReadInt64();
                // The length travels as Int64 but must fit in an int for ReadBytes, and on
                // seekable streams must not exceed the remaining bytes.
                if (length < 0 || length > int.MaxValue || (br.BaseStream.CanSeek && length > br.BaseStream.Length - br.BaseStream.Position))
                    throw new InvalidDataException("Invalid region data length");
                RegionData = br.ReadBytes((int)length);
            }
        }

        protected override void DoSerialize(BinaryWriter bw)
        {
            bw.Write(ClientHandle.ToInt64());

            // Null data is sent as a false flag alone; an empty array still sends a zero length.
            bool useMultiByteLength = (RegionData != null);
            bw.Write(useMultiByteLength);

            if (useMultiByteLength)
            {
                bw.Write((long)RegionData.Length);
                bw.Write(RegionData);
            }

        }

    }
}
