/*
 * Opens a hub device path, asks the driver through DeviceIoControl about one port's connection,
 * and turns the reply into a device object. A connected hub becomes a UsbHub reached through its
 * own node name, and any other connected device becomes a UsbDevice holding the port index. An
 * empty port, or a failed connection query, gives a UsbDevice with no descriptor. The unmanaged
 * buffer and the handle are released in the finally block on every path, and null is returned when
 * the path cannot be opened or a hub's name query fails.
 */
using System;
using System.Runtime.InteropServices;

namespace ELROVAN.OperatingSystem.USBSupport.USB
{
    /// <summary>
    /// Build a <seealso cref="Device" /> object from the information in a device
    /// path and the connection index.
    /// </summary>
    static class DeviceFactory
    {
        /// <summary>
        /// portCount is used as the connection index of the port being queried on the hub named by
        /// devicePath; parent is handed to whichever device object gets built.
        /// </summary>
        internal static Device BuildDevice(Device parent, int portCount, string devicePath)
        {
            // These start empty so the finally block can tell which resources were actually
            // acquired before an exception or early exit.
            IntPtr hostController = IntPtr.Zero;
            IntPtr pBuf = IntPtr.Zero;
            Device dev = null;
            bool isDeviceConnected = false;

            try
            {
                hostController = UsbApi.CreateFile(devicePath,
                                                   UsbApi.GENERIC_WRITE,
                                                   UsbApi.FILE_SHARE_WRITE,
                                                   IntPtr.Zero,
                                                   UsbApi.OPEN_EXISTING,
                                                   0,
                                                   IntPtr.Zero);

                // When the open fails, dev stays null and the method returns null.
                if (hostController != UsbApi.INVALID_HANDLE_VALUE)
                {
                    UsbApi.USB_NODE_CONNECTION_INFORMATION_EX connectionInfo =
                        new UsbApi.USB_NODE_CONNECTION_INFORMATION_EX();
                    connectionInfo.ConnectionIndex = portCount;

                    int nBytes = Marshal.SizeOf(typeof(UsbApi.USB_NODE_CONNECTION_INFORMATION_EX));
                    int nBytesReturned;

                    // One buffer serves as both input and output of the ioctl: the driver reads
                    // ConnectionIndex from it and writes the filled structure back into the same
                    // memory.
                    pBuf = Marshal.AllocHGlobal(nBytes);
                    Marshal.StructureToPtr(connectionInfo, pBuf, true);

                    bool success = UsbApi.DeviceIoControl(hostController,
                                                          UsbApi.IOCTL_USB_GET_NODE_CONNECTION_INFORMATION_EX,
                                                          pBuf,
                                                          nBytes,
                                                          pBuf,
                                                          nBytes,
                                                          out nBytesReturned,
                                                          IntPtr.Zero);

                    if (success)
                    {
                        // The driver's answer has to be copied back out of unmanaged memory, since
                        // the managed connectionInfo still holds only the index that was sent.
                        connectionInfo = (UsbApi.USB_NODE_CONNECTION_INFORMATION_EX)
                                         Marshal.PtrToStructure(pBuf, typeof(UsbApi.USB_NODE_CONNECTION_INFORMATION_EX));

                        isDeviceConnected = connectionInfo.ConnectionStatus ==
                                            UsbApi.USB_CONNECTION_STATUS.DeviceConnected;
                    }

                    // A failed first ioctl leaves isDeviceConnected false, so it takes the same
                    // path as an empty port.
                    if (isDeviceConnected)
                    {
                        if (connectionInfo.DeviceDescriptor.bDeviceClass == UsbApi.UsbDeviceClass.HubDevice)
                        {  // this device is a hub.
                            UsbApi.USB_NODE_CONNECTION_NAME nameInfo = new UsbApi.USB_NODE_CONNECTION_NAME();
                            nBytes = Marshal.SizeOf(typeof(UsbApi.USB_NODE_CONNECTION_NAME));

                            // The buffer is sized for the connection-information structure, so it
                            // is freed and allocated again at the name structure's size; clearing
                            // pBuf in between keeps the finally block from freeing it twice if the
                            // new allocation throws.
                            Marshal.FreeHGlobal(pBuf);
                            pBuf = IntPtr.Zero;
                            pBuf = Marshal.AllocHGlobal(nBytes);

                            Marshal.StructureToPtr(connectionInfo, pBuf, true);

                            success = UsbApi.DeviceIoControl(hostController,
                                                             UsbApi.IOCTL_USB_GET_NODE_CONNECTION_NAME,
                                                             pBuf,
                                                             nBytes,
                                                             pBuf,
                                                             nBytes,
                                                             out nBytesReturned,
                                                             IntPtr.Zero);

                            if (success)
                            {
                                nameInfo = (UsbApi.USB_NODE_CONNECTION_NAME)
                                           Marshal.PtrToStructure(pBuf, typeof(UsbApi.USB_NODE_CONNECTION_NAME));

                                // Prefixing the reported node name with \\.\ makes a Win32 device
                                // path that CreateFile can open when the hub's own ports are
                                // enumerated.
                                string hubDevicePath = "\\\\.\\" + nameInfo.NodeName;

                                dev = new UsbHub(parent,
                                                 connectionInfo.DeviceDescriptor,
                                                 hubDevicePath);

                                dev.NodeConnectionInfo = connectionInfo;
                            }
                        }
                        else
                        {
                            // A non-hub keeps the parent's devicePath and its port index, since it
                            // has no node name of its own.
                            dev = new UsbDevice(parent,
                                                connectionInfo.DeviceDescriptor,
                                                portCount, devicePath);

                            dev.NodeConnectionInfo = connectionInfo;
                        }
                    }
                    else
                    {
                        // No device connected to this port.
                        dev = new UsbDevice(parent, null, portCount);

                        // The connection information is still attached here, so callers can read
                        // the port's reported status.
                        dev.NodeConnectionInfo = connectionInfo;
                    }
                }
            }
            finally
            {
                if (pBuf != IntPtr.Zero)
                    Marshal.FreeHGlobal(pBuf);

                if (hostController != IntPtr.Zero)
                    UsbApi.CloseHandle(hostController);
            }

            // dev is null when the handle could not be opened or a hub's name could not be read.
            return dev;
        }
    }
}
