/*
 * Builds one cached snapshot of the machine's IPv4 adapters and serves it through a static
 * accessor. GetNetworkInterfaceInfo creates the shared instance on its first call. That
 * constructor runs Initialize, and Initialize stores the result of Detect, which walks every
 * interface. Later calls return the same stored snapshot.
 */
using System;
using System.Net.NetworkInformation;
using System.Net;
using GalvoMex;

namespace ELROVAN.OperatingSystem.Networking
{
	public class NetworkInterfaceDetector
	{
		private static NetworkInterfaceDetector Instance { get; set; }

		private NetworkInterfaceInfo NetworkInterfaceInfo { get; set; }

		public NetworkInterfaceDetector()
		{
			this.Initialize();
		}

		static NetworkInterfaceDetector()
		{
			Instance = null;
		}

		public void Initialize()
		{
			this.NetworkInterfaceInfo = Detect();
		}

		public static NetworkInterfaceInfo GetNetworkInterfaceInfo()
		{
			if (Instance == null)
			{
				Instance = new NetworkInterfaceDetector();
			}

			// The snapshot is never refreshed by this accessor. It holds whatever Detect found
			// when the instance was first created.
			var info = Instance.NetworkInterfaceInfo;
			return info;
		}

		private static NetworkInterfaceInfo Detect()
		{
			var info = new NetworkInterfaceInfo();

			try
			{
				NetworkInterface[] networkInterfaces;
				networkInterfaces = NetworkInterface.GetAllNetworkInterfaces();

				for (int i = 0; i < networkInterfaces.Length; i++)
				{
					NetworkInterface networkInterface = networkInterfaces[i];
					bool supportsIPv4 = networkInterface.Supports(NetworkInterfaceComponent.IPv4);
					if (supportsIPv4)
					{
						IPInterfaceProperties adapterProperties = networkInterface.GetIPProperties();
						bool isPropertiesNotNull = adapterProperties != null;
						if (isPropertiesNotNull)
						{
							var adapterInfo = new NetworkAdapterInfo();
							adapterInfo.MACAddress = new MACAddress(networkInterface.GetPhysicalAddress());

							bool isIPAddressPresent = adapterProperties.UnicastAddresses.Count > 0;
							if (isIPAddressPresent)
							{
								foreach (UnicastIPAddressInformation ui in adapterProperties.UnicastAddresses)
								{
									bool isValidIPAddress = !IPAddress.IsLoopback(ui.Address) && (ui.Address.AddressFamily != System.Net.Sockets.AddressFamily.InterNetworkV6);
									if (isValidIPAddress)
									{
										IPInfo ipInfo = new IPInfo
										{
											IPAddress = ui.Address,
											IPSubnet = ui.IPv4Mask
										};

										bool isIPInfoValid = ipInfo.IsValid();
										if (isIPInfoValid)
										{
											adapterInfo.IPAddresses.Add(ipInfo);
										}
									}
								}
							}

							// Gateways are gathered even if none of the adapter's addresses passed
							// the filters. They are only kept if the check below adds the adapter.
							bool isGatewayIPPresent = adapterProperties.GatewayAddresses != null;
							if (isGatewayIPPresent)
							{
								foreach (GatewayIPAddressInformation info_ in adapterProperties.GatewayAddresses)
								{
									adapterInfo.IPGateways.Add(info_.Address);
								}
							}

							// An adapter whose addresses were all filtered out is left out of the
							// result, along with its MAC and gateways.
							bool isAnyIPPresentForAdapter = adapterInfo.IPAddresses.Count > 0;
							if (isAnyIPPresentForAdapter)
							{
								info.Adapters.Add(adapterInfo);
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				ExceptionHandler.HandleException(ex);
				// Any failure discards partially collected adapters and returns an empty info
				// instead of throwing.
				info = new NetworkInterfaceInfo();
			}
			return info;
		}
	}
}
