/*
 * Holds desktop shortcut entries and converts them to and from a binary blob. Serialize writes an
 * Int32 count, then has each entry write its seven strings in a fixed order. Deserialize reads the
 * count and builds that many entries, each reading the same seven fields in the same order, so
 * DoSerialize and DoDeserialize must change together. FromFileSystem builds an entry from a
 * file-system shortcut.
 */
using ELROVAN.OperatingSystem.FileSystem;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace SELLEVEL.Configuration
{
    public class ConfigurationDesktopShortcuts : List<ConfigurationDesktopShortcut>
    {
        public ConfigurationDesktopShortcuts(IEnumerable<ConfigurationDesktopShortcut> list)
            : base(list)
        {
        }

        public ConfigurationDesktopShortcuts()
        {
        }

        public byte[] Serialize()
        {
            byte[] bytes = null;
            using (MemoryStream ms = new MemoryStream())
            using (BinaryWriter bw = new BinaryWriter(ms))
            {
                // The count is a 4-byte Int32 prefix, so an empty list serializes to just those 4
                // bytes.
                bw.Write(Count);
                foreach (ConfigurationDesktopShortcut item in this)
                    item.DoSerialize(bw);

                bytes = ms.ToArray();
            }
            return bytes;
        }

        public void Deserialize(byte[] data)
        {
            int dataCount = 0;

            using (MemoryStream ms = new MemoryStream(data))
            using (BinaryReader br = new BinaryReader(ms))
            {
                dataCount = br.ReadInt32();
                // Entries are appended after whatever the list already holds. A blob shorter than
                // its count promises ends in an EndOfStreamException from the reader.
                for (int i = 0; i < dataCount; i++)
                {
                    ConfigurationDesktopShortcut newEntry = new ConfigurationDesktopShortcut();
                    newEntry.DoDeserialize(br);
                    Add(newEntry);
                }
            }
        }

    }

    [Serializable]
    public class ConfigurationDesktopShortcut : Shortcut
    {
        public string ResolvedClientExecutable { get; set; }

        /// <summary>
        /// Copies information from a ELROVAN.OperatingSystem.FileSystem.FileSystemShortcut instance
        /// </summary>
        public static ConfigurationDesktopShortcut FromFileSystem(FileSystemShortcut fsShortcut)
        {
            // The executable path, working directory and resolved executable go into the
            // Client-prefixed properties; the other fields keep their names.
            return new ConfigurationDesktopShortcut
            {
                Arguments = fsShortcut.Arguments,
                ClientExecutablePath = fsShortcut.ExecutablePath,
                ClientWorkingDirectory = fsShortcut.WorkingDirectory,
                Icon = fsShortcut.Icon,
                Location = fsShortcut.Location,
                ShortcutName = fsShortcut.ShortcutName,
                ResolvedClientExecutable = fsShortcut.ResolvedExecutable
            };
        }

        public void DoSerialize(BinaryWriter bw)
        {
            // Each string is length-prefixed; for example, "abc" becomes one length byte plus
            // three UTF-8 bytes. BinaryWriter rejects null strings, so Icon is replaced with ""
            // here and the other six fields must be non-null.
            bw.Write(Arguments);
            bw.Write(ClientExecutablePath);
            bw.Write(ClientWorkingDirectory);
            bw.Write(Icon == null ? "" : Icon);
            bw.Write(Location);
            bw.Write(ShortcutName);
            bw.Write(ResolvedClientExecutable);
        }

        public void DoDeserialize(BinaryReader br)
        {
            Arguments = br.ReadString();
            ClientExecutablePath = br.ReadString();
            ClientWorkingDirectory = br.ReadString();
            // A null Icon was written as "", so it reads back as an empty string, not null.
            Icon = br.ReadString();
            Location = br.ReadString();
            ShortcutName = br.ReadString();
            ResolvedClientExecutable = br.ReadString();
        }

    }
}
