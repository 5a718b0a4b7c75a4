/*
 * Identifies a USB hub and builds the device tree below it. The constructor opens the hub by its
 * path and asks the driver for a root hub name; if one is returned, it switches DevicePath to that
 * name. It then opens DevicePath to read hub node information, taking the bus-power flag and port
 * count from it. Finally it asks DeviceFactory for one child device per port.
 */
using System;
using System.Runtime.InteropServices;

namespace ELROVAN.OperatingSystem.USBSupport.USB
{
    internal class UsbHub : Device
    {
        /// <summary>
        /// Stays -1 unless the node information query succeeds, in which case the port loop runs
        /// zero times and no children are built.
        /// </summary>
        private int _portCount = -1;
        private bool _isBusPowered;
        /// <summary>
        /// Set only in the constructor, and only when the root hub name query returns a nonzero
        /// ActualLength.
        /// </summary>
        private readonly bool _isRootHub;
        private UsbApi.USB_NODE_INFORMATION _nodeInformation;

        public int PortCount
        {
            get { return _portCount; }
        }

        public bool IsBusPowered
        {
            get { return _isBusPowered; }
        }

        public bool IsRootHub
        {
            get { return _isRootHub; }
        }

        public UsbApi.USB_NODE_INFORMATION NodeInformation
        {
            get { return _nodeInformation; }
        }

        public UsbHub(Device parent,
            UsbApi.USB_DEVICE_DESCRIPTOR deviceDescriptor,
            string devicePath)
            : base(parent, deviceDescriptor, -1, devicePath)
        {
            DeviceDescription = "USB Hub";
            DevicePath = devicePath;

            var handleHubDevice = UsbApi.CreateFile(devicePath, 0x40000000u,
                (UInt32)UsbApi.FILE_SHARE_WRITE, IntPtr.Zero, (UInt32)UsbApi.OPEN_EXISTING, 0, IntPtr.Zero);
            try
            {
                if (handleHubDevice != UsbApi.INVALID_HANDLE_VALUE)
                {
                    var usbRootHubName = new UsbApi.USB_ROOT_HUB_NAME();

                    // One unmanaged buffer, sized to the managed struct, serves as both input and
                    // output of the IOCTL; nbytes is then overwritten with the count of bytes
                    // returned.
                    var nbytes = Marshal.SizeOf(usbRootHubName);

                    var ptrNameBuffer = Marshal.AllocHGlobal(nbytes);

                    var success = UsbApi.DeviceIoControl(handleHubDevice, UsbApi.IOCTL_USB_GET_ROOT_HUB_NAME,
                        ptrNameBuffer, nbytes, ptrNameBuffer, nbytes, out nbytes, IntPtr.Zero);
                    if (success)
                    {
                        usbRootHubName = (UsbApi.USB_ROOT_HUB_NAME)Marshal.PtrToStructure(ptrNameBuffer, typeof(UsbApi.USB_ROOT_HUB_NAME));
                        // A nonzero name length marks a root hub; prefixing the returned name with
                        // "\\.\" makes the second open below target the root hub rather than the
                        // path passed in.
                        if (usbRootHubName.ActualLength > 0)
                        {
                            _isRootHub = true;
                            DeviceDescription = "USB Root Hub";
                            DevicePath = "\\\\.\\" + usbRootHubName.RootHubName;
                        }
                    }

                    Marshal.FreeHGlobal(ptrNameBuffer);

                    // DevicePath here is either the original path or the root hub path set above,
                    // so node information comes from whichever was chosen.
                    var handleHubInstance = UsbApi.CreateFile(DevicePath, 0x40000000u,
                        (UInt32)UsbApi.FILE_SHARE_WRITE, IntPtr.Zero, (UInt32)UsbApi.OPEN_EXISTING, 0, IntPtr.Zero);

                    if (handleHubInstance != UsbApi.INVALID_HANDLE_VALUE)
                    {
                        IntPtr ptrNodeInformation;

                        // NodeType is filled in and copied to the buffer before the call because
                        // the same buffer is the IOCTL's input.
                        var hubInformation = new UsbApi.USB_NODE_INFORMATION
                        {
                            NodeType = UsbApi.USB_HUB_NODE.UsbHub
                        };
                        nbytes = Marshal.SizeOf(hubInformation);
                        ptrNodeInformation = Marshal.AllocHGlobal(nbytes);

                        Marshal.StructureToPtr(hubInformation, ptrNodeInformation, true);

                        success = UsbApi.DeviceIoControl(handleHubInstance,
                            UsbApi.IOCTL_USB_GET_NODE_INFORMATION, ptrNodeInformation, nbytes, ptrNodeInformation, nbytes,
                            out nbytes, IntPtr.Zero);

                        if (success)
                        {
                            _nodeInformation =
                                (UsbApi.USB_NODE_INFORMATION)Marshal.PtrToStructure(ptrNodeInformation, typeof(UsbApi.USB_NODE_INFORMATION));
                            _isBusPowered = Convert.ToBoolean(_nodeInformation.HubInformation.HubIsBusPowered);
                            // For example, a descriptor reporting 4 ports makes the loop below
                            // build children for ports 1 through 4.
                            _portCount = _nodeInformation.HubInformation.HubDescriptor.bNumberOfPorts;
                        }

                        Marshal.FreeHGlobal(ptrNodeInformation);

                        UsbApi.CloseHandle(handleHubInstance);
                    }

                    // Port numbers start at 1. A failure on one port is swallowed so the remaining
                    // ports are still built.
                    for (var i = 1; i <= PortCount; i++)
                    {
                        try
                        {
                            SubDevices.Add(DeviceFactory.BuildDevice(this, i, DevicePath));
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
                else
                {
                    throw new Exception("Failed to get a handle to a USB hub instance.");
                }
            }
            finally
            {
                // Runs whether construction finished or threw, so the first handle is closed on
                // both paths.
                if (handleHubDevice != IntPtr.Zero)
                {
                    UsbApi.CloseHandle(handleHubDevice);
                }
            }
        }
    }
}
