using System;
using System.Configuration;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Security.Principal;
using System.Windows.Forms;

namespace VDXClient
{
    /// <summary>
    /// Entry point; runs on a single-threaded apartment as Windows Forms requires.
    /// </summary>
    static class Program
    {
        /// <summary>
        /// Der Haupteinstiegspunkt für die Anwendung.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            // Must run before any window is created, or it throws.
            Application.SetCompatibleTextRenderingDefault(false);
            Connect(new LoopbackChannelProvider(ConfigurationManager.AppSettings["ChannelEndpoint"]));
            Application.Run();
        }

        /// <summary>
        /// Registers the channel provider, connects on the calling thread, so the engine and its
        /// forms are created on it, and ends the program when the channel is disconnected.
        /// </summary>
        internal static void Connect(LoopbackChannelProvider provider)
        {
            DataReceivedDelegate dataReceived = VirtualChannel.Instance.RegisterChannelProvider(provider);
            provider.Open(dataReceived);
            // Hooked after the engine's own handler, so the engine has stopped when the program ends.
            VirtualChannel.Instance.Disconnected += (sender, e) => Application.Exit();
        }
    }
}
