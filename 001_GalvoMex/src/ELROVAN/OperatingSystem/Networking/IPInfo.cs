/*
 * Holds an IPv4 address and subnet mask that round-trip through an IP XML element with IPAddress
 * and IPSubnet children, using the XmlSerializable FromXml and ToXml overrides. IsValid checks
 * that both values are IPv4 dotted-quad text and that the address is not 0.0.0.0.
 * CalculateBroadcastAddress combines the two values octet by octet.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Xml;
using GalvoMex;
using GalvoMex.Xml;

namespace ELROVAN.OperatingSystem.Networking {
    public class IPInfo : XmlSerializable {
        private const string ELEMENT_IP = "IP";
        private const string ELEMENT_IP_ADDRESS = "IPAddress";
        private const string ELEMENT_IP_SUBNET = "IPSubnet";

        public IPAddress IPAddress { get; set; }
        public IPAddress IPSubnet { get; set; }

        /// <summary>
        /// Succeeds only for an IP element whose IPAddress child parses. The subnet is optional and
        /// stays unchanged when it is missing or cannot be parsed. Any exception from the lookup
        /// gives false.
        /// </summary>
        public override bool FromXml(XmlNode xml) {
            bool result = false;
            try {
                if (xml.Name.Equals(ELEMENT_IP)) {
                    if (IPAddress.TryParse(XmlOperations.GetNodeValue(xml, ELEMENT_IP_ADDRESS), out IPAddress address)) {
                        IPAddress = address;
                        result = true;
                    }
                    if (IPAddress.TryParse(XmlOperations.GetNodeValue(xml, ELEMENT_IP_SUBNET), out IPAddress subnet)) {
                        IPSubnet = subnet;
                    }
                }
            }
            catch (Exception) {
                result = false;
            }
            return result;
        }

        public override string RootNodeName {
            get {
                return ELEMENT_IP;
            }
        }

        /// <summary>
        /// A null value writes no child node, so FromXml on this output leaves that property
        /// untouched.
        /// </summary>
        protected override void ToXml(XmlNode rootNode) {
            if (IPAddress != null) {
                XmlOperations.CreateNode(rootNode, ELEMENT_IP_ADDRESS, IPAddress.ToString());
            }
            if (IPSubnet != null) {
                XmlOperations.CreateNode(rootNode, ELEMENT_IP_SUBNET, IPSubnet.ToString());
            }
        }

        public bool IsValid() {
            bool result = false;
            if (IPAddress != null && IPSubnet != null) {
                bool addressFormat = (IPAddress.AddressFamily == AddressFamily.InterNetwork) && !(IPAddress.AddressFamily == AddressFamily.InterNetworkV6);
                if (addressFormat) {
                    result = IsValid(IPAddress) && IsValid(IPSubnet) && !IPAddress.ToString().Equals("0.0.0.0");
                }
            }
            return result;
        }

        static private bool IsValid(IPAddress address) {
            bool result = false;
            if (address != null && address.AddressFamily == AddressFamily.InterNetwork) {
                // Accepts four dot-separated octets, each from 0 to 255, and allows leading zeros
                // such as 010.
                Regex regex = new Regex(@"^(([0-1]?[0-9]?[0-9]|2[0-4][0-9]|25[0-5])[.]){3}([0-1]?[0-9]?[0-9]|2[0-4][0-9]|25[0-5])$");
                if (!String.IsNullOrEmpty(address.ToString())) {
                    result = regex.IsMatch(address.ToString());
                }
            }
            return result;
        }

        public string CalculateBroadcastAddress() {
            string broadcast;
            if ( IPAddress != null && IPSubnet != null) {
                System.Collections.ArrayList octects = new System.Collections.ArrayList();
                string[] brk = IPAddress.ToString().Split('.');
                string[] prk = IPSubnet.ToString().Split('.');
                for (int i = 0; i < 4; i++) {
                    octects.Add((int.Parse(brk[i]) | (int.Parse(prk[i]) ^ 255)).ToString());
                }
                broadcast = String.Format("{0}.{1}.{2}.{3}", octects[0], octects[1], octects[2], octects[3]);
            } else {
                broadcast = String.Empty;
            }
            return broadcast;
        }
    }
}
