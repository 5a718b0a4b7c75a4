/*
 * Activation variant of WindowActivationBaseMessage that presets ShowActive to true and inherits
 * its wire format.
 */
namespace TorneLix.Messages
{
    [MessageType(MessageType.WindowActivated)]
    public class WindowActivatedMessage: WindowActivationBaseMessage
    {

        public WindowActivatedMessage()
        {
            ShowActive = true;
        }
    }
}
