/*
 * Sends a block of shortcut bytes prefixed by its Int32 length.
 */
using System.IO;

namespace TorneLix.Messages
{
    [MessageType(MessageType.DesktopShortcuts)]
    public class DesktopShortcutsMessage : BaseMessage
    {
        public byte[] Shortcuts { get; set; }

        protected override void DoDeserialize(BinaryReader reader)
        {
            var shortcutlength = reader.ReadInt32();
            // Rejects a negative length and, on a seekable stream, a length larger than the bytes
            // left. For example, a length of 500 with 120 bytes remaining throws
            // InvalidDataException before ReadBytes runs.
            if (shortcutlength < 0 || (reader.BaseStream.CanSeek && shortcutlength > reader.BaseStream.Length - reader.BaseStream.Position))
                throw new InvalidDataException("Invalid shortcuts length");
            Shortcuts = reader.ReadBytes(shortcutlength);
        }

        protected override void DoSerialize(BinaryWriter writer)
        {
            writer.Write(Shortcuts.Length);
            writer.Write(Shortcuts);
        }
    }
}
