/*
 * Defines node data for a launchable file and the event arguments that carry a node's data.
 * FileNodeData is never expandable, hands its directory to AddFolder, and keeps a tooltip,
 * arguments, the executable path and an image.
 */
using GalvoMex;
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace SELLEVEL.UI.StartMenu
{
    public class FileNodeData : NodeData
    {
        public string Tooltip { get; private set; }
        public Image Image { get; private set; }

        public string Arguments { get; private set; }
        public string Executable { get; private set; }

        public FileNodeData(string name, string fullName, DirectoryInfo directory, string tooltip, string arguments, Image image, string imageKey) : base(name)
        {
            IsExpandable = false;
            AddFolder(directory);
            // When image is null the key is exe whatever imageKey says, so imageKey is only used
            // alongside an actual image.
            ImageKey = image != null ? imageKey : "exe";
            Tooltip = tooltip;
            Arguments = arguments;
            Executable = fullName;
            Image = image;
        }

        /// <summary>
        /// Uses the file name as the display name, an empty arguments string, and the file's full
        /// path as the image key.
        /// </summary>
        public FileNodeData(FileInfo file, string tooltip, Image image) : this(file.Name, file.FullName, file.Directory, tooltip, string.Empty, image, file.FullName)
        { }
    }

    public class MenuItemArgs : EventArgs
    {
        public NodeData NodeData { get; private set; }
        public MenuItemArgs(NodeData nodeData)
        {
            NodeData = nodeData;
        }
    }
}
