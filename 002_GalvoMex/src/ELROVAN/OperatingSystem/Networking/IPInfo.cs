using GalvoMex;
using GalvoMex.Xml;
using System;
using System.Net;
using System.Net.Sockets;
using System.Xml;

namespace ELROVAN.OperatingSystem.Networking
{
	public class IPInfo : XmlSerializable
	{
		#region CONSTANTS

		private const string ELEMENT_IP = "IP";
		private const string ELEMENT_IP_ADDRESS = "IPAddress";
		private const string ELEMENT_IP_SUBNET = "IPSubnet";

		#endregion CONSTANTS

		public IPAddress IPAddress { get; set; }

		public IPAddress IPSubnet { get; set; }

		/// <summary>
		/// Success depends only on the address element parsing; a missing or bad subnet leaves
		/// IPSubnet unchanged and still returns true.
		/// </summary>
		public override bool FromXml(XmlNode xml)
		{
			bool success = false;

			try
			{
				// Nodes not named "IP" are ignored and return false.
				if (xml.Name.Equals(ELEMENT_IP))
				{
					if (IPAddress.TryParse(XmlOperations.GetNodeValue(xml, ELEMENT_IP_ADDRESS), out IPAddress ipAddress))
					{
						IPAddress = ipAddress;
						success = true;
					}

					if (IPAddress.TryParse(XmlOperations.GetNodeValue(xml, ELEMENT_IP_SUBNET), out IPAddress subnet))
					{
						IPSubnet = subnet;
					}
				}
			}
			catch (Exception)
			{
				// Any exception while reading counts as failure, but properties set before it stay
				// assigned.
				success = false;
			}

			return success;
		}

		/// <summary>
		/// Gets the name that should be used for the XML root node.
		/// </summary>
		public override string RootNodeName => ELEMENT_IP;

		protected override void ToXml(XmlNode rootNode)
		{
			if (IPAddress != null)
				XmlOperations.CreateNode(rootNode, ELEMENT_IP_ADDRESS, IPAddress.ToString());
			if (IPSubnet != null)
				XmlOperations.CreateNode(rootNode, ELEMENT_IP_SUBNET, IPSubnet.ToString());
		}

		/// <summary>
		/// This method is used to validate IP addresses.
		/// </summary>
		public bool IsValid()
		{
			bool isValid = (IPAddress != null && IPSubnet != null);

			if (isValid)
			{
				isValid = false;

				// Only IPv4 can be valid; every other family leaves isValid false.
				switch (IPAddress.AddressFamily)
				{
					case AddressFamily.InterNetwork:
						{
							if (IsValid(IPAddress))
							{
								if (IsValid(IPSubnet))
								{
									// The unspecified address is rejected even with a valid mask.
									if (!IPAddress.ToString().Equals("0.0.0.0"))
									{
										isValid = true;
									}
								}
							}
							break;
						}
					default:
						break;
				}
			}

			return isValid;
		}

		/// <summary>
		/// This method is used to validate a given IP address.
		/// </summary>
		private static bool IsValid(IPAddress address)
		{
			bool isValid = false;

			// The regex is unanchored, so it only confirms that a dotted IPv4 form appears in the
			// text.
			if (address != null && address.AddressFamily == AddressFamily.InterNetwork)
			{
				// Build search string
				System.Text.RegularExpressions.Regex regex = new(@"(\b25[0-5]|\b2[0-4][0-9]|\b[01]?[0-9][0-9]?)(\.(25[0-5]|2[0-4][0-9]|[01]?[0-9][0-9]?)){3}");

				// Validate to see if address is not null/empty and if the string passes IP validation
				bool check = !string.IsNullOrEmpty(address.ToString())
							 && regex.IsMatch(address.ToString());

				isValid = check;
			}

			return isValid;
		}

		/// <summary>
		/// Calculates the broadcast address based on the subnet mask and the IP address.
		/// </summary>
		/// <returns>The calculated broadcast address.</returns>
		public string CalculateBroadcastAddress()
		{
			if (IPAddress != null && IPSubnet != null)
			{
				// Splitting on '.' assumes both values are IPv4; an IPv6 value gives fewer parts
				// than the loop reads.
				string[] ipAddressParts = IPAddress.ToString().Split('.');
				string[] subnetParts = IPSubnet.ToString().Split('.');

				System.Collections.ArrayList resultParts = new();

				for (int i = 0; i < 4; i++)
				{
					int result = int.Parse(ipAddressParts[i]) | (int.Parse(subnetParts[i]) ^ 255);
					resultParts.Add(result.ToString());
				}
				return string.Format("{0}.{1}.{2}.{3}", resultParts[0], resultParts[1], resultParts[2], resultParts[3]);
			}
			else
			{
				return string.Empty;
			}
		}
	}
}
