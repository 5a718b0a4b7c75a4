/*
 * Shared payload for the activation and deactivation messages: a remote window handle and three
 * flags, written and read in one fixed order.
 */
using System;
using System.IO;

namespace ELROVAN.IPCMessaging.Messages
{
    public class IPCWindowActivationBaseMessage : IPCBaseMessage
    {
        public IntPtr PreviousRemoteWindowHandle { get; set; }

        public bool ShowActive { get; set; }

        public bool IsMinimized { get; set; }

        public bool IsMaximized { get; set; }

        protected override void DoDeserialize(BinaryReader reader)
        {
            // The handle always travels as 64 bits whatever the process width; on a 32-bit
            // process, new IntPtr(long) throws OverflowException if the value does not fit.
            this.PreviousRemoteWindowHandle = new IntPtr(reader.ReadInt64());
            
            // The read order must match DoSerialize exactly: handle, ShowActive, IsMinimized,
            // IsMaximized.
            this.ShowActive = reader.ReadBoolean();
            this.IsMinimized = reader.ReadBoolean();
            this.IsMaximized = reader.ReadBoolean();
        }

        protected override void DoSerialize(BinaryWriter writer)
        {
            writer.Write(this.PreviousRemoteWindowHandle.ToInt64());
            writer.Write(this.ShowActive);
            writer.Write(this.IsMinimized);
            writer.Write(this.IsMaximized);
        }

        public override string ToString()
        {
            return string.Format("activate {0}, maximized {1}, minimized {2}", this.ShowActive, this.IsMaximized, this.IsMinimized);
        }
    }
}
