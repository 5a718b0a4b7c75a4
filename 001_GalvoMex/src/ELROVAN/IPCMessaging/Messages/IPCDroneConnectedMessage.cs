/*
 * Reports a process id and a main window handle, written as an Int32 followed by an Int64.
 */
using System;
using System.IO;

namespace ELROVAN.IPCMessaging.Messages
{
    [IPCMessageType(IPCMessageType.DroneConnected)] 
    public class IPCDroneConnectedMessage : IPCBaseMessage
    {
        public int DroneProcessID { get; set; }

        public IntPtr DroneMainHwnd { get; set; }

        protected override void DoDeserialize( BinaryReader reader ) {
            this.DroneProcessID = reader.ReadInt32();
            // The handle is always sent as 64 bits so that 32-bit and 64-bit processes share one
            // layout. A 32-bit reader throws OverflowException if the value does not fit in Int32.
            this.DroneMainHwnd = new IntPtr( reader.ReadInt64() );
        }

        protected override void DoSerialize( BinaryWriter writer ) {
            writer.Write( this.DroneProcessID );
            writer.Write( this.DroneMainHwnd.ToInt64() );
        }

        public IPCDroneConnectedMessage() {

        }
    }
}
