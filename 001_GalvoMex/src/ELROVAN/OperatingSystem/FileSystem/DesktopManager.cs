namespace ELROVAN.OperatingSystem.FileSystem
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.IO;
    using System.Runtime.InteropServices;
    using System.Text;

    using Core;

    public static partial class DesktopManager
    {
        [DllImport("kernel32.dll", EntryPoint = "GetPrivateProfileString")]
        private static extern Int32 GetPrivateProfileString(String section, String key, String def, StringBuilder retVal, Int32 size, String filePath);

        /// <summary>
        /// Lists the files and folders directly inside the given directory as shortcuts.
        /// </summary>
        /// <param name="root">The directory to read.</param>
        private static IEnumerable<FileSystemShortcut> TraverseDesktop(DirectoryInfo root)
        {
            // Any access or missing-folder error from GetFiles leaves this null, and the method
            // then yields nothing at all, not even subfolders.
            FileInfo[] files = null;
            FileSystemShortcut shortcut = null;

            try
            {
                files = root.GetFiles("<pattern>");
            }
            catch (UnauthorizedAccessException)
            {
            }
            catch (DirectoryNotFoundException)
            {
            }

            if (files == null)
            {
                yield break;
            }

            foreach (FileInfo file in files)
            {
                // Hidden files never appear on the desktop.
                if (file.Attributes.HasFlag(FileAttributes.Hidden))
                {
                    continue;
                }

                // Reset for each file; it stays 0 unless a link target carries its own ",index"
                // suffix.
                Int32 iconIndex = 0;
                String extension = file.Extension.ToLower();

                if (extension == "<extension 1>")
                {
                    try
                    {
                        shortcut = new FileSystemShortcut();
                        shortcut.ExecutablePath = file.FullName;
                        shortcut.WorkingDirectory = file.DirectoryName;
                        shortcut.Arguments = "";
                        Byte[] iconBytes = IconExtractor.GetIconForFile(file.FullName, 0, new Int32[] { 16, 32 });
                        SetIconData(shortcut, iconBytes);
                        shortcut.Location = root.FullName;
                        shortcut.ShortcutName = Path.GetFileNameWithoutExtension(file.Name);
                    }
                    catch (Exception e)
                    {
                        ExceptionHandler.HandleException(e);
                    }

                    // If an exception comes after the object is created, the partly filled
                    // shortcut is still yielded.
                    yield return shortcut;
                }
                else if (extension == "<extension 2>")
                {
                    // Files with this extension are left off the list entirely.
                    continue;
                }
                else if (extension == "<extension 3>")
                {
                    try
                    {
                        shortcut = new FileSystemShortcut();
                        shortcut.ExecutablePath = file.FullName;
                        shortcut.WorkingDirectory = "";
                        shortcut.Arguments = "";
                        shortcut.Location = root.FullName;
                        shortcut.ShortcutName = Path.GetFileNameWithoutExtension(file.Name);
                    }
                    catch (Exception e)
                    {
                        ExceptionHandler.HandleException(e);
                    }

                    yield return shortcut;
                }
                else if (extension == "<extension 4>")
                {
                    continue;
                }
                else if (extension == "<extension 5>")
                {
                    try
                    {
                        shortcut = new FileSystemShortcut();
                        shortcut.ExecutablePath = file.FullName;
                        shortcut.WorkingDirectory = "";
                        shortcut.Arguments = "";
                        StringBuilder iconFile = new StringBuilder(1024);
                        // Reads the file as INI text into a buffer of 1024 characters, with an
                        // empty default. A longer value is cut off.
                        GetPrivateProfileString("<section>", "<key>", "", iconFile, 1024, file.FullName);
                        Byte[] iconBytes = IconExtractor.GetIconForFile(iconFile.ToString(), 0, new Int32[] { 16, 32 });
                        SetIconData(shortcut, iconBytes);

                        // If nothing could be taken from the named icon file, fall back to the
                        // generic icon for that file's type.
                        if (shortcut.Icon == "")
                        {
                            iconBytes = IconExtractor.GetIconFromFiletype(Path.GetExtension(iconFile.ToString()), new Int32[] { 16, 32 });
                            SetIconData(shortcut, iconBytes);
                        }

                        shortcut.Location = root.FullName;
                        shortcut.ShortcutName = Path.GetFileNameWithoutExtension(file.Name);
                    }
                    catch (Exception e)
                    {
                        ExceptionHandler.HandleException(e);
                    }

                    yield return shortcut;
                }
                else if (extension == "<extension 6>")
                {
                    try
                    {
                        // Cleared first, so a failure before the object is created yields nothing
                        // (see the null check below) rather than the previous file's shortcut.
                        shortcut = null;
                        String linkPath = file.FullName;
                        ShellLink link = new ShellLink(linkPath);
                        shortcut = new FileSystemShortcut();

                        // The link's own icon file is tried first, and only when that file exists.
                        if (false == String.IsNullOrEmpty(link.IconPath) && File.Exists(link.IconPath))
                        {
                            if (Path.GetExtension(link.IconPath).ToLower().Equals("<icon extension>"))
                            {
                                try
                                {
                                    Icon icon = new Icon(link.IconPath);

                                    using (MemoryStream stream = new MemoryStream())
                                    {
                                        icon.Save(stream);
                                        // Set before the length check below so that check never
                                        // sees null when SetIconData is skipped.
                                        shortcut.Icon = String.Empty;
                                        Byte[] subIconBytes = IconExtractor.GetSubIconBytes(stream.ToArray(), new Int32[] { 16, 32 });

                                        if (subIconBytes != null)
                                        {
                                            SetIconData(shortcut, subIconBytes);
                                        }

                                        // A result under 20 characters is treated as no icon, and
                                        // both fields are cleared so the fallbacks below run.
                                        if (shortcut.Icon.Length < 20)
                                        {
                                            shortcut.Icon = "";
                                            shortcut.IconBytes = null;
                                        }
                                    }
                                }
                                catch
                                {
                                }
                            }

                            if (String.IsNullOrEmpty(shortcut.Icon))
                            {
                                Byte[] iconBytes = IconExtractor.GetIconForFile(link.IconPath, link.IconIndex, new Int32[] { 16, 32 });
                                SetIconData(shortcut, iconBytes);

                                if (String.IsNullOrEmpty(shortcut.Icon))
                                {
                                    iconBytes = IconExtractor.GetIconFromFiletype(Path.GetExtension(link.IconPath), new Int32[] { 16, 32 });
                                    SetIconData(shortcut, iconBytes);
                                }
                            }
                        }

                        // The target is only used for the icon when the link's icon path gave
                        // nothing.
                        if (String.IsNullOrEmpty(shortcut.Icon) && false == String.IsNullOrEmpty(link.Target))
                        {
                            if (Directory.Exists(link.Target))
                            {
                                // The target is overwritten here, so ResolvedExecutable below also
                                // takes this value for folder links.
                                link.Target = "<folder target>";
                            }

                            // A target such as "x.dll,3" gives path "x.dll" and index 3. Without a
                            // comma, Split returns one part, so targetParts[0] always exists.
                            String[] targetParts = link.Target.Split(new Char[] { ',' });

                            if (targetParts.Length == 2)
                            {
                                // On a parse failure, TryParse sets iconIndex to 0.
                                Int32.TryParse(targetParts[1], out iconIndex);
                            }

                            Byte[] iconBytes = IconExtractor.GetIconForFile(Environment.ExpandEnvironmentVariables(targetParts[0]), iconIndex, new Int32[] { 16, 32 });
                            SetIconData(shortcut, iconBytes);

                            if (String.IsNullOrEmpty(shortcut.Icon))
                            {
                                iconBytes = IconExtractor.GetIconFromFiletype(Path.GetExtension(targetParts[0]), new Int32[] { 16, 32 });
                                SetIconData(shortcut, iconBytes);
                            }
                        }

                        shortcut.ExecutablePath = file.FullName;
                        shortcut.WorkingDirectory = link.WorkingDirectory;
                        shortcut.Arguments = link.Arguments;
                        shortcut.Location = root.FullName;
                        shortcut.ShortcutName = Path.GetFileNameWithoutExtension(file.Name);
                        shortcut.ResolvedExecutable = Path.GetFileName(link.Target);
                        link.Dispose();
                    }
                    catch (Exception e)
                    {
                        ExceptionHandler.HandleException(e);
                    }

                    if (shortcut != null)
                    {
                        yield return shortcut;
                    }
                }
                else
                {
                    try
                    {
                        shortcut = new FileSystemShortcut();
                        shortcut.ExecutablePath = file.FullName;
                        shortcut.WorkingDirectory = "";
                        shortcut.Arguments = "";
                        shortcut.Icon = String.Empty;
                        Byte[] iconBytes = IconExtractor.GetIconFromFiletype(Path.GetExtension(file.Extension.ToLower()), new Int32[] { 16, 32 });
                        SetIconData(shortcut, iconBytes);
                        shortcut.Location = root.FullName;
                        shortcut.ShortcutName = Path.GetFileNameWithoutExtension(file.Name);
                    }
                    catch (Exception e)
                    {
                        ExceptionHandler.HandleException(e);
                    }

                    yield return shortcut;
                }
            }

            // This call is outside any try, so its exceptions reach whoever enumerates the result.
            // Folders are listed after all files.
            DirectoryInfo[] directories = root.GetDirectories();

            foreach (DirectoryInfo directory in directories)
            {
                shortcut = new FileSystemShortcut();
                shortcut.ExecutablePath = directory.FullName;
                shortcut.WorkingDirectory = "";
                shortcut.Arguments = "";
                Byte[] iconBytes = IconExtractor.GetIconForFile(Environment.ExpandEnvironmentVariables("<folder icon file>"), 3, new Int32[] { 16, 32 });
                SetIconData(shortcut, iconBytes);
                shortcut.Location = root.FullName;
                shortcut.ShortcutName = Path.GetFileNameWithoutExtension(directory.Name);

                yield return shortcut;
            }
        }
    }
}
