namespace GalvoMex
{
    using System;

    /// <summary>
    /// Exposes data related to Registry Changed Event.
    /// </summary>
    /// <seealso cref="System.EventArgs" />
    public class RegistryChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Gets or sets the changed item.
        /// </summary>
        public RegistryLocation ChangedItem 
        { 
            // This can be null, because the setter is public and nothing here requires a value.
            get; 
            set;
        }
    }
}
