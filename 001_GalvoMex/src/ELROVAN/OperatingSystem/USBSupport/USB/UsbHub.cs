/*
 * Builds the device node for a USB hub by querying the hub through DeviceIoControl, then building
 * one child device per port. The constructor opens the given path and asks for a root hub name. If
 * a name comes back, the hub is marked as the root hub and its description and path are replaced.
 * It then opens the resulting path to read node information, whose setter derives the bus-powered
 * flag and port count. Ports 1 through PortCount are passed to DeviceFactory.BuildDevice and added
 * to SubDevices, and a port whose build throws is skipped.
 */
using System;
using System.Runtime.InteropServices;

namespace ELROVAN.OperatingSystem.USBSupport.USB
{
    /// <summary>
    ///     UsbHub class
    /// </summary>
    internal class UsbHub : Device
    {
        /// <summary>
        ///     Is bus powered
        /// </summary>
        private bool _isBusPowered;

        /// <summary>
        ///     Is the root hub
        /// </summary>
        private readonly bool _isRootHub;

        /// <summary>
        ///     Node information
        /// </summary>
        private UsbApi.USB_NODE_INFORMATION _nodeInformation;

        /// <summary>
        ///     Port count
        /// </summary>
        private int _portCount = -1;

        /// <summary>
        ///     Gets the amount of ports on the hub
        /// </summary>
        public int PortCount => _portCount;

        /// <summary>
        ///     Gets if USB hub is bus powered
        /// </summary>
        public bool IsBusPowered => _isBusPowered;

        /// <summary>
        ///     Gets if the USB hub is the root hub
        /// </summary>
        public bool IsRootHub => _isRootHub;

        /// <summary>
        ///     Gets the USB node information
        /// </summary>
        public UsbApi.USB_NODE_INFORMATION NodeInformation
        {
            get { return _nodeInformation; }
            set
            {
                _nodeInformation = value;
                // Setting NodeInformation is the only place the bus-powered flag and the port
                // count change, so both always match the stored structure.
                _isBusPowered = Convert.ToBoolean(_nodeInformation.HubInformation.HubIsBusPowered);
                // For example, a hub descriptor with bNumberOfPorts of 4 gives PortCount 4, which
                // the constructor's port loop then walks.
                _portCount = _nodeInformation.HubInformation.HubDescriptor.bNumberOfPorts;
            }
        }

        /// <summary>
        ///     UsbHub constructor
        /// </summary>
        /// <param name="parent">parent</param>
        /// <param name="deviceDescriptor">the device descriptor</param>
        /// <param name="devicePath">the device path</param>
        public UsbHub(Device parent, UsbApi.USB_DEVICE_DESCRIPTOR deviceDescriptor, string devicePath)
            : base(parent, deviceDescriptor, -1, devicePath)
        {
            // These are the defaults for a non-root hub; the root hub branch below overwrites
            // both.
            DeviceDescription = dl.vr(50271);
            DevicePath = devicePath;

            var handleHubDevice = UsbApi.CreateFile(devicePath, UsbApi.GENERIC_WRITE, UsbApi.FILE_SHARE_WRITE,
                IntPtr.Zero, UsbApi.OPEN_EXISTING, 0, IntPtr.Zero);
            try
            {
                if (handleHubDevice == UsbApi.INVALID_HANDLE_VALUE)
                    throw new Exception(dl.vr(50230));
                UsbApi.USB_ROOT_HUB_NAME hubName;
                // The same buffer and size serve as input and output; the call replaces nBytes
                // with the number of bytes returned.
                var nBytes = Marshal.SizeOf(hubName = new UsbApi.USB_ROOT_HUB_NAME());
                var ptrHubName = Marshal.AllocHGlobal(nBytes);

                if (UsbApi.DeviceIoControl(handleHubDevice, UsbApi.IOCTL_USB_GET_ROOT_HUB_NAME, ptrHubName,
                    nBytes, ptrHubName, nBytes, out nBytes, IntPtr.Zero))
                {
                    hubName = (UsbApi.USB_ROOT_HUB_NAME) Marshal.PtrToStructure(ptrHubName,
                        typeof (UsbApi.USB_ROOT_HUB_NAME));
                    // A positive ActualLength means the driver reported a root hub name, and that
                    // alone marks this hub as the root.
                    if (hubName.ActualLength > 0)
                    {
                        _isRootHub = true;
                        DeviceDescription = dl.vr(50222);
                        DevicePath = dl.vr(42878) + hubName.RootHubName;
                    }
                }
                Marshal.FreeHGlobal(ptrHubName);

                // For a root hub this opens the rebuilt path, not the constructor argument.
                var handleChildDevice = UsbApi.CreateFile(DevicePath, UsbApi.GENERIC_WRITE, UsbApi.FILE_SHARE_WRITE,
                    IntPtr.Zero, UsbApi.OPEN_EXISTING, 0, IntPtr.Zero);
                if (handleChildDevice != UsbApi.INVALID_HANDLE_VALUE)
                {
                    // NodeType is set before the call and copied into the unmanaged buffer by
                    // StructureToPtr, so the request asks for hub node data.
                    var nodeInfo = new UsbApi.USB_NODE_INFORMATION {NodeType = UsbApi.USB_HUB_NODE.UsbHub};
                    nBytes = Marshal.SizeOf(nodeInfo);
                    var ptrNodeInfo = Marshal.AllocHGlobal(nBytes);
                    Marshal.StructureToPtr(nodeInfo, ptrNodeInfo, true);
                    var haveInfo = UsbApi.DeviceIoControl(handleChildDevice, UsbApi.IOCTL_USB_GET_NODE_INFORMATION,
                        ptrNodeInfo, nBytes, ptrNodeInfo, nBytes, out nBytes, IntPtr.Zero);
                    // If the query fails, NodeInformation is never assigned, so PortCount stays -1
                    // and the port loop below runs zero times.
                    if (haveInfo)
                    {
                        NodeInformation = (UsbApi.USB_NODE_INFORMATION) Marshal.PtrToStructure(ptrNodeInfo,
                            typeof (UsbApi.USB_NODE_INFORMATION));
                    }
                    Marshal.FreeHGlobal(ptrNodeInfo);
                    UsbApi.CloseHandle(handleChildDevice);
                }
                // Port numbers start at 1 and include PortCount, so a 4-port hub builds ports 1,
                // 2, 3 and 4.
                for (var p = 1; p <= PortCount; p++)
                {
                    try
                    {
                        var subItem = DeviceFactory.BuildDevice(this, p, DevicePath);
                        SubDevices.Add(subItem);
                    }
                    catch (Exception)
                    {
                        // ignored
                    }
                }
            }
            finally
            {
                // Because this is a finally block, the hub handle is closed even when the
                // constructor throws part way.
                if (handleHubDevice != IntPtr.Zero)
                    UsbApi.CloseHandle(handleHubDevice);
            }
        }
    }
}
