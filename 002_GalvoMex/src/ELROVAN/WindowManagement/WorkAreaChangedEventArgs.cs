using System;
using System.Collections.Generic;
using System.Drawing;

namespace ELROVAN.WindowManagement
{
    public class WorkAreaChangedEventArgs : EventArgs
    {
        public List<Rectangle> WorkAreas { get; set; }

        /// <summary>
        /// A handler sets this to keep the monitor from restarting after the event.
        /// </summary>
        public bool StopMonitoring { get; set; }
    }
}
