/*
 * Reports the state of many windows at once. The payload is an Int32 Version followed by the
 * Windows list through SerializationHelper. Each WindowInfo writes a timestamp, the handle, the
 * title, the bounds, four flags and two 32-bit style words. ToString reports only how many windows
 * the list holds.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;


namespace TorneLix.Messages
{
    [MessageType(MessageType.WindowHealth)]
    public class WindowHealthMessage : BaseMessage
    {
        /// <summary>
        /// The constructor sets 1, and a read replaces it with the sender's value; DoDeserialize
        /// never branches on it, so the record layout stays the same for every value.
        /// </summary>
        public int Version { get; set; }

        public List<WindowInfo> Windows { get; set; }

        public WindowHealthMessage()
        {
            Windows = new List<WindowInfo>();
            Version = 1;
        }

        protected override void DoSerialize(BinaryWriter writer)
        {
            writer.Write(Version);
            SerializationHelper.SerializeList(Windows, writer);
        }

        protected override void DoDeserialize(BinaryReader reader)
        {
            Version = reader.ReadInt32();
            // DeserializeList is given the existing Windows list from the constructor, not a new
            // one.
            SerializationHelper.DeserializeList(Windows, reader);
        }

        public override string ToString()
        {
            return String.Format("{0}, WindowCount:{1}", Header.MessageType.ToString(), Windows.Count);
        }

        public class WindowInfo : IBinarySerialize
        {
            public IntPtr WindowHandle { get; set; }
            public string LastKnownTitle { get; set; }
            public Rectangle LastKnownBounds { get; set; }
            public bool IsVisible { get; set; }
            public bool Enabled { get; set; }
            public bool Maximized { get; set; }
            public bool Minimized { get; set; }
            public uint WindowStyles { get; set; }
            public uint WindowExStyles { get; set; }
            public DateTime TimestampUTC { get; set; }

            public WindowInfo()
            {
                // Stamped with the time the object is built; DoDeserialize replaces it with the
                // sender's stamp.
                TimestampUTC = DateTime.UtcNow;
                WindowHandle = IntPtr.Zero;
                LastKnownTitle = string.Empty;
                LastKnownBounds = Rectangle.Empty;

            }
            public void DoSerialize(BinaryWriter writer)
            {
                // ToBinary packs the ticks and the DateTimeKind into one Int64; the eight bytes
                // are read back with ReadInt64 and turned back by FromBinary, so the UTC kind
                // survives.
                writer.Write(BitConverter.GetBytes(TimestampUTC.ToBinary()));
                writer.Write(WindowHandle.ToInt64());
                writer.Write(LastKnownTitle);
                SerializationHelper.Serialize(LastKnownBounds, writer);
                writer.Write(IsVisible);
                writer.Write(Enabled);
                writer.Write(Maximized);
                writer.Write(Minimized);
                // The style words are uint here, four bytes each, unlike the UInt64 styles in
                // WindowCreatedMessage.
                writer.Write(WindowStyles);
                writer.Write(WindowExStyles);
            }

            public void DoDeserialize(BinaryReader reader)
            {
                // The timestamp comes first on the wire, so it is read into a local before the
                // handle; the order of reads must match DoSerialize even though the properties are
                // assigned in another order.
                var l = reader.ReadInt64();
                WindowHandle = new IntPtr(reader.ReadInt64());
                TimestampUTC = DateTime.FromBinary(l);
                LastKnownTitle = reader.ReadString();
                LastKnownBounds = SerializationHelper.Deserialize(reader);
                IsVisible = reader.ReadBoolean();
                Enabled = reader.ReadBoolean();
                Maximized = reader.ReadBoolean();
                Minimized = reader.ReadBoolean();
                WindowStyles = reader.ReadUInt32();
                WindowExStyles = reader.ReadUInt32();

            }

        }

    }
}
