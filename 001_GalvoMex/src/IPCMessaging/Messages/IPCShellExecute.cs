/*
 * Defines the shell-execute IPC message, which carries a command line and its arguments as two
 * length-prefixed strings.
 */
using System.IO;
using ELROVAN.IPCMessaging.Messages;

namespace IPCMessaging.Messages
{
    [ELROVAN.IPCMessaging.IPCMessageType(IPCMessageType.ShellExecute)]
    public class IPCShellExecute : IPCBaseMessage
    {
        public string Commandline { get;set; }
        public string Arguments { get;set; }


        /// <summary>
        /// Reads in the same order DoSerialize writes; changing either order breaks the other side.
        /// </summary>
        protected override void DoDeserialize(BinaryReader reader)
        {
            Commandline = reader.ReadString();
            Arguments = reader.ReadString();
        }

        protected override void DoSerialize(BinaryWriter writer)
        {            
            // BinaryWriter.Write(string) throws on null, so both properties must be set before
            // serializing.
            writer.Write(Commandline);
            writer.Write(Arguments);
        }
    }
}
