namespace ELROVAN.OperatingSystem.FileSystem
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.IO;
    using System.Runtime.InteropServices;
    using System.Text;

    public static class StartMenuManager
    {
        #region DLL Function Imports
        [DllImport("kernel32.dll")]
        static extern int GetPrivateProfileString(string section, string key, string def, StringBuilder retVal, int size, string filePath);
        #endregion
        #region Properties
#pragma warning disable 1591
        public static string RootDirectoryPrograms
        {
            get
            {
                string rootDirectoryPrograms = string.Empty;
                rootDirectoryPrograms = Environment.GetFolderPath(Environment.SpecialFolder.Programs);
                return rootDirectoryPrograms;
            }
        }
        public static string RootDirectoryCommonPrograms
        {
            get
            {
                string rootDirectoryCommonPrograms = string.Empty;
                rootDirectoryCommonPrograms = Environment.GetFolderPath(Environment.SpecialFolder.CommonPrograms);
                return rootDirectoryCommonPrograms;
            }
        }
#pragma warning restore 1591
        #endregion

        /// <summary>
        /// Collects all shortcuts from the current user's and the common start menu.
        /// </summary>
        /// <param name="ignoredApplications">Ignored applications.</param>
        public static IEnumerable<FileSystemShortcut> Collect(List<string> ignoredApplications)
        {
            //  start by traversing the local user's start menu
            string userPath = StartMenuManager.RootDirectoryPrograms;
            foreach (var item in TraverseStartMenu(new DirectoryInfo(userPath)))
            {
                bool ignored = ignoredApplications.Contains(item.ResolvedExecutable);

                if (!ignored)
                {
                    item.IsAllUsers = false;
                    yield return item;
                }
            }

            //  While it doesn't technically
            //  make sense to duplicate everything in the
            //  all users section (because they'll be writing to the same 
            //  file in 95% of cases), it can be good to include everything
            //  in any case, since different all user menu items might
            //  point to different target folders.
            string commonPath = StartMenuManager.RootDirectoryCommonPrograms;
            foreach (var item in TraverseStartMenu(new DirectoryInfo(commonPath)))
            {
                bool ignored = ignoredApplications.Contains(item.ResolvedExecutable);

                if (!ignored)
                {
                    item.IsAllUsers = true;
                    yield return item;
                }
            }
        }

        /// <summary>
        /// Does the work of setting the base64 encoded icon data property
        /// appropriately based on the icondata bytes.
        /// </summary>
        /// <param name="shortcut">Shortcut.</param>
        /// <param name="icondata">Icondata.</param>
        private static void SetIconData(FileSystemShortcut shortcut, byte[] icondata)
        {
            shortcut.IconBytes = icondata;
            if (icondata != null)
            {
                shortcut.Icon = Convert.ToBase64String(icondata);
            }
            else
            {
                shortcut.Icon = "";
            }
        }

        /// <summary>
        /// Traverses the start menu, enumerating all .lnk and .url files.
        /// </summary>
        /// <returns>The start menu.</returns>
        /// <param name="root">Root.</param>
        private static IEnumerable<FileSystemShortcut> TraverseStartMenu(DirectoryInfo root)
        {
            FileInfo[] fi = null;

            string exePath = "";
            int exeIconIndex = 0;

            //get shortcuts in root folder of the start menu
            try
            {
                fi = root.GetFiles(@"*.*");
            }
            catch (UnauthorizedAccessException) { }
            catch (DirectoryNotFoundException) { }
            if (fi != null)
            {
                foreach (var item in fi)
                {
                    if (!item.Attributes.HasFlag(FileAttributes.Hidden))
                    {
                        exeIconIndex = 0;
                        switch (item.Extension.ToLower())
                        {
                            //Other shortcut files only get their name and location.
                            case@"<shortcut extension>":
                                {
                                    var shortcut = new FileSystemShortcut();
                                    shortcut.ExecutablePath = item.FullName;
                                    shortcut.WorkingDirectory = "";
                                    shortcut.Arguments = "";
                                    shortcut.Location = root.FullName;
                                    shortcut.ShortcutName = Path.GetFileNameWithoutExtension(item.Name);
                                    yield return shortcut;

                                    break;
                                }
                            //If the shortcut is .url, parse it to get the target, name, and icon.
                            case@".url":
                                {
                                    var shortcut = new FileSystemShortcut();
                                    //Create a StringBuilder to hold the result of the function.
                                    StringBuilder temp = new StringBuilder(255);
                                    //Get the Target of the .url shortcut.
                                    int i = GetPrivateProfileString("InternetShortcut", "URL", "", temp, temp.Capacity, item.FullName);
                                    //Create the icon from an byte array of data.
                                    byte[] icondata = IconExtractor.GetIconForFile(temp.ToString(), 0, new[] { 16, 32 });
                                    StartMenuManager.SetIconData(shortcut, icondata);
                                    if (shortcut.Icon == "")
                                    {
                                        icondata = IconExtractor.GetIconFromFiletype(Path.GetExtension(temp.ToString()), new[] { 16, 32 });
                                        StartMenuManager.SetIconData(shortcut, icondata);
                                    }
                                    shortcut.Arguments = "";
                                    shortcut.ExecutablePath = item.FullName;
                                    shortcut.Location = root.FullName;
                                    shortcut.ShortcutName = Path.GetFileNameWithoutExtension(item.Name);

                                    shortcut.WorkingDirectory = "";
                                    yield return shortcut;

                                    break;
                                }
                            //If the shortcut is .lnk, parse it to get the target, name, arguments, working
                            //directory and icon data
                            case@".lnk":
                                {
                                    exePath = item.FullName;

                                    var linkData = new ShellLink(exePath);
                                    //if there is an icon and icon path, parse the file
                                    var shortcut = new FileSystemShortcut();
                                    if (!string.IsNullOrEmpty(linkData.IconPath) && File.Exists(linkData.IconPath))
                                    {
                                        if (Path.GetExtension(linkData.IconPath).ToLower().Equals(@".ico"))
                                        {
                                            try
                                            {
                                                //load icons of type ico from the filename
                                                Icon icon = new Icon(linkData.IconPath);
                                                byte[] iconBytes;
                                                using (var ms = new MemoryStream())
                                                {
                                                    icon.Save(ms);
                                                    iconBytes = IconExtractor.GetSubIconBytes(ms.ToArray(), new[] { 16, 32 });

                                                    SetIconData(shortcut, iconBytes);
                                                    if (shortcut.Icon.Length < 20)
                                                    {
                                                        shortcut.Icon = "";
                                                        shortcut.IconBytes = null;
                                                    }
                                                    iconBytes = null;
                                                }
                                            }
                                            catch { }
                                        }
                                        //if the Icon is null or empty, get an icon
                                        if (string.IsNullOrEmpty(shortcut.Icon))
                                        {
                                            byte[] icondata = IconExtractor.GetIconForFile(linkData.IconPath, linkData.IconIndex, new[] { 16, 32 });
                                            StartMenuManager.SetIconData(shortcut, icondata);
                                            //if the icon is /still/ null or empty, get a system icon for the 
                                            //file extension. Do not cache the icon
                                            if (string.IsNullOrEmpty(shortcut.Icon))
                                            {
                                                icondata = IconExtractor.GetIconFromFiletype(Path.GetExtension(linkData.IconPath), new[] { 16, 32 });
                                                StartMenuManager.SetIconData(shortcut, icondata);
                                            }
                                            icondata = null;
                                        }
                                    }
                                    //if there is no icon path, or the icon was empty,
                                    //get the icon for the target instead
                                    if (string.IsNullOrEmpty(shortcut.Icon)
                                        && !string.IsNullOrEmpty(linkData.Target))
                                    {
                                        if (System.IO.Directory.Exists(linkData.Target))
                                        {
                                            linkData.Target = @"shell32ac.dll,75";
                                        }
                                        string[] folderIconData = linkData.Target.Split(new[] { ',' });
                                        if (folderIconData.Length == 2)
                                        {
                                            int.TryParse(folderIconData[1], out exeIconIndex);
                                        }
                                        var folderIconBytes = IconExtractor.GetIconForFile(Environment.ExpandEnvironmentVariables(folderIconData[0]), exeIconIndex, new[] { 16, 32 });
                                        StartMenuManager.SetIconData(shortcut, folderIconBytes);
                                        if (string.IsNullOrEmpty(shortcut.Icon))
                                        {
                                            folderIconBytes = IconExtractor.GetIconFromFiletype(Path.GetExtension(folderIconData[0]), new[] { 16, 32 });
                                            StartMenuManager.SetIconData(shortcut, folderIconBytes);
                                        }
                                        folderIconData = null;
                                        folderIconBytes = null;
                                    }
                                    //Remaining Shortcut Data
                                    shortcut.ExecutablePath = item.FullName;
                                    shortcut.Arguments = linkData.Arguments;
                                    shortcut.ResolvedExecutable = Path.GetFileName(linkData.Target);
                                    shortcut.ShortcutName = Path.GetFileNameWithoutExtension(item.Name);
                                    shortcut.WorkingDirectory = linkData.WorkingDirectory;
                                    shortcut.Location = root.FullName;

                                    //done
                                    linkData.Dispose();

                                    yield return shortcut;

                                    break;
                                }
                            //All other files are ignored.
                            default:
                                {
                                    break;
                                }
                        }
                    }
                }
                //do the same for all subdirectories.
                DirectoryInfo[] directories = root.GetDirectories();

                foreach (var folder in directories)
                {
                    foreach (var item in TraverseStartMenu(folder))
                    {
                        yield return item;
                    }
                }
            }
        }
    }
}
