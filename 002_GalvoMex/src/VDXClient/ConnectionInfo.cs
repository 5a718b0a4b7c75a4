/*
 * Holds what is known about one server session: the server, its versions, session, channel,
 * connection state, protocol and whether the workspace manager is present or in control.
 */
namespace VDXClient {
    public class ConnectionInfo {
        public string Servername { get; set; }
        public int ServerInterfaceVersion { get; set; }
        public string ServerFileVersion { get; set; }
        public int ServerSessionID { get; set; }
        public int VirtualChannel { get; set; }
        public bool IsConnected { get; set; }
        public bool WorkspaceManagerPresentServerSide { get; set; }
        public bool WorkspaceManagerInControlServerSide { get; set; }
        public SessionProtocols Protocol { get; set; }

        /// <summary>
        /// Pads the session ID to three digits: ID 7 on server "SRV" gives "007_SRV"; IDs above 999
        /// keep all their digits.
        /// </summary>
        public string UniqueSessionString { get { return $"{ServerSessionID.ToString("000")}_{Servername}"; } }
    }
}
