using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.InteropServices;

namespace ELROVAN.OperatingSystem.USBSupport.USB
{
    /// <summary>
    /// A node of the USB device tree: a controller, a hub or a device on a hub port.
    /// </summary>
    internal abstract class Device
    {
        protected Device(Device parent, UsbApi.USB_DEVICE_DESCRIPTOR deviceDescriptor, int adapterNumber, string devicePath)
        {
            DeviceDescriptor = deviceDescriptor;
            DevicePath = devicePath;
            SubDevices = new List<Device>();
            InterfaceDescriptor = new List<UsbApi.USB_INTERFACE_DESCRIPTOR>();
        }

        public UsbApi.USB_DEVICE_DESCRIPTOR DeviceDescriptor { get; private set; }

        public string DevicePath { get; set; }

        public string DeviceDescription { get; set; }

        public string DriverKey { get; set; }

        public string InstanceId { get; set; }

        public string Manufacturer { get; set; }

        public string Product { get; set; }

        public string SerialNumber { get; set; }

        public List<UsbApi.USB_INTERFACE_DESCRIPTOR> InterfaceDescriptor { get; private set; }

        public UsbApi.USB_NODE_CONNECTION_INFORMATION_EX NodeConnectionInfo { get; set; }

        public bool IsConnected
        {
            get { return NodeConnectionInfo.ConnectionStatus == UsbApi.USB_CONNECTION_STATUS.DeviceConnected; }
        }

        public List<Device> SubDevices { get; private set; }

        public ReadOnlyCollection<Device> Devices
        {
            get { return SubDevices.AsReadOnly(); }
        }

        /// <summary>
        /// The storage device type and number of a volume or disk path (type * 256 + number), so a
        /// volume and the disk that holds it give the same value; -1 when the path cannot be
        /// queried.
        /// </summary>
        public static int GetDeviceNumber(string devicePath)
        {
            int result = -1;
            IntPtr handle = UsbApi.CreateFile(devicePath.TrimEnd('\\'), 0, UsbApi.FILE_SHARE_READ | UsbApi.FILE_SHARE_WRITE, IntPtr.Zero, UsbApi.OPEN_EXISTING, 0, IntPtr.Zero);
            if (handle == UsbApi.INVALID_HANDLE_VALUE)
            {
                return result;
            }

            int size = Marshal.SizeOf(typeof(UsbApi.STORAGE_DEVICE_NUMBER));
            IntPtr buffer = Marshal.AllocHGlobal(size);
            try
            {
                int bytesReturned;
                if (UsbApi.DeviceIoControl(handle, UsbApi.IOCTL_STORAGE_GET_DEVICE_NUMBER, IntPtr.Zero, 0, buffer, size, out bytesReturned, IntPtr.Zero))
                {
                    var number = (UsbApi.STORAGE_DEVICE_NUMBER)Marshal.PtrToStructure(buffer, typeof(UsbApi.STORAGE_DEVICE_NUMBER));
                    result = (number.DeviceType << 8) + number.DeviceNumber;
                }
            }
            finally
            {
                Marshal.FreeHGlobal(buffer);
                UsbApi.CloseHandle(handle);
            }
            return result;
        }

        public override string ToString()
        {
            return string.IsNullOrEmpty(Product) ? DeviceDescription : Product;
        }
    }
}
