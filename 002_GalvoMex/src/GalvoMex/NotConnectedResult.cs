/*
 * Marks a failure caused by a missing connection: NotConnected reads true, and otherwise it
 * behaves as a FailedResult whose message defaults to "Not connected".
 */
using System;

namespace GalvoMex
{
    public class NotConnectedResult
        : FailedResult
    {
        private const string NOT_CONNECTED_MESSAGE = "Not connected";

        public override bool NotConnected { get { return true; } }

        public NotConnectedResult()
            : base(NOT_CONNECTED_MESSAGE)
        {
            // do nothing
        }

        public NotConnectedResult(string error)
            : base(error)
        {
            // do nothing
        }

        public NotConnectedResult(Exception exception)
            : base(exception)
        {
            // do nothing
        }

        public override string ToString()
        {
            // Returns the fixed text even when a custom error was given.
            return NOT_CONNECTED_MESSAGE;
        }
    }
}
