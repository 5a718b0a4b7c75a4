using System;
using System.Xml.Serialization;

namespace TorneLix
{
    /// <summary>
    /// EventArgs class for processing incoming raw data.
    /// </summary>
    public class RawDataReceivedEventArgs : EventArgs
    {
        /// <summary>
        /// indicates on which "channel" data arrived.
        /// </summary>
        public int OpenChannel { get; set; }


        /// <summary>
        /// Gets the total length of the original message.
        /// </summary>
        /// <value>The total length of the message.</value>
        public int TotalLength { get; set; }

        /// <summary>
        /// Gets the length of the actual partial message passed in eventargs.
        /// </summary>
        /// <value>The length of the data.</value>
        public int DataLength { get; set; }

        /// <summary>
        /// Gets a value indicating whether this is the first part of the message or not.
        /// </summary>
        /// <value><c>true</c> if this instance is first; otherwise, <c>false</c>.</value>
        public bool IsFirst { get; set; }
    }
}
