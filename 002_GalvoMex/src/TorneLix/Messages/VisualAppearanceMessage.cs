/*
 * Holds two system tray messages. One has no payload. The other sends an X and a Y coordinate as
 * two Int32 values, X first.
 */
using System.IO;

namespace TorneLix.Messages
{
    #region hide TaskBar Message

    /// <summary>
    /// Only the common envelope is sent; there are no fields.
    /// </summary>
    [MessageType(MessageType.HideSystemTray)]
    public class HideSystemTrayMessage : BaseMessage
    {
        protected override void DoSerialize(BinaryWriter writer)
        {
            // no data
        }

        protected override void DoDeserialize(BinaryReader reader)
        {
            // no data
        }

    }


    #endregion


    #region show TaskBar Message

    [MessageType(MessageType.ShowSystemTray)]
    public class ShowSystemTrayMessage : BaseMessage
    {
        /// <summary>
        /// X and Y travel in this order as Int32 values, and DoDeserialize reads them back the same
        /// way.
        /// </summary>
        public int X { get; set; }
        public int Y{ get; set; }

        protected override void DoSerialize(BinaryWriter writer)
        {
            writer.Write(this.X);
            writer.Write(this.Y);
        }

        protected override void DoDeserialize(BinaryReader reader)
        {
            X = reader.ReadInt32();
            Y = reader.ReadInt32();
        }
    }
    #endregion

}
