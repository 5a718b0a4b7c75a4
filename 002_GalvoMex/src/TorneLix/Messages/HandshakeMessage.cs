/*
 * Carries the handshake exchanged between client and server: a client section, a server section,
 * an expiry date, license data, a reserved string and an XML configuration string. DoSerialize
 * writes these in one fixed order and DoDeserialize reads them back in the same order. The two
 * methods must stay mirror images, because the stream has no field tags and each value is found
 * purely by its position. The constructor fills every string with an empty string and sets a
 * far-future expiry, so a newly built message can be serialized at once. ReadList and WriteList
 * pack a list of strings into one comma-joined string.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace TorneLix.Messages {

    [MessageType(MessageType.Handshake)]
    public class HandshakeMessage : BaseMessage {

        /// <summary>
        /// DoSerialize writes every field here except ClientUniqueIdentifier, so that value stays
        /// local to whichever side sets it.
        /// </summary>
        public class ClientInformation {

            /// <summary>
            /// Gets or sets the value indicating that the client machine is running a 64bit operating system
            /// </summary>
            public bool Is64BitOperatingSystem { get; set; }

            /// <summary>
            /// Gets or sets the value indicating that XenClient RDS client process is 64-bit process
            /// </summary>
            public bool Is64BitProcess { get; set; }


            public bool SessionFullScreen { get; set; }

            public bool WorkspaceManagerPresentClientSide { get; set; }

            public bool WorkspaceManagerInControlClientSide { get; set; }


            public string ClientIPAddress { get; set; }

            public string ClientMACAddress { get; set; }


            public string ClientUniqueIdentifier { get; set; }

            public string ClientFileVersion { get; set; }
        }

        /// <summary>
        /// DoSerialize writes every field of this class to the stream.
        /// </summary>
        public class ServerInformation {

            /// <summary>
            /// Gets or sets the value indicating that the server machine is running a 64bit operating system
            /// </summary>
            public bool Is64BitOperatingSystem { get; set; }

            /// <summary>
            /// Gets or sets the value indicating that XenClient RDS server(Agent) process is 64-bit process
            /// </summary>
            public bool Is64BitProcess { get; set; }


            public int ServerInterfaceVersion { get; set; }

            public string ServerFileVersion { get; set; }

            public int RequiredClientMsgInterfaceVersion { get; set; }



            public int ServerSessionID { get; set; }

            public string ServerName { get; set; }

            public bool WorkspaceManagerPresentServerSide { get; set; }

            public bool WorkspaceManagerInControlServerSide { get; set; }


        }

        /// <summary>
        /// Expiry travels as an eight-digit year-month-day string, so the time of day is dropped: a
        /// value at 15:30 comes back as midnight of the same day.
        /// </summary>
        const string DATETIME_FORMAT = "yyyyMMdd";
        /// <summary>
        /// WriteList joins with this whole string, but ReadList splits on its first character only,
        /// so the two agree only while it stays one character long.
        /// </summary>
        const string SEPARATOR_CHAR = ",";


        public ClientInformation ClientInfo { get; set; }

        public ServerInformation ServerInfo { get; set; }

        public string Reserved { get; set; }

        public DateTime ExpiryDate { get; set; }

        public LicenseMessagePart LicenseInfo { get; set; }


        public HandshakeMessage() {
            // Strings are preset to empty because BinaryWriter.Write(string) throws
            // ArgumentNullException on null.
            ClientInfo = new ClientInformation();
            ClientInfo.ClientMACAddress = String.Empty;
            ClientInfo.ClientIPAddress = String.Empty;
            ClientInfo.ClientUniqueIdentifier = string.Empty;
            ClientInfo.ClientFileVersion = string.Empty;

            ServerInfo = new ServerInformation();
            ServerInfo.ServerName = String.Empty;
            ServerInfo.ServerFileVersion = string.Empty;
            Reserved = String.Empty;
            // The default is the last representable day at midnight, which the yyyyMMdd format
            // round-trips exactly.
            ExpiryDate = DateTime.MaxValue.Date;

            // LicenseInfo must be non-null before serializing or deserializing, because both
            // methods call into it directly.
            LicenseInfo = new LicenseMessagePart();

            XmlConfig = string.Empty;
        }

        public string XmlConfig {
            get;
            set;
        }

        /// <summary>
        /// Each write here has a matching read in DoDeserialize, one for one. Inserting, removing
        /// or reordering a write shifts every later field on the reading side. BinaryWriter writes
        /// strings with a length prefix, ints as four bytes and bools as one byte.
        /// </summary>
        protected override void DoSerialize(BinaryWriter writer) {
            writer.Write(ServerInfo.ServerName);
            writer.Write(ServerInfo.ServerSessionID);
            writer.Write(ServerInfo.ServerInterfaceVersion);
            writer.Write(ServerInfo.ServerFileVersion);
            writer.Write(ServerInfo.RequiredClientMsgInterfaceVersion);
            writer.Write(ServerInfo.Is64BitOperatingSystem);
            writer.Write(ServerInfo.Is64BitProcess);
            writer.Write(ClientInfo.Is64BitOperatingSystem);
            writer.Write(ClientInfo.Is64BitProcess);

            //Expiry
            DateTime expiryDate = ExpiryDate;
            // InvariantCulture keeps the digits and calendar the same on both machines, whatever
            // their locale settings.
            string strExpiryDate = expiryDate.ToString(DATETIME_FORMAT, CultureInfo.InvariantCulture);
            writer.Write(strExpiryDate);

            //License
            LicenseInfo.DoSerialize(writer);

            //Reserved
            writer.Write(Reserved);

            // XmlConfig
            writer.Write(XmlConfig);

            // The flags and strings after XmlConfig form the tail of the layout, and both methods
            // handle them in this same order.
            writer.Write(ClientInfo.SessionFullScreen);
            writer.Write(ServerInfo.WorkspaceManagerPresentServerSide);
            writer.Write(ServerInfo.WorkspaceManagerInControlServerSide);
            writer.Write(ClientInfo.WorkspaceManagerPresentClientSide);
            writer.Write(ClientInfo.WorkspaceManagerInControlClientSide);
            writer.Write(ClientInfo.ClientFileVersion);
            writer.Write(ClientInfo.ClientIPAddress);
            writer.Write(ClientInfo.ClientMACAddress);
        }

        /// <summary>
        /// Fills the existing ClientInfo, ServerInfo and LicenseInfo objects instead of replacing
        /// them, so the constructor must have created them first. A stream that ends early raises
        /// EndOfStreamException from the reader.
        /// </summary>
        protected override void DoDeserialize(BinaryReader reader) {
            ServerInfo.ServerName = reader.ReadString();
            ServerInfo.ServerSessionID = reader.ReadInt32();
            ServerInfo.ServerInterfaceVersion = reader.ReadInt32();
            ServerInfo.ServerFileVersion = reader.ReadString();
            ServerInfo.RequiredClientMsgInterfaceVersion = reader.ReadInt32();
            ServerInfo.Is64BitOperatingSystem = reader.ReadBoolean();
            ServerInfo.Is64BitProcess = reader.ReadBoolean();
            ClientInfo.Is64BitOperatingSystem = reader.ReadBoolean();
            ClientInfo.Is64BitProcess = reader.ReadBoolean();

            //Expiry
            string strExpiryDate = reader.ReadString();
            // ParseExact throws FormatException unless the text matches yyyyMMdd exactly and forms
            // a valid day.
            ExpiryDate = DateTime.ParseExact(strExpiryDate, DATETIME_FORMAT, CultureInfo.InvariantCulture);

            //License
            LicenseInfo.DoDeserialize(reader);

            //Reserved
            Reserved = reader.ReadString();

            // XmlConfig
            XmlConfig = reader.ReadString();

            ClientInfo.SessionFullScreen = reader.ReadBoolean();
            ServerInfo.WorkspaceManagerPresentServerSide = reader.ReadBoolean();
            ServerInfo.WorkspaceManagerInControlServerSide = reader.ReadBoolean();
            ClientInfo.WorkspaceManagerPresentClientSide = reader.ReadBoolean();
            ClientInfo.WorkspaceManagerInControlClientSide = reader.ReadBoolean();
            ClientInfo.ClientFileVersion = reader.ReadString();
            ClientInfo.ClientIPAddress = reader.ReadString();
            ClientInfo.ClientMACAddress = reader.ReadString();
        }


        /// <summary>
        /// Reads the list of strings from given binary reader's current position
        /// </summary>
        private List<string> ReadList(BinaryReader reader) {
            // Reads one length-prefixed string and splits it on commas. A null or whitespace-only
            // string gives an empty list, and "a,b,,c" gives four items, one of them empty.
            string value = reader.ReadString();

            List<string> retval = new List<string>();
            if (!String.IsNullOrWhiteSpace(value)) {
                retval.AddRange(
                value.Split(SEPARATOR_CHAR.ToCharArray()[0]));
            }

            return retval;
        }

        /// <summary>
        /// Writes the given string list into the given binary writer from the current position
        /// </summary>
        private void WriteList(BinaryWriter writer, List<string> list) {
            // An empty list is written as an empty string, and ["a","b"] is written as "a,b". An
            // item that contains a comma, or a single whitespace-only item, does not come back
            // unchanged through ReadList. A null list throws at list.Count.
            string value = string.Empty;

            if (list.Count > 0) {
                value = string.Join(SEPARATOR_CHAR, list.ToArray());
            }

            writer.Write(value);
        }
    }
}
