/*
 * Decides per window whether virtual z-order is skipped: Configure stores either a global flag,
 * for "*", or a list of application names, and IsNoVirtualZOrder returns the flag or looks up the
 * window's lowercased main module name in that list.
 */
using GalvoMex;
using System.Collections.Generic;
using System;

namespace VDXClient
{
    class NoVirtualZOrderManager
    {
        public bool GlobalNoVirtualZOrder { get; private set; }
        readonly List<string> _noVirtualZOrderApplications = new List<string>();

        static NoVirtualZOrderManager()
        {
            Tracer.AddCategoryAssociation(typeof(NoVirtualZOrderManager), ey.acf(52156));
        }

        public bool IsNoVirtualZOrder(IntPtr windowHandle)
        {
            string processname = null;
            bool noVirtualZOrder = GlobalNoVirtualZOrder;
            // The loop body runs at most once because of the break, so the module is looked up
            // only when the flag is false.
            while (!noVirtualZOrder)
            {
                processname = ELROVAN.WindowManagement.Win32WindowHelper.GetMainModuleForWindow(windowHandle);
                noVirtualZOrder = _noVirtualZOrderApplications.Contains(processname.ToLower());
                break;
            }
            return noVirtualZOrder;
        }

        /// <summary>
        /// Takes the configured application list: "*" skips virtual z-order for every window,
        /// otherwise the listed main modules are skipped.
        /// </summary>
        public void Configure(string noVirtualZOrderClientAppList)
        {
            GlobalNoVirtualZOrder = noVirtualZOrderClientAppList != null && noVirtualZOrderClientAppList.Trim().Equals("*");

            // Cleared on every call so a new list replaces the old one; with "*" it stays empty.
            _noVirtualZOrderApplications.Clear();
            if (!GlobalNoVirtualZOrder)
            {
                _noVirtualZOrderApplications.AddRange(DesktopExtensionEngine.SplitApplicationList(noVirtualZOrderClientAppList));
            }
        }
    }
}
