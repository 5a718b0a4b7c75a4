/*
 * Lists desktop entries as FileSystemShortcut objects, first from the current user's desktop
 * folder and then from the shared all-users desktop, producing each one lazily as the caller
 * iterates. Collect drives the walk: it drops entries whose ResolvedExecutable is in the ignore
 * list and sets IsAllUsers by which folder an entry came from. TraverseDesktop reads one folder's
 * files matching *.lnk and its immediate subfolders, and picks how to fill each entry and its icon
 * by the lowercased file extension. SetIconData is the shared step that keeps IconBytes and the
 * Base64 Icon text in step, and an empty Icon is what tells each branch to try its next icon
 * source.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using GalvoMex;

namespace ELROVAN.OperatingSystem.FileSystem
{
    /// <summary>
    /// Class implementing the manager for the desktop collector. 
    /// </summary>
    public static class DesktopManager
    {
        /// <summary>
        /// Win32 INI reader: copies the value of key in section into retVal, at most size
        /// characters including the terminating null, and copies def when the key or file is
        /// missing.
        /// </summary>
        [DllImport("Kernel32.dll")]
        private static extern int GetPrivateProfileString(string section, string key, string def, StringBuilder retVal, int size, string filePath);

        /// <summary>
        /// The ignore list is matched with List.Contains, so a name is skipped only on an exact,
        /// case-sensitive match against the entry's ResolvedExecutable (for example "notepad.exe"
        /// does not match "Notepad.exe").
        /// </summary>
        public static IEnumerable<FileSystemShortcut> Collect(List<string> ignoredApplications)
        {
            string desktopFolder = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
            // Enumeration is lazy. The current user's desktop is read only as the caller iterates,
            // and the shared desktop is read only after every entry from this one has been
            // consumed. A folder that does not exist comes back empty and is skipped.
            if (desktopFolder != "")
            foreach (FileSystemShortcut s in TraverseDesktop(new DirectoryInfo(desktopFolder)))
            {
                // Only the per-user pass writes trace lines; the shared-desktop pass below filters
                // silently.
                Tracer.TraceInfo($"Collecting {s.ResolvedExecutable} shortcut from the desktop");

                if (ignoredApplications.Contains(s.ResolvedExecutable))
                {
                    Tracer.TraceInfo($"Skipped {s.ResolvedExecutable} shortcut while collecting, because this executable has to be ignored");
                    continue;
                }

                // Entries from the user's own desktop are marked as not shared, so a caller can
                // tell the two passes apart.
                s.IsAllUsers = false;
                // Entries whose path ends in desktop.ini have their arguments cleared, and only in
                // this per-user pass; the shared pass keeps whatever arguments the traversal set.
                if (s.ExecutablePath.ToLower().EndsWith("desktop.ini"))
                {
                    s.Arguments = "";
                }

                yield return s;
            }

            // The shared desktop is read second and its entries get the same ignore-list filter,
            // but without the desktop.ini argument reset.
            desktopFolder = Environment.GetFolderPath(Environment.SpecialFolder.CommonDesktopDirectory);
            if (desktopFolder != "")
            foreach (FileSystemShortcut s in TraverseDesktop(new DirectoryInfo(desktopFolder)))
            {
                if (ignoredApplications.Contains(s.ResolvedExecutable))
                {
                    continue;
                }

                // Entries from the common desktop are flagged so they can be told apart from the
                // per-user ones.
                s.IsAllUsers = true;
                yield return s;
            }
        }

        /// <summary>
        /// Sets the image data if there is any
        /// </summary>
        /// <param name="shortcut">The shortcut we have to collect</param>
        /// <param name="icondata">Icon data that has to be applied</param>
        private static void SetIconData(FileSystemShortcut shortcut, byte[] icondata)
        {
            // IconBytes and Icon are always written together, so the two never describe different
            // images.
            shortcut.IconBytes = icondata;
            if (icondata != null)
            {
                // The Base64 text is what the traversal checks; a non-empty Icon means an icon was
                // found and stops the fallback chain.
                shortcut.Icon = Convert.ToBase64String(icondata);
            }
            else
            {
                // A null result becomes an empty string rather than null, which the traversal
                // reads as "no icon yet, try the next source".
                shortcut.Icon = "";
            }
        }

        /// <summary>
        /// Traverses the files and the subfolders of the desktop folder.
        /// </summary>
        /// <param name="root">Windows User Desktop folder</param>
        private static IEnumerable<FileSystemShortcut> TraverseDesktop(DirectoryInfo root)
        {
            // Declared outside the loop, so each branch assigns into the same variable before
            // yielding it.
            FileInfo[] files = null;
            FileSystemShortcut s = null;

            // A folder that cannot be read or has gone missing leaves files null, which skips both
            // the files and the subfolders; any other exception reaches the caller while it is
            // iterating.
            try
            {
                files = root.GetFiles("*.lnk");
            }
            catch (UnauthorizedAccessException)
            {
            }
            catch (DirectoryNotFoundException)
            {
            }

            if (files != null)
            {
                foreach (FileInfo file in files)
                {
                    // Hidden files are left out, so they never become entries.
                    if (file.Attributes.HasFlag(FileAttributes.Hidden))
                    {
                        continue;
                    }

                    // Lowercasing makes the comparisons below case-insensitive, so "App.LNK" gives
                    // ".lnk".
                    string extension = file.Extension.ToLower();

                    if (extension == ".exe")
                    {
                        /* Shortcut is an exe */
                        try
                        {
                            s = new FileSystemShortcut
                            {
                                Arguments = "",
                                ExecutablePath = file.FullName,
                                Location = root.FullName,
                                ShortcutName = Path.GetFileNameWithoutExtension(file.Name),
                                WorkingDirectory = file.DirectoryName,
                            };

                            // The icon is taken from index 0 of the file itself, with sizes 16 and
                            // 32 passed to the extractor.
                            byte[] icondata = IconExtractor.GetIconForFile(file.FullName, 0, new[] { 16, 32 });
                            SetIconData(s, icondata);
                        }
                        catch (Exception e)
                        {
                            // A failure while building the entry goes to ExceptionHandler instead
                            // of ending the enumeration.
                            ExceptionHandler.HandleException(e);
                        }

                        yield return s;
                    }
                    else if (extension == ".url")
                    {
                        /* Shortcut is an url */
                        try
                        {
                            // No icon is looked up here, so Icon and IconBytes stay at whatever
                            // the new object starts with.
                            s = new FileSystemShortcut
                            {
                                ExecutablePath = file.FullName,
                                WorkingDirectory = "",
                                Arguments = "",
                                Location = root.FullName,
                                ShortcutName = Path.GetFileNameWithoutExtension(file.Name)
                            };
                        }
                        catch (Exception e)
                        {
                            ExceptionHandler.HandleException(e);
                        }

                        yield return s;
                    }
                    else if (extension == ".inetloc")
                    {
                        // Extensions in this branch and the next are skipped outright and produce
                        // no entry.
                        continue;
                    }
                    else if (extension == ".appref-ms")
                    {
                        continue;
                    }
                    else if (extension == ".ini")
                    {
                        /* Shortcut is rainmeter skin ini file */
                        try
                        {
                            s = new FileSystemShortcut
                            {
                                Arguments = "",
                                Location = root.FullName,
                                ExecutablePath = file.FullName,
                                WorkingDirectory = "",
                                ShortcutName = Path.GetFileNameWithoutExtension(file.Name)
                            };

                            // With a 255-character buffer, a longer Skin value comes back cut to
                            // 254 characters plus the null.
                            StringBuilder sr = new StringBuilder(255);
                            // Reads the Skin key from the Rainmeter section; a missing key or
                            // section leaves sr empty because the default is "".
                            GetPrivateProfileString("Rainmeter", "Skin", "", sr, sr.Capacity, file.FullName);
                            byte[] icondata = IconExtractor.GetIconForFile(sr.ToString(), 0, new[] { 16, 32 });
                            SetIconData(s, icondata);

                            // If the skin path gave no icon, the fallback uses the icon of its
                            // file type, for example ".ini" from "C:\Skins\clock.ini".
                            if (s.Icon == "")
                            {
                                icondata = IconExtractor.GetIconFromFiletype(Path.GetExtension(sr.ToString()), new[] { 16, 32 });
                                SetIconData(s, icondata);
                            }
                        }
                        catch (Exception e)
                        {
                            ExceptionHandler.HandleException(e);
                        }

                        yield return s;
                    }
                    else if (extension == "desktop.ini")
                    {
                        /* Shortcut is a shell link */
                        try
                        {
                            string linkPath = file.FullName;
                            ShellLink link = new ShellLink(linkPath);
                            s = new FileSystemShortcut();

                            // The link's own icon path is used only when it names a file that
                            // exists on disk.
                            if (!string.IsNullOrEmpty(link.IconPath) && File.Exists(link.IconPath))
                            {
                                if (Path.GetExtension(link.IconPath).ToLower().Equals(".ico"))
                                {
                                    try
                                    {
                                        // An .ico file is loaded whole and saved to memory so that
                                        // GetSubIconBytes can pick the wanted sizes out of its
                                        // bytes.
                                        Icon icon = new Icon(link.IconPath);
                                        using (MemoryStream stream = new MemoryStream())
                                        {
                                            icon.Save(stream);
                                            // Icon is cleared first so that the length check below
                                            // also catches the case where no sub-icon came back.
                                            s.Icon = string.Empty;
                                            byte[] subIconData = IconExtractor.GetSubIconBytes(stream.ToArray(), new[] { 16, 32 });
                                            if (subIconData != null)
                                            {
                                                SetIconData(s, subIconData);
                                            }

                                            // Base64 text under 20 characters stands for fewer
                                            // than 15 bytes, and it is thrown away as no icon; for
                                            // example a 12-byte result encodes to 16 characters
                                            // and is dropped.
                                            if (s.Icon.Length < 20)
                                            {
                                                s.Icon = "";
                                                s.IconBytes = null;
                                            }
                                        }
                                    }
                                    catch
                                    {
                                    }
                                }

                                // Fallback order: the icon at the link's IconIndex inside
                                // IconPath, then the generic icon for that path's file type.
                                if (string.IsNullOrEmpty(s.Icon))
                                {
                                    byte[] icondata = IconExtractor.GetIconForFile(link.IconPath, link.IconIndex, new[] { 16, 32 });
                                    SetIconData(s, icondata);

                                    if (string.IsNullOrEmpty(s.Icon))
                                    {
                                        icondata = IconExtractor.GetIconFromFiletype(Path.GetExtension(link.IconPath), new[] { 16, 32 });
                                        SetIconData(s, icondata);
                                    }
                                }
                            }

                            // When the icon path gave nothing, the link target is used as the icon
                            // source instead.
                            if (string.IsNullOrEmpty(s.Icon) && !string.IsNullOrEmpty(link.Target))
                            {
                                // A folder target is swapped for the system folder icon, resource
                                // 3 of imageres.dll, in the same "path,index" form parsed below.
                                if (Directory.Exists(link.Target))
                                {
                                    link.Target = "%SystemRoot%\\system32\\imageres.dll,3";
                                }

                                // "%SystemRoot%\system32\imageres.dll,3" splits into the DLL path
                                // and index 3; with any other number of parts the index stays 0
                                // and only the first part is used.
                                string[] iconLocation = link.Target.Split(',');
                                int iconIndex = 0;
                                if (iconLocation.Length == 2)
                                {
                                    // A non-numeric index makes TryParse set iconIndex to 0.
                                    int.TryParse(iconLocation[1], out iconIndex);
                                }

                                // Environment variables are expanded only here, when the path is
                                // handed to the extractor, so the stored Target keeps the
                                // unexpanded text.
                                byte[] icondata = IconExtractor.GetIconForFile(Environment.ExpandEnvironmentVariables(iconLocation[0]), iconIndex, new[] { 16, 32 });
                                SetIconData(s, icondata);

                                if (string.IsNullOrEmpty(s.Icon))
                                {
                                    icondata = IconExtractor.GetIconFromFiletype(Path.GetExtension(iconLocation[0]), new[] { 16, 32 });
                                    SetIconData(s, icondata);
                                }
                            }

                            s.ExecutablePath = file.FullName;
                            s.WorkingDirectory = link.WorkingDirectory;
                            s.Arguments = link.Arguments;
                            s.Location = root.FullName;
                            s.ShortcutName = Path.GetFileNameWithoutExtension(file.Name);
                            // ResolvedExecutable is what Collect compares against the ignore list;
                            // the other branches shown do not assign it.
                            s.ResolvedExecutable = Path.GetFileName(link.Target);
                            link.Dispose();
                        }
                        catch (Exception e)
                        {
                            ExceptionHandler.HandleException(e);
                        }

                        yield return s;
                    }
                    else
                    {
                        /* Shortcut is something else */
                        try
                        {
                            // Icon starts empty so that an entry whose type lookup fails still has
                            // empty text rather than null.
                            s = new FileSystemShortcut
                            {
                                Icon = string.Empty,
                                ExecutablePath = file.FullName,
                                WorkingDirectory = "",
                                Arguments = "",
                                Location = root.FullName,
                                ShortcutName = Path.GetFileNameWithoutExtension(file.Name)
                            };

                            // Path.GetExtension on an extension string returns it unchanged, so
                            // "Notes.lnk" looks up the icon for ".lnk".
                            byte[] icondata = IconExtractor.GetIconFromFiletype(Path.GetExtension(file.Extension.ToLower()), new[] { 16, 32 });
                            SetIconData(s, icondata);
                        }
                        catch (Exception e)
                        {
                            ExceptionHandler.HandleException(e);
                        }

                        yield return s;
                    }
                }

                // Each immediate subfolder becomes one entry of its own; its contents are not
                // read, because TraverseDesktop is not called on it.
                foreach (DirectoryInfo subDir in root.GetDirectories())
                {
                    // Folder names go through GetFileNameWithoutExtension, so a folder named
                    // "Tools.v2" is listed as "Tools".
                    s = new FileSystemShortcut
                    {
                        Arguments = "",
                        ExecutablePath = subDir.FullName,
                        WorkingDirectory = "",
                        Location = root.FullName,
                        ShortcutName = Path.GetFileNameWithoutExtension(subDir.Name)
                    };

                    // Every folder entry gets the same icon, resource 3 of imageres.dll, with the
                    // system root expanded from the environment.
                    byte[] icondata = IconExtractor.GetIconForFile(Environment.ExpandEnvironmentVariables("%SystemRoot%\\system32\\imageres.dll"), 3, new[] { 16, 32 });
                    SetIconData(s, icondata);
                    yield return s;
                }
            }
        }
    }
}
