using System.Collections.Generic;

namespace ELROVAN.OperatingSystem.USBSupport.USB
{
    /// <summary>
    /// A USB host controller and the root hub it drives.
    /// </summary>
    internal class UsbController : Device
    {
        public UsbController(int index, string devicePath)
            : base(null, null, index, devicePath)
        {
            DeviceDescription = "USB Host Controller";
            Hubs = new List<UsbHub>();
            // Opened with the controller path, the hub asks the controller for its root hub name
            // and continues from the root hub.
            var rootHub = new UsbHub(this, null, devicePath);
            Hubs.Add(rootHub);
            SubDevices.Add(rootHub);
        }

        public List<UsbHub> Hubs { get; private set; }
    }
}
