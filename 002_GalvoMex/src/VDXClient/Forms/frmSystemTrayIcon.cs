using System.Windows.Forms;

namespace VDXClient
{
    public partial class frmSystemTrayIcon : Form
    {
        private readonly DesktopExtensionEngine _engine;

        public frmSystemTrayIcon(DesktopExtensionEngine engine)
        {
            _engine = engine;
        }
    }
}
