/*
 * Reports a window's bounds and its maximized, minimized and app-bar flags, written as the
 * rectangle followed by three booleans.
 */
using System;
using System.Drawing;
using System.IO;

namespace ELROVAN.IPCMessaging.Messages
{
    [IPCMessageType( IPCMessageType.WindowBoundsChanged )]
    public class IPCWindowBoundsChangedMessage : IPCBaseMessage
    {

        public Rectangle Bounds { get; set; }

        public Boolean IsMaximized { get; set; }
        public Boolean IsMinimized { get; set; }
        public Boolean IsAppBar { get; set; }

        protected override void DoDeserialize( BinaryReader reader ) {
            // Bounds use SerializationHelper's X, Y, Width, Height layout, unlike the edge order
            // IPCCopyCatMessage writes, so the two rectangle formats cannot be swapped.
            this.Bounds = SerializationHelper.Deserialize( reader );
            this.IsMaximized = reader.ReadBoolean();
            this.IsMinimized = reader.ReadBoolean();
            this.IsAppBar = reader.ReadBoolean();
        }

        protected override void DoSerialize( BinaryWriter writer ) {
            SerializationHelper.Serialize( this.Bounds, writer );
            writer.Write( this.IsMaximized );
            writer.Write( this.IsMinimized );
            writer.Write( this.IsAppBar );
        }
    }
}
