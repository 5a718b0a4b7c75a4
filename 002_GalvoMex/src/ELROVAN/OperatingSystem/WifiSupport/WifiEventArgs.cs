using System;

namespace ELROVAN.OperatingSystem.WifiSupport
{
    /// <summary>
    /// A WLAN notification from the auto-configuration module (ACM) or the media-specific module
    /// (MSM) of one interface.
    /// </summary>
    public class WifiEventArgs : EventArgs
    {
        public Guid InterfaceGuid { get; set; }

        public bool IsAcm { get; set; }

        public bool IsMsm { get; set; }

        public WlanNotificationCodeAcm NotificationCodeAcm { get; set; }

        public WlanNotificationCodeMsm NotificationCodeMsm { get; set; }
    }
}
