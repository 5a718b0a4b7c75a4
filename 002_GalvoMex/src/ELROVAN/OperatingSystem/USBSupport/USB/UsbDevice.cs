using System;
using System.Runtime.InteropServices;
using System.Text;

namespace ELROVAN.OperatingSystem.USBSupport.USB
{
    /// <summary>
    /// A device on a hub port. With a descriptor and the hub path, its strings, interfaces and
    /// instance id are read from the hub.
    /// </summary>
    internal class UsbDevice : Device
    {
        private const int BUFFER_SIZE = 2048;

        public UsbDevice(Device parent, UsbApi.USB_DEVICE_DESCRIPTOR deviceDescriptor, int adapterNumber)
            : this(parent, deviceDescriptor, adapterNumber, null)
        {
        }

        public UsbDevice(Device parent, UsbApi.USB_DEVICE_DESCRIPTOR deviceDescriptor, int adapterNumber, string devicePath)
            : base(parent, deviceDescriptor, adapterNumber, devicePath)
        {
            DeviceDescription = "USB Device";
            if (deviceDescriptor == null || string.IsNullOrEmpty(devicePath))
            {
                return;
            }

            IntPtr handle = UsbApi.CreateFile(devicePath, UsbApi.GENERIC_WRITE, UsbApi.FILE_SHARE_WRITE, IntPtr.Zero, UsbApi.OPEN_EXISTING, 0, IntPtr.Zero);
            if (handle == UsbApi.INVALID_HANDLE_VALUE)
            {
                return;
            }

            try
            {
                Manufacturer = GetStringDescriptor(handle, adapterNumber, deviceDescriptor.iManufacturer);
                Product = GetStringDescriptor(handle, adapterNumber, deviceDescriptor.iProduct);
                SerialNumber = GetStringDescriptor(handle, adapterNumber, deviceDescriptor.iSerialNumber);
                ReadInterfaceDescriptors(handle, adapterNumber);
                DriverKey = GetDriverKeyName(handle, adapterNumber);
                InstanceId = GetInstanceId(DriverKey);
            }
            finally
            {
                UsbApi.CloseHandle(handle);
            }
        }

        private static string GetStringDescriptor(IntPtr hub, int port, byte index)
        {
            if (index == 0)
            {
                return null;
            }

            string result = null;
            IntPtr buffer = RequestDescriptor(hub, port, (short)((UsbApi.USB_STRING_DESCRIPTOR_TYPE << 8) | index), 0x409);
            if (buffer != IntPtr.Zero)
            {
                try
                {
                    int offset = Marshal.SizeOf(typeof(UsbApi.USB_DESCRIPTOR_REQUEST));
                    int length = Marshal.ReadByte(buffer, offset);
                    if (length > 2)
                    {
                        result = Marshal.PtrToStringUni(buffer + offset + 2, (length - 2) / 2);
                    }
                }
                finally
                {
                    Marshal.FreeHGlobal(buffer);
                }
            }
            return result;
        }

        /// <summary>
        /// Reads the first configuration descriptor and keeps the interface descriptors in it.
        /// </summary>
        private void ReadInterfaceDescriptors(IntPtr hub, int port)
        {
            IntPtr buffer = RequestDescriptor(hub, port, (short)(UsbApi.USB_CONFIGURATION_DESCRIPTOR_TYPE << 8), 0);
            if (buffer == IntPtr.Zero)
            {
                return;
            }

            try
            {
                int start = Marshal.SizeOf(typeof(UsbApi.USB_DESCRIPTOR_REQUEST));
                int totalLength = Math.Min((ushort)Marshal.ReadInt16(buffer, start + 2), BUFFER_SIZE - start);
                int offset = start;
                while (offset + 2 <= start + totalLength)
                {
                    int length = Marshal.ReadByte(buffer, offset);
                    if (length == 0)
                    {
                        break;
                    }
                    if (Marshal.ReadByte(buffer, offset + 1) == UsbApi.USB_INTERFACE_DESCRIPTOR_TYPE)
                    {
                        var descriptor = new UsbApi.USB_INTERFACE_DESCRIPTOR();
                        Marshal.PtrToStructure(buffer + offset, descriptor);
                        InterfaceDescriptor.Add(descriptor);
                    }
                    offset += length;
                }
            }
            finally
            {
                Marshal.FreeHGlobal(buffer);
            }
        }

        /// <summary>
        /// Sends a descriptor request to the hub for the device on the port; returns the buffer
        /// (request followed by the descriptor) or IntPtr.Zero. The caller frees the buffer.
        /// </summary>
        private static IntPtr RequestDescriptor(IntPtr hub, int port, short value, short languageId)
        {
            int requestSize = Marshal.SizeOf(typeof(UsbApi.USB_DESCRIPTOR_REQUEST));
            var request = new UsbApi.USB_DESCRIPTOR_REQUEST
            {
                ConnectionIndex = port,
                wValue = value,
                wIndex = languageId,
                wLength = (short)(BUFFER_SIZE - requestSize)
            };

            IntPtr buffer = Marshal.AllocHGlobal(BUFFER_SIZE);
            for (int i = 0; i < BUFFER_SIZE; i++)
            {
                Marshal.WriteByte(buffer, i, 0);
            }
            Marshal.StructureToPtr(request, buffer, false);
            int bytesReturned;
            if (!UsbApi.DeviceIoControl(hub, UsbApi.IOCTL_USB_GET_DESCRIPTOR_FROM_NODE_CONNECTION, buffer, BUFFER_SIZE, buffer, BUFFER_SIZE, out bytesReturned, IntPtr.Zero))
            {
                Marshal.FreeHGlobal(buffer);
                return IntPtr.Zero;
            }
            return buffer;
        }

        private static string GetDriverKeyName(IntPtr hub, int port)
        {
            string result = null;
            var keyName = new UsbApi.USB_NODE_CONNECTION_DRIVERKEY_NAME { ConnectionIndex = port };
            int size = Marshal.SizeOf(keyName);
            IntPtr buffer = Marshal.AllocHGlobal(size);
            try
            {
                Marshal.StructureToPtr(keyName, buffer, false);
                int bytesReturned;
                if (UsbApi.DeviceIoControl(hub, UsbApi.IOCTL_USB_GET_NODE_CONNECTION_DRIVERKEY_NAME, buffer, size, buffer, size, out bytesReturned, IntPtr.Zero))
                {
                    keyName = (UsbApi.USB_NODE_CONNECTION_DRIVERKEY_NAME)Marshal.PtrToStructure(buffer, typeof(UsbApi.USB_NODE_CONNECTION_DRIVERKEY_NAME));
                    result = keyName.DriverKeyName;
                }
            }
            finally
            {
                Marshal.FreeHGlobal(buffer);
            }
            return result;
        }

        /// <summary>
        /// Finds the present USB device whose driver key is the one the hub reported and returns
        /// its device instance id, such as USB\VID_0781&amp;PID_5567\1234.
        /// </summary>
        private static string GetInstanceId(string driverKey)
        {
            if (string.IsNullOrEmpty(driverKey))
            {
                return null;
            }

            string result = null;
            IntPtr devices = UsbApi.SetupDiGetClassDevs(IntPtr.Zero, "USB", IntPtr.Zero, UsbApi.SetupDiGetClassDevsFlags.AllClasses | UsbApi.SetupDiGetClassDevsFlags.Present);
            if (devices == UsbApi.INVALID_HANDLE_VALUE)
            {
                return null;
            }

            IntPtr buffer = Marshal.AllocHGlobal(BUFFER_SIZE);
            try
            {
                var devInfo = new UsbApi.SP_DEVINFO_DATA();
                devInfo.cbSize = Marshal.SizeOf(devInfo);
                for (int i = 0; result == null && UsbApi.SetupDiEnumDeviceInfo(devices, i, ref devInfo); i++)
                {
                    int regType;
                    int requiredSize;
                    if (UsbApi.SetupDiGetDeviceRegistryProperty(devices, ref devInfo, UsbApi.SPDRP_DRIVER, out regType, buffer, BUFFER_SIZE, out requiredSize)
                        && string.Equals(Marshal.PtrToStringAuto(buffer), driverKey, StringComparison.OrdinalIgnoreCase))
                    {
                        var instanceId = new StringBuilder(UsbApi.MAXIMUM_USB_STRING_LENGTH);
                        if (UsbApi.SetupDiGetDeviceInstanceId(devices, ref devInfo, instanceId, instanceId.Capacity, out requiredSize))
                        {
                            result = instanceId.ToString();
                        }
                    }
                }
            }
            finally
            {
                Marshal.FreeHGlobal(buffer);
                UsbApi.SetupDiDestroyDeviceInfoList(devices);
            }
            return result;
        }
    }
}
