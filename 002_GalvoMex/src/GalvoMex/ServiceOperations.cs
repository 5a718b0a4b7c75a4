/*
 * Starts, stops, restarts, queries, creates and deletes Windows services through
 * System.ServiceProcess.ServiceController and a ServiceControlManager type. Each controller-based
 * operation opens its own controller in a using block, so no state is kept between calls. Most
 * operations turn exceptions into a Result (OKResult or FailedResult), while IsServiceInstalled
 * and SetRestartOnFailure pass unexpected exceptions to ExceptionHandler. Restart is composed as
 * stop then start, and the obsolete methods simply forward to their Try counterparts.
 */
using System;
using System.Collections.Generic;
using System.ServiceProcess;

namespace GalvoMex
{
    public static partial class ServiceOperations
    {
        /// <summary>
        /// Starts the specified service if the service is currently stopped.
        /// </summary>
        /// <param name="serviceName">The name of the service to start.</param>
        [Obsolete("Use TryStartService instead.")]
        public static Result StartService(string serviceName)
        {
            var result = TryStartService(serviceName);
            return result;
        }

        /// <summary>
        /// Issues a start only when the service is Stopped; in any other state it just checks the
        /// status, so a Paused or StartPending service yields a FailedResult and a Running one
        /// yields OK.
        /// </summary>
        public static Result TryStartService(string serviceName)
        {
            Result result = default;
            try
            {
                using (var service = new ServiceController(serviceName))
                {
                    if (service.Status == ServiceControllerStatus.Stopped)
                    {
                        service.Start();
                        // WaitForStatus blocks for up to 30 seconds and throws a timeout exception
                        // if Running is not reached; the general catch below turns that into a
                        // FailedResult.
                        var serviceStartTimeout = TimeSpan.FromMilliseconds(30000);
                        service.WaitForStatus(ServiceControllerStatus.Running, serviceStartTimeout);
                    }

                    if (service.Status != ServiceControllerStatus.Running)
                    {
                        // The message carries the status name, for example "Service Paused".
                        result = new FailedResult(string.Format("Service {0}", service.Status));
                    }
                    else
                    {
                        result = Result.OKResult;
                    }
                }
            }
            catch (InvalidOperationException invalidOperationEx)
            {
                // ServiceController raises InvalidOperationException for a service it cannot find,
                // so that case gets a readable message with the original kept as the inner
                // exception.
                result = new FailedResult(new Exception("We could not locate this service", invalidOperationEx));
            }
            catch (Exception ex)
            {
                result = new FailedResult(ex);
            }

            return result;
        }

        /// <summary>
        /// Stops the specified service if the service is in a running state.
        /// </summary>
        /// <param name="serviceName">The name of the service to stop.</param>
        [Obsolete("Use TryStopService instead.")]
        public static Result StopService(string serviceName)
        {
            var result = TryStopService(serviceName);
            return result;
        }

        /// <summary>
        /// Stops the specified service if the service is in a running state.
        /// </summary>
        /// <param name="serviceName">The name of the specified service to stop.</param>
        public static Result TryStopService(string serviceName)
        {
            // The wait stays zero and the flag stays false unless a stop is actually issued below.
            var ServiceStopColdDown = TimeSpan.Zero;
            Result result;

            var alreadyStopped = false;

            try
            {
                using (var service = new ServiceController(serviceName))
                {
                    if (service.Status == ServiceControllerStatus.Running)
                    {
                        ServiceStopColdDown = TimeSpan.FromMilliseconds(30000);
                        // Set just before Stop so the catch can tell a failure during stopping
                        // from a failure while looking the service up.
                        alreadyStopped = true;
                        service.Stop();
                        service.WaitForStatus(ServiceControllerStatus.Stopped,
                            ServiceStopColdDown);
                    }

                    // Only Stopped counts as success, so a service left in StopPending or Paused
                    // gives, for example, "Service hasn't been stopped... Paused".
                    result = service.Status == ServiceControllerStatus.Stopped
                        ? Result.OKResult
                        : new FailedResult(string.Format("Service hasn't been stopped... {0}", service.Status));
                }
            }
            catch (InvalidOperationException x)
            {
                // An InvalidOperationException before any stop was issued, such as an unknown
                // service, is treated as already stopped and returns OK; after Stop it is a
                // failure.
                result = alreadyStopped
                    ? new FailedResult(x)
                    : Result.OKResult;
            }
            catch (Exception x)
            {
                result = new FailedResult(x);
            }

            return result;
        }

        /// <summary>
        /// Restarts the specified service.
        /// </summary>
        /// <param name="serviceName">The name of the service to restart.</param>
        [Obsolete("Use TryRestartService instead.")]
        public static Result RestartService(string serviceName)
        {
            var result = TryRestartService(serviceName);
            return result;
        }

        /// <summary>
        /// Restarts the specified service.
        /// </summary>
        /// <param name="serviceName">The name of the service to restart.</param>
        public static Result TryRestartService(string serviceName)
        {
            // Start is attempted only if the stop succeeded; for an unknown service the stop
            // returns OK, and TryStartService then reports the lookup failure.
            var result = TryStopService(serviceName);
            // Relies on Result converting to bool, with false meaning failure.
            if ((bool)result == false)
            {
                return result;
            }

            return TryStartService(serviceName);
        }

        /// <summary>
        /// Does the service exist.
        /// </summary>
        /// <param name="serviceName">The name of the service</param>
        public static bool IsServiceInstalled(string serviceName)
        {
            // Stays false on every failure path, so any exception means "not installed".
            var hasService = false;
            try
            {
                string installedName;
                using (var sc = new ServiceController(serviceName))
                {
                    installedName = sc.ServiceName;
                }

                // An empty or null name read back is also treated as not installed.
                hasService = !string.IsNullOrEmpty(installedName);
            }
            catch (InvalidOperationException)
            {
            }
            catch (Exception exception)
            {
                ExceptionHandler.HandleException(exception);
            }

            return hasService;
        }

        /// <summary>
        /// Gets the status of the service
        /// </summary>
        public static Result TryGetServiceStatus(string serviceName, out ServiceStatus status)
        {
            Result result;

            // Assigned before the try so the out parameter has a value on failure; a failed lookup
            // also reports Stopped, so callers must check the Result.
            status = ServiceStatus.Stopped;
            try
            {
                using (var sc = new ServiceController(serviceName))
                {
                    // The cast relies on ServiceStatus using the same numbers as
                    // ServiceControllerStatus, for example Running is 4 in both.
                    status = (ServiceStatus)sc.Status;
                    result = Result.OKResult;
                }
            }
            catch (InvalidOperationException x)
            {
                // Unlike other exceptions, an InvalidOperationException is returned without being
                // passed to ExceptionHandler.
                result = new FailedResult(x);
            }
            catch (Exception exception)
            {
                result = new FailedResult(exception);
                ExceptionHandler.HandleException(exception);
            }

            return result;
        }

        /// <summary>
        /// Sets the specified service to restart on failure if it isn't already.
        /// </summary>
        /// <param name="serviceName">The name of the service</param>
        public static void SetRestartOnFailure(string serviceName)
        {
            try
            {
                using (var serviceControlManager = new ServiceControlManager())
                {
                    // The current setting is read first, so an existing restart-on-failure
                    // configuration is left unchanged.
                    var needsToBeSet = serviceControlManager.HasRestartOnFailure(serviceName) == false;
                    if (needsToBeSet)
                    {
                        serviceControlManager.SetRestartOnFailure(serviceName);
                    }
                }
            }
            catch (Exception x)
            {
                // Failures are reported here rather than returned, so callers cannot tell whether
                // the setting was applied.
                ExceptionHandler.HandleException(x);
            }
        }

        /// <summary>
        /// Creates a service.
        /// </summary>
        public static Result TryCreateService(string serviceName, string displayName, ServiceTypes serviceType, string serviceFilePath, string loadOrderGroup, IEnumerable<string> dependencies)
        {
            var result = ServiceControlManager.TryCreateService(serviceName, displayName, serviceType, serviceFilePath, loadOrderGroup, dependencies);
            return result;
        }

        /// <summary>
        /// Same as the overload above, with an explicit start type passed through.
        /// </summary>
        public static Result TryCreateService(string serviceName, string displayName, ServiceTypes serviceType, string serviceFilePath, ServiceStartOptions startType, string loadOrderGroup, IEnumerable<string> dependencies)
        {
            var result = ServiceControlManager.TryCreateService(serviceName, displayName, serviceType, serviceFilePath, startType, loadOrderGroup, dependencies);
            return result;
        }

        public static Result TryDeleteService(string serviceName)
        {
            var result = ServiceControlManager.TryDeleteService(serviceName);
            return result;
        }

        /// <summary>
        /// Values 1 through 7 match ServiceControllerStatus so the direct cast in
        /// TryGetServiceStatus maps each state one to one.
        /// </summary>
        public enum ServiceStatus
        {
            Stopped = 1,
            StartPending = 2,
            StopPending = 3,
            Running = 4,
            ContinuePending = 5,
            PausePending = 6,
            Paused = 7,
        }
    }
}
