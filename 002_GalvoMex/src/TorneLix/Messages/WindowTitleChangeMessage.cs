using System;
using System.IO;

namespace TorneLix.Messages
{
    /// <summary>
    /// Tells the other side that the title of a client window has changed.
    /// </summary>
    [MessageType(MessageType.WindowTitleChange)]
    public class WindowTitleChangeMessage : BaseWindowMessage
    {
        public string WindowTitle { get; set; }

        public WindowTitleChangeMessage()
        {
            WindowTitle = string.Empty;
        }

        protected override void DoSerialize(BinaryWriter writer)
        {
            writer.Write(ClientHandle.ToInt64());
            writer.Write(WindowTitle);
        }

        protected override void DoDeserialize(BinaryReader reader)
        {
            ClientHandle = new IntPtr(reader.ReadInt64());
            WindowTitle = reader.ReadString();
        }

        public override string ToString()
        {
            return String.Format("{0},ClientHandle:{1},WindowTitle:{2}",
                Header.MessageType.ToString(), ClientHandle.ToInt64(), WindowTitle);
        }
    }
}
