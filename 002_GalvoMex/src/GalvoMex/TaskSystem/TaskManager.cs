using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.ComponentModel;

namespace GalvoMex.TaskSystem
{
    /// <summary>
    /// Adds static method to load dynamically a task manager from a task assembly
    /// All types should be public in the assembly and have public default constructor
    /// </summary>
    public class TaskManager
    {
        public static TaskManager CreateManager(Assembly taskAssembly)
        {
            TaskManager manager = new TaskManager();
            manager.Initialize(taskAssembly);
            return manager;
        }

        private TaskManager() { }

        private void Initialize(Assembly taskAssembly)
        {
            Type[] types = taskAssembly.GetTypes();
            foreach (Type type in types)
            {
                // Only concrete Task types are created; CreateInstance throws if such a type has
                // no public parameterless constructor.
                if (!type.IsAbstract && typeof(Task).IsAssignableFrom(type))
                {
                    Task task = (Task)Activator.CreateInstance(type);
                    task.TaskManager = this;
                    task.TaskProgress += new Task.OnTaskProgress(t_TaskProgress);
                    // Keyed by exact type, so GetTask finds a task only by its concrete type, not
                    // by a base type.
                    tasks.Add(type, task);
                    _waiterTask.Tasks.Add(task);
                }
            }
        }
        public List<string> GetDependencies()
        {
            Type taskType = typeof(Task);
            List<string> errorTable = new List<string>();
            //go through all the tasks types 
            foreach (Type type in this.tasks.Keys)
            {
                //for each type - go through all its local variables
                MethodInfo m = type.GetMethod("Execute", BindingFlags.Instance | BindingFlags.NonPublic);
                // Every task type overrides the protected Execute; GetMethodBody returns null for
                // a body-less method, which throws here.
                MethodBody body = m.GetMethodBody();
                foreach (var variable in body.LocalVariables)
                {
                    //if the local variable type is not of type "type" but something else or if it derives from task
                    if ((variable.LocalType != type) &&
                        taskType.IsAssignableFrom(variable.LocalType))
                    {
                        //it is an error
                        string s = string.Format("Task {0} Contains call to other task {1} - THIS IS AN ERROR", type.Name, variable.LocalType.Name);
                        errorTable.Add(s);
                    }
                }
            }
            return errorTable;
        }

        //notice the outer event of task progress in the task manager is detected - and the waiter task change  - so we can notifiy the last progress 
        //on the waiter - which will initate the AllTaskCompletedEvent
        private void t_TaskProgress(object sender, TaskProgressEventArgs e)
        {
            // Only the waiter's own progress is turned into the completion event; it is never
            // forwarded to TaskProgressEvent listeners.
            if (sender is WaitForAllTasks)
            {
                //if it is the waiter task that call - and the progress is 100% and there is a listener
                if ((e.Percentage == 100) && AllTasksCompletedEvent != null)
                {
                    AllTasksCompletedEvent(this, new AllTaskCompletedEventArgs());
                }
            }
            else
            {
                //any other task reports its progress to the listeners - on their own thread when needed
                EventHandler<TaskProgressEventArgs> handler = TaskProgressEvent;
                if (handler != null)
                {
                    foreach (EventHandler<TaskProgressEventArgs> listener in handler.GetInvocationList())
                    {
                        ISynchronizeInvoke invoker = listener.Target as ISynchronizeInvoke;
                        try
                        {
                            if (invoker != null && invoker.InvokeRequired)
                            {
                                // Invoke blocks until the listener has run on the thread that owns
                                // the invoker, so this task's progress call waits for the UI to
                                // handle it.
                                invoker.Invoke(listener, new object[] { sender, e });
                            }
                            else
                            {
                                listener(sender, e);
                            }
                        }
                        catch
                        {
                        }
                    }
                }
            }
        }

        private Dictionary<Type, Task> tasks = new Dictionary<Type, Task>();

        //the event exposed to detect progress of tasks
        public event EventHandler<TaskProgressEventArgs> TaskProgressEvent;

        public event EventHandler<AllTaskCompletedEventArgs> AllTasksCompletedEvent;

        //The wait for all task . by always performing wait after each task start we ensure that all the other 
        //tasks are completed before this ones progress even start
        private WaitForAllTasks _waiterTask = new WaitForAllTasks();
        /// <summary>
        /// notice if you wait for finish - no other call to such task should be performed until the task finished..
        /// </summary>
        /// <param name="waitForFinish"></param>
        public bool Run(object taskRunParameters, bool waitForFinish)
        {
            //notice you can call each task from the task manager only once
            foreach (Task t in tasks.Values)
            {
                if (t != _waiterTask)
                {
                    t.Run(taskRunParameters);
                }
            }
            //if the client decided it wants to wait for all task ot finish
            if (waitForFinish)
            {
                //the tricky bit is to instruct the last task to wait for all others 
                //the trick is to ask the waiter task to wait for everyone
                // The waiter is registered and subscribed once, so a later call with waitForFinish
                // set to true reuses it.
                if (!tasks.ContainsKey(typeof(WaitForAllTasks)))
                {
                    tasks.Add(typeof(WaitForAllTasks), _waiterTask);
                    _waiterTask.TaskProgress += new Task.OnTaskProgress(t_TaskProgress);
                }
                _waiterTask.Run(null);
            }
            return true;
        }


        /// <summary>
        /// Returns a task with the given type
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public T GetTask<T>()
            where T : Task
        {
            Task t;
            // An unknown type leaves t null, so the method returns null rather than throwing.
            tasks.TryGetValue(typeof(T), out t);
            return (T)t;
        }


        private class WaitForAllTasks : Task
        {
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
                    return "wait for all tasks task";
                }
            }
            protected override bool Execute(object taskRunParameters)
            {
                for (int i = 0; i < _tasks.Count; i++)
                {
                    // Each task's Waiter is waited in list order; a task that finished early must
                    // still let Wait return, otherwise this loop blocks forever.
                    _tasks[i].Waiter.Wait();
                }
                return true;
            }
            //single option to wait for all tasks - is to wait for each tasks - however loop on various synchnoization event (for each task)
            //fails since when it starts waiting on the second task - the first task is already done and hence its synchnoization event is lost
            //I want to have a knob to stop and operate the single waiter tasks alone.
            private List<Task> _tasks = new List<Task>();
        }
    }
}
