using System;
using System.Runtime.InteropServices;

namespace ELROVAN.OperatingSystem.Utils
{
    /// <summary>
    /// ScreensaverHelper
    /// </summary>
    public static class ScreensaverHelper
    {
        #region Win32

        private const int SC_SCREENSAVE = 0xF140;
        private const int WM_SYSCOMMAND = 0x0112;

        private const int SPIF_SENDWININICHANGE = 2;
        private const int SPIF_UPDATEINIFILE = 1;

        /// <summary>
        /// Each setter code is its getter plus one (16/17, 14/15, 118/119). Only the setters and
        /// the running query are called in this class.
        /// </summary>
        private const int SPI_GETSCREENSAVEACTIVE = 16;
        private const int SPI_SETSCREENSAVEACTIVE = 17;
        private const int SPI_GETSCREENSAVETIMEOUT = 14;
        private const int SPI_SETSCREENSAVETIMEOUT = 15;
        private const int SPI_GETSCREENSAVERRUNNING = 114;
        private const int SPI_GETSCREENSAVESECURE = 118;
        private const int SPI_SETSCREENSAVESECURE = 119;
        private const uint DESKTOP_WRITEOBJECTS = 0x0080;
        private const uint DESKTOP_READOBJECTS = 0x0001;
        /// <summary>
        /// Combined value 3: the change is written to the user profile and also broadcast as a
        /// settings change, so other running applications pick it up.
        /// </summary>
        private const int saveOptions = SPIF_UPDATEINIFILE | SPIF_SENDWININICHANGE;

        /// <summary>
        /// Возвращает дескриптор окна рабочего стола.
        /// </summary>
        /// <returns>The HWND value of the desktop window.</returns>
        [DllImport("user32.dll")]
        private static extern IntPtr GetDesktopWindow();

        /// <summary>
        /// Обрабатывает сообщения и возвращает значение обработки.
        /// </summary>
        /// <param name="hWnd">The h WND.</param>
        /// <param name="Msg">The MSG.</param>
        /// <param name="wParam">The w param.</param>
        /// <param name="lParam">The l param.</param>
        /// <returns>
        /// Возвращает значение обработки, которое зависит от отправляемого сообщения.
        /// </returns>
        [DllImport("user32.dll")]
        private static extern IntPtr SendMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// Используется для получения или установки системных параметров. Эта функция может также при необходимости обновить список параметров.
        /// </summary>
        /// <param name="uiAction">Системный параметр для получения или установки.</param>
        /// <param name="uiParam">Дополнительный параметр - зависит от выполняемого действия.</param>
        /// <param name="lpvParam">Дополнительный параметр - зависит от выполняемого действия.</param>
        /// <param name="uiflags">Если задано значение ненулевого параметра uiаction, функция обновляет пользовательский профиль Windows NT или записывает изменения в файл Win.ini. Параметр lpvparam определяет, либо только один пользователь, либо все пользователи.</param>
        /// <returns>
        /// В случае успешного выполнения, если uiAction имеет значение SPI_GETSCREENSAVERRUNNING, возвращаемое значение TRUE означает, что экранная заставка была выполнена. (Фактическое отображение экранной заставки не гарантируется.) Если параметр uiAction имеет какое-либо другое значение, возвращаемое значение - TRUE.
        /// В случае неудачи возвращается значение FALSE. Чтобы получить расширенную информацию об ошибке, используйте вызов ::GetLastError.
        /// </returns>
        [DllImport("user32.dll", SetLastError = true, CharSet = CharSet.Auto)]
        private static extern bool SystemParametersInfo(int uiAction, int uiParam, ref bool lpvParam, int uiflags);

        /// <summary>
        /// Used to get or set system-wide parameters. This function can also update the user profile while setting a parameter.
        /// </summary>
        /// <param name="uiAction">The user action.</param>
        /// <param name="uiParam">The user parameter.</param>
        /// <param name="lpvParam">The output value.</param>
        /// <param name="uiflags">The action flags.</param>
        /// <returns>Returns true on success</returns>
        [DllImport("user32.dll", SetLastError = true, CharSet = CharSet.Auto)]
        private static extern bool SystemParametersInfo(int uiAction, int uiParam, ref int lpvParam, int uiflags);

        /// <summary>
        /// Открывает существующий объект окна рабочего стола.
        /// </summary>
        /// <param name="hDesktop">The name of the existing desktop object. The name is case sensitive and may not include backslash characters (\).</param>
        /// <param name="Flags">This parameter can be one or more of the following values.
        /// 0x0000
        /// 0x0001
        /// DF_ALLOWOTHERACCOUNTHOOK
        /// 0x0001
        /// The calling process can be notified of events occurring in non-application desktops that belong to other accounts on the computer. This enables the process to provide information about those events to the user. For this to work, the process must call SetWinEventHook or SetWindowsHookEx with the idThread parameter set to zero.
        /// 
        /// If the calling process is running in the context of an unprivileged account, this flag will be ignored. If the calling process is running in the context of a privileged account, here are the behavior implications of this flag:
        /// 
        /// If the process calls the OpenDesktop function, the function will fail.
        /// 
        /// If the process calls a function to enumerate desktop objects (such as EnumDesktops), the enumeration function ignores desktops that belong to other accounts.
        /// 
        /// On Windows NT before SP6 and Windows 2000 before SP2: A process running in the context of a privileged account can set hooks only for that account's desktops. If this flag is not specified on those systems and the account is privileged, SetWindowsHookEx or SetWinEventHook will fail.
        /// 
        /// If this flag is specified, note that the calling process must create the desktop with genericRead. Otherwise, events on the desktop will not be visible.
        /// DF_ALLOWOTHERACCOUNTHOOK
        /// 0x0001
        /// The calling process can be notified of events occurring in non-application desktops that belong to other accounts on the computer. This enables the process to provide information about those events to the user. For this to work, the process must call SetWinEventHook or SetWindowsHookEx with the idThread parameter set to zero.
        /// 
        /// If the calling process is running in the context of an unprivileged account, this flag will be ignored. If the calling process is running in the context of a privileged account, here are the behavior implications of this flag:
        /// 
        /// If the process calls the OpenDesktop function, the function will fail.
        /// 
        /// If the process calls a function to enumerate desktop objects (such as EnumDesktops), the enumeration function ignores desktops that belong to other accounts.
        /// 
        /// On Windows NT before SP6 and Windows 2000 before SP2: A process running in the context of a privileged account can set hooks only for that account's desktops. If this flag is not specified on those systems and the account is privileged, SetWindowsHookEx or SetWinEventHook will fail.
        /// 
        /// If this flag is specified, note that the calling process must create the desktop with genericRead. Otherwise, events on the desktop will not be visible.</param>
        /// <param name="Inherit">Если этот признак установлен, дочерние процессы, созданные данным процессом, приобретут дескриптор созданного или открытого объекта. Если параметр равен FALSE, дескрипторы созданных новых объектов не вернутся, и они будут закрыты при завершении процесса-создателя, будь то через ExitProcess или TerminateProcess.</param>
        /// <param name="DesiredAccess">Доступ к окну, что позволяет приложению выполнять различные операции с окном. Доступ к окну, которое создает процесс, вызывающий ::CreateDesktop, всегда предоставляется независимо от параметра DesiredAccess.</param>
        /// <returns>
        /// В случае успешной работы возвращается значение дескриптора открытого объекта окна.
        /// В случае неудачи возвращается NULL. Чтобы получить расширенную информацию об ошибке, используйте вызов ::GetLastError.
        /// </returns>
        [DllImport("user32.dll", SetLastError = true, CharSet = CharSet.Auto)]
        private static extern IntPtr OpenDesktop(string hDesktop, int Flags, bool Inherit, uint DesiredAccess);

        /// <summary>
        /// Закрывает объект "Рабочий стол" открытый ранее вызовом ::GetThreadDesktop, ::OpenDesktop или ::CreateDesktop.
        /// </summary>
        /// <param name="hDesktop">The hDesktop.</param>
        /// <returns>
        /// If the function succeeds, the return value is nonzero.
        /// If the function fails, the return value is zero. To get extended error information, use the ::GetLastError function.
        /// </returns>
        [DllImport("user32.dll", SetLastError = false, CharSet = CharSet.Auto)]
        private static extern bool CloseDesktop(IntPtr hDesktop);

        /// <summary>
        /// Activates the screensaver.
        /// </summary>
        public static void Activate()
        {
            // SendMessage blocks until the desktop window has handled the system command. Its
            // return value is ignored, so this method gives no sign of whether the screen saver
            // actually started.
            SendMessage(GetDesktopWindow(), WM_SYSCOMMAND, (IntPtr)SC_SCREENSAVE, IntPtr.Zero);
        }

        /// <summary>
        /// Включает или выключает использование заставки.
        /// </summary>
        /// <param name="enable">Признак является ли сейвер включенным.</param>
        public static void EnableScreenSave(bool enable)
        {
            // For SPI_SETSCREENSAVEACTIVE the on/off state travels in uiParam. lpvParam is not
            // read, but the int overload takes it by ref, so a placeholder variable is required.
            var nullValue = 0;
            // Only SPIF_UPDATEINIFILE is passed, so the change is saved to the profile but no
            // settings-change notice is broadcast. SetScreenSaverActive passes both flags.
            var result = SystemParametersInfo(SPI_SETSCREENSAVEACTIVE, enable ? 1 : 0, ref nullValue,
                SPIF_UPDATEINIFILE);
        }

        /// <summary>
        /// Sets the active state of the screen saver.
        /// </summary>
        /// <param name="active">Flag identifying is the screen saver active.</param>
        /// <returns>Returns true on success.</returns>
        public static bool SetScreenSaverActive(bool active)
        {
            // Placeholder for the by-ref lpvParam, which this action does not use.
            var retValue = 0;
            // The state goes in uiParam as 1 or 0. Passing saveOptions both persists and
            // broadcasts the change.
            var result = SystemParametersInfo(
                SPI_SETSCREENSAVEACTIVE, active ? 1 : 0, ref retValue, saveOptions);
            // A failure is logged as a warning and reported through the return value; nothing is
            // thrown.
            if (!result)
            {
                GalvoMex.Tracer.TraceWarning("[ScreensaverHelper] Screen saver can not be activated");
            }
            return result;
        }

        /// <summary>
        /// Устанавливает время выполнения экранной заставки.
        /// </summary>
        /// <value>Внутренее значение таймера экранной заставки.</value>
        public static int ScreenSaverTimeout
        {
            // Write-only property: there is no getter, so callers cannot read the current timeout
            // through this class.
            set
            {
                var retValue = 0;
                // The timeout is in seconds and travels in uiParam; for example, 600 means ten
                // minutes of idle time. The value reaches the API unchanged, with no range check
                // here.
                var result = SystemParametersInfo(SPI_SETSCREENSAVETIMEOUT, value, ref retValue, saveOptions);
                // A failed set is only logged. The setter does not throw, so callers cannot tell
                // that the timeout was not applied.
                if (!result)
                {
                    GalvoMex.Tracer.TraceWarning("[ScreensaverHelper] Screen saver timeout can not be set");
                }
            }
        }

        /// <summary>
        /// Определяет запущена ли в данный момент заставка.
        /// </summary>
        /// <value>Возвращает true если заставка запущена, иначе - false.</value>
        public static bool IsScreenSaverRunning
        {
            get
            {
                // Starts as false, so if the query fails the property reports the screen saver as
                // not running rather than throwing.
                var boolValue = false;
                // Flags are 0 because a read neither persists nor broadcasts anything. The bool
                // overload lets Windows write the running state straight into boolValue.
                var elrovan = SystemParametersInfo(
                    SPI_GETSCREENSAVERRUNNING, 0, ref boolValue, 0);
                if (!elrovan)
                {
                    GalvoMex.Tracer.TraceWarning("[ScreensaverHelper] Screen saver state can not be read");
                }
                // On failure this is still the initial false, so a logged warning and a false
                // result look the same to callers.
                return boolValue;
            }
        }

        /// <summary>
        /// Sets the state of requiring password after wakeup
        /// </summary>
        /// <value>The is screen saver secured.</value>
        public static bool IsScreenSaverSecure
        {
            // Write-only property, like ScreenSaverTimeout. It sets whether a password is required
            // when the screen saver is dismissed.
            set
            {
                var retValue = 0;
                // The secure flag travels in uiParam as 1 or 0; lpvParam is an unused placeholder.
                var result = SystemParametersInfo(
                    SPI_SETSCREENSAVESECURE, value ? 1 : 0, ref retValue, saveOptions);
                // As with the other setters, a failure only produces a warning.
                if (!result)
                {
                    GalvoMex.Tracer.TraceWarning("[ScreensaverHelper] Screen saver security can not be set");
                }
            }
        }
        #endregion
    }
}
