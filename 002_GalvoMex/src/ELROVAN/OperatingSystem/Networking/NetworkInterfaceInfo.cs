/*
 * Models network interface data that round-trips through XML: an interface holds adapters, and
 * each adapter holds a MAC address, IP entries and gateway addresses. Reading works top-down: the
 * interface offers each child node to a new adapter, and the adapter offers each child first to
 * IPInfo and otherwise reads it as a gateway group. Writing mirrors reading, importing each
 * child's own XML into the parent's document. Broadcast addresses and the flat IP list are
 * computed on every read rather than stored.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Xml;
using GalvoMex;
using GalvoMex.Xml;

namespace ELROVAN.OperatingSystem.Networking
{
    #region Network Adater Info

    /// <summary>
    /// Provides basic information about a network adapter.
    /// </summary>
    public class NetworkAdapterInfo : XmlSerializable
    {
        #region Constants

        private const string ATTRIBUTE_MACADDRESS = "MAC";
        private const string ELEMENT_IP_GATEWAYS = "IPGateways";
        private const string ELEMENT_IP_GATEWAY = "IPGateway";
        private const string ELEMENT_ADAPTER = "Adapter";

        #endregion

        #region Properties

        public MACAddress MACAddress { get; set; }

        public List<IPInfo> IPAddresses { get; set; }

        public List<IPAddress> IPGateways { get; set; }

        /// <summary>
        /// A new list is built on each get, so adding to it changes nothing stored; entries whose
        /// broadcast calculation yields null or empty are left out.
        /// </summary>
        public List<string> BroadcastAddresses
        {
            get
            {
                var broadcastAddresses = new List<string>();

                foreach (var ipInfo in IPAddresses)
                {
                    var broadcastAddress = ipInfo.CalculateBroadcastAddress();
                    var hasValidAddress = !string.IsNullOrEmpty(broadcastAddress);

                    if (hasValidAddress)
                    {
                        broadcastAddresses.Add(broadcastAddress);
                    }
                }

                return broadcastAddresses;
            }
        }

        #endregion

        #region Constructor

        public NetworkAdapterInfo()
        {
            IPAddresses = new List<IPInfo>();
            IPGateways = new List<IPAddress>();
        }

        #endregion

        #region Xml Serializable

        #region From XML

        /// <summary>
        /// Both lists are cleared before the name check, so a node not named Adapter empties them
        /// but keeps the previous MACAddress; an exception returns false with whatever was added
        /// before it still in the lists.
        /// </summary>
        public override bool FromXml(XmlNode xml)
        {
            var success = false;

            IPAddresses.Clear();
            IPGateways.Clear();

            try
            {
                if (xml.Name.Equals(ELEMENT_ADAPTER))
                {
                    MACAddress = new MACAddress(XmlOperations.GetAttributeValue(xml, ATTRIBUTE_MACADDRESS));

                    foreach (XmlNode child in xml.ChildNodes)
                    {
                        // A child is tried as an IP entry first; only when IPInfo rejects it is it
                        // checked as the gateway group, and any other child is ignored.
                        IPInfo info = new IPInfo();
                        var successfulInfo = info.FromXml(child);

                        if (successfulInfo)
                        {
                            IPAddresses.Add(info);
                        }
                        else if (child.Name.Equals(ELEMENT_IP_GATEWAYS))
                        {
                            IPAddress gatewayAddress;

                            // Every IPGateway child of the IPGateways element is read, as ToXml writes
                            // every gateway as a separate IPGateway child of a single IPGateways
                            // node; a gateway whose text does not parse is skipped without failing
                            // the adapter.
                            foreach (XmlNode gatewayNode in child.ChildNodes)
                            {
                                if (gatewayNode.Name.Equals(ELEMENT_IP_GATEWAY) && IPAddress.TryParse(gatewayNode.InnerText, out gatewayAddress))
                                {
                                    IPGateways.Add(gatewayAddress);
                                }
                            }
                        }
                    }

                    // True as soon as the element name matches, even with no children or with
                    // every gateway skipped.
                    success = true;
                }
            }
            catch
            {
                success = false;
            }

            return success;
        }

        #endregion

        #region Root Node

        public override string RootNodeName => ELEMENT_ADAPTER;

        #endregion

        #region To XML

        /// <summary>
        /// MACAddress must be set before writing, since ToString is called on it directly.
        /// </summary>
        protected override void ToXml(XmlNode rootNode)
        {
            var attr = XmlOperations.CreateAttribute(rootNode, ATTRIBUTE_MACADDRESS, MACAddress.ToString());

            foreach (var ipInfo in IPAddresses)
            {
                // ImportNode makes a deep copy owned by this root's document, which AppendChild
                // needs for a node built elsewhere.
                rootNode.AppendChild(rootNode.OwnerDocument.ImportNode(ipInfo.ToXmlNode(), true));
            }

            // The gateway group is written even when there are no gateways, and reading it back
            // gives an empty list.
            var gatewaysNode = XmlOperations.CreateNode(rootNode, ELEMENT_IP_GATEWAYS);
            foreach (var ipGateway in IPGateways)
            {
                XmlOperations.CreateNode(gatewaysNode, ELEMENT_IP_GATEWAY, ipGateway.ToString());
            }
        }

        #endregion

        #endregion
    }

    #endregion

    /// <summary>
    /// Provides basic information about a network interface.
    /// </summary>
    public class NetworkInterfaceInfo : XmlSerializable
    {
        #region Contants

        private const string ELEMENT_LAN = "LAN";
        private const string DELIMITER = "; ";

        #endregion

        #region Properties

        public List<NetworkAdapterInfo> Adapters { get; set; }

        /// <summary>
        /// Rebuilt on every get by concatenating each adapter's IP entries in adapter order.
        /// </summary>
        public IPAddressList IPAddresses
        {
            get
            {
                var ipAddresses = new IPAddressList();

                foreach (var adapter in Adapters)
                {
                    ipAddresses.AddRange(adapter.IPAddresses.Select(ipInfo => ipInfo.IPAddress));
                }

                return ipAddresses;
            }
        }

        #endregion

        #region Constructor

        public NetworkInterfaceInfo()
        {
            Adapters = new List<NetworkAdapterInfo>();
        }

        #endregion

        #region Xml Serializable

        #region From XML

        /// <summary>
        /// Adapters is not cleared and the root name is not checked, so a second call appends; the
        /// result is true if at least one child parses as an adapter, e.g. children Adapter and Foo
        /// give one adapter and true.
        /// </summary>
        public override bool FromXml(XmlNode xml)
        {
            NetworkAdapterInfo info = null;
            bool successful = false;
            bool success = false;

            try
            {
                foreach (XmlNode child in xml.ChildNodes)
                {
                    info = new NetworkAdapterInfo();
                    successful = info.FromXml(child);

                    if (successful)
                    {
                        Adapters.Add(info);
                        success = true;
                    }
                }
            }
            catch
            {
                // Adapters added before the exception stay in the list even though false is
                // returned.
                success = false;
            }

            return success;
        }

        #endregion

        #region Root Node

        /// <summary>
        /// This name is only used when writing; FromXml accepts any root element.
        /// </summary>
        public override string RootNodeName => "Interface";

        #endregion

        #region To XML

        protected override void ToXml(XmlNode rootNode)
        {
            foreach (var adapter in Adapters)
            {
                rootNode.AppendChild(rootNode.OwnerDocument.ImportNode(adapter.ToXmlNode(), true));
            }
        }

        #endregion

        #endregion
    }
}
