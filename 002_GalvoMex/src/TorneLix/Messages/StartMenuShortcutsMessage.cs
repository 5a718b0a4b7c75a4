using System;
using System.IO;

namespace TorneLix.Messages {

    [MessageType(MessageType.StartMenuShortcuts)]
    public class StartMenuShortcutsMessage : BaseMessage {

        /// <summary>
        /// Gets or sets the compressed shortcuts to installed user programs
        /// </summary>
        public byte[] Shortcuts { get; set; }


        /// <summary>
        /// The length is a 32-bit prefix written by DoSerialize; a negative value can only come
        /// from corrupt or mismatched data.
        /// </summary>
        protected override void DoDeserialize(BinaryReader reader) {
            int shortcutsSize = reader.ReadInt32();
            if (shortcutsSize < 0) {
                throw new InvalidDataException("Invalid shortcuts size.");
            }
            // Reading in chunks means a large claimed size allocates nothing until the bytes
            // actually arrive.
            Shortcuts = ReadBytesInChunks(reader, shortcutsSize);
        }

        /// <summary>
        /// Reads up to the given number of bytes, growing the buffer only as data actually arrives
        /// </summary>
        private static byte[] ReadBytesInChunks(BinaryReader reader, int count) {
            // 81920 bytes per read caps each temporary array no matter what size the prefix
            // claims.
            const int chunkSize = 81920;
            using (MemoryStream buffer = new MemoryStream()) {
                while (count > 0) {
                    byte[] chunk = reader.ReadBytes(Math.Min(count, chunkSize));
                    // ReadBytes returns an empty array at end of stream, so a short stream ends
                    // the loop and yields fewer bytes than the prefix stated.
                    if (chunk.Length == 0) {
                        break;
                    }
                    buffer.Write(chunk, 0, chunk.Length);
                    count -= chunk.Length;
                }
                return buffer.ToArray();
            }
        }

        protected override void DoSerialize(BinaryWriter writer) {
            // Shortcuts must be non-null here; the length goes first so the reader knows how many
            // bytes follow.
            writer.Write(Shortcuts.Length);
            writer.Write(Shortcuts);
        }
    }
}
