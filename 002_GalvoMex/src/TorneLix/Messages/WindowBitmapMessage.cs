/*
 * Sends the image bytes of one window and a bounding box. The layout is the handle as an Int64, an
 * Int32 length prefix, the raw bytes, then the rectangle through SerializationHelper.
 */
using System;
using System.Drawing;
using System.IO;

namespace TorneLix.Messages
{

    [MessageType(MessageType.WindowBitmap)]
    public class WindowBitmapMessage : BaseWindowMessage
    {
        public byte[] ImageBytes { get; set; }
        public Rectangle BoundingBox { get; set; }

        protected override void DoSerialize(BinaryWriter writer)
        {
            writer.Write(ClientHandle.ToInt64());
            // ImageBytes must be set before serializing; a null array fails when its Length is
            // read.
            writer.Write(ImageBytes.Length);
            writer.Write(ImageBytes);
            SerializationHelper.Serialize(BoundingBox, writer);
        }

        protected override void DoDeserialize(BinaryReader reader)
        {
            ClientHandle = new IntPtr(reader.ReadInt64());
            int imageLength = reader.ReadInt32();
            Stream s = reader.BaseStream;
            // A negative prefix, or one longer than the bytes left in a seekable stream, is
            // rejected before any buffer is allocated: with 100 bytes left, a prefix of 500
            // throws. Streams that cannot seek skip the upper check, and ReadBytes then returns
            // fewer bytes at end of stream.
            if (imageLength < 0 || (s.CanSeek && imageLength > s.Length - s.Position))
                throw new InvalidDataException("Invalid image length.");
            ImageBytes = reader.ReadBytes(imageLength);
            BoundingBox = SerializationHelper.Deserialize(reader);
        }
    }
}
