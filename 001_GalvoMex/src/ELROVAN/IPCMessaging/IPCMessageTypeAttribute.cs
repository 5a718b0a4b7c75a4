/*
 * Tags a message class with the IPCMessageType that IPCMessageManager maps to it when it builds
 * its lookup tables.
 */
using GalvoMex.Reflection;
using ELROVAN.IPCMessaging.Messages;

namespace ELROVAN.IPCMessaging
{
    public class IPCMessageTypeAttribute : ELROVANAttribute
    {
        public IPCMessageType MessageType {get; set;}

        public IPCMessageTypeAttribute(IPCMessageType messageType) : base() {
            this.MessageType = messageType;
        }
    }
}
