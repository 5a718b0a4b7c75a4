/*
 * A list of IPAddress values, built empty or from any sequence, whose ToString forwards to an int
 * overload with -1.
 */
using System.Collections.Generic;
using System.Net;

namespace ELROVAN.OperatingSystem.Networking {
    public partial class IPAddressList : List<IPAddress> {
        public IPAddressList() : base() {
        }
        public IPAddressList(IEnumerable<IPAddress> list) : base(list) {
        }

        public override string ToString() {
            return ToString(-1);
        }
    }
}
