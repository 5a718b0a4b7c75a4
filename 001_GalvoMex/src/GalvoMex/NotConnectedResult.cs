/*
 * Marks a failure as a lost connection: NotConnected is true while IsOk stays false, and
 * Result.FromXml builds this type when the NotConnected element reads true.
 */
using System;

namespace GalvoMex
{
    public class NotConnectedResult : FailedResult
    {
        #region constants

        private const string NOT_CONNECTED_MESSAGE = "Not connected";

        #endregion constants

        #region Properties 

        public override bool NotConnected
        {
            get { return true; }
        }

        #endregion Properties 


        public NotConnectedResult() : base(NOT_CONNECTED_MESSAGE) {}

        public NotConnectedResult(string error) : base(error) {}

        public NotConnectedResult(Exception exception) : base(exception) { }

        /// <summary>
        /// Returns the fixed message even when Error came from a custom string or an exception.
        /// </summary>
        public override string ToString()
        {
            // Return the result
            return NOT_CONNECTED_MESSAGE;
        }
    }
}
