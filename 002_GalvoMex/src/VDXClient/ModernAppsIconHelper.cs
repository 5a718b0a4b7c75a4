/*
 * Finds an icon for a Windows Store app window by locating the executable of the process hosted
 * inside the window, then reading the AppxManifest.xml stored next to it. The manifest's
 * Square150x150Logo path is used to search the package folder for a matching image file, and the
 * first file found is turned into an Icon. GetModernAppProcessPath supplies the executable path,
 * polling the window's children because the hosted process can appear after the window itself.
 */
using Microsoft.Win32;
using GalvoMex;
using ELROVAN.WindowManagement;
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Xml.Linq;
using VDXClient.Properties;

namespace VDXClient
{
    public static class ModernAppsIconHelper
    {
        /// <summary>
        /// Returns Resources.VDX_icon when no executable path or directory can be found, and null
        /// when there is no manifest. All other failures are rethrown as a new Exception that
        /// carries only the inner message.
        /// </summary>
        public static Icon GetModernAppLogo(IntPtr hWnd)
        {
            Icon icon = null;
            try
            {
                string exePath = GetModernAppProcessPath(hWnd);

                if (string.IsNullOrEmpty(exePath))
                {
                    return Resources.VDX_icon;
                }

                string dir = Path.GetDirectoryName(exePath);
                if (string.IsNullOrEmpty(dir))
                {
                    return Resources.VDX_icon;
                }

                string appXMLPath = Path.Combine(dir, "AppxManifest.xml");
                if (File.Exists(appXMLPath))
                {
                    string appLogo;
                    using (FileStream inputStream = File.OpenRead(appXMLPath))
                    {
                        appLogo = XDocument.Load(inputStream).Root?.Element(XName.Get("Applications", "http://schemas.microsoft.com/appx/manifest/foundation/windows10"))?.Element(XName.Get("Application", "http://schemas.microsoft.com/appx/manifest/foundation/windows10"))?.Element(XName.Get("VisualElements", "http://schemas.microsoft.com/appx/manifest/uap/windows10"))?.Attribute("Square150x150Logo")?.Value;

                        if (string.IsNullOrEmpty(appLogo))
                        {
                            throw new Exception("No logo file found in the manifest file.");
                        }
                    }

                    string fileName = Path.GetFileNameWithoutExtension(appLogo);
                    string filextension = Path.GetExtension(appLogo);

                    // Package folders whose path ends in "servicing" are searched for any file
                    // starting with the logo name. Other folders are searched for the scale-100
                    // variant: "Assets\Logo.png" gives the pattern "*Logo.scale-100*.png" inside
                    // dir\Assets.
                    bool contains = dir.EndsWith("servicing");
                    string dirname = (contains)
                        ? Path.GetFileNameWithoutExtension(appLogo) + "*" + filextension
                        : "*" + fileName + ".scale-100*" + filextension;

                    string path = Path.Combine(dir, Path.GetDirectoryName(appLogo) ?? string.Empty);
                    string[] files = Directory.GetFiles(path, dirname);

                    // When the named pattern finds nothing, any file with the same extension in
                    // that folder is accepted.
                    if (files.Length == 0)
                    {
                        dirname = "*" + filextension;
                        files = Directory.GetFiles(path, dirname);
                    }

                    if (files.Length == 0)
                    {
                        dirname = "*" + filextension;
                        files = Directory.GetFiles(path, dirname);
                    }

                    if (files.Length == 0)
                    {
                        dirname = "*" + filextension;
                        files = Directory.GetFiles(path, dirname);
                    }

                    // Only the first matching file is used; if files is empty, icon stays null and
                    // null is returned.
                    for (int k = 0; k < files.Length; k++)
                    {
                        icon = Icon.FromHandle(((Bitmap)Image.FromFile(files[k], true)).GetHicon());
                        break;
                    }

                    return icon;
                }
            }
            catch (Exception ex)
            {
                throw new Exception("An error occured while reading logo values." + ex.Message);
            }

            return null;
        }

        /// <summary>
        /// Makes up to 11 passes, because retryCount is compared before it is decremented, going
        /// from 10 down to 0. Each pass waits 200 ms first, so the method gives up after roughly
        /// 2.2 seconds and returns an empty string.
        /// </summary>
        private static string GetModernAppProcessPath(IntPtr hWnd)
        {
            Process process;

            int retryCount = 10;
            uint lpdwProcessId;
            uint result = Native.User32.GetWindowThreadProcessId(hWnd, out lpdwProcessId);

            do
            {
                System.Threading.Thread.Sleep(200);
                Native.User32.GetWindowThreadProcessId(hWnd, out lpdwProcessId);

                foreach (var childWindows in Win32WindowHelper.GetChildWindows(hWnd))
                {
                    Native.User32.GetWindowThreadProcessId(childWindows, out uint cLpdwProcessId);

                    // Child windows owned by the same process as the top-level window belong to
                    // the frame itself, not to the hosted app, so they are skipped.
                    if (cLpdwProcessId == lpdwProcessId)
                    {
                        continue;
                    }

                    process = Process.GetProcessById((int)cLpdwProcessId);
                    if (process.MainModule == null)
                    {
                        continue;
                    }

                    string moduleName = Path.GetFileName(process.MainModule.FileName);
                    // ApplicationFrameHost.exe is the frame process, not the app; the comparison
                    // ignores case so that it matches however the name is cased.
                    if (moduleName != null && moduleName.ToLower().Equals("applicationframehost.exe"))
                    {
                        continue;
                    }

                    return process.MainModule.FileName;
                }
            }
            while (retryCount-- != 0);

            Tracer.TraceError("GetProcessFilePath failed.");

            return string.Empty;
        }
    }
}
