using System;
using System.ComponentModel;
using System.Threading;

namespace GalvoMex.TaskSystem
{
    /// <summary>
    ///  Base task class.
    /// </summary>
	public abstract partial class Task
	{
		/// <summary>
		/// Signature of the callback function that reports the progress of the task.
		/// </summary>
		/// <param name="sender">The object that raised this event.</param>
		/// <param name="e">Event arguments</param>
        public delegate void OnTaskProgress(object sender, TaskProgressEventArgs e);

        public event OnTaskProgress TaskProgress
        {
            add { mp += value; }
            remove { mp -= value; }
        }

		/// <summary>
		/// Name of the task.
		/// </summary>
        public abstract string Name { get; }
		
		/// <summary>
        /// When a derived task class has finished its pre-thread preparation, it calls this function
        /// to perform the task using the given parameters.
		/// </summary>
		/// <param name="taskRunParameters">Parameters to use, specified as an untyped object.</param>
        /// <returns>True if successful.</returns>
        protected abstract bool Execute( object taskRunParameters );

        /// <summary>
        /// ManualResetEventSlim that waits signals when the task has finished its work.
        /// </summary>
        public ManualResetEventSlim Waiter { get; private set; }

		/// <summary>
		/// Reference to our taskManager.
		/// </summary>
		public TaskManager TaskManager { get; set; }

        /// <summary>
        /// Final outcome of running the task.
        /// </summary>
        public TaskOutcome Outcome { get; private set; }

        /// <summary>
        /// Current state of execution in the task.
        /// </summary>
        public TaskState State { get; private set; }

		/// <summary>
		/// Construction
		/// </summary>
        public Task()
        {
            // A new task starts Idle with an Unknown outcome and an unsignalled Waiter, so anyone
            // calling WaitFor blocks until the Waiter is set.
            State = TaskState.Idle;
            Waiter = new ManualResetEventSlim(false);
            Outcome = TaskOutcome.Unknown;
        }

        /// <summary>
        /// Wait for another task to complete
        /// </summary>
        /// <typeparam name="T">derived Task class to wait for</typeparam>
        /// <returns>The given Task</returns>
        protected T WaitFor<T>() where T : Task
        {
            // TaskManager must be assigned before this runs. The wait has no timeout, so if the
            // awaited task's Waiter is never set, this task blocks forever.
            T waitTask = this.TaskManager.GetTask<T>();
            waitTask.Waiter.Wait();

            return waitTask;
        }

		/// <summary>
		/// Called by the TaskManager to actually start the running the task.
		/// Performs some pre-execution tasks such as some BackgroundWorker
		/// configuration, and signals the task to begin working on its goals 
		/// using the given parameters.
		/// </summary>
		/// <param name="taskRunParameters">Parameters that the task uses.  These 
		/// are specific to each task, and are given as an untyped object type.</param>
        public void Run(object taskRunParameters)
        {
            // Each Run creates a fresh BackgroundWorker, replacing the previous reference;
            // ReportProgress depends on _worker, so it may only be called after Run.
            _worker = new BackgroundWorker();
            // Progress reporting must be enabled, or _worker.ReportProgress throws
            // InvalidOperationException.
            _worker.WorkerSupportsCancellation = true;
            _worker.WorkerReportsProgress = true;
            _worker.DoWork += new DoWorkEventHandler(bw_DoWork);
            _worker.ProgressChanged += new ProgressChangedEventHandler(bw_ProgressChanged);
            _worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bw_RunWorkerCompleted);

            // State is set before the worker starts so that it already reads Running when
            // bw_DoWork begins on the worker thread. Waiter is reset, so it is signalled only when
            // this run completes.
            Waiter.Reset();
            State = TaskState.Running;
            _worker.RunWorkerAsync(taskRunParameters);
        }

        /// <summary>
        /// Do Work
        /// </summary>
        /// <param name="sender">Object that raised the event.</param>
        /// <param name="e">Event arguments.</param>
		private void bw_DoWork(object sender, DoWorkEventArgs e)
		{
            // This reports 0 percent before Execute starts, so listeners see the task begin.
            ReportProgress(0, "complete");

			// Do it!
            bool ok = Execute(e.Argument);

            // The Boolean from Execute becomes the worker's Result, which is passed on to the
            // RunWorkerCompleted handler.
            e.Result = ok;
        }

        /// <summary>
        /// Progress changed
        /// </summary>
        /// <param name="sender">Object that raised the event.</param>
        /// <param name="e">Event arguments.</param>
        private void bw_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // BackgroundWorker raises ProgressChanged on the thread that called RunWorkerAsync
            // when that thread has a Windows Forms synchronization context, so listeners can
            // update controls directly.
            FireProgressChanged(e);
        }

        /// <summary>
        /// Forward the progress event
        /// </summary>
        /// <param name="e"></param>
        private void FireProgressChanged(ProgressChangedEventArgs e)
        {
            if (this.mp != null)
            {
                // UserState is cast to string, which holds because ReportProgress only ever passes
                // a string message.
                this.mp(this, new TaskProgressEventArgs()
                {
                    TaskName = this.Name,
                    Percentage = e.ProgressPercentage,
                    Message = (string) e.UserState
                });
            }
        }

        private void bw_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            FireProgressChanged(new ProgressChangedEventArgs(100, string.Format("Task - {0} - finished.", Name)));
            Outcome = ((e.Error == null && (bool)e.Result) ? TaskOutcome.Success : TaskOutcome.Failed);
            State = TaskState.Finished;
            Waiter.Set();
        }

        /// <summary>
        /// Forward the task's progress.
        /// </summary>
        /// <param name="percentage">Percentage complete to report.</param>
        /// <param name="message">Message string to accompany progress report.</param>
        protected void ReportProgress( int percentage, string message )
        {
            // Ensure valid percentage value.
            percentage = Math.Min(100, percentage);
            // The value is clamped to 0 through 100; for example 150 becomes 100 and -5 becomes 0.
            // BackgroundWorker itself does not enforce this range.
            percentage = Math.Max(0, percentage);
            _worker.ReportProgress(percentage, message);
        }

        /// <summary>
        /// Stores the OnTaskProgress function delgate.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private OnTaskProgress mp = null;

        /// <summary>
        /// Background worker that runs the task.
        /// </summary>
        private BackgroundWorker _worker = null;
	}
}
