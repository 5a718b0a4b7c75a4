/*
 * Activation message whose constructor presets ShowActive to true; deserialization still
 * overwrites it from the stream.
 */
namespace ELROVAN.IPCMessaging.Messages
{
    [IPCMessageType(IPCMessageType.WindowActivated)]
    public class IPCWindowActivatedMessage : IPCWindowActivationBaseMessage
    {
        public IPCWindowActivatedMessage()
        {
            this.ShowActive = true;
        }
    }
}
