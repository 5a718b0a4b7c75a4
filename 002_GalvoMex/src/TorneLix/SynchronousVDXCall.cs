/*
 * Turns an asynchronous message send into a blocking request-response call. WaitForResponse
 * registers a callback for the request, sends it, and blocks on a ManualResetEvent. It waits until
 * the callback stores the reply and sets the event, or until the timeout passes. The two instance
 * fields carry the reply from the callback thread to the waiting thread. On timeout the
 * registration is removed, and any exception goes to ExceptionHandler while the call returns
 * false.
 */
using System;
using GalvoMex;
using TorneLix.Messages;
using TorneLix;
namespace TorneLix
{
    public class SynchronousVDXCall
    {
        /// <summary>
        /// Starts unsignaled; only the correlation callback sets it.
        /// </summary>
        System.Threading.ManualResetEvent _waiter = new System.Threading.ManualResetEvent(false);
        /// <summary>
        /// Written by the callback and read by WaitForResponse after the event is set.
        /// </summary>
        BaseMessage _responseFromVDXClient = null;

        public bool WaitForResponse<T>(ISendMessages messageSender, BaseMessage vcRequest, out T responseFromVDXClient, int timeoutMsecs = 30000) where T : BaseMessage
        {
            bool success = false;
            responseFromVDXClient = null;
            try
            {
                Tracer.TraceDebug("Preparing for request-response procedure");
                // Registering before SendMessage means a reply that arrives right away still finds
                // its callback.
                MessageCorrelationManager.RegisterForCorrelation(vcRequest, delegate (BaseMessage responseMessage)
                {
                    _responseFromVDXClient = responseMessage; 
                    _waiter.Set();
                    return true;
                });

                Tracer.TraceDebug("Sending message");
                if (messageSender.SendMessage(vcRequest))
                {
                    Tracer.TraceDebug("Waiting for response");
                    // timeoutMsecs defaults to 30000, which is 30 seconds; WaitOne returns false
                    // when that time runs out.
                    if (_waiter.WaitOne(timeoutMsecs))
                    {
                        //Got a response
                        if (_responseFromVDXClient != null)
                        {
                            //This must be the typed response message/
                            responseFromVDXClient = _responseFromVDXClient as T;
                            // success becomes true even if the reply is not of type T, in which
                            // case the out value is null.
                            success = true;
                        }
                    }
                    else
                    {
                        //time out
                        MessageCorrelationManager.Unregister(vcRequest);
                    }
                }

                
            }
            catch (Exception ex)
            {
                // After an exception is handled here, success keeps whatever value it had and is
                // returned.
                ExceptionHandler.HandleException(ex);
            }

            return success;
        }
    }
}
