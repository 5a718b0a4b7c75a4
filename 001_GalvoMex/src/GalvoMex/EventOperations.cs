/*
 * Helpers for raising and clearing EventHandler<T> events. InvokeOnCallerThread calls each
 * subscriber in turn and skips past any subscriber that throws. When a subscriber's target is an
 * ISynchronizeInvoke that needs it, the call is marshalled onto that target's thread.
 * RemoveCallers takes the event field by ref and unsubscribes every entry in its invocation list,
 * which leaves the field null.
 */
using System;
using System.ComponentModel;

namespace GalvoMex
{
    public static class EventOperations
    {
        public static void InvokeOnCallerThread<T>(EventHandler<T> handler, Object sender, T e)
            where T : EventArgs
        {
            if (handler != null)
            {
                // Copy the delegates in case the events are deregistered during the run
                var delegates = handler.GetInvocationList();
                for (int delegateIndex = 0; delegateIndex < delegates.Length; delegateIndex++)
                {
                    var eventHandler = (EventHandler<T>)delegates[delegateIndex];
                    // Only handlers whose target object implements ISynchronizeInvoke are
                    // marshalled; static handlers have a null Target and run directly.
                    var stateObject = eventHandler.Target as ISynchronizeInvoke;
                    // Each call has its own try, so one throwing subscriber does not stop the
                    // later ones.
                    try
                    {
                        // Invoke blocks until the handler finishes on the target's thread, so
                        // subscribers still run one after another.
                        if (stateObject != null && stateObject.InvokeRequired)
                            stateObject.Invoke((Delegate)eventHandler, new Object[] { sender, e });
                        else
                            eventHandler(sender, e);
                    }
                    catch
                    {
                    }
                }
            }
        }
        public static void RemoveCallers<T>(ref EventHandler<T> handler) where T : EventArgs
        {
            if (handler != null)
            {
                try
                {
                    // The invocation list is a snapshot, so reassigning handler inside the loop
                    // does not disturb the iteration.
                    var invocationList = handler.GetInvocationList();
                    for (int index = 0; index < invocationList.Length; index++)
                    {
                        var eventHandler = invocationList[index] as EventHandler<T>;
                        var canRemove = eventHandler != null;
                        if (canRemove)
                            handler -= eventHandler;
                    }
                }
                catch
                {
                }
            }
        }
    }
}
