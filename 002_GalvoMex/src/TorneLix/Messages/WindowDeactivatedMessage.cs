/*
 * Deactivation counterpart that presets ShowActive to false and keeps the inherited wire format.
 */
namespace TorneLix.Messages
{
    [MessageType(MessageType.WindowDeactivated)]
    public class WindowDeactivatedMessage:WindowActivationBaseMessage
    {
        public WindowDeactivatedMessage()
        {
            ShowActive = false;
        }
    }
}
