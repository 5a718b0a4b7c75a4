/*
 * Builds the object for one hub port. It opens the hub at devicePath, asks the driver for that
 * port's connection information through DeviceIoControl, and picks a type from the answer: a
 * connected hub-class device becomes a UsbHub, any other connected device becomes a UsbDevice, and
 * an unconnected port becomes a UsbDevice with a null descriptor. The native buffer and handle are
 * released in the finally block.
 */
namespace ELROVAN.OperatingSystem.USBSupport.USB
{
    using System;
    using System.Runtime.InteropServices;

    internal static class DeviceFactory
    {
        /// <summary>
        /// portCount is written into ConnectionIndex, so it selects which port of the hub at
        /// devicePath is queried.
        /// </summary>
        internal static Device BuildDevice(Device parent, int portCount, string devicePath)
        {
            IntPtr handle = IntPtr.Zero;
            IntPtr buffer = IntPtr.Zero;
            Device device = null;
            // Stays false when the connection query fails, so a failed query falls through to the
            // empty-port branch.
            bool isConnected = false;
            try
            {
                handle = UsbApi.CreateFile(devicePath, 0x40000000, 2, IntPtr.Zero, 3, 0, IntPtr.Zero);
                if (handle != UsbApi.INVALID_HANDLE_VALUE)
                {
                    int bytesRequested = Marshal.SizeOf(typeof(UsbApi.USB_NODE_CONNECTION_INFORMATION_EX));
                    buffer = Marshal.AllocHGlobal(bytesRequested);
                    UsbApi.USB_NODE_CONNECTION_INFORMATION_EX nodeConnection = new UsbApi.USB_NODE_CONNECTION_INFORMATION_EX();
                    nodeConnection.ConnectionIndex = portCount;
                    // The same unmanaged buffer serves as both the input and the output of the
                    // query, which is why its size is passed twice.
                    Marshal.StructureToPtr(nodeConnection, buffer, true);
                    int bytesReturned;
                    if (UsbApi.DeviceIoControl(handle, 0x220448, buffer, bytesRequested, buffer, bytesRequested, out bytesReturned, IntPtr.Zero))
                    {
                        // Only on success is the struct overwritten with the driver's data;
                        // otherwise nodeConnection holds just the port index.
                        nodeConnection = (UsbApi.USB_NODE_CONNECTION_INFORMATION_EX) Marshal.PtrToStructure(buffer, typeof(UsbApi.USB_NODE_CONNECTION_INFORMATION_EX));
                        isConnected = nodeConnection.ConnectionStatus == UsbApi.USB_CONNECTION_STATUS.DeviceConnected;
                    }

                    if (isConnected)
                    {
                        if (nodeConnection.DeviceDescriptor.bDeviceClass == UsbApi.UsbDeviceClass.HubDevice)
                        {
                            bytesRequested = Marshal.SizeOf(typeof(UsbApi.USB_NODE_CONNECTION_NAME));
                            // The first buffer is freed before the second allocation so it is not
                            // leaked, and it is zeroed so the finally block cannot free it twice
                            // if the allocation throws.
                            Marshal.FreeHGlobal(buffer);
                            buffer = IntPtr.Zero;
                            buffer = Marshal.AllocHGlobal(bytesRequested);
                            UsbApi.USB_NODE_CONNECTION_NAME connectionName = new UsbApi.USB_NODE_CONNECTION_NAME();
                            Marshal.StructureToPtr(nodeConnection, buffer, true);
                            if (UsbApi.DeviceIoControl(handle, 0x220414, buffer, bytesRequested, buffer, bytesRequested, out bytesReturned, IntPtr.Zero))
                            {
                                connectionName = (UsbApi.USB_NODE_CONNECTION_NAME) Marshal.PtrToStructure(buffer, typeof(UsbApi.USB_NODE_CONNECTION_NAME));
                                // The Win32 device prefix is added so the returned node name forms
                                // an openable path, e.g. "X" becomes "\\.\X".
                                string hubPath = "\\\\.\\" + connectionName.NodeName;
                                // If the name query fails, no hub is created and null is returned.
                                device = new UsbHub(parent, nodeConnection.DeviceDescriptor, hubPath);
                                device.NodeConnectionInfo = nodeConnection;
                            }
                        }
                        else
                        {
                            device = new UsbDevice(parent, nodeConnection.DeviceDescriptor, portCount, devicePath);
                            device.NodeConnectionInfo = nodeConnection;
                        }
                    }
                    else
                    {
                        // An empty or unreadable port still yields a device, with no descriptor,
                        // so callers can list it.
                        device = new UsbDevice(parent, (UsbApi.USB_DEVICE_DESCRIPTOR) null, portCount);
                        device.NodeConnectionInfo = nodeConnection;
                    }
                }
            }
            finally
            {
                // Runs on every path, including exceptions, so native memory and the hub handle
                // never outlive the call.
                if (buffer != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(buffer);
                }

                if (handle != IntPtr.Zero)
                {
                    UsbApi.CloseHandle(handle);
                }
            }

            // Null when the hub could not be opened or a hub's name query failed.
            return device;
        }
    }
}
