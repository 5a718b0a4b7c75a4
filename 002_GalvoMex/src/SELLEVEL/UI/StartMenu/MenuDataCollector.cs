using System;
using System.IO;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using Microsoft.Win32;
using GalvoMex;
using SELLEVEL.UI.StartMenu;
using ELROVAN.OperatingSystem;
using ELROVAN.OperatingSystem.Utils;
using ELROVAN.OperatingSystem.Win32;

namespace SELLEVEL.UI.StartMenu {
    public partial class MenuDataCollector {
        private const string RecycleBinGUID = "{645FF040-5081-101B-9F08-00AA002F954E}";
        private const string MyComputerGUID = "{20D04FE0-3AEA-1069-A2D8-08002B30309D}";
        private const string MyDocumentsGUID = "{450D8FBA-AD25-11D0-98A8-0800361B1103}";
        private const string MyNetworkPlacesGUID = "{208D2C60-3AEA-1069-A2D7-08002B30309D}";
        private const string InternetExplorerGUID = "{871C5380-42A0-1069-A2EA-08002B30309D}";
        private const string NetworkGUID = "{F02C1A0D-BE21-4350-88B0-7367FC96EF3C}";
        private const string UsersFilesGUID = "{59031a47-3f72-44a7-89c5-5595fe6b30ee}";
        private const string ControlPanelGUID = "{5399E694-6CE5-4D6C-8FCE-1D8870FDCBA0}";
        private const string CLASSICSTARTMENU = "Software\\Microsoft\\Windows\\CurrentVersion\\Explorer\\HideDesktopIcons\\ClassicStartMenu";
        private const string NEWSTARTPANEL = "Software\\Microsoft\\Windows\\CurrentVersion\\Explorer\\HideDesktopIcons\\NewStartPanel";

        //The following variables have been refactored to use full blown properties instead of
        //WithEvents declarations to provide fault tolerance
        //PLEASE USE THEM APPROPRIATELY

        private FileSystemWatcher _fsUserStartMenu;

        /// <summary>
        /// The setter is synchronized, so only one thread can replace a watcher at a time.
        /// ConfigureFileSystemEventHandler does the swap through the backing field.
        /// </summary>
        private FileSystemWatcher fsUserStartMenu
        {
            [DebuggerNonUserCode]
            get { return _fsUserStartMenu; }
            [DebuggerNonUserCode, MethodImpl(MethodImplOptions.Synchronized)]
            set { ConfigureFileSystemEventHandler(ref _fsUserStartMenu, value); }
        }

        private FileSystemWatcher _fsCommonStartMenu;

        private FileSystemWatcher fsCommonStartMenu
        {
            [DebuggerNonUserCode]
            get { return _fsCommonStartMenu; }
            [DebuggerNonUserCode, MethodImpl(MethodImplOptions.Synchronized)]
            set { ConfigureFileSystemEventHandler(ref _fsCommonStartMenu, value); }
        }

        private FileSystemWatcher _fsUserPrograms;

        private FileSystemWatcher fsUserPrograms
        {
            [DebuggerNonUserCode]
            get { return _fsUserPrograms; }
            [DebuggerNonUserCode, MethodImpl(MethodImplOptions.Synchronized)]
            set { ConfigureFileSystemEventHandler(ref _fsUserPrograms, value); }
        }

        private FileSystemWatcher _fsCommonPrograms;

        private FileSystemWatcher fsCommonPrograms
        {
            [DebuggerNonUserCode]
            get { return _fsCommonPrograms; }
            [DebuggerNonUserCode, MethodImpl(MethodImplOptions.Synchronized)]
            set { ConfigureFileSystemEventHandler(ref _fsCommonPrograms, value); }
        }

        private FileSystemWatcher _fsUserDesktop;

        private FileSystemWatcher fsUserDesktop
        {
            [DebuggerNonUserCode]
            get { return _fsUserDesktop; }
            [DebuggerNonUserCode, MethodImpl(MethodImplOptions.Synchronized)]
            set { ConfigureFileSystemEventHandler(ref _fsUserDesktop, value); }
        }

        private FileSystemWatcher _fsCommonDesktop;

        private FileSystemWatcher fsCommonDesktop
        {
            [DebuggerNonUserCode]
            get { return _fsCommonDesktop; }
            [DebuggerNonUserCode, MethodImpl(MethodImplOptions.Synchronized)]
            set { ConfigureFileSystemEventHandler(ref _fsCommonDesktop, value); }
        }

        private string _startMenuAdminToolsLocation1 = Environment.ExpandEnvironmentVariables(@"%ALLUSERSPROFILE%\Microsoft\Windows\Start Menu\Programs\Administrative Tools");
        private string _startMenuAdminToolsLocation2 = Environment.ExpandEnvironmentVariables(@"%ALLUSERSPROFILE%\Microsoft\Windows\Start Menu\Administrative Tools");
        private string _startMenuAdminToolsLocation3 = Environment.ExpandEnvironmentVariables(@"%ALLUSERSPROFILE%\Microsoft\Windows\Start Menu\Programs\Windows Administrative Tools");
        private string _startMenuAdminToolsLocation4 = Environment.ExpandEnvironmentVariables(@"%ALLUSERSPROFILE%\Microsoft\Windows\Start Menu\Windows Administrative Tools");

        /// <summary>
        /// Both settings are read once, when the object is constructed. A change in the registry is
        /// only seen by a new instance. A missing StartMenuAdminTools value counts as false.
        /// </summary>
        private bool _startMenuAdminToolsSetting = RegistryOperations.GetObject(RegistryHive.CurrentUser, @"Software\Microsoft\Windows\CurrentVersion\Explorer\Advanced", "StartMenuAdminTools", "false").ToString().ToBool(false);

        private int _noCommonGroupsSetting = RegistryOperations.GetDWord(RegistryHive.CurrentUser, @"Software\Microsoft\Windows\CurrentVersion\Policies\Explorer", "NoCommonGroups", 0);

        private List<NodeData> _shadowTree = new List<NodeData>();

        private List<FolderProcessInfo> _foldersToProcess = new List<FolderProcessInfo>();

        private class FolderProcessInfo
        {
            public NodeData OwnerNode { get; private set; }
            public SourcePath Folder { get; private set; }

            public FolderProcessInfo(NodeData owner, DirectoryInfo folder)
            {
                OwnerNode = owner;
                Folder = new SourcePath(folder);
            }
        }

        /// <summary>
        /// Creates and populates the TreeView
        /// </summary>
        /// <remarks>
        /// This needs to be thread-safe, in order to support asynchronous events.
        /// </remarks>
        public void PopulatePrograms(RequestedType requestedType, string localDesktopTitle)
        {
            string path = String.Empty;

            // The duplicate checks search _shadowTree, so it has to be emptied before each
            // rebuild. Otherwise items from an earlier run would block the same items now.
            _shadowTree.Clear();

            // Create our top-level custom node to hold all programs information
            NodeData programsNode = new NodeData("Programs");
            AddToList(programsNode);

            if (requestedType.HasFlag(RequestedType.StartMenu))
            {
                path = SystemFunctions.GetFolderPath(SystemFunctions.FolderID.StartMenu, SystemFunctions.FolderType.Current);
                FolderProcessInfo currentUserFolder = new FolderProcessInfo(programsNode, new DirectoryInfo(path));
                fsUserStartMenu = new FileSystemWatcher(path);
                fsUserStartMenu.IncludeSubdirectories = true;
                fsUserStartMenu.EnableRaisingEvents = true;
                // includeSubdirs is false for the Start Menu root, so only its own files are read
                // here. Its subfolders, including Programs, are covered by the separate Programs
                // passes below.
                PopulatePrograms(currentUserFolder, false);

                // When the NoCommonGroups policy is anything other than 0, the all-users Start
                // Menu and Programs folders are neither read nor watched.
                if (_noCommonGroupsSetting == 0)
                {
                    path = SystemFunctions.GetFolderPath(SystemFunctions.FolderID.CommonStartMenu, SystemFunctions.FolderType.Current);
                    FolderProcessInfo commonFolder = new FolderProcessInfo(programsNode, new DirectoryInfo(path));
                    fsCommonStartMenu = new FileSystemWatcher(path);
                    fsCommonStartMenu.IncludeSubdirectories = true;
                    fsCommonStartMenu.EnableRaisingEvents = true;
                    PopulatePrograms(commonFolder, false);
                }

                path = SystemFunctions.GetFolderPath(SystemFunctions.FolderID.Programs, SystemFunctions.FolderType.Current);
                FolderProcessInfo currentUserProgramsFolder = new FolderProcessInfo(programsNode, new DirectoryInfo(path));
                fsUserPrograms = new FileSystemWatcher(path);
                fsUserPrograms.IncludeSubdirectories = true;
                fsUserPrograms.EnableRaisingEvents = true;
                PopulatePrograms(currentUserProgramsFolder, true);

                if (_noCommonGroupsSetting == 0)
                {
                    path = SystemFunctions.GetFolderPath(SystemFunctions.FolderID.CommonPrograms, SystemFunctions.FolderType.Current);
                    FolderProcessInfo commonProgramsFolder = new FolderProcessInfo(programsNode, new DirectoryInfo(path));
                    fsCommonPrograms = new FileSystemWatcher(path);
                    fsCommonPrograms.IncludeSubdirectories = true;
                    fsCommonPrograms.EnableRaisingEvents = true;
                    PopulatePrograms(commonProgramsFolder, true);
                }
            }
            
            // Let's add on the Desktop items now
            if (requestedType.HasFlag(RequestedType.Desktop))
            {
                // Create our top-level custom node to hold all desktop information
                NodeData desktopNode = new NodeData(localDesktopTitle);
                desktopNode.IsLocalDesktop = true;

                // Let's add the desktop shortcuts
                CollectDesktopSpecialItems(desktopNode);

                // FullName gives an absolute form of the path. The watcher and the folder node
                // below both use this same string.
                string localDesktopPath = new DirectoryInfo(SystemFunctions.GetFolderPath(SystemFunctions.FolderID.DesktopDirectory, SystemFunctions.FolderType.Current)).FullName;
                DirectoryInfo localDesktopFolder = new DirectoryInfo(localDesktopPath);

                // Both desktop folders are attached to the one desktop node, so the local and the
                // public desktop appear together.
                desktopNode.AddFolder(localDesktopFolder);

                //Populate the TreeView when the desktop folder structure changes
                fsUserDesktop = new FileSystemWatcher(localDesktopPath) { IncludeSubdirectories = true, EnableRaisingEvents = true };

                string publicDesktopPath = new DirectoryInfo(SystemFunctions.GetFolderPath(SystemFunctions.FolderID.CommonDesktopDirectory, SystemFunctions.FolderType.Current)).FullName;
                DirectoryInfo publicDesktopFolder = new DirectoryInfo(publicDesktopPath);

                desktopNode.AddFolder(publicDesktopFolder);

                fsCommonDesktop = new FileSystemWatcher(publicDesktopPath) { IncludeSubdirectories = true, EnableRaisingEvents = true };

                // Add this custom node into our top-level node
                programsNode.Children.Add(desktopNode);
                // The desktop node is registered before its folders are read. The duplicate checks
                // that look for its children need it in _shadowTree first.
                AddToList(desktopNode);

                FolderProcessInfo localDesktopFolderInfo = new FolderProcessInfo(desktopNode, localDesktopFolder);
                // The local desktop is read before the public one, so on a name clash the local
                // item is kept.
                PopulatePrograms(localDesktopFolderInfo, true);

                FolderProcessInfo publicDesktopFolderInfo = new FolderProcessInfo(desktopNode, publicDesktopFolder);
                PopulatePrograms(publicDesktopFolderInfo, true);
            }

            // Do any deferred items that take longer
            if(!_shouldStop)
            {
                while(_foldersToProcess.Count > 0)
                {
                    // Take a copy of the queue and start a new one before walking it. Each walk
                    // adds its subfolders to _foldersToProcess, and changing a list while a
                    // foreach runs over it throws. The loop ends only when a full pass queues
                    // nothing new, or when a stop is requested.
                    List<FolderProcessInfo> localFolders = new List<FolderProcessInfo>(_foldersToProcess);
                    _foldersToProcess = new List<FolderProcessInfo>();

                    foreach (FolderProcessInfo folderToProcess in localFolders)
                    {
                        // A stop request ends the walk between folders. Items already added stay
                        // in the tree.
                        if (_shouldStop) break;

                        PopulatePrograms(folderToProcess, true);
                    }

                    if (_shouldStop) break;
                }
            }
        }

        /// <summary>
        /// Reads the directories and files specified to enumerate application (or file) shortcuts
        /// </summary>
        /// <param name="parent">The parent TreeNode to add new TreeNodes to</param>
        /// <param name="path">The SourcePath object containing the information about how and what to process</param>
        public void PopulatePrograms(NodeData parent, SourcePath path, Boolean includeSubdirs)
        {
            // Each SourcePath is read at most once. Its flag is set only after the files and, when
            // asked for, the subfolders have been handled.
            if (path.IsProcessed)
                return;

            if (!Directory.Exists(path.Folder.FullName))
                return;

            // Get the files in this folder
            FileInfo[] pathFiles = path.Folder.GetFiles();

            for (int itemNum = 0; itemNum < pathFiles.Length; itemNum++)
            {
                FileInfo programFile = pathFiles[itemNum];

                if (_shouldStop) break;

                try {
                    // Make sure the file is not hidden
                    if ((programFile.Attributes & FileAttributes.Hidden) == FileAttributes.Hidden) continue;
                    // Do not add the Windows Update.lnk file
                    if (programFile.Name.ToLower().Equals("windows update.lnk")) continue;
                    // ignore the links Repair and Uninstall (in the Programs root directory)
                    if (programFile.Name.ToLower().Equals("uninstall.lnk")) continue;
                    if (programFile.Name.ToLower().Equals("repair.lnk")) continue;
                    if (programFile.Name.ToLower().Equals("documentation.lnk")) continue;

                    System.Drawing.Image iconImage = null;
                    string targetDescription = string.Empty;
                    string targetFileName = string.Empty;
                    Boolean shortcutParsed = false;   // true if the item is a parsed shortcut

                    // Parse the .lnk file to get the Target, Description, and icon
                    if (programFile.Extension.ToLowerInvariant() == ".lnk")
                    {
                        ShellLink shortcut = new ShellLink(programFile.FullName);

                        // Skip shortcuts whose executable target no longer exists
                        if (!File.Exists(shortcut.Target) && Path.GetExtension(shortcut.Target).ToLower().Equals(".exe"))
                            continue;

                        // Some 3rd-Party apps install .lnk files without target information
                        // These are handled like plain files below
                        if (!String.IsNullOrEmpty(shortcut.Target))
                        {
                            // Assign as true, letting us know that the .lnk file processed was an actual shortcut file
                            shortcutParsed = true;

                            // Transfer the attributes for the shortcut to our object
                            if (shortcut.SmallIcon != null)
                            {
                                iconImage = shortcut.SmallIcon.ToBitmap();
                            }
                            targetDescription = shortcut.Description;
                            targetFileName = FileOperations.GetFile(shortcut.Target);
                        }
                    }

                    // NOTE: If the shortcut was unable to be parsed, then we end up with an empty story here...
                    if (!shortcutParsed)
                    {
                        // Get the icon associated with the shell object (may be available on some systems)
                        iconImage = (new ShellFileInfo(programFile.FullName,ShellFileInfo.SHGetFileInfoConstants.Icon | ShellFileInfo.SHGetFileInfoConstants.SmallIcon)).ShellIcon.ToBitmap();
                        targetDescription = string.Empty;
                        targetFileName = programFile.Name;
                    }

                    // Test ignore criteria
                    if (IgnoredApplications.Contains(targetFileName.ToLowerInvariant()))
                        continue;

                    // The image is keyed by the shortcut's full path, so listeners can match it to
                    // the node built from the same file.
                    if(iconImage != null) OnImageCreated(new ImageArgs { Image = iconImage, Key = programFile.FullName });

                    // Create a new custom node to store the shortcut information
                    FileNodeData newChild = new FileNodeData(programFile, targetDescription, iconImage);

                    // Better duplicate-checking
                    if (_shadowTree.Find(match => match.Name == newChild.Name && match.Depth == parent.Depth + 1 && match.Parent.Name == parent.Name) != null)
                        continue;
                    // And again for Metro Apps
                    if (IsMetroApp(targetFileName))
                        continue;

                    // Add this node onto our parent node collection
                    parent.Children.Add(newChild);
                    AddToList(newChild);
                }
                catch (Exception ex) {
                    Tracer.TraceDebug("Error reading file: " + programFile.Name + ".\nException occurred: " + ex.Message);
                }
            }
            // Ignore Directories if not needed
            if (!includeSubdirs)
            {
                path.IsProcessed = true;
                return;
            }

            // Evaluate Subdirectories
            DirectoryInfo[] pathDirs = path.Folder.GetDirectories();
            for (int dirItem = 0; dirItem < pathDirs.Length; dirItem++)
            {
                var subFolder = pathDirs[dirItem];

                if (_shouldStop) break;
                
                // Maximize performance by ignoring these admin directories unless we've specified
                // to include them in the directory structure
                if (!_startMenuAdminToolsSetting && (subFolder.FullName.Equals(_startMenuAdminToolsLocation1)
                    || subFolder.FullName.Equals(_startMenuAdminToolsLocation2)
                    || subFolder.FullName.Equals(_startMenuAdminToolsLocation3)
                    || subFolder.FullName.Equals(_startMenuAdminToolsLocation4)))
                    continue;

                // Add the current typeNode to our parent node.  We will start using an independent
                // node so that we can keep track of the shortcuts and folders more efficiently
                NodeData currentChild = _shadowTree.Find(match => match.Name == subFolder.Name && match.Depth == parent.Depth + 1 && match.Parent.Name == parent.Name);
                if (currentChild == null)
                {
                    // Create a new custom node to store the folder information
                    currentChild = new FolderNodeData(subFolder);

                    // Add this node onto our parent node collection
                    parent.Children.Add(currentChild);
                    AddToList(currentChild);
                }
                else
                {
                    currentChild.AddFolder(subFolder);
                }

                { // scope the context for the structure - to match behavior of prior versions
                    // The new folder is queued rather than read now. The loop in
                    // PopulatePrograms(RequestedType, string) picks it up on a later pass.
                    FolderProcessInfo folderToProcess = new FolderProcessInfo(currentChild, subFolder);
                    _foldersToProcess.Add(folderToProcess);
                } // end scope
            }

            path.IsProcessed = true;
        }

        private static bool IsMetroApp(string targetFileName)
        {
            // DOES NOT HANDLE CASE SENSITIVITY
            bool isNotMetroApp = false;
            try
            {
                // A target that is not an existing file, such as a plain file name with no path,
                // returns false without reading any manifest.
                if (File.Exists(targetFileName) == false) return isNotMetroApp;
                // The manifest is looked for only in the same directory as the target file. An
                // exact, case-sensitive match on an Executable attribute returns true, and the
                // caller then skips the entry.
                string manifestFilename = String.Format(@"{0}\AppxManifest.xml", Path.GetDirectoryName(targetFileName));
                string target = System.IO.Path.GetFileName(targetFileName);
                if (File.Exists(manifestFilename) == true && string.IsNullOrEmpty(target) == false)
                {
                    System.Xml.XmlDocument doc;
                    if (XmlOperations.TryLoadFromFile(manifestFilename, out doc).IsOk == true)
                        foreach (System.Xml.XmlNode node in doc.DocumentElement.SelectSingleNode(@"*[local-name()='Applications']").ChildNodes)
                        {
                            if (node.Attributes["Executable"] == null || string.IsNullOrEmpty(node.Attributes["Executable"].Value)) continue;
                            if (target != node.Attributes["Executable"].Value) continue;
                            isNotMetroApp = true;
                            break;
                        }
                }
            }
            catch (Exception ex)
            {
                Tracer.TraceError("Error checking if Metro app: {0}", ex.Message);
            }
            return isNotMetroApp;
        }

        /// <summary>
        /// Appends the item to the collection and raises ItemCreated
        /// </summary>
        private void AddToList(NodeData child)
        {
            // The lock covers only the add to _shadowTree. ItemCreated is raised after the lock is
            // released.
            lock (_shadowTree)
            {
                _shadowTree.Add(child);
            }
            OnItemCreated(new MenuItemArgs(child));
        }

        private void AddSpecialTreeNode(NodeData desktopNode, string iconGuid)
        {
            ConfigurationDesktopShortcut desktopShortcut = CreateSpecialShortcut(iconGuid);
            // This loop always runs once; break is used to leave early when there is no shortcut
            // or no parent node.
            while(true) {
                if (desktopShortcut == null)
                    break;
                // Convert Base64 encoded string into a .NET Icon instance
                System.Drawing.Icon icon;
                // The icon travels as Base64 text in the shortcut and is decoded back into an Icon
                // here.
                using (MemoryStream memStream = new MemoryStream(System.Convert.FromBase64String(desktopShortcut.Icon)))
                {
                    icon = new System.Drawing.Icon(memStream);
                }

                // Custom icons do not necessarily have a 32x32 image. This can
                // cause a problem when using Icon.ToBitmap(), which always returns
                // a 32x32 image.
                // This means that it's possible that the icon size now matches
                // the imagelist, causing the item in the treeview not to show.
                // This is why we're using the size of the generated bitmap instead
                // of that of the imagelist
                System.Drawing.Bitmap iconBitmapLowSize = icon.ToBitmap();
                if(iconBitmapLowSize != null) OnImageCreated(new ImageArgs { Image = iconBitmapLowSize, Key = iconGuid });

                // Create a new custom node to store the desktop information
                FileNodeData currentChild = new FileNodeData(desktopShortcut.ShortcutName, desktopShortcut.ExpandedClientExecutablePath, null, string.Empty, desktopShortcut.Arguments, iconBitmapLowSize, iconGuid);

                if (desktopNode == null)
                    break;
                //Add this node onto our parent node collection
                desktopNode.Children.Add(currentChild);
                AddToList(currentChild);
                break;
            }       
        }
        private ConfigurationDesktopShortcut CreateSpecialShortcut(string shortcutGuid)
        {
            ConfigurationDesktopShortcut desktopShortcut = new ConfigurationDesktopShortcut();
            try
            {
                byte[] icon = new byte[0];
                int itemCount;
                string[] parameters;

                // A special item is only built when its GUID has a key under NewStartPanel in HKCU
                // or HKLM. Otherwise null is returned and AddSpecialTreeNode adds nothing.
                if (!RegistryOperations.KeyExists(RegistryHive.CurrentUser, @"Software\Microsoft\Windows\CurrentVersion\Explorer\HideDesktopIcons\NewStartPanel\" + shortcutGuid)
                && !RegistryOperations.KeyExists(RegistryHive.LocalMachine, @"Software\Microsoft\Windows\CurrentVersion\Explorer\HideDesktopIcons\NewStartPanel\" + shortcutGuid))
                {
                    return null;
                }

                desktopShortcut.ClientExecutablePath = @"rundll32.exe";
                desktopShortcut.Arguments = string.Format("shell32.dll,Control_RunDLL {0}", shortcutGuid);

                string iconArguments;

                // A DefaultIcon key under HKCU takes priority over the one under HKLM.
                if (RegistryOperations.KeyExists(RegistryHive.CurrentUser, @"Software\Microsoft\Windows\CurrentVersion\Explorer\HideDesktopIcons\NewStartPanel\" + shortcutGuid + @"\DefaultIcon"))
                    iconArguments = RegistryOperations.GetString(RegistryHive.CurrentUser, @"Software\Microsoft\Windows\CurrentVersion\Explorer\HideDesktopIcons\NewStartPanel\" + shortcutGuid + @"\DefaultIcon", "", "");
                else
                    iconArguments = RegistryOperations.GetString(RegistryHive.LocalMachine, @"Software\Microsoft\Windows\CurrentVersion\Explorer\HideDesktopIcons\NewStartPanel\" + shortcutGuid + @"\DefaultIcon", "", "");

                // "file" gives one part and uses icon index 0. "file,3" gives two parts and uses
                // index 3. Any other number of parts leaves icon empty, so Icon is not set.
                parameters = iconArguments.Split(',');
                itemCount = parameters.Length;
                switch (itemCount)
                {
                    case 1:
                        icon = IconExtractor.GetIconForFile(System.Environment.ExpandEnvironmentVariables(parameters[0]), 0, new int[]{16});
                        break;
                    case 2:
                        icon = IconExtractor.GetIconForFile(System.Environment.ExpandEnvironmentVariables(parameters[0]), int.Parse(parameters[1]), new int[]{16});
                        break;
                }
                if (icon.Length > 0)
                    desktopShortcut.Icon = System.Convert.ToBase64String(icon);

                // The item for UsersFilesGUID is named after the logged-on user instead of a
                // resource string.
                if (shortcutGuid.Equals(UsersFilesGUID))
                {
                    desktopShortcut.ShortcutName = System.Environment.UserName;
                }
                else
                {
                    // Get the Shortcut name to use
                    string[] shellDescriptor  = RegistryOperations.GetString(RegistryHive.ClassesRoot, @"CLSID\" + shortcutGuid, "LocalizedString", "").Split(',');
                    using (NativeLibaryWrapper libWrapper = new NativeLibaryWrapper(
                        Environment.ExpandEnvironmentVariables(shellDescriptor[0].Substring(1)),
                        NativeLibaryWrapper.LoadLibraryFlags.LOAD_LIBRARY_AS_DATAFILE))
                    {
                        int stringResourceID;
                        int.TryParse(shellDescriptor[1], out stringResourceID);
                        if (stringResourceID < 0)
                            stringResourceID = Math.Abs(stringResourceID);
                        desktopShortcut.ShortcutName = libWrapper.GetLocalizedName(stringResourceID);
                    }
                }

                desktopShortcut.Location = "";
                desktopShortcut.ClientWorkingDirectory = "";
                desktopShortcut.ResolvedClientExecutable = "";
            }
            catch (Exception ex)
            {
                Tracer.TraceError(ex.Message);
                return null;
            }

            return desktopShortcut;
        }

        /// <summary>
        /// Custom EventHandler for handling file system events
        /// </summary>
        public event ShutdownRequestedHandler ShutdownRequested;

        /// <summary>
        /// Any change under a watched folder, including subfolders, is logged and passed on as
        /// ShutdownRequested.
        /// </summary>
        private void StartMenu_Changed(object sender, System.IO.FileSystemEventArgs e)
        {
            Tracer.TraceInfo("Received file system event. ({0}: {1})", e.FullPath, e.ChangeType.ToString());
            if (ShutdownRequested != null)
            {
                ShutdownRequested(this, e);
            }
        }

        private void StartMenu_Renamed(object sender, System.IO.RenamedEventArgs e)
        {
            Tracer.TraceInfo("Received file system event. ({0}: {1})", e.FullPath, e.ChangeType.ToString());
            if (ShutdownRequested != null)
            {
                ShutdownRequested(this, e);
            }
        }
        /// <summary>
        /// Raised when an item has been added to the custom tree node
        /// </summary>
        public event ItemCreatedHandler ItemCreated;

        private void OnItemCreated(MenuItemArgs e)
        {
            if (ItemCreated != null)
            {
                ItemCreated(this, e);
            }
        }

        public event ImageCreateHandler ImageCreated;
        private void OnImageCreated(ImageArgs e)
        {
            if(ImageCreated != null)
            {
                ImageCreated(this, e);
            }
        }

        /// <summary>
        /// The getter never returns null; an empty list is created on first use.
        /// </summary>
        public List<string> IgnoredApplications
        {
            get { if(_ignoredApplications == null) _ignoredApplications = new List<string>(); return _ignoredApplications; }
            set { _ignoredApplications = value; }
        }
        List<string> _ignoredApplications;

        public bool ShouldStop
        {
            set { _shouldStop = value; }
        }
        bool _shouldStop;

        public int EventDepth { get; set; }

        public MenuDataCollector()
        {
            // EventDepth starts at 1.
            EventDepth = 1;
        }
    }
}
