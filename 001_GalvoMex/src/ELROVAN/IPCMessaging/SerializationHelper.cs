/*
 * Writes and reads a Rectangle as four Int32 values in the order X, Y, Width, Height, 16 bytes in
 * all. Deserialize must mirror Serialize field for field.
 */
using System.Drawing;
using System.IO;

namespace ELROVAN.IPCMessaging
{
    internal static class SerializationHelper
    {

        public static void Serialize( Rectangle rect, BinaryWriter writer ) {
            writer.Write( rect.X );
            writer.Write( rect.Y );
            writer.Write( rect.Width );
            writer.Write( rect.Height );
        }

        public static Rectangle Deserialize( BinaryReader reader ) {
            var x = reader.ReadInt32();
            var y = reader.ReadInt32();
            var width = reader.ReadInt32();
            var height = reader.ReadInt32();
            return new Rectangle( x, y, width, height );
        }

    }
}
