using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using GalvoMex;

namespace ELROVAN.OperatingSystem.USBSupport.USB
{
    /// <summary>
    /// The present USB host controllers, each with its tree of hubs and devices, read when the bus
    /// is created.
    /// </summary>
    internal class UsbBus
    {
        public UsbBus()
        {
            Controller = new List<UsbController>();
            Guid hostControllerGuid = UsbApi.DeviceGuid.HostController;
            IntPtr devices = UsbApi.SetupDiGetClassDevs(ref hostControllerGuid, null, IntPtr.Zero, UsbApi.SetupDiGetClassDevsFlags.DeviceInterface | UsbApi.SetupDiGetClassDevsFlags.Present);
            if (devices == UsbApi.INVALID_HANDLE_VALUE)
            {
                return;
            }

            try
            {
                var interfaceData = new UsbApi.SP_DEVICE_INTERFACE_DATA();
                interfaceData.cbSize = Marshal.SizeOf(interfaceData);
                for (int i = 0; UsbApi.SetupDiEnumDeviceInterfaces(devices, IntPtr.Zero, ref hostControllerGuid, i, ref interfaceData); i++)
                {
                    var devInfo = new UsbApi.SP_DEVINFO_DATA();
                    devInfo.cbSize = Marshal.SizeOf(devInfo);
                    var detail = new UsbApi.SP_DEVICE_INTERFACE_DETAIL_DATA();
                    detail.cbSize = IntPtr.Size == 4 ? 4 + Marshal.SystemDefaultCharSize : 8;
                    int requiredSize = 0;
                    if (UsbApi.SetupDiGetDeviceInterfaceDetail(devices, ref interfaceData, ref detail, Marshal.SizeOf(detail), ref requiredSize, ref devInfo))
                    {
                        try
                        {
                            Controller.Add(new UsbController(i, detail.DevicePath));
                        }
                        catch (Exception ex)
                        {
                            ExceptionHandler.HandleException(ex);
                        }
                    }
                }
            }
            finally
            {
                UsbApi.SetupDiDestroyDeviceInfoList(devices);
            }
        }

        public List<UsbController> Controller { get; private set; }
    }
}
