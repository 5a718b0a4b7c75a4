/*
 * Carries an optional image, a bounding rectangle and a RevealDisguise flag. The image is sent as
 * a presence flag, an Int32 length and the raw bytes, and the rectangle as four Int32 edges.
 */
using System.Drawing;
using System.IO;

namespace ELROVAN.IPCMessaging.Messages
{
    [IPCMessageType( IPCMessageType.CopyCat )]
    public class IPCCopyCatMessage : IPCBaseMessage
    {

        public byte[] ImageBytes { get; set; }

        public Rectangle BoundingBox { get; set; }

        public bool RevealDisguise { get; set; }


        public IPCCopyCatMessage() {
            this.BoundingBox = Rectangle.Empty;
        }

        protected override void DoSerialize( BinaryWriter writer ) {
            // An empty array still writes true and a zero length, so it reads back as an empty
            // array and not as null.
            writer.Write( this.ImageBytes != null );
            if ( this.ImageBytes != null ) {
                writer.Write(this.ImageBytes.Length);
                writer.Write( this.ImageBytes );
            }

            // Edges are sent instead of size: Rectangle(10, 20, 30, 40) is written as 10, 20, 40,
            // 60, and FromLTRB rebuilds the same rectangle.
            writer.Write( this.BoundingBox.Left );
            writer.Write( this.BoundingBox.Top );
            writer.Write( this.BoundingBox.Right );
            writer.Write( this.BoundingBox.Bottom );

            writer.Write( this.RevealDisguise );
        }

        protected override void DoDeserialize( BinaryReader reader ) {
            // When the flag is false, ImageBytes keeps its earlier value, which is null on a new
            // instance.
            if ( reader.ReadBoolean() ) {
                var len = reader.ReadInt32();
                var bytes = reader.ReadBytes(len);

                this.ImageBytes = bytes;
            }

            var left = reader.ReadInt32();
            var top = reader.ReadInt32();
            var right = reader.ReadInt32();
            var bottom = reader.ReadInt32();

            this.BoundingBox = Rectangle.FromLTRB( left, top, right, bottom );

            this.RevealDisguise = reader.ReadBoolean();
        }
    }
}
