/*
 * TreeNode subclass that adds no members of its own and is told apart only by its type.
 */
using System.Windows.Forms;

namespace SELLEVEL.UI.StartMenu
{
    class DummyTreeNode : TreeNode
    {
    }
}
