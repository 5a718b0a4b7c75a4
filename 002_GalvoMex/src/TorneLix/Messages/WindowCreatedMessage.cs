/*
 * Describes a newly created window: its handles, process, optional icon and region data, styles,
 * title, bounds, window type and activation flag. An optional byte block is written as a presence
 * flag, an Int64 length and the raw bytes. On reading, ReadBlock checks each length before
 * allocating. DoSerialize and DoDeserialize must list the fields in the same order, because the
 * format has no tags.
 */
using System;
using System.Drawing;
using System.IO;

namespace TorneLix.Messages
{
    [MessageType(MessageType.WindowCreated)]
    public class WindowCreatedMessage : BaseWindowMessage
    {
        /// <summary>
        /// Sent as an Int64 through a cast; the cast back does no checking, so an unknown number
        /// becomes an unnamed enum value.
        /// </summary>
        public enum TypeOfWindow
        {
            Normal = 0,
            Complex = 1,
            IgnoreSilhouette = 2
        }

        public IntPtr ClientOwnerHandle { get; set; }
        public string ProcessName { get; set; }
        public string WindowTitle { get; set; }
        public Rectangle Bounds { get; set; }
        public Rectangle RestoreBounds { get; set; }
        public TypeOfWindow WindowType { get; set; }
        public byte[] IconData { get; set; }
        public byte[] RegionData { get; set; }
        public UInt64 WindowStyle { get; set; }
        public UInt64 WindowExStyle { get; set; }
        public bool ShowInTaskBar { get; set; }
        public bool ShowModal { get; set; }
        public bool ForceActivateClient { get; set; }

        /// <summary>
        /// The strings start empty because BinaryWriter.Write(string) rejects null; the byte arrays
        /// stay null, which the format reads as absent.
        /// </summary>
        public WindowCreatedMessage()
        {
            ProcessName = String.Empty;
            WindowTitle = String.Empty;
        }

        protected override void DoDeserialize(BinaryReader br)
        {
            ClientHandle = new IntPtr(br.ReadInt64());
            ClientOwnerHandle = new IntPtr(br.ReadInt64());
            ShowInTaskBar = br.ReadBoolean();
            ProcessName = br.ReadString();

            // When the flag is false, IconData is not assigned and keeps its current value, which
            // is null on a new instance.
            bool hasIconData = br.ReadBoolean();
            if (hasIconData)
            {
                var length = br.ReadInt64();
                IconData = ReadBlock(br, length);
            }

            if(br.ReadBoolean())
            {
                var length = br.ReadInt64();
                RegionData = ReadBlock(br, length);
            }
            WindowStyle = br.ReadUInt64();
            WindowExStyle = br.ReadUInt64();
            ShowModal = br.ReadBoolean();
            WindowTitle = br.ReadString();
            Bounds = SerializationHelper.Deserialize(br);
            RestoreBounds = SerializationHelper.Deserialize(br);
            // Read as Int64 to match the long cast in DoSerialize.
            WindowType = (TypeOfWindow) br.ReadInt64();
            ForceActivateClient = br.ReadBoolean();
        }

        /// <summary>
        /// Rejects a negative length, a length above int.MaxValue (ReadBytes takes an int), or, on
        /// a seekable stream, a length longer than the bytes left. A length of 3,000,000,000 fails
        /// the second test.
        /// </summary>
        private static byte[] ReadBlock(BinaryReader br, long length)
        {
            Stream s = br.BaseStream;
            if (length < 0 || length > int.MaxValue || (s.CanSeek && length > s.Length - s.Position))
                throw new InvalidDataException("Invalid data length.");
            return br.ReadBytes((int)length);
        }

        protected override void DoSerialize(BinaryWriter bw)
        {
            bw.Write(ClientHandle.ToInt64());
            bw.Write(ClientOwnerHandle.ToInt64());
            bw.Write(ShowInTaskBar);
            bw.Write(ProcessName);

            // Only null means absent; an empty array writes true and a length of 0, so it comes
            // back as an empty array, not null.
            bool hasIconData = (IconData != null);
            bw.Write(hasIconData);

            if (IconData != null)
            {
                bw.Write((long) IconData.Length);
                bw.Write(IconData);
            }

            bw.Write(RegionData != null);
            if(RegionData != null)
            {
                bw.Write((long)RegionData.Length);
                bw.Write(RegionData);
            }
            bw.Write(WindowStyle);
            bw.Write(WindowExStyle);
            bw.Write(ShowModal);
            bw.Write(WindowTitle);
            SerializationHelper.Serialize(Bounds, bw);
            SerializationHelper.Serialize(RestoreBounds, bw);
            bw.Write((long) WindowType);
            bw.Write(ForceActivateClient);
        }

        public override string ToString()
        {
            // Leaves out RestoreBounds, the styles and both byte blocks.
            return String.Format("{0},ClientHandle:{1},ClientOwnerHandle:{2},ShowInTaskBar:{3},ShowModal:{4},ProcessName:{5},Bounds:{6},WindowTitle:{7}",
                Header.MessageType.ToString(), ClientHandle.ToInt64(), ClientOwnerHandle.ToInt64(), ShowInTaskBar, ShowModal, ProcessName, Bounds, WindowTitle);
        }
    }
}
