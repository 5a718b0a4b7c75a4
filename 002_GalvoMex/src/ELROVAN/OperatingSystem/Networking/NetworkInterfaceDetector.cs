/*
 * Collects IPv4 details of the machine's network adapters into a single, lazily created detector
 * that the static accessors create on first use. Construction and Initialize both run Detect,
 * which replaces the cached adapter snapshot, and Refresh runs it again so later calls see the
 * current addresses.
 */
using GalvoMex;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;

namespace ELROVAN.OperatingSystem.Networking
{
	public class NetworkInterfaceDetector
	{
		private static NetworkInterfaceDetector Instance { get; set; } = null;
		private NetworkInterfaceInfo NetworkInterfaceInfo { get; set; }

		public NetworkInterfaceDetector()
		{
			this.Initialize();
		}

		public void Initialize()
		{
			this.NetworkInterfaceInfo = Detect();
		}

		public static NetworkAdapterInfo GetFirstAdapter()
		{
			if (Instance == null)
			{
				Instance = new NetworkInterfaceDetector();
			}

			// Returns the default value when no adapter qualified.
			return Instance.NetworkInterfaceInfo.Adapters.FirstOrDefault();
		}

		public static List<NetworkAdapterInfo> GetAllAdapters()
		{
			if (Instance == null)
			{
				Instance = new NetworkInterfaceDetector();
			}

			return Instance.NetworkInterfaceInfo.Adapters;
		}

		public static void Refresh()
		{
			if (Instance == null)
			{
				Instance = new NetworkInterfaceDetector();
			}

			Instance.Initialize();
		}

		private static NetworkInterfaceInfo Detect()
		{
			var result = new NetworkInterfaceInfo();

			try
			{
				// Get all adapters
				var interfaces = NetworkInterface.GetAllNetworkInterfaces();

				for (int i = 0; i < interfaces.Length; i++)
				{
					var nic = interfaces[i];

					// Interfaces without IPv4 support are skipped entirely, because only IPv4
					// addresses are kept below.
					if (nic.Supports(NetworkInterfaceComponent.IPv4) == false)
					{
						continue;
					}

					// Get IP
					var ipProp = nic.GetIPProperties();
					bool hasIPAddress = ipProp != null;

					bool hasAddresses = false;
					if (hasIPAddress)
					{
						hasAddresses = ipProp.UnicastAddresses.Count > 0;
					}

					// Fill info if there's IP address
					if (hasAddresses)
					{
						// Fill the Adapter info
						var adapterInfo = new NetworkAdapterInfo();
						adapterInfo.MACAddress = new MACAddress(nic.GetPhysicalAddress());

						foreach (var item in ipProp.UnicastAddresses)
						{
							// Loopback and IPv6 addresses are dropped, so an adapter's list holds
							// only non-loopback IPv4 entries that also pass IsValid.
							if (System.Net.IPAddress.IsLoopback(item.Address) || item.Address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6)
							{
								continue;
							}

							var ipInfo = new IPInfo()
							{
								IPAddress = item.Address,
								IPSubnet = item.IPv4Mask
							};

							if (ipInfo.IsValid())
							{
								adapterInfo.IPAddresses.Add(ipInfo);
							}
						}

						// Get Gateway
						if (ipProp.GatewayAddresses != null)
						{
							// Gateways are added without any filtering by address family.
							foreach (var item in ipProp.GatewayAddresses)
							{
								adapterInfo.IPGateways.Add(item.Address);
							}
						}

						// An adapter whose addresses were all filtered out is left out, even if it
						// has gateways.
						if (adapterInfo.IPAddresses.Count > 0)
						{
							result.Adapters.Add(adapterInfo);
						}
					}
				}
			}
			catch (Exception excp)
			{
				ExceptionHandler.HandleException(excp);
				// Discards any adapters gathered before the failure, so callers get an empty list
				// rather than a partial one.
				result = new NetworkInterfaceInfo();
			}

			return result;
		}
	}
}
