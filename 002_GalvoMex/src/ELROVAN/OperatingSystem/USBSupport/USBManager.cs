/*
 * Links USB mass storage hardware to Windows in two independent ways. One walks the USB bus tree
 * from each controller's hubs, keeps connected devices whose device class is unspecified and whose
 * first interface is mass storage, and turns them into MassStorageDevice records. The other maps a
 * drive letter to a device number, finds the disk interface with that same number through
 * SetupAPI, and returns the instance id of that disk's parent device if it is a USB id.
 */
namespace ELROVAN.OperatingSystem.USBSupport {
    using System;
    using System.Collections.Generic;
    using System.Runtime.InteropServices;
    using GalvoMex;
    using ELROVAN.OperatingSystem.USBSupport.USB;

    public static class USBManager {
        /// <summary>
        /// Gets the InstanceId for a drive letter
        /// </summary>
        /// <param name="driveletter">The drive letter</param>
        /// <returns>The instance id</returns>
        public static string GetInstanceIDForDrive(char driveletter) {
            string instanceID = null;

            // Returns null when the drive has no device number, no disk interface matches it, or
            // the matching disk's parent is not a USB device.
            instanceID = FindInstanceID(driveletter);

            return instanceID;
        }

        /// <summary>
        /// Get a list of all usb based mass storage devices
        /// </summary>
        /// <returns>A list of mass storage devices</returns>
        public static List<MassStorageDevice> GetConnectedMassStorageDevices() {
            UsbBus bus = new UsbBus();
            List<Device> storageDevices = new List<Device>();
            try {
                foreach (UsbController controller in bus.Controller) {
                    foreach (UsbHub hub in controller.Hubs) {
                        GetMassStorageDevicesFromHub(hub, storageDevices);
                    }
                }
            } catch (Exception x) {
                // A failure part way through the walk is reported here, and the devices gathered
                // before it are still converted and returned.
                ExceptionHandler.HandleException(x);
            }
            // Vendor and Manufacturer both receive the device's Manufacturer string, while both
            // numeric ids come from the device descriptor.
            return new List<MassStorageDevice>(storageDevices.ConvertAll<MassStorageDevice>(delegate (Device d) {
                MassStorageDevice massStorage = new MassStorageDevice() {
                    InstanceID = d.InstanceId,
                    Product = d.Product,
                    ProductID = d.DeviceDescriptor.idProduct,
                    Vendor = d.Manufacturer,
                    VendorID = d.DeviceDescriptor.idVendor,
                    SerialNumber = d.SerialNumber,
                    Manufacturer = d.Manufacturer
                };
                return massStorage;
            }));
        }

        /// <summary>
        /// Finds all mass storage devices connected to a hub or derivered hubs
        /// </summary>
        /// <param name="hub">The hub to search</param>
        /// <param name="devices">The list of devices</param>
        private static void GetMassStorageDevicesFromHub(UsbHub hub, List<Device> devices) {
            foreach (Device device in hub.Devices) {
                if (device != null) {
                    // Hubs are searched recursively and are never added to the list themselves, so
                    // nested hubs are covered at any depth.
                    if (device is UsbHub) {
                        GetMassStorageDevicesFromHub(device as UsbHub, devices);
                        continue;
                    } else if (device.IsConnected) {
                        // An unspecified device class means the class is declared per interface,
                        // and only the first interface is checked for mass storage.
                        if (device.DeviceDescriptor.bDeviceClass == UsbApi.UsbDeviceClass.UnspecifiedDevice) {
                            if (device.InterfaceDescriptor != null && device.InterfaceDescriptor.Count > 0 && device.InterfaceDescriptor[0].bInterfaceClass == UsbApi.UsbDeviceClass.MassStorageInterface) {
                                devices.Add(device);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Finds the instance id for a drive letter
        /// </summary>
        /// <param name="driveletter">The drive letter</param>
        /// <returns>The instance id</returns>
        private static string FindInstanceID(char driveletter) {
            IntPtr hDevInfo;
            bool success;
            UsbApi.SP_DEVICE_INTERFACE_DATA diData;
            UsbApi.SP_DEVINFO_DATA devInfo;
            UsbApi.SP_DEVICE_INTERFACE_DETAIL_DATA diDetail;
            int requiredLength;
            int length;
            bool result;
            IntPtr parentDevice;
            IntPtr buffer;
            string instanceID = string.Empty;
            int unitId;
            // The letter becomes a raw volume path, for example 'E' gives \\.\E:; a negative
            // number means the drive could not be resolved.
            unitId = Device.GetDeviceNumber(string.Format(@"\\.\{0}:", driveletter));
            if (unitId < 0) {
                return null;
            }
            Guid guidStorage = UsbApi.DeviceGuid.Disk;
            // Lists the interfaces of disk devices that are currently present.
            hDevInfo = UsbApi.SetupDiGetClassDevs(ref guidStorage, null, IntPtr.Zero, UsbApi.SetupDiGetClassDevsFlags.DeviceInterface | UsbApi.SetupDiGetClassDevsFlags.Present);
            success = hDevInfo != UsbApi.INVALID_HANDLE_VALUE;
            if (success) {
                int i = 0;
                // The loop ends when enumeration fails past the last interface, or through the
                // break when a match is found.
                do {
                    diData = new UsbApi.SP_DEVICE_INTERFACE_DATA();
                    diData.cbSize = Marshal.SizeOf(diData);
                    success = UsbApi.SetupDiEnumDeviceInterfaces(hDevInfo, IntPtr.Zero, ref guidStorage, i, ref diData);
                    if (success) {
                        devInfo = new UsbApi.SP_DEVINFO_DATA();
                        devInfo.cbSize = Marshal.SizeOf(devInfo);
                        diDetail = new UsbApi.SP_DEVICE_INTERFACE_DETAIL_DATA();
                        // cbSize must be the size of the native fixed header, not the managed
                        // struct: 4 plus one character on 32-bit processes, and 8 on 64-bit
                        // because of alignment.
                        diDetail.cbSize = IntPtr.Size == 4 ? 4 + Marshal.SystemDefaultCharSize : 8;
                        requiredLength = 0;
                        length = 2048;
                        // A failed detail call only skips this interface, and the loop moves on to
                        // the next index.
                        result = UsbApi.SetupDiGetDeviceInterfaceDetail(hDevInfo, ref diData, ref diDetail, length, ref requiredLength, ref devInfo);
                        if (result) {
                            // The disk whose device number equals the drive's number is the one
                            // that holds the drive letter.
                            if (Device.GetDeviceNumber(diDetail.DevicePath) == unitId) {
                                // For a USB disk, the parent devnode is the USB device, and its id
                                // is the one returned.
                                UsbApi.CM_Get_Parent(out parentDevice, devInfo.DevInst, 0);
                                // The id is read into an unmanaged buffer of the same 2048-byte
                                // length that is passed to CM_Get_Device_ID, and the buffer is
                                // freed right after it is copied to a string.
                                buffer = Marshal.AllocHGlobal(length);
                                UsbApi.CM_Get_Device_ID(parentDevice, buffer, length, 0);
                                instanceID = Marshal.PtrToStringAuto(buffer);
                                Marshal.FreeHGlobal(buffer);
                                break;
                            }
                        }
                    }
                    i++;
                } while (success);
                // The device info list is released whether the loop ends by a match or by running
                // out of interfaces.
                UsbApi.SetupDiDestroyDeviceInfoList(hDevInfo);
            }
            // If there was no match, instanceID is still empty and null is returned; a parent id
            // with any prefix other than USB\ also gives null.
            if (instanceID.StartsWith(@"USB\")) {
                return instanceID;
            }
            return null;
        }
    }
}
