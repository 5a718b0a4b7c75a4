/*
 * Deactivation message whose constructor presets ShowActive to false; the base class reads and
 * writes every field.
 */
namespace ELROVAN.IPCMessaging.Messages
{
    [IPCMessageType(IPCMessageType.WindowDeactivated)]
    public class IPCWindowDeactivatedMessage : IPCWindowActivationBaseMessage
    {
        public IPCWindowDeactivatedMessage()
        {
            this.ShowActive = false;
        }
    }
}
