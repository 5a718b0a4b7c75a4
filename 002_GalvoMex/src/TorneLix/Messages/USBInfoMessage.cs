/*
 * Carries the USB devices seen on one side of the link as a message. Each USBInfo record writes
 * its six strings in a fixed order, and the message hands the whole list to SerializationHelper's
 * list helpers for the binary payload. CreateExtendedProperties also builds a small XML summary of
 * the same list into ExtendedProperties.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml;
using GalvoMex;


namespace TorneLix.Messages
{
    [MessageType(MessageType.USBInfo)]
    public class USBInfoMessage : BaseMessage
    {
        /// <summary>
        /// The setter is private and the list is created once in the constructor; DoDeserialize
        /// passes this same instance to DeserializeList instead of assigning a new list.
        /// </summary>
        public List<USBInfo> UsbDevices { get; private set; }

        public USBInfoMessage()
        {
            UsbDevices = new List<USBInfo>();
        }

        protected override void CreateExtendedProperties()
        {
            // With an empty list ExtendedProperties is left as it was, not cleared.
            if (UsbDevices.Count > 0)
            {
                // create the XML Document
                XmlDocument doc = XmlOperations.CreateDocument("usbdevices");
                // Only the instance, vendor and product IDs go into the XML; Vendor, Product and
                // Serial travel only in the binary form. Two devices give one "usbdevices" root
                // with two "usbdevice" children.
                foreach (var m in UsbDevices)
                {
                    XmlNode nodeM = XmlOperations.CreateNode(doc.DocumentElement, "usbdevice");
                    XmlOperations.CreateNode(nodeM, "InstanceId", m.InstanceID);
                    XmlOperations.CreateNode(nodeM, "VendorId", m.VendorID);
                    XmlOperations.CreateNode(nodeM, "ProductId", m.ProductID);
                }
                ExtendedProperties = doc.OuterXml;
            }
        }

        protected override void DoSerialize(BinaryWriter writer)
        {
            SerializationHelper.SerializeList(UsbDevices, writer);
        }

        protected override void DoDeserialize(BinaryReader reader)
        {
            SerializationHelper.DeserializeList(UsbDevices, reader);
        }

        public class USBInfo : IBinarySerialize
        {
            public string InstanceID { get; set; }
            public string Vendor { get; set; }
            public string Product { get; set; }
            public string Serial { get; set; }
            public string VendorID { get; set; }
            public string ProductID { get; set; }

            /// <summary>
            /// Every string starts empty because BinaryWriter.Write(string) throws
            /// ArgumentNullException on null, so an unset property would abort DoSerialize.
            /// </summary>
            public USBInfo()
            {
                InstanceID = string.Empty;
                Vendor = string.Empty;
                Product = string.Empty;
                Serial = string.Empty;
                VendorID = string.Empty;
                ProductID = string.Empty;
            }

            /// <summary>
            /// The write order here must match the read order in DoDeserialize exactly, because the
            /// strings carry no field names, only length prefixes.
            /// </summary>
            public void DoSerialize(BinaryWriter writer)
            {
                writer.Write(InstanceID);
                writer.Write(Vendor);
                writer.Write(Product);
                writer.Write(Serial);
                writer.Write(VendorID);
                writer.Write(ProductID);
            }

            public void DoDeserialize(BinaryReader reader)
            {
                InstanceID = reader.ReadString();
                Vendor = reader.ReadString();
                Product = reader.ReadString();
                Serial = reader.ReadString();
                VendorID = reader.ReadString();
                ProductID = reader.ReadString();
            }
        }
    }
}
