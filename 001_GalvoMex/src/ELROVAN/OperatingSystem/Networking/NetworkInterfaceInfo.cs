/*
 * Models a machine's network setup for XML round-tripping: a container of adapters, each holding a
 * MAC address, a list of IP entries and a list of gateway addresses. Reading walks the container's
 * child nodes and hands each one to a new adapter. The adapter offers each of its own children to
 * a new IP entry first and checks for the gateway list only when that entry rejects the node.
 * Writing mirrors this by importing each child's separately built node into the parent's document.
 * The derived views (broadcast addresses, joined MAC string, flat IP list) are rebuilt from the
 * current lists on every get.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using GalvoMex;
using GalvoMex.Xml;

namespace ELROVAN.OperatingSystem.Networking
{
    public class NetworkAdapterInfo : XmlSerializable
    {
        #region Properties

        public MACAddress MACAddress { get; set; }
        public List<IPInfo> IPAddresses { get; set; }
        public List<IPAddress> IPGateways { get; set; }

        /// <summary>
        /// Built fresh on each read. Entries whose broadcast calculation gives null or an empty
        /// string are dropped, so the result can be shorter than IPAddresses.
        /// </summary>
        public List<string> BroadcastAddresses
        {
            get
            {
                var broadcastAddresses = new List<string>();

                foreach (var ipInfo in IPAddresses)
                {
                    string broadcast = ipInfo.CalculateBroadcastAddress();

                    if (!string.IsNullOrEmpty(broadcast))
                    {
                        broadcastAddresses.Add(broadcast);
                    }
                }

                return broadcastAddresses;
            }
        }

        #endregion



        #region Init
        /// <summary>
        /// The lists start empty so the derived properties and ToXml can iterate a new instance
        /// without null checks.
        /// </summary>
        public NetworkAdapterInfo()
        {
            IPAddresses = new List<IPInfo>();
            IPGateways = new List<IPAddress>();
        }
        #endregion



        #region Data Management

        #region XmlSerializable Members
        public override bool FromXml(System.Xml.XmlNode xml)
        {
            // Clearing first makes reading into a reused instance replace its lists rather than
            // append to them. MACAddress is only replaced after the root name matches.
            IPAddresses.Clear();
            IPGateways.Clear();

            bool success = false;

            try
            {
                if (xml.Name.Equals(RootNodeName))
                {
                    MACAddress = new MACAddress(XmlOperations.GetAttributeValue(xml, ATTRIBUTE_MACADDRESS));

                    foreach (System.Xml.XmlNode childNode in xml.ChildNodes)
                    {
                        // Each child gets its own IPInfo. Any child it accepts counts as an IP
                        // entry, and children matching neither that nor the gateway list element
                        // are ignored.
                        var ipInfo = new IPInfo();

                        if (ipInfo.FromXml(childNode))
                        {
                            IPAddresses.Add(ipInfo);
                        }
                        else if (childNode.Name.Equals(ELEMENT_IP_GATEWAYS))
                        {
                            foreach (System.Xml.XmlNode gatewayNode in childNode.ChildNodes)
                            {
                                IPAddress ipGateway;
                                // A gateway child is skipped rather than failing the read when it
                                // has another element name or its text does not parse as an
                                // address.
                                if (gatewayNode.Name.Equals(ELEMENT_IP_GATEWAY) &&
                                    IPAddress.TryParse(gatewayNode.InnerText, out ipGateway))
                                {
                                    IPGateways.Add(ipGateway);
                                }
                            }
                        }
                    }

                    success = true;
                }
            }
            catch (System.Exception)
            {
                success = false;
            }

            return success;
        }
        #endregion



        #region XmlSerializable Members
        public override string RootNodeName => ELEMENT_ADAPTER;

        protected override void ToXml(System.Xml.XmlNode rootNode)
        {
            XmlOperations.CreateAttribute(rootNode, ATTRIBUTE_MACADDRESS, MACAddress.ToString());

            foreach (var ipInfo in IPAddresses)
            {
                // ImportNode with deep set to true copies the child's node and its subtree into
                // rootNode's document, so it can be appended whichever document it was built in.
                rootNode.AppendChild(rootNode.OwnerDocument.ImportNode(ipInfo.ToXmlNode(), true));
            }

            // The gateway container is written even with no gateways, giving an empty IPGateways
            // element.
            var ipGatewaysNode = XmlOperations.CreateNode(rootNode, ELEMENT_IP_GATEWAYS);
            foreach (var ipGateway in IPGateways)
            {
                XmlOperations.CreateNode(ipGatewaysNode, ELEMENT_IP_GATEWAY, ipGateway.ToString());
            }
        }
        #endregion

        #endregion



        #region Constants

        private const string ATTRIBUTE_MACADDRESS = "MAC",
            ELEMENT_IP_GATEWAYS = "IPGateways",
            ELEMENT_IP_GATEWAY = "IPGateway",
            ELEMENT_ADAPTER = "Adapter";

        #endregion
    }

    public class NetworkInterfaceInfo : XmlSerializable
    {
        #region Properties

        public List<NetworkAdapterInfo> Adapters { get; set; }

        /// <summary>
        /// Joins the adapters' MACs in list order with "; ", so two adapters give "first; second".
        /// No adapters gives an empty string.
        /// </summary>
        public string MACAddresses
        {
            get
            {
                var macAddresses = string.Empty;

                foreach (var adapterInfo in Adapters)
                {
                    if (string.IsNullOrEmpty(macAddresses))
                    {
                        macAddresses = adapterInfo.MACAddress.ToString();
                    }
                    else
                    {
                        macAddresses += "; " + adapterInfo.MACAddress;
                    }
                }

                return macAddresses;
            }
        }

        /// <summary>
        /// Flattens every adapter's IP entries, in adapter order, into a new list on each read.
        /// </summary>
        public IPAddressList IPAddresses
        {
            get
            {
                var ipAddressList = new IPAddressList();

                foreach (var adapterInfo in Adapters)
                {
                    ipAddressList.AddRange(adapterInfo.IPAddresses.Select(ipInfo => ipInfo.IPAddress));
                }

                return ipAddressList;
            }
        }

        #endregion



        #region Init

        public NetworkInterfaceInfo()
        {
            Adapters = new List<NetworkAdapterInfo>();
        }

        #endregion



        #region Data Management

        #region XmlSerializable Members
        /// <summary>
        /// Adapters is not cleared first, so parsed adapters are added after any existing ones. The
        /// result is true when at least one child parsed as an adapter, and the name of xml itself
        /// is not checked.
        /// </summary>
        public override bool FromXml(System.Xml.XmlNode xml)
        {
            var success = false;

            try
            {
                foreach (
                    System.Xml.XmlNode childNode in xml.ChildNodes)
                {
                    var adapter = new NetworkAdapterInfo();

                    if (adapter.FromXml(childNode))
                    {
                        Adapters.Add(adapter);

                        success = true;
                    }
                }
            }
            catch (System.Exception)
            {
                success = false;
            }

            return success;
        }
        #endregion



        #region XmlSerializable Members
        public override string RootNodeName => ELEMENT_LAN;

        protected override void ToXml(System.Xml.XmlNode rootNode)
        {
            foreach (var adapterInfo in Adapters)
            {
                // Each adapter builds its own node, which is imported the same way as the IP
                // entries.
                rootNode.AppendChild(rootNode.OwnerDocument.ImportNode(adapterInfo.ToXmlNode(), true));
            }
        }
        #endregion

        #endregion



        #region Constants

        private const string ELEMENT_LAN = "LAN",
            DELIMITER = "; ";

        #endregion
    }
}
