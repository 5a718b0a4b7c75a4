using System;
using System.Windows.Forms;

namespace VDXClient
{
    public partial class frmBackground : Form
    {
        private readonly IntPtr _sysListView;

        public frmBackground(IntPtr sysListView)
        {
            _sysListView = sysListView;
        }
    }
}
