/*
 * Lists the Start Menu shortcuts of the current user's Programs folder and of the shared Programs
 * folder, lazily, through iterators. Collect walks each root with TraverseStartMenu. That method
 * reads one folder's files, builds a FileSystemShortcut for each .pif, .bat, .url and .lnk entry,
 * and then recurses into the subfolders. Icons are looked up through IconExtractor and stored by
 * SetIconData as raw bytes plus a Base64 string. Link files are read through ShellLink. Nothing is
 * cached, so every enumeration reads the disk again.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Text;

#endregion

namespace ELROVAN.OperatingSystem.FileSystem
{
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using System.IO;

    #endregion

    /// <summary>
    ///  Provides access to a plethora of functionality regarding the start menu shortcuts.
    /// </summary>
    public static partial class StartMenuManager
    {
        /// <summary>
        /// Reads one key from an INI-style file into retVal, writing at most size characters. It
        /// writes the def value when the section or key is absent. Here it pulls the IconFile entry
        /// from a .url file.
        /// </summary>
        [DllImport("Kernel32.dll")]
        private static extern int GetPrivateProfileString(string section, string key, string def, StringBuilder retVal, int size, string filePath);

        /// <summary>
        ///  Gets the user profile root start menu path.
        /// </summary>
        public static string RootDirectoryPrograms
        {
            get
            {
                return Environment.GetFolderPath(Environment.SpecialFolder.Programs);
            }
        }

        /// <summary>
        ///  Gets the common root start menu path.
        /// </summary>
        public static string RootDirectoryCommonPrograms
        {
            get
            {
                return Environment.GetFolderPath(Environment.SpecialFolder.CommonPrograms);
            }
        }

        /// <summary>
        ///  Collects the shortcuts of the user and the common start menu.
        /// </summary>
        /// <returns>A list of <see cref="FileSystemShortcut"/>.</returns>
        public static IEnumerable<FileSystemShortcut> Collect(List<string> ignoredApplications)
        {
            // The user's menu is yielded before the shared one, whose shortcuts are marked
            // IsAllUsers; a shortcut found in both appears twice. The ignored application list is
            // not applied here. A folder that does not exist comes back empty and is skipped.
            if (StartMenuManager.RootDirectoryPrograms != "")
            foreach (var shortcut in TraverseStartMenu(new DirectoryInfo(StartMenuManager.RootDirectoryPrograms)))
                yield return shortcut;
            if (StartMenuManager.RootDirectoryCommonPrograms != "")
            foreach (var shortcut in TraverseStartMenu(new DirectoryInfo(StartMenuManager.RootDirectoryCommonPrograms)))
            {
                // The flag is set on each shortcut just before it is handed to the consumer, so
                // the consumer receives it already marked.
                shortcut.IsAllUsers = true;
                yield return shortcut;
            }
        }

        /// <summary>
        ///  Sets the icon bytes and their Base64 form; no bytes give an empty Icon.
        /// </summary>
        private static void SetIconData(FileSystemShortcut shortcut, byte[] iconData)
        {
            shortcut.IconBytes = iconData;
            // Null bytes leave IconBytes null and Icon as "", which is the empty state the callers
            // test for.
            shortcut.Icon = iconData != null ? Convert.ToBase64String(iconData) : "";
        }

        /// <summary>
        ///  Traverses the start menu and recursively searches for shortcuts contained within the root path.
        /// </summary>
        /// <param name="root">The root.</param>
        /// <returns>A list of all <see cref="FileSystemShortcut"/> within the start menu.</returns>
        private static IEnumerable<FileSystemShortcut> TraverseStartMenu(DirectoryInfo root)
        {
            // fileInfos stays null if the listing fails, and that null is what ends the walk of
            // this folder below.
            FileInfo[] fileInfos = null;
            // Holds the icon index parsed from a link target. It is declared outside the loop and
            // reset for each file, so an index parsed for one link never carries into the next.
            int matchedIndex = 0;
            try
            {
                // An unreadable or vanished folder yields nothing, and because the method stops
                // right after, its subfolders are not visited either.
                fileInfos = root.GetFiles("*.*");
            }
            catch (UnauthorizedAccessException)
            {
            }
            catch (DirectoryNotFoundException)
            {
            }

            if (fileInfos == null)
            {
                yield break;
            }
            
            foreach (var fileInfo in fileInfos)
            {
                // Hidden files are skipped whatever their extension.
                if (fileInfo.Attributes.HasFlag((FileAttributes.Hidden)))
                {
                    continue;
                }
                matchedIndex = 0;

                // Matching is on the lowercased extension, so ".LNK" and ".lnk" are treated alike.
                // Any other extension produces no shortcut at all.
                switch (fileInfo.Extension.ToLower())
                {
                    // Batch and PIF files become entries that point at themselves, with no icon,
                    // working directory or arguments.
                    case ".pif":
                    case ".bat":
                    {
                        var fs = new FileSystemShortcut();
                        fs.WorkingDirectory = "";
                        fs.ExecutablePath = fileInfo.FullName;
                        fs.Location = root.FullName;
                        fs.ShortcutName = Path.GetFileNameWithoutExtension(fileInfo.Name);
                        fs.Arguments = "";
                        yield return fs;
                        break;
                    }

                    case ".url":
                    {
                        var fs = new FileSystemShortcut();
                        fs.ExecutablePath = fileInfo.FullName;
                        fs.WorkingDirectory = "";
                        fs.Arguments = "";

                        var sb = new StringBuilder(1024);
                        // The return count is not used. If the key is missing, sb holds the empty
                        // default and the icon lookups below receive an empty path.
                        var result = GetPrivateProfileString("InternetShortcut", "IconFile", "", sb, 1024, fileInfo.FullName);

                        var iconData = IconExtractor.GetIconForFile(sb.ToString(), 0, 16, 32);
                        SetIconData(fs, iconData);

                        // An empty Icon means the lookup returned no bytes, so the next step falls
                        // back to an icon chosen by the icon file's extension.
                        var isEmpty = fs.Icon == "";
                        if (isEmpty)
                        {
                            iconData = IconExtractor.GetIconFromFiletype(System.IO.Path.GetExtension(sb.ToString()), 16, 32);
                            SetIconData(fs, iconData);
                        }
                        fs.Location = root.FullName;
                        fs.ShortcutName = Path.GetFileNameWithoutExtension(fileInfo.Name);

                        yield return fs;
                        break;
                    }

                    // Icon search order for links: a direct .ico file, then IconPath with its
                    // index, then IconPath's file type, then the link target with its parsed
                    // index, then the target's file type. Each step runs only while Icon is still
                    // empty.
                    case ".lnk":
                    {
                        var fullPath = fileInfo.FullName;
                        var sl = new ShellLink(fullPath);
                        var fs = new FileSystemShortcut();
                        
                        // An icon path is used only if the file actually exists on disk.
                        bool hasIconPath = !string.IsNullOrEmpty(sl.IconPath) && File.Exists(sl.IconPath);
                        if (hasIconPath)
                        {
                            bool isIconFile = Path.GetExtension(sl.IconPath).ToLower().Equals(".ico");
                            if (isIconFile)
                            {
                                try
                                {
                                    byte[] iconData = null;
                                    // The .ico file is loaded, written back into a memory stream
                                    // and passed to GetSubIconBytes with the same 16 and 32
                                    // arguments used by every other lookup here.
                                    using (System.Drawing.Icon directIcon = new Icon(sl.IconPath))
                                    {
                                        using (MemoryStream ms = new MemoryStream())
                                        {
                                            directIcon.Save(ms);
                                            iconData = IconExtractor.GetSubIconBytes(ms.ToArray(), 16, 32);
                                        }
                                    }

                                    SetIconData(fs, iconData);
                                    // Base64 length is 4 × ceil(n / 3), so fewer than 20
                                    // characters means 12 bytes or less. For example, 12 bytes
                                    // give 16 characters. Such a result is cleared so the later
                                    // lookups try again.
                                    var isTooShort = fs.Icon.Length < 20;
                                    if (isTooShort)
                                    {
                                        fs.Icon = ""; 
                                        fs.IconBytes = null; 
                                    }

                                    iconData = null;
                                }
                                catch
                                { }
                            }
                            
                            // This is reached both when the icon path is not an .ico and when the
                            // .ico step failed, threw or was too short. The catch above leaves
                            // Icon unset for this check.
                            bool isEmpty = string.IsNullOrEmpty(fs.Icon);
                            if (isEmpty)
                            {
                                byte[] iconData = IconExtractor.GetIconForFile(sl.IconPath, sl.IconIndex, 16, 32);
                                SetIconData(fs, iconData);

                                isEmpty = string.IsNullOrEmpty(fs.Icon);
                                if (isEmpty)
                                {
                                    iconData = IconExtractor.GetIconFromFiletype(Path.GetExtension(sl.IconPath), 16, 32);
                                    SetIconData(fs, iconData);
                                }
                                iconData = null; 
                            }
                        }

                        var hasIcon = !string.IsNullOrEmpty(fs.Icon);
                        // The target is consulted only when no icon came from IconPath.
                        var hasTarget = hasIcon == false && !string.IsNullOrEmpty(sl.Target);
                        if (hasTarget)
                        {
                            var targetExists = Directory.Exists(sl.Target);
                            if (targetExists)
                            {
                                // A folder target is swapped for the Explorer executable at index
                                // 0, so folder shortcuts get Explorer's icon.
                                sl.Target = "%SystemRoot%\\explorer.exe,0";
                            }

                            // A target of the form "path,index" splits into two parts. For
                            // example, "%SystemRoot%\explorer.exe,0" gives the path and index 0.
                            // With no comma, or with several commas, the index stays 0 and the
                            // first part is used as the path.
                            var targetParts = sl.Target.Split(',');

                            if (targetParts.Length == 2)
                            {
                                // A non-numeric index makes TryParse store 0.
                                int.TryParse(targetParts[1], out matchedIndex);
                            }

                            // Environment variables such as %SystemRoot% are expanded only here,
                            // when the path is passed to the icon lookup.
                            var iconData = IconExtractor.GetIconForFile(
                            Environment.ExpandEnvironmentVariables(targetParts[0]), matchedIndex, 16, 32);
                            SetIconData(fs, iconData);

                            var isEmpty = string.IsNullOrEmpty(fs.Icon);
                            if (isEmpty)
                            {
                                iconData = IconExtractor.GetIconFromFiletype(System.IO.Path.GetExtension(targetParts[0]), 16, 32);
                                SetIconData(fs, iconData);
                            }
                            targetParts = null;
                            iconData = null;
                        }

                        // ExecutablePath is the .lnk file itself, not its target.
                        fs.ExecutablePath = fileInfo.FullName;

                        fs.ResolvedExecutable = Path.GetFileName(sl.Target);
                        fs.WorkingDirectory = sl.WorkingDirectory;
                        fs.Location = root.FullName;
                        fs.ShortcutName = Path.GetFileNameWithoutExtension(fileInfo.Name);
                        fs.Arguments = sl.Arguments;
                        // The link is disposed before the shortcut is yielded, so it is not held
                        // open while the iterator is paused.
                        sl.Dispose();
                        yield return fs;
                        break;
                    }
                }
            } // foreach fileInfo

            // Unlike the file listing above, this call is not guarded. An access error here
            // reaches whoever is enumerating the results.
            var directories = root.GetDirectories();
            foreach (var directory in directories)
            {
                // The walk is depth-first: a folder's own files come before anything in its
                // subfolders. Each nested result is re-yielded through every level above it.
                using (IEnumerator<FileSystemShortcut> ienum = TraverseStartMenu(directory).GetEnumerator())
                {
                    while(ienum.MoveNext())
                    {
                        var shortcut = (FileSystemShortcut)ienum.Current;
                        yield return shortcut;
                    }
                }
             
            } // foreach directory
        }
    }
}
