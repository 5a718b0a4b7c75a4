/*
 * Event data carrying one settable Guid, PipeID, from the code raising an event to its handlers.
 */
using System;

namespace ELROVAN.IO.Pipes
{
    public class PipeClosedEventArgs : EventArgs
    {
        public Guid PipeID
        {
            get;
            set;
        }

        public PipeClosedEventArgs()
        {
        }
    }
}
