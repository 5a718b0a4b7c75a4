/*
 * Reports that creating a window for a process failed, carrying the process name and error text as
 * two length-prefixed strings.
 */
using System.IO;

namespace TorneLix.Messages
{
    [MessageType(MessageType.WindowCreateFailed)]
    public class WindowCreateFailedMessage:BaseMessage
    {
        public string ProcessName { get; set; }
        public string ErrorMessage { get; set; }

        protected override void DoDeserialize(BinaryReader br)
        {
            ProcessName = br.ReadString();
            ErrorMessage = br.ReadString();
        }

        /// <summary>
        /// There are no constructor defaults, so both strings must be set before serializing;
        /// BinaryWriter.Write(string) throws ArgumentNullException on null.
        /// </summary>
        protected override void DoSerialize(BinaryWriter bw)
        {
            bw.Write(ProcessName);
            bw.Write(ErrorMessage);
        }
    }
}
