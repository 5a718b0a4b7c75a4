/*
 * Builds NodeData named after a directory, passes that directory to AddFolder and sets the image
 * key to folder.
 */
using GalvoMex;
using System.IO;


namespace SELLEVEL.UI.StartMenu
{
    public class FolderNodeData : NodeData
    {
       public FolderNodeData(DirectoryInfo directory) : base(directory.Name)
        {
            AddFolder(directory);

            ImageKey = "folder";
        }
    }
}
