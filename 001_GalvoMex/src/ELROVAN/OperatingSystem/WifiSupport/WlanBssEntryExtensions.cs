/*
 * Formats Wi-Fi scan data as text, giving a BSS entry's SSID and rendering a BSSID byte array as a
 * dashed MAC string.
 */
using System;

namespace ELROVAN.OperatingSystem.WifiSupport
{
    public static class WlanBssEntryExtensions
	{
		public static string SSIDString(this WlanBssEntry entry)
		{
			return entry.dot11Ssid.SSIDString;
		}
        
		/// <summary>
		/// Returns MAC address as string
		/// </summary>
		/// <param name="bssid">BSSID/MAC address</param>
		/// <remarks>
		/// 01-23-45-67-89-AB uppercase
		/// </remarks>
		public static string BSIDString(this byte[] bssid)
		{
			if (bssid == null)
			{
				throw new ArgumentNullException("bssid");
			}

			if (bssid.Length < 6)
			{
				throw new ArgumentException("BSSID is less than 6.", "bssid");
			}
			// Only the first six bytes are formatted, so any bytes after them are ignored.
			return string.Format("{0:X2}-{1:X2}-{2:X2}-{3:X2}-{4:X2}-{5:X2}", bssid[0], bssid[1], bssid[2], bssid[3], bssid[4], bssid[5]);
		}
	}
}
