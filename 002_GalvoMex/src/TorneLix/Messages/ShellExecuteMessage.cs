/*
 * Carries a request describing a process to start as one fixed-order binary record. The record
 * holds the command line, arguments, verb, working directory, redirection flag, shell-execute
 * flag, window style, priority and credentials. DoSerialize and DoDeserialize must list the fields
 * in the same order. Only the password is passed through the Encrypt and Decrypt extensions with
 * the ENC_PASSWORD constant, so both ends need the same constant. Enum values travel as their int
 * values.
 */
using GalvoMex;
using System.Diagnostics;
using System.IO;

namespace TorneLix.Messages {

    [MessageType(MessageType.ShellExecute)]
    public class ShellExecuteMessage : BaseMessage {

        public class StartupCredentials {

            public string Domain { get; set; }

            public string Username { get; set; }

            public string Password { get; set; }


            /// <summary>
            /// Empty strings instead of null let the credentials be written without BinaryWriter
            /// rejecting a null string.
            /// </summary>
            public StartupCredentials() {
                Domain = string.Empty;
                Username = string.Empty;
                Password = string.Empty;
            }
        }

        private const string ENC_PASSWORD = "ENCRYPTION_KEY_PLACEHOLDER";


        public string Commandline { get; set; }

        public string Arguments { get; set; }

        public string Verb { get; set; }

        public string WorkingDirectory { get; set; }

        public bool Disable64FileRedirection { get; set; }

        public ProcessWindowStyle ProcessWindowStyle { get; set; }

        public ProcessPriorityClass ProcessPriority { get; set; }

        public bool UseShellExecute { get; set; }


        public StartupCredentials Credentials { get; set; }

        /// <summary>
        /// Every string and Credentials are given a value here, so a message can be serialized
        /// without setting any field first.
        /// </summary>
        public ShellExecuteMessage() {
            Commandline = string.Empty;
            Arguments = string.Empty;
            Verb = string.Empty;
            WorkingDirectory = string.Empty;
            Disable64FileRedirection = false;
            ProcessWindowStyle = ProcessWindowStyle.Normal;
            ProcessPriority = ProcessPriorityClass.Normal;
            UseShellExecute = true;
            Credentials = new StartupCredentials();
        }

        protected override void DoDeserialize(BinaryReader reader) {
            Commandline = reader.ReadString();
            Arguments = reader.ReadString();
            Verb = reader.ReadString();
            WorkingDirectory = reader.ReadString();
            Disable64FileRedirection = reader.ReadBoolean();
            Credentials.Domain = reader.ReadString();
            Credentials.Username = reader.ReadString();
            // Decrypt gets the same constant that Encrypt uses in DoSerialize; if the two differ,
            // the password does not round-trip.
            Credentials.Password = reader.ReadString().Decrypt(ENC_PASSWORD);
            UseShellExecute = reader.ReadBoolean();
            // These casts accept any int, so a value outside the enum's defined members is kept as
            // it is and not rejected.
            ProcessWindowStyle = (ProcessWindowStyle) reader.ReadInt32();
            ProcessPriority = (ProcessPriorityClass) reader.ReadInt32();
        }

        protected override void DoSerialize(BinaryWriter writer) {
            writer.Write(Commandline);
            writer.Write(Arguments);
            writer.Write(Verb);
            writer.Write(WorkingDirectory);
            writer.Write(Disable64FileRedirection);
            writer.Write(Credentials.Domain);
            writer.Write(Credentials.Username);
            // This sits between Username and UseShellExecute to match the read order in
            // DoDeserialize.
            writer.Write(Credentials.Password.Encrypt(ENC_PASSWORD));
            writer.Write(UseShellExecute);
            writer.Write((int) ProcessWindowStyle);
            writer.Write((int) ProcessPriority);
        }
    }
}
