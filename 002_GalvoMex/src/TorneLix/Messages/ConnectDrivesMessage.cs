/*
 * Carries a list of drive letter and UNC path pairs, each with a connect method, in the common
 * message envelope. The list goes through SerializationHelper. Each DriveInfo writes its fields
 * itself, as two strings followed by the method as an Int32.
 */
using System.Collections.Generic;
using System.IO;

namespace TorneLix.Messages
{
    [MessageType(MessageType.ConnectDrives)]
    public class ConnectDrivesMessage : BaseMessage
    {
        public List<DriveInfo> Drives { get; set; }

        public ConnectDrivesMessage()
        {
            Drives = new List<DriveInfo>();
        }

        protected override void DoSerialize(BinaryWriter writer)
        {
            SerializationHelper.SerializeList<DriveInfo>(Drives, writer);
        }

        protected override void DoDeserialize(BinaryReader reader)
        {
            SerializationHelper.DeserializeList<DriveInfo>(Drives, reader);
        }

        /// <summary>
        /// A structure that describes a drive and a UNC path
        /// </summary>
        public class DriveInfo : IBinarySerialize
        {
            public string DriveLetter { get; set; }
            public string UNCPath { get; set; }
            public ConnectMethods ConnectMethod { get; set; }

            public DriveInfo()
            {
                this.DriveLetter = string.Empty;
                this.UNCPath = string.Empty;
                // A new DriveInfo uses Fast unless the sender changes it.
                this.ConnectMethod = ConnectMethods.Fast;
            }

            public override string ToString()
            {
                return $"{DriveLetter}, {UNCPath}, {ConnectMethod}";
            }

            public void DoSerialize(BinaryWriter writer)
            {
                writer.Write(DriveLetter);
                writer.Write(UNCPath);
                // The enum is written as its Int32 value, for example 1 for Fast. The reader casts
                // any Int32 it finds straight back to ConnectMethods.
                writer.Write((int)ConnectMethod);
            }

            public void DoDeserialize(BinaryReader reader)
            {
                DriveLetter = reader.ReadString();
                UNCPath = reader.ReadString();
                ConnectMethod = (ConnectMethods)reader.ReadInt32();
            }

            /// <summary>
            /// These numbers are the values that appear on the wire.
            /// </summary>
            public enum ConnectMethods { Normal = 0, Fast = 1 }
        }
    }
}
