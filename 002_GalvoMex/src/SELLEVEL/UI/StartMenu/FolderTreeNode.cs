/*
 * TreeNode that also stores a folder's full name as a string.
 */
using System.Windows.Forms;


namespace SELLEVEL.UI.StartMenu
{
    class FolderTreeNode : TreeNode
    {
        public string FullName { get; set; }
    }
}
