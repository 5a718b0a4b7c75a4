using GalvoMex;
using System;
using System.Net.NetworkInformation;

namespace ELROVAN.OperatingSystem.Networking
{
	public class MACAddress
	{
		#region CONSTANTS

		private const char DEFAULT_DELIMITER = ':';

		#endregion CONSTANTS

		/// <summary>
		/// Chains to the two-argument constructor with ':' as the delimiter.
		/// </summary>
		public MACAddress(PhysicalAddress address) : this(address, DEFAULT_DELIMITER) { }

		/// <summary>
		/// Gets the underlying MAC address object.
		/// </summary>
		public PhysicalAddress Address { get; private set; }

		/// <summary>
		/// Initializes a new instance of the MACAddress class.
		/// </summary>
		public MACAddress(PhysicalAddress address, char delimiter)
		{
			this.Address = address;
			this.Delimiter = delimiter;
		}

		/// <summary>
		/// Gets or sets the delimiter character used when converting the MAC address to a string.
		/// </summary>
		public char Delimiter { get; set; }

		/// <summary>
		/// Initializes a new instance of the MACAddress class.
		/// </summary>
		public MACAddress(string address) : this(address, DEFAULT_DELIMITER) { }

		/// <summary>
		/// Initializes a new instance of the MACAddress class.
		/// </summary>
		public MACAddress(string address, char delimiter)
		{
			// The delimiter is set before parsing because parsing strips it from the input.
			this.Delimiter = delimiter;

			try
			{
				// Removing the delimiter leaves only hex digits, and uppercasing lets lowercase
				// input such as "0a:1b" parse as "0A1B".
				this.Address = PhysicalAddress.Parse(address.Replace(Delimiter.ToString(), string.Empty).ToUpperInvariant());
			}
			catch (FormatException)
			{
				Tracer.TraceWarning("Unable to parse MAC address '{0}'.", address);
				// Unparseable text becomes PhysicalAddress.None, which IsValid reports as false
				// and ToString renders as an empty string.
				this.Address = PhysicalAddress.None;
			}
		}

		/// <summary>
		/// Validates that the MAC address has a valid value.
		/// </summary>
		/// <returns>True if valid; false otherwise.</returns>
		public bool IsValid()
		{
			// Only PhysicalAddress.None counts as invalid.
			return (this.Address != PhysicalAddress.None);
		}

		/// <summary>
		/// Returns a string representation of the MAC address.
		/// </summary>
		/// <returns>A string.</returns>
		public override string ToString()
		{
			return this.Address.ConvertToMAC(this.Delimiter);
		}
	}
}
