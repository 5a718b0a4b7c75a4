/*
 * Holds start menu shortcut entries and stores them in the same binary layout as the desktop
 * shortcut list: an Int32 count followed by seven length-prefixed strings per entry. The fields go
 * in this order: arguments, executable path, working directory, icon, location, name and resolved
 * executable. A list of two entries therefore holds the count 2 and then fourteen strings.
 * Serialize and Deserialize in the list drive each entry's DoSerialize and DoDeserialize, which
 * must keep the same field order.
 */
using ELROVAN.OperatingSystem.FileSystem;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using GalvoMex;

namespace SELLEVEL.Configuration
{
    public class ConfigurationStartmenuShortcuts : List<ConfigurationStartmenuShortcut>
    {
        public ConfigurationStartmenuShortcuts(IEnumerable<ConfigurationStartmenuShortcut> list)
            : base(list)
        {
        }

        public ConfigurationStartmenuShortcuts()
        {
        }

        public byte[] Serialize()
        {
            byte[] bytes = null;
            using (MemoryStream ms = new MemoryStream())
            using (BinaryWriter bw = new BinaryWriter(ms))
            {
                // This 4-byte count tells Deserialize how many entries follow; without it the
                // reader could not tell where the list ends.
                bw.Write(Count);
                foreach (ConfigurationStartmenuShortcut item in this)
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
                // New entries are added after any already in the list rather than replacing them.
                // A truncated blob makes the reader throw EndOfStreamException.
                dataCount = br.ReadInt32();
                for (int i = 0; i < dataCount; i++)
                {
                    ConfigurationStartmenuShortcut newEntry = new ConfigurationStartmenuShortcut();
                    newEntry.DoDeserialize(br);
                    Add(newEntry);
                }
            }
        }

    }

    [Serializable]
    public class ConfigurationStartmenuShortcut : Shortcut
    {
        public string ResolvedClientExecutable { get; set; }

        /// <summary>
        /// Copies information from a ELROVAN.OperatingSystem.FileSystem.FileSystemShortcut instance
        /// </summary>
        public static ConfigurationStartmenuShortcut FromFileSystem(FileSystemShortcut fsShortcut)
        {
            // The path, working directory and resolved executable are renamed into their
            // Client-prefixed properties.
            return new ConfigurationStartmenuShortcut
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
            // BinaryWriter throws on a null string, so every field except Icon, which is written
            // as "" when null, must be set before serializing.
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
            Icon = br.ReadString();
            Location = br.ReadString();
            ShortcutName = br.ReadString();
            // This is the last of the seven fields, read in the same position DoSerialize wrote
            // it.
            string resolvedClientExecutable = br.ReadString();
            ResolvedClientExecutable = resolvedClientExecutable;
        }
    }
}
