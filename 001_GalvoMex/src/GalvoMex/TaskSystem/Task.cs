using System;
using System.ComponentModel;
using System.Threading;

namespace GalvoMex.TaskSystem
{
    public class TaskProgressEventArgs : EventArgs
    {
        /// <summary> Gets or sets the name of the task </summary>
        /// <value> The name of the task. </value>
        public string TaskName { get; set; }

        /// <summary> Gets or sets the percentage. </summary>
        /// <value> The percentage. </value>
        public int Percentage { get; set; }

        /// <summary> Gets or sets the message. </summary>
        /// <value> The message. </value>
        public string Message { get; set; }
    }

    public class AllTaskCompletedEventArgs : EventArgs
    {
        /// <summary> Initializes a new instance of the <see cref="AllTaskCompletedEventArgs"/> class. </summary>
        public AllTaskCompletedEventArgs()
        {
            
        }
    }

    /// <summary>
    /// Abstract Task class
    /// This is the main handler for all the tasks in the framework
    /// </summary>
    public abstract partial class Task
    {
        /// <summary> Gets the name. </summary>
        /// <value> The name. </value>
        public abstract string Name { get; }

        /// <summary>
        /// Abstract function which all implemented tasks will provide their
        /// function of whay they need to do when the task is running.
        /// </summary>
        /// <param name="taskRunParameters">
        /// parameters which are needed to complete the task
        /// </param>
        protected abstract bool Execute(object taskRunParameters);

        public delegate void OnTaskProgress(object sender, TaskProgressEventArgs e);

        public event OnTaskProgress TaskProgress;

        /// <summary> Gets the waiter. </summary>
        /// <value> The waiter. </value>
        public ManualResetEventSlim Waiter { get; private set; }

        /// <summary> Gets or sets the task manager. </summary>
        /// <value> The task manager. </value>
        public TaskManager TaskManager { get; set; }

        /// <summary> Gets the state. </summary>
        /// <value> The state. </value>
        public TaskState State { get; private set; }

        /// <summary> Gets the outcome. </summary>
        /// <value> The outcome. </value>
        public TaskOutcome Outcome { get; private set; }

        /// <summary> Initializes a new instance of the <see cref="Task"/> class. </summary>
        public Task()
        {
            Waiter = new ManualResetEventSlim(false);
            State = TaskState.Idle;
            Outcome = TaskOutcome.Unknown;
        }

        private BackgroundWorker _worker;
        #region Methods
        
        /// <summary>
        /// Each call creates a new worker and resets Waiter, so it is signalled only when this run
        /// completes.
        /// </summary>
        public void Run(object taskRunParameters)
        {
            _worker = new BackgroundWorker();
            _worker.WorkerReportsProgress = true;
            _worker.WorkerSupportsCancellation = true;
            _worker.ProgressChanged += bw_ProgressChanged;
            _worker.DoWork += bw_DoWork;
            _worker.RunWorkerCompleted += bw_RunWorkerCompleted;
            
            // Set before the worker starts, so a caller checking State right after Run never sees
            // Idle.
            Waiter.Reset();
            State = TaskState.Running;
            _worker.RunWorkerAsync(taskRunParameters);
        }

        /// <summary> Bw do work. </summary>
        /// <param name="sender"> Source of the event. </param>
        /// <param name="e">      Event information. </param>
        private void bw_DoWork(object sender, DoWorkEventArgs e)
        {
            
            bool result = false;
            // Makes sure listeners get a 0% report with an empty message before the work begins.
            ReportProgress(0, "");
            // Runs on a thread-pool thread. Only the returned bool decides Success or Failure.
            result = Execute(e.Argument);
            e.Result = result;
        }

        /// <summary> Bw progress changed. </summary>
        /// <param name="sender"> Source of the event. </param>
        /// <param name="e">      Progress changed event information. </param>
        private void bw_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            FireProgressChanged(e);
        }

        /// <summary>
        /// Progress from the worker reaches this method through the worker's ProgressChanged. When
        /// Run is called on a Windows Forms UI thread, that runs on the UI thread.
        /// </summary>
        private void FireProgressChanged(ProgressChangedEventArgs e)
        {
            if (TaskProgress != null)
            {
                TaskProgress(this, new TaskProgressEventArgs
                {
                    TaskName = this.Name,
                    Percentage = e.ProgressPercentage,
                    Message = (string)e.UserState
                });
            }
        }

        /// <summary> Bw run worker completed. </summary>
        /// <param name="sender"> Source of the event. </param>
        /// <param name="e">      RunWorkerCompleted event information. </param>
        private void bw_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // The final 100% report is raised directly here rather than through the worker, and it
            // always comes after every report made during Execute.
            FireProgressChanged(new ProgressChangedEventArgs(100, string.Format("Task - {0} - finished.", Name)));
            // If Execute threw, e.Error is set and e.Result is not read, so the outcome is Failure.
            Outcome = ((e.Error == null && (bool)e.Result) ? TaskOutcome.Success : TaskOutcome.Failure);
            State = TaskState.Finished;
            // Set last, so a thread released by Waiter already sees the final Outcome and State.
            Waiter.Set();
        }

        #endregion
    }
}
