using System;

namespace ELROVAN.OperatingSystem.USBSupport
{
     /// <summary>
     /// This is a plain data holder with no validation. Every string may be null until it is
     /// assigned.
     /// </summary>
     public class MassStorageDevice
    {
        /// <summary>
        /// Drive Instance ID
        /// </summary>
        public string InstanceID { get; set; }
        /// <summary>
        /// Drive Vendor
        /// </summary>
        public string Vendor { get; set; }
        /// <summary>
        /// Drive Product
        /// </summary>
        public string Product { get; set; }
        /// <summary>
        /// Drive SerialNumber
        /// </summary>
        public string SerialNumber { get; set; }
        /// <summary>
        /// Drive VendorID
        /// </summary>
        public Int32 VendorID { get; set; }
        public string VendorIDHex
        {
            get
            {
                Int32 hexVal;
                string hexStr;
                hexVal = this.VendorID;
                // "X2" pads to at least two hex digits and does not truncate. For example, 0x781
                // gives "781" and 10 gives "0A".
                hexStr = hexVal.ToString("X2");
                return hexStr;
            }
        }
        /// <summary>
        /// Drive ProductID
        /// </summary>
        public Int32 ProductID { get; set; }
        public string ProductIDHex
        {
            get
            {
                Int32 hexVal;
                string hexStr;
                hexVal = this.ProductID;
                // This uses the same formatting as VendorIDHex, so 0x5567 gives "5567". A negative
                // value shows as eight hex digits of two's complement.
                hexStr = hexVal.ToString("X2");
                return hexStr;
            }
        }
        /// <summary>
        /// Drive Manufacturer
        /// </summary>
        public string Manufacturer { get; set; }
    }
}
