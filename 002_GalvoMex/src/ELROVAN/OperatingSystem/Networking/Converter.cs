/*
 * Extension method that formats a PhysicalAddress as two-digit uppercase hex bytes joined by a
 * delimiter, and returns an empty string for null or None.
 */
using System.Net.Sockets;

namespace ELROVAN.OperatingSystem.Networking
{
	public static class Converter
	{
		public static string ConvertToMAC(this System.Net.NetworkInformation.PhysicalAddress address, char delimiter)
		{
			if (address != System.Net.NetworkInformation.PhysicalAddress.None && address != null)
			{
				// Build MAC address from address bytes
				byte[] addressBytes = address.GetAddressBytes();
				int count = 0;
				bool last = false;
				string mac = string.Empty;

				while (count < addressBytes.Length)
				{
					mac += addressBytes[count].ToString("X2");
					// The delimiter goes only between bytes, so the bytes {0x0A, 0xFF} with ':'
					// give "0A:FF".
					last = (count == (addressBytes.Length - 1));

					if (!last)
						mac += delimiter.ToString();

					count++;
				}

				return mac;
			}

			return string.Empty;
		}
	}
}
