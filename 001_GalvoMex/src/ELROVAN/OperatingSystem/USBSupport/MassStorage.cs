using ELROVAN.OperatingSystem.USBSupport.USB;
using System;
using System.Collections.Generic;
using System.Management;
using System.Runtime.InteropServices;

namespace ELROVAN.OperatingSystem.USBSupport
{
    // Represents a USB mass storage device
    public class MassStorageDevice
    {
        // The Instance ID of the device
        public string InstanceID { get; set; }
        // The Vendor Name
        public string Vendor { get; set; }
        // The Product Name
        public string Product { get; set; }
        // The Serial Number
        public string SerialNumber { get; set; }
        // Technical: Vendor ID
        public int VendorID { get; set; }
        // Manufacturer
        public string Manufacturer { get; set; }
		// Technical: The vendor ID in hex.
		public string VendorIDHex {
			get {
				int value = this.VendorID;
				string hex = value.ToString(dl.vr(41878));
				return hex;
			}
		}
		// Technical: Product ID
		public int ProductID { get; set; }
		// Technical: The Product ID in hex.
		public string ProductIDHex {
			get {
				int value = this.ProductID;
				string hex = value.ToString(dl.vr(41878));
				return hex;
			}
		}
	}
	/// <summary>
	/// Enumerates USB mass storage devices and maps drive letters to USB instance IDs.
	/// </summary>
	public static class USBManager
	{
        public static string GetInstanceIDForDrive(char driveletter)
        {
            var x = FindInstanceID(driveletter);
            return x;
        }
		// Finds the instance ID for a given drive letter; null if not found
		private static string FindInstanceID(char driveletter)
		{
			// Instance ID returned when nothing suitable is found
			string notFound = null;
			// Device of interest's Instance ID
			string deviceId = string.Empty;

			// Device number of the drive letter
			int driveNumber = USB.Device.GetDeviceNumber(string.Format(dl.vr(50340), driveletter));
			// A negative number means the drive letter could not be resolved, so no enumeration is
			// attempted.
			if (driveNumber < 0)
				return notFound;

			Guid diskInterfaceGuid = new Guid(dl.vr(50355));

			// Device info for devices on system
			IntPtr deviceInfo;
			bool success;
			UsbApi.SP_DEVICE_INTERFACE_DATA deviceInterfaceData = new UsbApi.SP_DEVICE_INTERFACE_DATA();
			bool resultData;
			UsbApi.SP_DEVINFO_DATA data = new UsbApi.SP_DEVINFO_DATA();

			// Details about a device
			UsbApi.SP_DEVICE_INTERFACE_DETAIL_DATA deviceInterfaceDetailData = new UsbApi.SP_DEVICE_INTERFACE_DETAIL_DATA();
			int requredSize = 0;
			int bufferSize = 2048;

			// Device info and details of device of interest
			deviceInfo = UsbApi.SetupDiGetClassDevs(ref diskInterfaceGuid, 0, IntPtr.Zero, 18);
			success = deviceInfo != UsbApi.INVALID_HANDLE_VALUE;
			if (success)
			{
				bool getResult = true;
				// Enumeration stops only when SetupDiEnumDeviceInterfaces returns false, so a
				// device whose details can't be read is skipped rather than ending the search.
				for (int devIndex = 0; getResult; ++devIndex)
				{
					resultData = false;

					// The structs are recreated each pass so no field from the previous interface
					// leaks into the next call.
					deviceInterfaceData = new UsbApi.SP_DEVICE_INTERFACE_DATA();
					deviceInterfaceData.cbSize = Marshal.SizeOf(deviceInterfaceData);

					data = new UsbApi.SP_DEVINFO_DATA();
					data.cbSize = Marshal.SizeOf(data);

					// Setup struct to hold details of device
					deviceInterfaceDetailData = new UsbApi.SP_DEVICE_INTERFACE_DETAIL_DATA();
					// SP_DEVICE_INTERFACE_DETAIL_DATA's cbSize must be the size of the fixed
					// header, not of the managed struct: 4 bytes plus one character on 32-bit, and
					// 8 on 64-bit because of padding. A wrong value makes the detail call fail for
					// every device.
					deviceInterfaceDetailData.cbSize = (IntPtr.Size == 4) ? (4 + Marshal.SystemDefaultCharSize) : 8;

					// Does device have more interfaces?
					getResult = UsbApi.SetupDiEnumDeviceInterfaces(deviceInfo, IntPtr.Zero, ref diskInterfaceGuid, devIndex, ref deviceInterfaceData);
					// If more interfaces, get interface details
					if (getResult)
					{
						requredSize = 0;
						// Get device interface details
						resultData = UsbApi.SetupDiGetDeviceInterfaceDetail(deviceInfo, ref deviceInterfaceData, ref deviceInterfaceDetailData, bufferSize, ref requredSize, ref data);
						// Does device belong to the drive letter
						if (!resultData || USB.Device.GetDeviceNumber(deviceInterfaceDetailData.DevicePath) != driveNumber)
						{
							continue;
						}
						IntPtr pntrParent, pntrLocation;
						// The disk's instance ID is the storage node; its parent is the USB device
						// whose ID is wanted.
						UsbApi.CM_Get_Parent(out pntrParent, data.DevInst, 0);
						// The buffer is freed right after the string is copied out, since the loop
						// breaks next.
						pntrLocation = Marshal.AllocHGlobal(bufferSize);
						UsbApi.CM_Get_Device_ID(pntrParent, pntrLocation, bufferSize, 0);
						deviceId = Marshal.PtrToStringAuto(pntrLocation);
						Marshal.FreeHGlobal(pntrLocation);
						break;
					}
				}

				// The device info list is released whether or not a match was found.
				UsbApi.SetupDiDestroyDeviceInfoList(deviceInfo);
			}

			// Return found instance ID
			return (deviceId != null && deviceId.StartsWith(dl.vr(50326)) ? deviceId : notFound);
		}

        /// <summary>
        /// Walks every controller and hub; if enumeration throws, the devices collected so far are
        /// still returned.
        /// </summary>
        public static List<MassStorageDevice> GetConnectedMassStorageDevices()
		{
			UsbBus bus = new UsbBus();
			List<USB.Device> devices = new List<USB.Device>();

			try
			{
				foreach (var usbController in bus.Controller)
				{
					foreach (var hub in usbController.Hubs)
					{
						GetMassStorageDevicesFromHub(hub, devices);
					}
				}
			}
			catch (Exception ex)
			{
				Core.ExceptionHandler.HandleException(ex);
			}
			
			// Vendor and Manufacturer both take the device's manufacturer string.
			var massStorageDevices = new List<MassStorageDevice>(
				devices.ConvertAll((a) => new MassStorageDevice()
									{
										InstanceID = a.InstanceId,
										Product = a.Product,
										ProductID = a.DeviceDescriptor.idProduct,
										Vendor = a.Manufacturer,
										VendorID = a.DeviceDescriptor.idVendor,
										SerialNumber = a.SerialNumber,
										Manufacturer = a.Manufacturer
									}));

			return massStorageDevices;
		}
        /// <summary>
        /// Recurses into nested hubs, so devices behind chained hubs are included.
        /// </summary>
        private static void GetMassStorageDevicesFromHub(UsbHub hub, List<USB.Device> devices)
        {
            foreach (var device in hub.Devices)
            {
                if (device == null)
                    continue;

                if (device is UsbHub)
                {
                    GetMassStorageDevicesFromHub(device as UsbHub, devices);
                }
                else
                {
                    if (!device.IsConnected)
                        continue;
                    // Mass storage devices declare their class per interface, so only devices with
                    // an unspecified device class are considered.
                    if (device.DeviceDescriptor.bDeviceClass != UsbApi.UsbDeviceClass.UnspecifiedDevice)
                        continue;

                    // Only the first interface is checked for the mass storage class.
                    bool isConnected = device.InterfaceDescriptor != null && device.InterfaceDescriptor.Count > 0 && device.InterfaceDescriptor[0].bInterfaceClass == UsbApi.UsbDeviceClass.MassStorageInterface;

                    if (!isConnected)
                        continue;

                    devices.Add(device);
                }
            }
        }


    }
	
}
