using System;
using System.Linq;

namespace Launcher
{
    static class Program
    {
        static int Main(string[] args)
        {
            ApplicationLauncher launcher = null;

            switch (args.FirstOrDefault()?.ToLowerInvariant())
            {
                case "/lnk": launcher = new ApplicationLauncherLnkMode(); break;
                case "/ifa": launcher = new ApplicationLauncherIFAMode(); break;
                case "/url": launcher = new ApplicationLauncherURLMode(); break;
            }

            if (launcher == null)
            {
                Console.Error.WriteLine("Usage: Launcher /lnk <executable> [arguments] | /lnk /NewCommand:<executable> [/CharItemReplaced:<arguments>] [/WorkingDir:<folder>] | /ifa <verb> <file> | /url <url>");
                return 1;
            }

            launcher.Launch(args.ToList());
            return 0;
        }
    }
}
