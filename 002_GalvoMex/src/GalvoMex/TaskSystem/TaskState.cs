/*
 * Task lifecycle states; Idle is zero, so it is the default value.
 */
namespace GalvoMex.TaskSystem
{
    public enum TaskState
    {
        Idle,
        Running,
        Finished
    }
}
