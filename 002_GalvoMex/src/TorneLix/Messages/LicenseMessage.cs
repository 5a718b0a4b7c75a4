/*
 * Holds license bytes and a trial flag in LicenseMessagePart, which LicenseMessage serializes as
 * its whole payload. The part writes the flag, then an Int32 length, then the bytes. It reads them
 * back in the same order and checks the length first.
 */
using System.IO;

namespace TorneLix.Messages
{
    public class LicenseMessagePart
    {
        public byte[] License { get; set; }
        public bool IsTrial { get; set; }

        public LicenseMessagePart()
        {
            // Starts as an empty array, so a fresh part serializes as a false flag, a length of 0
            // and no bytes.
            License = new byte[0];
            IsTrial = false;
        }

        internal void DoDeserialize(BinaryReader reader)
        {
            this.IsTrial = reader.ReadBoolean();

            var licenselength = reader.ReadInt32();
            // A negative length is rejected, and so is a length larger than what remains on a
            // seekable stream. For example, a length of 64 with 10 bytes left throws.
            if (licenselength < 0 || (reader.BaseStream.CanSeek && licenselength > reader.BaseStream.Length - reader.BaseStream.Position))
                throw new InvalidDataException("Invalid license length");

            this.License = reader.ReadBytes(licenselength);
        }

        internal void DoSerialize(BinaryWriter writer)
        {
            writer.Write(this.IsTrial);
            // The length prefix written here is what DoDeserialize checks before reading the
            // bytes.
            writer.Write(this.License.Length);
            writer.Write(this.License);
        }
    }

    [MessageType(MessageType.License)]
    public class LicenseMessage : BaseMessage
    {
        public LicenseMessagePart LicenseInfo{ get; set; }

        public LicenseMessage()
            : base()
        {
            LicenseInfo = new LicenseMessagePart();
        }

        protected override void DoDeserialize(BinaryReader reader)
        {
            this.LicenseInfo.DoDeserialize(reader);
        }

        protected override void DoSerialize(BinaryWriter writer)
        {
            this.LicenseInfo.DoSerialize(writer);
        }

    }
}
