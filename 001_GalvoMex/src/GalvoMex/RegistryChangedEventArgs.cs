/*
 * Event data naming the registry location that changed.
 */
using System;

namespace GalvoMex {
    public class RegistryChangedEventArgs : EventArgs {
        public RegistryLocation ChangedItem { get; set; }
    }
}
