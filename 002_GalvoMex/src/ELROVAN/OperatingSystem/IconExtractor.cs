using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using ELROVAN.OperatingSystem.Interop;
using Microsoft.Win32;

namespace ELROVAN.OperatingSystem
{
    /// <summary>
    /// Reads the icons of a module (.exe, .dll, .ico) as .ico file bytes: one icon group of the
    /// module's RT_GROUP_ICON resources per icon, with all of its images.
    /// </summary>
    public class IconExtractor
    {
        private const uint LOAD_LIBRARY_AS_DATAFILE = 0x00000002;
        private static readonly IntPtr RT_ICON = new IntPtr(3);
        private static readonly IntPtr RT_GROUP_ICON = new IntPtr(14);
        private const int ICONDIR_SIZE = 6;
        private const int ICONDIRENTRY_SIZE = 16;
        private const int GRPICONDIRENTRY_SIZE = 14;

        private delegate bool EnumResNameProc(IntPtr hModule, IntPtr lpszType, IntPtr lpszName, IntPtr lParam);

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern IntPtr LoadLibraryEx(string lpFileName, IntPtr hFile, uint dwFlags);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool FreeLibrary(IntPtr hModule);

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool EnumResourceNames(IntPtr hModule, IntPtr lpszType, EnumResNameProc lpEnumFunc, IntPtr lParam);

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern IntPtr FindResource(IntPtr hModule, IntPtr lpName, IntPtr lpType);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern IntPtr LoadResource(IntPtr hModule, IntPtr hResInfo);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern IntPtr LockResource(IntPtr hResData);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern uint SizeofResource(IntPtr hModule, IntPtr hResInfo);

        private readonly List<byte[]> _icons = new List<byte[]>();
        private readonly List<int> _iconIds = new List<int>();

        public IconExtractor(string fileName)
        {
            if (string.Equals(Path.GetExtension(fileName), ".ico", StringComparison.OrdinalIgnoreCase))
            {
                _icons.Add(File.ReadAllBytes(fileName));
                _iconIds.Add(0);
            }
            else
            {
                ReadModuleIcons(fileName);
            }
        }

        public bool CanExtract
        {
            get { return _icons.Count > 0; }
        }

        /// <summary>
        /// The .ico bytes of the icon at the index, or null when there is none.
        /// </summary>
        public byte[] GetIconBytes(uint index)
        {
            return index < _icons.Count ? (byte[])_icons[(int)index].Clone() : null;
        }

        /// <summary>
        /// The .ico bytes of the icon group with the resource id, or null when there is none.
        /// </summary>
        public byte[] GetIconBytesById(int id)
        {
            int index = _iconIds.IndexOf(id);
            return index < 0 ? null : (byte[])_icons[index].Clone();
        }

        /// <summary>
        /// The icon of a file as .ico bytes, keeping the images of the given widths (all when none
        /// are given). A negative index names a resource id, as in "shell32.dll,-16". Empty when
        /// the file does not exist or holds no such icon.
        /// </summary>
        public static byte[] GetIconForFile(string fileName, int iconIndex = 0, params int[] sizes)
        {
            if (string.IsNullOrEmpty(fileName) || !File.Exists(fileName))
            {
                return new byte[0];
            }

            var extractor = new IconExtractor(fileName);
            byte[] iconBytes = iconIndex < 0 ? extractor.GetIconBytesById(-iconIndex) : extractor.GetIconBytes((uint)iconIndex);
            return (iconBytes == null ? null : GetSubIconBytes(iconBytes, sizes)) ?? new byte[0];
        }

        /// <summary>
        /// The icon registered for a file type ("txt" or ".txt"): the DefaultIcon of its class, or
        /// of the extension key itself. Empty when the type has none.
        /// </summary>
        public static byte[] GetIconFromFiletype(string extension, params int[] sizes)
        {
            if (string.IsNullOrEmpty(extension))
            {
                return new byte[0];
            }

            string ext = extension.StartsWith(".") ? extension : "." + extension;
            string progId = null;
            using (RegistryKey extensionKey = Registry.ClassesRoot.OpenSubKey(ext))
            {
                if (extensionKey != null)
                {
                    progId = extensionKey.GetValue(string.Empty) as string;
                }
            }

            string iconLocation = (string.IsNullOrEmpty(progId) ? null : ReadDefaultIcon(progId)) ?? ReadDefaultIcon(ext);
            if (string.IsNullOrEmpty(iconLocation))
            {
                return new byte[0];
            }

            string path = iconLocation;
            int index = 0;
            int comma = iconLocation.LastIndexOf(',');
            if (comma > 0 && int.TryParse(iconLocation.Substring(comma + 1).Trim(), out index))
            {
                path = iconLocation.Substring(0, comma);
            }
            path = Environment.ExpandEnvironmentVariables(path.Trim().Trim('"'));
            return GetIconForFile(path, index, sizes);
        }

        /// <summary>
        /// A copy of .ico bytes holding only the images whose width is in sizes (width 0 in the
        /// directory means 256); all images when no sizes are given. Null when no image matches.
        /// </summary>
        public static byte[] GetSubIconBytes(byte[] iconBytes, params int[] sizes)
        {
            if (iconBytes == null || iconBytes.Length < ICONDIR_SIZE)
            {
                return null;
            }

            var source = new MemoryStream(iconBytes, false);
            var iconDir = new ICONDIR(source);
            var entries = new List<byte[]>();
            var images = new List<byte[]>();
            for (int i = 0; i < iconDir.idCount && source.Position + ICONDIRENTRY_SIZE <= iconBytes.Length; i++)
            {
                var entry = new byte[ICONDIRENTRY_SIZE];
                source.Read(entry, 0, ICONDIRENTRY_SIZE);
                int width = entry[0] == 0 ? 256 : entry[0];
                int size = BitConverter.ToInt32(entry, 8);
                int offset = BitConverter.ToInt32(entry, 12);
                if ((sizes == null || sizes.Length == 0 || sizes.Contains(width)) && offset >= 0 && size > 0 && offset + size <= iconBytes.Length)
                {
                    var image = new byte[size];
                    Buffer.BlockCopy(iconBytes, offset, image, 0, size);
                    entries.Add(entry);
                    images.Add(image);
                }
            }

            return entries.Count == 0 ? null : WriteIcon(entries, images);
        }

        private static string ReadDefaultIcon(string className)
        {
            using (RegistryKey iconKey = Registry.ClassesRoot.OpenSubKey(className + @"\DefaultIcon"))
            {
                return iconKey == null ? null : iconKey.GetValue(string.Empty) as string;
            }
        }

        /// <summary>
        /// Writes an .ico file: the directory, one 16-byte entry per image with the offset of its
        /// data, then the image data in the same order.
        /// </summary>
        private static byte[] WriteIcon(List<byte[]> entries, List<byte[]> images)
        {
            using (var target = new MemoryStream())
            {
                var iconDir = ICONDIR.Initalizated;
                iconDir.idCount = (ushort)entries.Count;
                iconDir.Write(target);
                int offset = ICONDIR_SIZE + ICONDIRENTRY_SIZE * entries.Count;
                for (int i = 0; i < entries.Count; i++)
                {
                    target.Write(entries[i], 0, 8);
                    target.Write(BitConverter.GetBytes(images[i].Length), 0, 4);
                    target.Write(BitConverter.GetBytes(offset), 0, 4);
                    offset += images[i].Length;
                }
                foreach (byte[] image in images)
                {
                    target.Write(image, 0, image.Length);
                }
                return target.ToArray();
            }
        }

        private void ReadModuleIcons(string fileName)
        {
            IntPtr module = LoadLibraryEx(fileName, IntPtr.Zero, LOAD_LIBRARY_AS_DATAFILE);
            if (module == IntPtr.Zero)
            {
                throw new Win32Exception(Marshal.GetLastWin32Error());
            }

            try
            {
                EnumResourceNames(module, RT_GROUP_ICON, (hModule, type, name, param) =>
                {
                    byte[] group = GetResourceData(hModule, name, RT_GROUP_ICON);
                    if (group != null && group.Length >= ICONDIR_SIZE)
                    {
                        _icons.Add(BuildIcon(hModule, group));
                        _iconIds.Add((long)name >> 16 == 0 ? (int)name : 0);
                    }
                    return true;
                }, IntPtr.Zero);
            }
            finally
            {
                FreeLibrary(module);
            }
        }

        /// <summary>
        /// Turns an RT_GROUP_ICON directory (14-byte entries naming RT_ICON resources) into .ico
        /// bytes with the images of those resources.
        /// </summary>
        private static byte[] BuildIcon(IntPtr module, byte[] group)
        {
            int count = BitConverter.ToUInt16(group, 4);
            var entries = new List<byte[]>();
            var images = new List<byte[]>();
            for (int i = 0; i < count && ICONDIR_SIZE + (i + 1) * GRPICONDIRENTRY_SIZE <= group.Length; i++)
            {
                int entryOffset = ICONDIR_SIZE + i * GRPICONDIRENTRY_SIZE;
                int id = BitConverter.ToUInt16(group, entryOffset + 12);
                byte[] image = GetResourceData(module, new IntPtr(id), RT_ICON);
                if (image != null)
                {
                    var entry = new byte[ICONDIRENTRY_SIZE];
                    Buffer.BlockCopy(group, entryOffset, entry, 0, 12);
                    entries.Add(entry);
                    images.Add(image);
                }
            }
            return WriteIcon(entries, images);
        }

        private static byte[] GetResourceData(IntPtr module, IntPtr name, IntPtr type)
        {
            IntPtr resourceInfo = FindResource(module, name, type);
            if (resourceInfo == IntPtr.Zero)
            {
                return null;
            }

            IntPtr resource = LoadResource(module, resourceInfo);
            IntPtr data = resource == IntPtr.Zero ? IntPtr.Zero : LockResource(resource);
            if (data == IntPtr.Zero)
            {
                return null;
            }

            var bytes = new byte[SizeofResource(module, resourceInfo)];
            Marshal.Copy(data, bytes, 0, bytes.Length);
            return bytes;
        }
    }
}
