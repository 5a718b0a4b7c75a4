/*
 * Contract for sending a BaseMessage request, with the outcome reported as a bool.
 */
namespace TorneLix
{
	public interface ISendMessages
	{
		bool SendMessage(Messages.BaseMessage request);
	}
}
