using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Forms;
using ELROVAN.WindowManagement.WinEvents;
using Native;

namespace ELROVAN.WindowManagement
{
    /// <summary>
    /// Watches the top-level windows of the desktop through WinEvent hooks and the shell hook, and
    /// raises an event for each change. Windows added with AddManagedWindow are listed on the form
    /// (shown in debug mode) until they are destroyed or removed. All hooks call back on the thread
    /// that created this form.
    /// </summary>
    public class WindowManager : Form
    {
        private const int HSHELL_WINDOWREPLACED = 13;
        private const int HSHELL_WINDOWREPLACING = 14;
        private const int HSHELL_FLASH = 0x8006;

        private const uint GA_PARENT = 1;

        private static readonly int _ourProcessID = Process.GetCurrentProcess().Id;

        private readonly WinEventHookHelper.WinEventDelegate _winEventProc;
        private readonly List<IntPtr> _winEventHooks = new List<IntPtr>();
        private readonly Dictionary<IntPtr, WindowClone> _managedWindows = new Dictionary<IntPtr, WindowClone>();
        private int _shellHookMessage;
        private IntPtr _foregroundWindow = IntPtr.Zero;
        private IntPtr _replacingWindow = IntPtr.Zero;

        public event EventHandler<WindowActivatedEventArgs> WindowActivated;
        public event EventHandler<WindowCreatedEventArgs> WindowCreated;
        public event EventHandler<WindowDestroyedEventArgs> WindowDestroyed;
        public event EventHandler<WindowMovedEventArgs> WindowMovedSized;
        public event EventHandler<WindowFlashedEventArgs> WindowFlashed;
        public event EventHandler<WindowTitleChangedEventArgs> WindowTitleChanged;
        public event EventHandler<WindowReplacedEventArgs> WindowReplaced;

        public WindowManager()
        {
            // The delegate handed to SetWinEventHook is held here so it lives as long as the hooks.
            _winEventProc = WinEventProc;
            Text = GetType().Name;
            ShowInTaskbar = false;
            AutoScroll = true;
            CreateHandle();
        }

        public static int OurProcessID
        {
            get { return _ourProcessID; }
        }

        public static bool ExplorerIsRunning
        {
            get
            {
                Process[] explorers = Process.GetProcessesByName("explorer");
                foreach (Process explorer in explorers)
                {
                    explorer.Dispose();
                }
                return explorers.Length > 0;
            }
        }

        public void AddManagedWindow(IntPtr windowHandle)
        {
            if (InvokeRequired)
            {
                Invoke(new Action<IntPtr>(AddManagedWindow), windowHandle);
                return;
            }
            if (_managedWindows.ContainsKey(windowHandle))
            {
                return;
            }
            WindowClone clone = new WindowClone();
            clone.Dock = DockStyle.Top;
            clone.OriginalWindowHandle = windowHandle;
            clone.OwnerWindowHandle = Win32WindowHelper.GetOwner(windowHandle);
            clone.Title = Win32WindowHelper.GetWindowText(windowHandle);
            clone.LocSize = Win32WindowHelper.GetBounds(windowHandle).ToString();
            _managedWindows.Add(windowHandle, clone);
            Controls.Add(clone);
        }

        public void RemoveManagedWindow(IntPtr windowHandle)
        {
            if (InvokeRequired)
            {
                Invoke(new Action<IntPtr>(RemoveManagedWindow), windowHandle);
                return;
            }
            WindowClone clone;
            if (_managedWindows.TryGetValue(windowHandle, out clone))
            {
                _managedWindows.Remove(windowHandle);
                Controls.Remove(clone);
                clone.Dispose();
            }
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            WinEventHookFlags flags = WinEventHookFlags.WINEVENT_OUTOFCONTEXT;
            _winEventHooks.Add(WinEventHookHelper.SetWinEventHook(WinEvent.EVENT_SYSTEM_FOREGROUND, _winEventProc, flags));
            _winEventHooks.Add(WinEventHookHelper.SetWinEventHook(WinEvent.EVENT_OBJECT_DESTROY, WinEvent.EVENT_OBJECT_SHOW, _winEventProc, flags));
            _winEventHooks.Add(WinEventHookHelper.SetWinEventHook(WinEvent.EVENT_OBJECT_LOCATIONCHANGE, WinEvent.EVENT_OBJECT_NAMECHANGE, _winEventProc, flags));
            _shellHookMessage = Win32HookHelper.RegisterWindowMessage("SHELLHOOK");
            Win32HookHelper.RegisterShellHookWindow(Handle);
        }

        protected override void OnHandleDestroyed(EventArgs e)
        {
            foreach (IntPtr hook in _winEventHooks)
            {
                WinEventHookHelper.UnhookWinEvent(hook);
            }
            _winEventHooks.Clear();
            Win32HookHelper.DeregisterShellHookWindow(Handle);
            base.OnHandleDestroyed(e);
        }

        protected override void WndProc(ref Message m)
        {
            if (_shellHookMessage != 0 && m.Msg == _shellHookMessage)
            {
                switch (m.WParam.ToInt32())
                {
                    case HSHELL_FLASH:
                        Raise(WindowFlashed, new WindowFlashedEventArgs { WindowHandle = m.LParam, Title = Win32WindowHelper.GetWindowText(m.LParam) });
                        break;

                    case HSHELL_WINDOWREPLACING:
                        // The replacing window comes first; the replaced one follows with HSHELL_WINDOWREPLACED.
                        _replacingWindow = m.LParam;
                        break;

                    case HSHELL_WINDOWREPLACED:
                        Raise(WindowReplaced, new WindowReplacedEventArgs
                        {
                            WindowHandle = _replacingWindow,
                            PreviousWindowHandle = m.LParam,
                            Title = Win32WindowHelper.GetWindowText(_replacingWindow)
                        });
                        _replacingWindow = IntPtr.Zero;
                        break;
                }
            }
            base.WndProc(ref m);
        }

        private void WinEventProc(IntPtr hWinEventHook, WinEvent eventType, IntPtr hwnd, OBJID_Types idObject, int idChild, uint dwEventThread, uint dwmsEventTime)
        {
            // Only the window itself counts, not its caret, cursor, scroll bars or other parts.
            if (hwnd == IntPtr.Zero || idObject != OBJID_Types.OBJID_WINDOW || idChild != WinEventHookHelper.CHILDID_SELF)
            {
                return;
            }

            if (eventType == WinEvent.EVENT_OBJECT_DESTROY)
            {
                // A destroyed window can no longer be asked whether it was top-level, so every
                // destroyed window is reported.
                RemoveManagedWindow(hwnd);
                Raise(WindowDestroyed, new WindowDestroyedEventArgs { WindowHandle = hwnd });
                return;
            }

            if (User32.GetAncestor(hwnd, GA_PARENT) != User32.GetDesktopWindow())
            {
                return;
            }

            switch (eventType)
            {
                case WinEvent.EVENT_OBJECT_SHOW:
                    // A window counts as created when it first appears; managed ones are known already.
                    if (!_managedWindows.ContainsKey(hwnd))
                    {
                        Raise(WindowCreated, new WindowCreatedEventArgs
                        {
                            WindowHandle = hwnd,
                            Title = Win32WindowHelper.GetWindowText(hwnd),
                            Bounds = Win32WindowHelper.GetBounds(hwnd),
                            ShowInTaskbar = Win32WindowHelper.IsShownInTaskbar(hwnd),
                            FirstParentlessOwnerWindowHandle = Win32WindowHelper.GetFirstParentlessOwner(hwnd)
                        });
                    }
                    break;

                case WinEvent.EVENT_SYSTEM_FOREGROUND:
                    Raise(WindowActivated, new WindowActivatedEventArgs
                    {
                        WindowHandle = hwnd,
                        Title = Win32WindowHelper.GetWindowText(hwnd),
                        IsActive = true,
                        PreviousWindowHandle = _foregroundWindow
                    });
                    _foregroundWindow = hwnd;
                    break;

                case WinEvent.EVENT_OBJECT_LOCATIONCHANGE:
                    WindowStyles style = Win32WindowHelper.GetWindowStyle(hwnd);
                    WindowMovedEventArgs moved = new WindowMovedEventArgs
                    {
                        WindowHandle = hwnd,
                        Bounds = Win32WindowHelper.GetBounds(hwnd),
                        IsMaximized = style.HasFlag(WindowStyles.WS_MAXIMIZE),
                        IsMinimized = style.HasFlag(WindowStyles.WS_MINIMIZE),
                        // Moves of the shell's own windows are suspect: they happen when explorer restarts.
                        IsSuspicous = Win32WindowHelper.GetProcessNameForWindow(hwnd).Equals("explorer", StringComparison.OrdinalIgnoreCase)
                    };
                    WindowClone movedClone;
                    if (_managedWindows.TryGetValue(hwnd, out movedClone))
                    {
                        movedClone.LocSize = moved.Bounds.ToString();
                    }
                    Raise(WindowMovedSized, moved);
                    break;

                case WinEvent.EVENT_OBJECT_NAMECHANGE:
                    string title = Win32WindowHelper.GetWindowText(hwnd);
                    WindowClone titledClone;
                    if (_managedWindows.TryGetValue(hwnd, out titledClone))
                    {
                        titledClone.Title = title;
                    }
                    Raise(WindowTitleChanged, new WindowTitleChangedEventArgs { WindowHandle = hwnd, Title = title });
                    break;
            }
        }

        private void Raise<T>(EventHandler<T> handler, T args) where T : EventArgs
        {
            if (handler != null)
            {
                handler(this, args);
            }
        }
    }
}
