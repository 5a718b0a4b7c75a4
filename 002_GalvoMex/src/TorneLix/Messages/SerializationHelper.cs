using System;
using System.Collections.Generic;
using System.IO;
using System.Drawing;

namespace TorneLix.Messages
{
    /// <summary>
    /// Static class of serialization helper methods to be used in subtypes
    /// </summary>
    static class SerializationHelper
    {
        /// <summary>
        /// Serializes a generic List to the binary writer
        /// </summary>
        /// <typeparam name="T">Where each type is type binary serializable</typeparam>
        /// <param name="list">List to serialize</param>
        /// <param name="writer">BinaryWriter to serialize to</param>
        public static void SerializeList<T>(IList<T> list, BinaryWriter writer)
            where T : IBinarySerialize
        {
            // The count is written first so a reader knows how many items follow.
            writer.Write(list.Count);
            foreach (T type in list)
            {
                type.DoSerialize(writer);
            }
        }

        /// <summary>
        /// Deserializes a generic List from the binary reader, adding the items to the given list
        /// </summary>
        /// <typeparam name="T">Where each type is type binary serializable</typeparam>
        /// <param name="list">List to add the items to</param>
        /// <param name="reader">BinaryReader to deserialize from</param>
        public static void DeserializeList<T>(IList<T> list, BinaryReader reader)
            where T : IBinarySerialize, new()
        {
            int count = reader.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                T type = new T();
                type.DoDeserialize(reader);
                list.Add(type);
            }
        }


        /// <summary>
        /// Serializes a rectangle to the writer
        /// </summary>
        /// <param name="rect">Rectangle to serialize</param>
        /// <param name="writer">BinaryWriter to serialize to</param>
        public static void Serialize(Rectangle rect, BinaryWriter writer)
        {
            // The order X, Y, Width, Height must match Deserialize. Each value is a 4-byte Int32,
            // 16 bytes per rectangle.
            writer.Write(rect.X);
            writer.Write(rect.Y);
            writer.Write(rect.Width);
            writer.Write(rect.Height);
        }

        /// <summary>
        /// Deserializes a rectangle the to reader.
        /// </summary>
        /// <param name="reader">BinaryReader to deserialize from</param>
        /// <returns>Deserialized Rectangle</returns>
        public static Rectangle Deserialize(BinaryReader reader)
        {
            int x = reader.ReadInt32();
            int y = reader.ReadInt32();
            int width = reader.ReadInt32();
            int height = reader.ReadInt32();
            return new Rectangle(x, y, width, height);
        }


        /// <summary>
        /// Serializes a Rectangle array to the writer
        /// </summary>
        /// <param name="rects">Rectangle array to serialize</param>
        /// <param name="writer">BinaryWriter to serialize to</param>
        public static void SerializeArray(Rectangle[] rects, BinaryWriter writer)
        {
            // Written as an Int32 count followed by the rectangles, for example 2 rectangles give
            // 4 + 32 = 36 bytes.
            writer.Write(rects.Length);
            for (int i = 0; i < rects.Length; i++)
            {
                Serialize(rects[i], writer);
            }
        }

        /// <summary>
        /// Deserialize a rectangle array from the reader.
        /// </summary>
        /// <param name="reader">BinaryReader to deserialize from</param>
        /// <returns>Deserialized Rectangle Array</returns>
        public static Rectangle[] DeserializeArray(BinaryReader reader)
        {
            int size = reader.ReadInt32();
            // A negative count would make the list capacity argument throw, so it is rejected here
            // as bad data instead.
            if (size < 0)
            {
                throw new InvalidDataException("SerializationHelper.InvalidArraySize");
            }

            // Each rectangle takes four Int32 values in the stream.
            Stream stream = reader.BaseStream;
            bool canSeek = stream.CanSeek;
            // The cast to long stops size * 16 from overflowing Int32. A count larger than the
            // remaining bytes can hold is rejected before allocating.
            if (canSeek && (long)size * 16 > stream.Length - stream.Position)
            {
                throw new EndOfStreamException();
            }

            // Pre-sizing happens only after the seekable length check; an unseekable stream grows
            // the list as it reads, so a bogus count cannot force a large allocation up front.
            List<Rectangle> rects = new List<Rectangle>(canSeek ? size : 0);
            for (int i = 0; i < size; ++i)
            {
                rects.Add(Deserialize(reader));
            }
            return rects.ToArray();
        }
    }
}
