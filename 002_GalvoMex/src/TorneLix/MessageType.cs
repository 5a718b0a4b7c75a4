namespace TorneLix
{
    /// <summary>
    /// Message types carried as an Int32 in the message header.
    /// </summary>
    public enum MessageType
    {
        Unknown = 0,
        Handshake = 1,
        PreHandshake = 2,
        Configuration = 3,
        License = 4,
        SystemInfo = 5,
        LoadingFinished = 6,
        Shutdown = 7,
        CheckFiles = 8,
        ConnectDrives = 9,
        ConnectPrinters = 10,
        SetDefaultPrinter = 11,
        DesktopShortcuts = 12,
        StartMenuShortcuts = 13,
        ShellExecute = 14,
        KeyCode = 15,
        RequestUSBInfo = 16,
        USBInfo = 17,
        ScreensaverStarted = 18,
        ScreensaverTimeout = 19,
        ValidatePasswordRequest = 20,
        ValidatePasswordReply = 21,
        ShowSystemTray = 22,
        HideSystemTray = 23,
        ShowSystemMenu = 24,
        StartDetectingLocalApplicationWindows = 25,
        SilhouetteActive = 26,
        DroneContour = 27,
        WindowActivated = 28,
        WindowDeactivated = 29,
        WindowBitmap = 30,
        WindowBoundsChanged = 31,
        WindowCreated = 32,
        WindowCreateFailed = 33,
        WindowDestroyed = 34,
        WindowFlashed = 35,
        WindowHealth = 36,
        WindowMultiClose = 37,
        WindowReplaced = 38,
        WindowResized = 39,
        WindowSilhouette = 40,
        WindowTitleChange = 41
    }
}
