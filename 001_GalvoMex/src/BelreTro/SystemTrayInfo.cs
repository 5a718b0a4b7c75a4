namespace BelreTro
{
    /// <summary>
    /// Windows tray informations
    /// </summary>
    public class SystemTrayInfo
    {
        /// <summary>
        /// Local tray form instance
        /// </summary>
        public SystemTray.VDXSystemTray LocalTrayForm { get; set; }

        /// <summary>
        /// Current windows tray value
        /// </summary>
        public bool SystemTrayEnabled { get; set; }

        /// <summary>
        /// Save the tray in session 0
        /// </summary>
        public bool TrayPersistent { get; set; }
    }
}
