/*
 * Discovers every concrete Task subtype in a given assembly, creates one instance of each, and
 * keeps them in a dictionary keyed by type. Each instance's progress events feed one private
 * handler, which passes them on to this manager's subscribers and marshals onto a synchronizing
 * target when needed. Run starts the tasks and, if asked, a private waiter task that waits on all
 * of them; the waiter reaching 100% raises AllTasksCompleted. A reflection helper lists
 * task-to-task dependencies from local variable types.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;

namespace GalvoMex.TaskSystem
{
    public class TaskManager
    {
        /// <summary>
        /// Holds one instance per discovered task type; Run also stores the waiter here under its
        /// own type when asked to wait.
        /// </summary>
        private Dictionary<Type, Task> tasks = new Dictionary<Type, Task>();
        /// <summary>
        /// Collects every discovered task so its Execute can wait on each of them in turn.
        /// </summary>
        private WaitForAllTasks _waiterTask = new WaitForAllTasks();

        /// <summary>
        /// Private so instances only come from CreateManager, which guarantees Initialize has run.
        /// </summary>
        private TaskManager()
        {
        }

        public static TaskManager CreateManager(System.Reflection.Assembly taskAssembly)
        {
            TaskManager mgr = new TaskManager();
            mgr.Initialize(taskAssembly);

            return mgr;
        }

        /// <summary>
        /// Activator.CreateInstance needs a public parameterless constructor on each task type,
        /// otherwise it throws and initialization stops.
        /// </summary>
        private void Initialize(Assembly taskAssembly)
        {
            Type[] types = taskAssembly.GetTypes();
            foreach (Type t in types)
            {
                if (!t.IsAbstract)
                {
                    if (typeof(Task).IsAssignableFrom(t))
                    {
                        Task task = (Task)Activator.CreateInstance(t);
                        // Subscribed before any Run, so progress from the first execution already
                        // reaches the forwarding handler.
                        task.TaskProgress += new Task.OnTaskProgress(t_TaskProgress);
                        _waiterTask.Tasks.Add(task);
                        tasks.Add(t, task);
                        task.TaskManager = this;
                    }
                }
            }
        }

        /// <summary>
        /// Reads the IL body of each task type's non-public instance Execute and reports locals
        /// typed as another Task subtype; for example, if task A's Execute declares a local of type
        /// B, the list gets "Task 'A' depends on task: B".
        /// </summary>
        public List<string> GetDependencies()
        {
            Type dependencyBase = typeof(Task);
            List<string> dependencies = new List<string>();

            foreach (Type tt in tasks.Keys)
            {
                MethodInfo mi = tt.GetMethod("Execute", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
                MethodBody mb = mi.GetMethodBody();
                foreach (LocalVariableInfo lv in mb.LocalVariables)
                {
                    // Skips locals of the task's own type so a task is not listed as depending on
                    // itself.
                    if ((lv.LocalType != tt) && dependencyBase.IsAssignableFrom(lv.LocalType))
                    {
                        string s = String.Format("Task '{0}' depends on task: {1}", tt.Name, lv.LocalType.Name);
                        dependencies.Add(s);
                    }
                }
            }
            return dependencies;
        }

        /// <summary>
        /// Waiter progress becomes AllTasksCompleted only at exactly 100; progress from any other
        /// sender is forwarded to TaskProgress.
        /// </summary>
        void t_TaskProgress(object sender, TaskProgressEventArgs e)
        {
            if (sender is WaitForAllTasks)
            {
                if (e.Percentage == 100)
                {
                    if (AllTasksCompleted != null)
                    {
                        AllTasksCompleted(this, new AllTaskCompletedEventArgs());
                    }
                }
            }
            else
            {
                if (TaskProgress != null)
                {
                    // Handlers are invoked one by one so each can be marshaled separately; one
                    // whose target implements ISynchronizeInvoke and requires invoke, such as a UI
                    // control, is called synchronously on its own thread.
                    Delegate[] members = TaskProgress.GetInvocationList();

                    for (int i = 0; i < members.Length; i++)
                    {
                        var d = (EventHandler<TaskProgressEventArgs>)members[i];
                        var stp = d.Target as ISynchronizeInvoke;
                        // An exception from one subscriber is swallowed so the remaining
                        // subscribers still receive the event.
                        try
                        {
                            if (stp != null && stp.InvokeRequired)
                            {
                                stp.Invoke(d, new object[] { sender, e });
                            }
                            else
                            {
                                d(sender, e);
                            }
                        }
                        catch { }
                    }
                }
            }
        }

        [field: NonSerialized]
        public event EventHandler<TaskProgressEventArgs> TaskProgress;
        [field: NonSerialized]
        public event EventHandler<AllTaskCompletedEventArgs> AllTasksCompleted;

        /// <summary>
        /// Runs all registered tasks.
        /// </summary>
        /// <param name="waitForFinish">Specify if method needs to wait until all tasks finish execution.</param>
        /// <returns>Always returns true.</returns>
        public bool Run(object taskRunParameters, bool waitForFinish)
        {
            // Skips the waiter so it is started only below, after all other tasks.
            foreach (Task t in tasks.Values)
            {
                if (t != _waiterTask)
                {
                    t.Run(taskRunParameters);
                }
            }
            if (waitForFinish)
            {
                // Subscribing only while the waiter is not yet stored keeps repeated waiting runs
                // from adding duplicate handlers and raising AllTasksCompleted more than once.
                if (!tasks.ContainsKey(typeof(WaitForAllTasks)))
                {
                    _waiterTask.TaskProgress += new Task.OnTaskProgress(t_TaskProgress);
                }
                _waiterTask.Run(null);
                // The waiter is registered once, so a later call with waitForFinish set to true
                // reuses the existing entry.
                tasks[typeof(WaitForAllTasks)] = _waiterTask;
            }
            return true;
        }

        /// <summary>
        /// Returns null when no task of exactly type T was registered, since TryGetValue leaves t
        /// null and casting null succeeds.
        /// </summary>
        public T GetTask<T>() where T : Task
        {
            Task t;
            tasks.TryGetValue(typeof(T), out t);
            T elrovan = (T)t;
            return elrovan;
        }

        private class WaitForAllTasks : Task
        {
            private List<Task> _tasks = new List<Task>();
            public List<Task> Tasks
            {
                get
                {
                    return _tasks;
                }
            }

            public override string Name
            {
                get
                {
                    return "Waiter";
                }
            }

            /// <summary>
            /// Calls Wait on each collected task's Waiter in list order, so Execute returns only
            /// after every such call has returned.
            /// </summary>
            protected override bool Execute(object taskRunParameters)
            {
                if (_tasks.Count > 0)
                {
                    for (int i = 0; i < _tasks.Count; i++)
                    {
                        _tasks[i].Waiter.Wait();
                    }
                }
                return true;
            }
        }
    }
}
