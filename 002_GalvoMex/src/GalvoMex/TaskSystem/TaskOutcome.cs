/*
 * Task result values; Unknown is zero, so an unset outcome reads as Unknown.
 */
namespace GalvoMex.TaskSystem
{
    public enum TaskOutcome
    {
        Unknown,
        Success,
        Failed
    }
}
