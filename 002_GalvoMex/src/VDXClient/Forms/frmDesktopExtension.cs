using System.Windows.Forms;

namespace VDXClient
{
    public partial class frmDesktopExtension : Form
    {
        private readonly DesktopExtensionEngine _engine;

        public frmDesktopExtension(DesktopExtensionEngine engine)
        {
            _engine = engine;
        }
    }
}
