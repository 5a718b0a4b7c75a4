/*
 * Describes a process to start: its path, argument, verb, working directory, window style,
 * priority, shell-execute flag and optional credentials. DoSerialize writes these in a fixed
 * order, with enums as Int32 and the password encrypted. The reading side must consume them in
 * exactly that order.
 */
using System;
using System.IO;
using System.Diagnostics;
using GalvoMex;

namespace ELROVAN.IPCMessaging.Messages
{
    [IPCMessageType( IPCMessageType.LaunchRequest )]
    public partial class IPCLaunchRequestMessage : IPCBaseMessage
    {

        /// <summary>
        /// Key passed to the Encrypt extension for the password field, and the reading side must
        /// decrypt with the same key.
        /// </summary>
        private const String ENC_PASSWORD = "ENCRYPTION_PASSWORD_PLACEHOLDER";

        public String ExecutablePath { get; set; }

        public String Argument { get; set; }

        public String Verb { get; set; }

        public Int32 Pid { get; set; }

        public string WorkingDirectory { get; set; }

        public bool Disable64FileRedirection { get; set; }

        public ProcessWindowStyle ProcessWindowStyle { get; set; }

        public ProcessPriorityClass ProcessPriority { get; set; }

        public Boolean UseShellExecute { get; set; }

        public class StartupCredentials  {
            public String Domain { get; set; }
            public String Username { get; set; }
            public String Password { get; set; }

            /// <summary>
            /// Empty strings keep every credential field writable, since BinaryWriter.Write throws
            /// on null.
            /// </summary>
            public StartupCredentials() {
                this.Domain = string.Empty;
                this.Username = string.Empty;
                this.Password = string.Empty;
            }
        }

        public StartupCredentials Credentials { get; set; }

        public IPCLaunchRequestMessage()
            : base() {
            this.ExecutablePath = string.Empty;
            this.Argument = string.Empty;
            this.Verb = string.Empty;
            this.WorkingDirectory = string.Empty;
            this.ProcessWindowStyle = ProcessWindowStyle.Normal;
            this.ProcessPriority = ProcessPriorityClass.Normal;
            this.UseShellExecute = true;
            this.Credentials = new StartupCredentials();
            this.Disable64FileRedirection = false;
        }

        protected override void DoSerialize( BinaryWriter writer ) {
            writer.Write( this.ExecutablePath );
            writer.Write( this.Argument );
            writer.Write( this.Verb );
            writer.Write( this.Pid );
            writer.Write( this.WorkingDirectory );
            writer.Write( this.Disable64FileRedirection );
            writer.Write( this.Credentials.Domain );
            writer.Write( this.Credentials.Username );
            // Only the password is encrypted, while the domain and user name are sent as plain
            // strings.
            writer.Write( this.Credentials.Password.Encrypt(ENC_PASSWORD) );
            writer.Write( this.UseShellExecute );
            // Enums are sent as their Int32 values and must be cast back on read, and Credentials
            // must not be null when this method runs.
            writer.Write( (Int32)this.ProcessWindowStyle );
            writer.Write( (Int32)this.ProcessPriority );
        }
    }
}
