using System.Collections.Generic;
using System.IO;

namespace VDXClient.Licensing
{
    /// <summary>
    /// The licence data entries that the server sends, with the status they carry. Binary format:
    /// the status as an Int32, an Int32 count, then each entry as an Int32 length and its bytes.
    /// </summary>
    public class VDXLicenseDataList : List<byte[]>
    {
        public enum VDXLicenseStatuses
        {
            Unknown = 0,
            Demo = 1
        }

        public VDXLicenseStatuses LicenseStatus { get; set; }

        public void DoSerialize(BinaryWriter writer)
        {
            writer.Write((int)LicenseStatus);
            writer.Write(Count);
            foreach (byte[] entry in this)
            {
                writer.Write(entry.Length);
                writer.Write(entry);
            }
        }

        /// <summary>
        /// Replaces the entries and the status with those read. A stream with no bytes at all, as
        /// an empty licence part, gives an empty list with the status Unknown.
        /// </summary>
        public void DoDeserialize(BinaryReader reader)
        {
            Clear();
            LicenseStatus = VDXLicenseStatuses.Unknown;
            if (reader.BaseStream.Length == 0)
            {
                return;
            }

            LicenseStatus = (VDXLicenseStatuses)reader.ReadInt32();
            int count = reader.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                int length = reader.ReadInt32();
                Add(reader.ReadBytes(length));
            }
        }
    }
}
