using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;

namespace ELROVAN.OperatingSystem.Networking
{
    public class IPAddressList : List<IPAddress>
    {
        /// <summary>
        /// Initializes a new instance of the IPAddressList class.
        /// </summary>
        public IPAddressList() { }
        /// <summary>
        /// Initializes a new instance of the IPAddressList class.
        /// </summary>
        /// <param name="list">Addresses to copy from.</param>
        public IPAddressList(IEnumerable<IPAddress> list) : base(list) { }
        /// <summary>
        /// Return comma-separated string of addresses.
        /// </summary>
        /// <returns>Address list.</returns>
        public override string ToString()
        {
            // -1 means no length limit.
            return ToString(-1);
        }
        /// <summary>
        /// Return comma-separated string of addresses up to
        /// maxLength chars.
        /// </summary>
        /// <param name="maxLength">Max length of string. -1 = unlimited.</param>
        /// <returns>Max length address list.</returns>
		public string ToString(int maxLength)
		{
			string addressList = string.Empty;

			foreach (IPAddress address in this)
			{
				string iterationTest;

				// The first address is taken without a leading comma.
				if (string.IsNullOrEmpty(addressList))
					iterationTest = address.ToString();
				else
					iterationTest = addressList + "," + address;

				if (maxLength < 0 || iterationTest.Length <= maxLength)
					addressList = iterationTest;
				else
					break;
			}

			// An empty list returns an empty string.
			return addressList;
		}
	}
}
