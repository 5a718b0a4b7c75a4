/*
 * Extension method that formats a PhysicalAddress as uppercase two-digit hex bytes joined by a
 * chosen delimiter, and returns "-" for a null or None address; MACAddress.ToString relies on it.
 */
using System;
using System.Net.NetworkInformation;

namespace ELROVAN.OperatingSystem.Networking {
    public static class Converter {
        public static string ConvertToMAC(this PhysicalAddress address, char delimiter) {
            var macAddress = string.Empty;
            if (address != null && address != PhysicalAddress.None)
            {
                var bytes = address.GetAddressBytes();
                int index = 0;
                bool flag = false;
                while (index < bytes.Length) {
                    // True for every byte except the last, so {0x00,0x1A,0x2B} with ':' gives
                    // "00:1A:2B" with no trailing delimiter.
                    flag = index != bytes.Length - 1;
                    macAddress += bytes[index].ToString("X2");

                    if (flag) {
                        macAddress += delimiter.ToString();
                    }

                    index++;
                }
            }
            else {
                macAddress = "-";
            }
            return macAddress;
        }
    }
}
