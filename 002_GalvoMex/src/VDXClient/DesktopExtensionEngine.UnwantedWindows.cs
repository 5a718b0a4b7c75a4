/*
 * Decides whether a window handle should be left out of watching, and as a side effect records
 * some handles in _NonCreateEventApps. IsUnwantedProcessesOrClass reads the detected application,
 * the lowercased process name, the lowercased class name, the extended style and the module path
 * once. It then runs a chain of filters, each of which may clear a single shouldWatch flag, and
 * every stage from the process-name switch onward runs only while that flag is still set. Process
 * and class names are matched through GetStringHash, so the switch cases hold hashes of lowercase
 * strings. The method returns the negation of the flag, so true means unwanted.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using System.ServiceProcess;
using GalvoMex;
using ELROVAN.WindowManagement;
using SELLEVEL.Configuration;
using System.Threading;

namespace VDXClient
{
    public partial class DesktopExtensionEngine
    {
        private bool IsUnwantedProcessesOrClass(IntPtr windowHandle)
        {
            string windowProcessName = string.Empty;
            string windowClassName = string.Empty;
            WindowExStyles exstyle;
            AppDetector.Application application;

            // Starts true and is only ever cleared, never set back, so the first rule that clears
            // it decides the result and the guarded stages after it are skipped; the module-path
            // registration steps still run regardless.
            bool shouldWatch = true;

            application = AppDetector.Detect(windowHandle);
            // Both names are lowercased before use, which the hash switches rely on because the
            // same name in another case hashes differently; a null result from either helper would
            // throw here.
            windowProcessName = Win32WindowHelper.GetProcessNameForWindow(windowHandle).ToLower();
            windowClassName = GetClassName(windowHandle).ToLower();

            Tracer.TraceDebug("IsUnwantedProcessesOrClass handle:{0} process:{1} class:{2}", windowHandle.ToInt64(), windowProcessName, windowClassName);

            exstyle = Win32WindowHelper.GetWindowExStyle(windowHandle);

            // Layered windows of the acad, acadlt and dwgviewr applications are excluded, but only
            // while reverse silhouette logic is off.
            if (exstyle.HasFlag(WindowExStyles.WS_EX_LAYERED))
            {
                if (!_useReverseSilhouetteLogic)
                {
                    if (application == AppDetector.Application.acad
                        || application == AppDetector.Application.acadlt
                        || application == AppDetector.Application.dwgviewr)
                    {
                        shouldWatch = false;
                        Tracer.TraceDebug("acad is connected to silhouette before create event", windowHandle.ToInt64());
                    }
                }
            }

            // Full module path, lowercased so the substring checks below match in any case.
            string winPath=Win32WindowHelper.GetModuleFileNameForWindow(windowHandle).ToLower();
            
            if(winPath.Contains("autodesk"))
            {
                // Windows of the standard Win32 dialog class (#32770) from a module whose path
                // contains autodesk are recorded once in _NonCreateEventApps; shouldWatch is not
                // changed.
                if(windowClassName.Equals("#32770"))
                {
                    if(!_NonCreateEventApps.Contains(windowHandle))
                    {
                        Tracer.TraceDebug("acad non create event app connected -{0}", windowClassName);
                        _NonCreateEventApps.Add(windowHandle);
                    }
                        
                }
            }

            if(winPath.Contains("citrix"))
            {
                // An unowned window (GW_OWNER yields zero) is recorded directly, once per handle.
                if(GetWindow(windowHandle, GetWindow_Cmd.GW_OWNER)==IntPtr.Zero)
                {
                    if(!_NonCreateEventApps.Contains(windowHandle))
                    {
                        _NonCreateEventApps.Add(windowHandle);
                    }
                }
                else
                {
                    // An owned window first blocks the calling thread for one second, then looks
                    // at the window just above it in z-order (GW_HWNDPREV).
                    System.Threading.Thread.Sleep(1000);
                    IntPtr ptr = GetWindow(windowHandle, GetWindow_Cmd.GW_HWNDPREV);

                    const int nChars = 255;
                    StringBuilder ClassName_Check = new StringBuilder(nChars);
                    // Reads that neighbour's window text, not its class name, into a 255-character
                    // buffer; if the lowercased text matches the fixed title, the owned window's
                    // own handle is recorded.
                    GetWindowText(ptr, ClassName_Check, nChars);
                    if (ClassName_Check.ToString().ToLower().Equals("gdi+ window (selfserviceplugin)"))
                    {
                        if(!_NonCreateEventApps.Contains(windowHandle))
                        {
                            _NonCreateEventApps.Add(windowHandle);
                        }
                    }
                }

                // Class names that parse as a GUID, for example 32 hex digits with or without
                // braces and hyphens, exclude windows whose module path contains citrix; the
                // parsed value is discarded.
                if (Guid.TryParse(windowClassName, out Guid _))
                {
                    shouldWatch = false;
                }
            }

            if (application == AppDetector.Application.pseudocontainer2)
            {
                shouldWatch = false;
            }

            if (shouldWatch)
            {
                // Matches the lowercased process name by its GetStringHash value; a name without a
                // case leaves the flag as it is.
                switch (GetStringHash(windowProcessName))
                {
                    case 3533382763:
                    case 2766531989:
                    case 1371789704:
                        // These processes are not excluded; instead the window's first parentless
                        // owner, not the window itself, is recorded once in _NonCreateEventApps.
                        IntPtr masterWindowHandle = Win32WindowHelper.GetFirstParentlessOwner(windowHandle);
                        if (!_NonCreateEventApps.Contains(masterWindowHandle))
                        {
                            Tracer.TraceInfo("non create event app connected for dg window -{0} ", windowProcessName);
                            _NonCreateEventApps.Add(masterWindowHandle);
                        }
                        break;

                    case 3282571825:
                        if (windowClassName.ToLower().Equals("webverify"))
                        {
                            shouldWatch = false;
                        }
                        break;

                    case 2678750743:
                        if (exstyle.HasFlag(WindowExStyles.WS_EX_MDICHILD))
                        {
                            shouldWatch = false;
                        }
                        break;

                    case 2409952458:
                        if (windowClassName.Equals("tfzgstarter"))
                        {
                            shouldWatch = false;
                        }
                        break;

                    case 3417023066:
                    case 535499932:
                        if (windowClassName.Equals("mdcclassalwaysstop"))
                        {
                            shouldWatch = false;
                        }
                        break;

                    case 232517088:
                    case 1159328304:
                    case 1569201690:
                        // Class names starting with tb are excluded for these processes only when
                        // reverse silhouette logic is on, the opposite condition from the
                        // layered-window check above.
                        if (_useReverseSilhouetteLogic)
                        {
                            if (windowClassName.StartsWith("tb"))
                            {
                                shouldWatch = false;
                            }
                        }
                        break;

                    case 146313418:
                        if (windowClassName.Equals("tmsmain"))
                        {
                            shouldWatch = false;
                        }
                        break;

                    case 2514579902:
                        if (windowClassName == "pdfxwin" || windowClassName == "drawingarea" || windowClassName == "mdcclassalwaysstop" || windowClassName == "#32770")
                        {
                            shouldWatch = false;
                        }
                        break;

                    case 1472362024:
                        // Only the master main window itself is excluded; other windows of this
                        // process stay watched and are traced with both handles.
                        if (windowHandle == RealEstateManager.MasterMainWindowHandle)
                        {
                            shouldWatch = false;
                        }
                        else
                        {
                            Tracer.TraceDebug("OptimizedNotificaton {0} masterWindow -{1}", windowHandle.ToInt64(), RealEstateManager.MasterMainWindowHandle.ToInt64());
                        }
                        break;

                    case 25618241:
                        // Narrows the exclusion by the process file path: it applies only when
                        // that path ends in unlocker.tmp.
                        if (AppDetector.GetProcessFileNameForWindow(windowHandle).ToLower().EndsWith("unlocker.tmp"))
                        {
                            shouldWatch = false;
                        }
                        break;

                    case 1381912086:
                        // Inverted test: every window of this process is excluded except the one
                        // whose lowercased title is exactly the fixed reminder text.
                        if (!Win32WindowHelper.GetWindowText(windowHandle).ToLower().Equals("cisco anyconnect reminder"))
                        {
                            shouldWatch = false;
                        }
                        break;

                    case 1905742453:
                        if (windowHandle == RealEstateManager.MasterMainWindowHandle)
                        {
                            shouldWatch = false;
                        }
                        break;

                    case 1714789243:
                        if (windowClassName.Equals("chrome_renderwidgethosthwnd"))
                        {
                            shouldWatch = false;
                        }
                        break;

                    // Processes in this group are excluded outright, whatever the window class.
                    case 2006661338:
                    case 1560345767:
                    case 3271675795:
                    case 1520607998:
                    case 3104249943:
                    case 3363491783:
                    case 1129202707:
                    case 3425462771:
                    case 2743586375:
                    case 3394918313:
                    case 510486516:
                    case 134293709:
                        shouldWatch = false;
                        break;
                }
            }


            if (shouldWatch)
            {
                // Next, the name-based IsUnwantedProcess check, given the already lowercased
                // process name.
                if (IsUnwantedProcess(windowProcessName.ToLower()))
                {

                    shouldWatch = false;


                }
            }

            if (shouldWatch)
            {
                // Second switch, on the class-name hash; as in the first, unlisted hashes keep the
                // flag.
                switch (GetStringHash(windowClassName))
                {
                    case 3575534749:
                        shouldWatch = false;
                        break;

                    case 197683131:
                    case 1544107262:
                    case 3697656746:
                    case 1304884196:
                    case 3318109643:
                    case 2386969071:
                    case 3267443650:
                        // These shared class names are excluded only for the named process, so the
                        // same class in any other process stays watched.
                        if (windowProcessName.EqualTo("wfica32", false))
                        {
                            shouldWatch = false;
                        }
                        break;

                    case 1490908259:
                        if (windowProcessName.EqualTo("wfica", false))
                        {
                            shouldWatch = false;
                        }
                        break;

                    case 2642606465:
                    case 4087400288:
                        if (windowProcessName.EqualTo("zdesktop", false))
                        {
                            shouldWatch = false;
                        }
                        break;

                    case 3852050535:
                        WindowStyles windowStyle = Win32WindowHelper.GetWindowStyle(windowHandle);
                        // Excluded only when the window has WS_CHILD set; a top-level window of
                        // this class is kept.
                        if (windowStyle.HasFlag(WindowStyles.WS_CHILD))
                        {
                            Tracer.TraceDebug(string.Format("window not watched. handle :{0} classname :" + windowClassName, windowHandle.ToInt64()));
                            shouldWatch = false;
                        }
                        break;

                    case 2802009160:
                    case 2722942006:
                    case 3955222774:
                    case 216563571:
                        Tracer.TraceDebug(string.Format("window not watched. handle :{0} classname :" + windowClassName, windowHandle.ToInt64()));
                        shouldWatch = false;
                        break;

                    case 3924488075:
                    case 1959900188:
                    case 980028718:
                    case 794512039:
                    case 57959555:
                    case 345099771:
                    case 101992470:
                    case 2382083641:
                    case 3810386275:
                    case 175507225:
                    case 312672336:
                    case 1135768689:
                    case 1768181002:
                    case 2527392027:
                    case 1790635010:
                    case 3608098978:
                    case 4061586765:
                    case 3311217246:
                    case 2883670459:
                        Tracer.TraceDebug(string.Format("window ignored. handle :{0} classname :" + windowClassName, windowHandle.ToInt64()));
                        shouldWatch = false;
                        break;

                    case 1216432065:
                    case 1199654446:
                        // Excluded only when GetFirstParentlessOwner returns a non-zero handle;
                        // otherwise windows of these classes stay watched.
                        if (Win32WindowHelper.GetFirstParentlessOwner(windowHandle) != IntPtr.Zero)
                        {
                            Tracer.TraceDebug(string.Format("window ignored. handle :{0} classname :" + windowClassName, windowHandle.ToInt64()));
                            shouldWatch = false;
                        }
                        break;
                }

            }

            if (shouldWatch)
            {
                string mainModule = Win32WindowHelper.GetMainModuleForWindow(windowHandle);
                // Compares the lowercased main module with _ignoredApplications, so entries in
                // that set must be lowercase to ever match.
                if (_ignoredApplications.Contains(mainModule.ToLower()))
                {
                    shouldWatch = false;
                }
            }

      if(shouldWatch)
      {
                // Last filter, the name-based IsUnwantedClass check.
                if (IsUnwantedClass(windowClassName.ToLower()))
                {
                    shouldWatch = false;
                }
      }

            Tracer.TraceDebug("ProcessName: {0}, PROCESSHANDLE:{1},windowClassName :{2} , UNWANTED:{3}", windowHandle.ToInt64(), windowProcessName, windowClassName, !shouldWatch);
            // Inverts the flag, so true tells the caller the window is unwanted.
            return !shouldWatch;
        }

        /// <summary>
        /// 32-bit FNV-1a over UTF-16 characters: it starts from the offset basis 2166136261, then
        /// for each character XORs it in and multiplies by 16777619, wrapping modulo 2^32 unless
        /// checked arithmetic is enabled. Null returns 0 and an empty string returns 2166136261.
        /// The result is case-sensitive, which is why callers hash lowercased names.
        /// </summary>
        private static uint GetStringHash(string text)
        {
            uint hash = 0;
            if (text != null)
            {
                hash = 2166136261u;
                for (int i = 0; i < text.Length; i++)
                {
                    // XOR comes before multiply. Example for "a" (97): 0x811C9DC5 XOR 0x61 gives
                    // 0x811C9DA4, and multiplying by 16777619 mod 2^32 gives 0xE40C292C
                    // (3826002220).
                    hash = (text[i] ^ hash) * 16777619u;
                }
            }
            return hash;
        }
    }
}
