/*
 * Carries a list of file entries, each a path plus a flag about 64-bit file redirection. The list
 * goes through SerializationHelper, with FileInfo implementing IBinarySerialize for its own
 * fields.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace TorneLix.Messages
{
    /// <summary>
    /// Files that need to be checked for existance if missing it should be downloaded from vdx server 
    /// </summary>
    [MessageType(MessageType.CheckFiles)]
    public class CheckFilesMessage : BaseMessage
    {
        public List<FileInfo> Files { get; set; }

        public CheckFilesMessage()
        {
            Files = new List<FileInfo>();
        }

        protected override void DoSerialize(BinaryWriter writer)
        {
            SerializationHelper.SerializeList<FileInfo>(Files, writer);
        }

        protected override void DoDeserialize(BinaryReader reader)
        {
            // Entries are read into the list instance already held in Files; the constructor makes
            // sure that instance exists.
            SerializationHelper.DeserializeList<FileInfo>(Files, reader);
        }

        public class FileInfo : IBinarySerialize
        {
            public string Path { get; set; }
            public bool Disable64FileRedirection { get; set; }

            public FileInfo()
            {
                Path = String.Empty;
                // Defaults to true, so an entry that never sets the flag asks for redirection to
                // be disabled.
                Disable64FileRedirection = true;
            }

            public void DoSerialize(BinaryWriter writer)
            {
                // Path comes first and the flag second; DoDeserialize must read them in this same
                // order.
                writer.Write(Path);
                writer.Write(Disable64FileRedirection);
            }

            public void DoDeserialize(BinaryReader reader)
            {
                Path = reader.ReadString();
                Disable64FileRedirection = reader.ReadBoolean();
            }
        }
    }
}
