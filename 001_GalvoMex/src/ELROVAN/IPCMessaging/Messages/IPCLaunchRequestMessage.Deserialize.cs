using System;
using System.IO;
using System.Diagnostics;
using GalvoMex;

namespace ELROVAN.IPCMessaging.Messages
{
    public partial class IPCLaunchRequestMessage
    {
        protected override void DoDeserialize( BinaryReader reader ) {
            this.ExecutablePath = reader.ReadString();
            this.Argument = reader.ReadString();
            this.Verb = reader.ReadString();
            this.Pid = reader.ReadInt32();
            this.WorkingDirectory = reader.ReadString();
            this.Disable64FileRedirection = reader.ReadBoolean();
            this.Credentials.Domain = reader.ReadString();
            this.Credentials.Username = reader.ReadString();
            this.Credentials.Password = reader.ReadString().Decrypt(ENC_PASSWORD);
            this.UseShellExecute = reader.ReadBoolean();
            this.ProcessWindowStyle = (ProcessWindowStyle)reader.ReadInt32();
            this.ProcessPriority = (ProcessPriorityClass)reader.ReadInt32();
        }
    }
}
