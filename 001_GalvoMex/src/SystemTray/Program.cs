using System;
using System.Windows.Forms;

namespace SystemTray
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.Run(new VDXSystemTray());
        }
    }
}
