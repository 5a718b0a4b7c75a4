using System;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Text;
using System.Xml.Serialization;

namespace ELROVAN.OperatingSystem.FileSystem
{
    /// <summary>
    /// A shell shortcut (.lnk). Its fields are plain properties, so lists of links serialise as
    /// XML; reading a link file and saving one go through the shell's IShellLink object.
    /// </summary>
    public class ShellLink : IDisposable
    {
        private const int MAX_PATH = 260;
        private const int INFOTIPSIZE = 1024;
        private const uint SLGP_RAWPATH = 0x4;
        private const int STGM_READ = 0;

        public enum LinkDisplayMode
        {
            edmNormal = 1,
            edmMinimized = 7,
            edmMaximized = 3
        }

        private IShellLinkW _link;

        public ShellLink()
        {
            ShortCutFile = string.Empty;
            Target = string.Empty;
            Arguments = string.Empty;
            WorkingDirectory = string.Empty;
            Description = string.Empty;
            IconPath = string.Empty;
            DisplayMode = LinkDisplayMode.edmNormal;
        }

        /// <summary>
        /// Reads the shortcut file.
        /// </summary>
        public ShellLink(string linkFile) : this()
        {
            Open(linkFile);
        }

        /// <summary>
        /// The path of the .lnk file.
        /// </summary>
        public string ShortCutFile { get; set; }

        public string Target { get; set; }

        public string Arguments { get; set; }

        public string WorkingDirectory { get; set; }

        public string Description { get; set; }

        public string IconPath { get; set; }

        public int IconIndex { get; set; }

        public LinkDisplayMode DisplayMode { get; set; }

        /// <summary>
        /// The 16 pixel icon of the link: from IconPath, else from the target; null when there is
        /// none.
        /// </summary>
        [XmlIgnore]
        public Icon SmallIcon
        {
            get
            {
                string iconFile = string.IsNullOrEmpty(IconPath) ? Target : Environment.ExpandEnvironmentVariables(IconPath);
                byte[] iconBytes = IconExtractor.GetIconForFile(iconFile, string.IsNullOrEmpty(IconPath) ? 0 : IconIndex, 16);
                return iconBytes.Length == 0 ? null : new Icon(new MemoryStream(iconBytes), 16, 16);
            }
        }

        /// <summary>
        /// Loads the link file into the properties.
        /// </summary>
        public void Open(string linkFile)
        {
            ShortCutFile = linkFile;
            IShellLinkW link = GetLink();
            ((IPersistFile)link).Load(linkFile, STGM_READ);

            var text = new StringBuilder(INFOTIPSIZE);
            link.GetPath(text, text.Capacity, IntPtr.Zero, SLGP_RAWPATH);
            Target = text.ToString();
            text.Length = 0;
            link.GetArguments(text, text.Capacity);
            Arguments = text.ToString();
            text.Length = 0;
            link.GetWorkingDirectory(text, text.Capacity);
            WorkingDirectory = text.ToString();
            text.Length = 0;
            link.GetDescription(text, text.Capacity);
            Description = text.ToString();
            text.Length = 0;
            int iconIndex;
            link.GetIconLocation(text, text.Capacity, out iconIndex);
            IconPath = text.ToString();
            IconIndex = iconIndex;
            int showCmd;
            link.GetShowCmd(out showCmd);
            DisplayMode = (LinkDisplayMode)showCmd;
        }

        /// <summary>
        /// Writes the properties to ShortCutFile.
        /// </summary>
        public void Save()
        {
            IShellLinkW link = GetLink();
            link.SetPath(Target ?? string.Empty);
            link.SetArguments(Arguments ?? string.Empty);
            link.SetWorkingDirectory(WorkingDirectory ?? string.Empty);
            link.SetDescription(Description ?? string.Empty);
            link.SetIconLocation(IconPath ?? string.Empty, IconIndex);
            link.SetShowCmd((int)DisplayMode);
            ((IPersistFile)link).Save(ShortCutFile, true);
        }

        public void Dispose()
        {
            if (_link != null)
            {
                Marshal.ReleaseComObject(_link);
                _link = null;
            }
            GC.SuppressFinalize(this);
        }

        public override string ToString()
        {
            return ShortCutFile;
        }

        private IShellLinkW GetLink()
        {
            if (_link == null)
            {
                _link = (IShellLinkW)new CShellLink();
            }
            return _link;
        }

        [ComImport, Guid("00021401-0000-0000-C000-000000000046")]
        private class CShellLink
        {
        }

        [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("000214F9-0000-0000-C000-000000000046")]
        private interface IShellLinkW
        {
            void GetPath([Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder pszFile, int cchMaxPath, IntPtr pfd, uint fFlags);
            void GetIDList(out IntPtr ppidl);
            void SetIDList(IntPtr pidl);
            void GetDescription([Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder pszName, int cchMaxName);
            void SetDescription([MarshalAs(UnmanagedType.LPWStr)] string pszName);
            void GetWorkingDirectory([Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder pszDir, int cchMaxPath);
            void SetWorkingDirectory([MarshalAs(UnmanagedType.LPWStr)] string pszDir);
            void GetArguments([Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder pszArgs, int cchMaxPath);
            void SetArguments([MarshalAs(UnmanagedType.LPWStr)] string pszArgs);
            void GetHotkey(out short pwHotkey);
            void SetHotkey(short wHotkey);
            void GetShowCmd(out int piShowCmd);
            void SetShowCmd(int iShowCmd);
            void GetIconLocation([Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder pszIconPath, int cchIconPath, out int piIcon);
            void SetIconLocation([MarshalAs(UnmanagedType.LPWStr)] string pszIconPath, int iIcon);
            void SetRelativePath([MarshalAs(UnmanagedType.LPWStr)] string pszPathRel, int dwReserved);
            void Resolve(IntPtr hwnd, uint fFlags);
            void SetPath([MarshalAs(UnmanagedType.LPWStr)] string pszFile);
        }
    }
}
