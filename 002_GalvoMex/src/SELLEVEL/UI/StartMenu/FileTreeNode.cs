/*
 * TreeNode that also carries a file's full name and an arguments string.
 */
using System.Windows.Forms;

namespace SELLEVEL.UI.StartMenu
{
    public class FileTreeNode : TreeNode
    {
        public string FullName { get; set; }
        public string Arguments { get; set; }
    }
}
