using System;

namespace GalvoMex.TaskSystem
{
    /// <summary>
    /// EventArgs for use in the TaskProgress event, which is fired whenever a task
    /// fires an updated progress notification.
    /// </summary>
    public class TaskProgressEventArgs : EventArgs
    {
        /// <summary>
        /// Name of the task that is reporting its progress.
        /// </summary>
        public string TaskName { get; set; }

        /// <summary>
        /// The percentage progress by the task.
        /// </summary>
        public int Percentage { get; set; }

        /// <summary>
        /// A message that may be reported back.
        /// </summary>
        public string Message { get; set; }
    }
}
