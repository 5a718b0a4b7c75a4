using System;
using System.IO;

namespace TorneLix.Messages {

    [MessageType(MessageType.Shutdown)]
    public class ShutdownMessage : BaseMessage {

        /// <summary>
        /// Gets or sets the session ID of the server which has disconnected
        /// </summary>
        public int ServerSessionID { get; set; }

        /// <summary>
        /// Name of the server which has disconnected
        /// </summary>
        public string ServerName { get; set; }


        /// <summary>
        /// ServerName starts empty because BinaryWriter cannot write a null string.
        /// </summary>
        public ShutdownMessage() {
            ServerName = String.Empty;
        }


        /// <summary>
        /// Fields are read in the same order DoSerialize writes them: name first, then session ID.
        /// </summary>
        protected override void DoDeserialize(BinaryReader reader) {
            ServerName = reader.ReadString();
            ServerSessionID = reader.ReadInt32();
        }

        protected override void DoSerialize(BinaryWriter writer) {
            writer.Write(ServerName);
            writer.Write(ServerSessionID);
        }
    }
}
