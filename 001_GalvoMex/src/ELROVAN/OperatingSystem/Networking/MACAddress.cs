/*
 * Wraps a PhysicalAddress with a display delimiter, built from an existing address or parsed from
 * text, and prints it through Converter.ConvertToMAC. Text that cannot be parsed becomes
 * PhysicalAddress.None, which IsValid reports as invalid.
 */
using System;
using System.Net.NetworkInformation;
using GalvoMex;

namespace ELROVAN.OperatingSystem.Networking {
    public class MACAddress {
        const char DEFAULT_DELIMITER = ':';

        public PhysicalAddress Address { get; private set; }
        public char Delimiter { get; set; }

        public MACAddress( PhysicalAddress address ) 
          : this( address, DEFAULT_DELIMITER ) {}

        public MACAddress( PhysicalAddress address, char delimiter ) {
            Address = address;
            Delimiter = delimiter;
        }

        public MACAddress( string address ) 
          : this( address, DEFAULT_DELIMITER ) {}

        public MACAddress( string address, char delimiter ) {
            Delimiter = delimiter;
            try {
                // The delimiter is stripped and letters are uppercased before parsing, so
                // "aa:bb:cc:dd:ee:ff" with ':' is parsed as "AABBCCDDEEFF".
                Address = PhysicalAddress.Parse( address.Replace( Delimiter.ToString(), string.Empty ).ToUpperInvariant() );
            } catch( FormatException ) {
                Tracer.TraceWarning( "The provide address {0} is invalid.", address );
                Address = PhysicalAddress.None;
            }
        }

        public bool IsValid() {
            bool result = Address != PhysicalAddress.None;
            return result;
        }

        public override string ToString() {
            // An address of None prints as "-".
            var result = Converter.ConvertToMAC( Address, Delimiter );
            return result;
        }
    }
}
