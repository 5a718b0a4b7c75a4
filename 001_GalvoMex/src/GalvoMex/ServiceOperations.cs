using System;
using System.ServiceProcess;

namespace GalvoMex
{
    public static partial class ServiceOperations
    {
        public enum ServiceStatus : int
        {
            /// <summary>
            /// The values match ServiceControllerStatus, so the cast in TryGetServiceStatus maps
            /// each status by number; reordering or renumbering members would break that mapping.
            /// </summary>
            Running = 4,
            Paused = 7,
            StartPending = 2,
            Stopped = 1,
            StopPending = 3,
            ContinuePending = 5,
            PausePending = 6
        }

        [Obsolete("Use TryStartService instead.")]
        public static Result StartService(string serviceName)
        {
            return TryStartService(serviceName);
        }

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
                        var serviceStartTimeout = TimeSpan.FromMilliseconds(30000);
                        // WaitForStatus throws System.ServiceProcess.TimeoutException after 30
                        // seconds; that is caught below as a general failure, not as a missing
                        // service.
                        service.WaitForStatus(ServiceControllerStatus.Running, serviceStartTimeout);
                    }

                    // Status is read again after the wait, so a service already Paused or
                    // StartPending on entry is reported as failed with its current state rather
                    // than started.
                    if (service.Status != ServiceControllerStatus.Running)
                    {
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
                // ServiceController raises InvalidOperationException when the name is not found,
                // so this case is reported as a missing service.
                result = new FailedResult(new Exception("We could not locate this service", invalidOperationEx));
            }
            catch (Exception ex)
            {
                // Do not throw for whatever reason.
                result = new FailedResult(ex);
            }

            return result;
        }

        /// <summary>
        /// Updated to 'try' version to align with new WTS / VMVM / CAS / SSL / Affinity component methods.
        /// </summary>
        [Obsolete("Use TryStopService instead.")]
        public static Result StopService(string serviceName)
        {
            return TryStopService(serviceName);
        }

        public static Result TryStopService(string serviceName)
        {
            Result result = default;
            var isServiceRunning = false;
            try
            {
                using (var service = new ServiceController(serviceName))
                {
                    if (service.Status == ServiceControllerStatus.Running)
                    {
                        isServiceRunning = true;
                        service.Stop();
                        var timeout = TimeSpan.FromMilliseconds(30000);
                        service.WaitForStatus(ServiceControllerStatus.Stopped, timeout);
                    }

                    // Any state other than Stopped fails, including a service that was StopPending
                    // or Paused on entry, since only Running triggers Stop.
                    result = service.Status == ServiceControllerStatus.Stopped
                        ? Result.OKResult
                        : new FailedResult(string.Format("Unable to stop service: {0}.", service.Status));
                }
            }
            catch (InvalidOperationException invalidOperationEx)
            {
                // If IOE then service does not exist.
                result = !isServiceRunning
                    ? Result.OKResult
                    : new FailedResult(invalidOperationEx);
            }
            catch (Exception ex)
            {
                // Do not throw for whatever reason.
                result = new FailedResult(ex);
            }

            return result;
        }

        /// <summary>
        /// Restart seems a bit pointless because we may need to check a service that we
        /// want to restart is installed anyway, and therefore know its status.
        /// </summary>
        [Obsolete("Use TryRestartService instead.")]
        public static Result RestartService(string serviceName)
        {
            return TryRestartService(serviceName);
        }

        public static bool IsServiceInstalled(string serviceName)
        {
            var isInstalled = false;
            try
            {
                string qualifiedName;
                using (var service = new ServiceController(serviceName))
                {
                    qualifiedName = service.ServiceName;
                }

                // Reading ServiceName forces a lookup; an unknown name throws
                // InvalidOperationException instead of returning empty, leaving isInstalled false.
                isInstalled = !string.IsNullOrEmpty(qualifiedName);
            }
            catch (InvalidOperationException)
            {
                // If cannot find this service then not installed.
            }
            catch (Exception ex)
            {
                /* It might be wiser to throw? But really if we cannot find it then we cannot find
                 * it. The exception (I believe) is not actually that because we cannot find it but
                 * because we may not have the requred rights. So in fact it could be there. */
                ExceptionHandler.HandleException(ex);
            }
            
            return isInstalled;
        }

        /// <summary>
        /// In contrast to ServiceController its better to NOT make the caller worry about
        /// exceptions as that is confusing to try and catch everything. We should be saying
        /// "Please can you tell me its status?" rather than "Please can you tell me is status
        /// and also if it throws something then do something therefore I have to spend longer
        /// driving this functionality in my client."
        /// </summary>
        public static Result TryGetServiceStatus(string serviceName, out ServiceStatus status)
        {
            Result result = default;
            // Stopped is the fallback written to the out parameter on failure, so callers must
            // check the result before trusting status.
            status = ServiceStatus.Stopped;
            try
            {
                using (var service = new ServiceController(serviceName))
                {
                    status = (ServiceStatus)service.Status;
                    result = Result.OKResult;
                }
            }
            catch (InvalidOperationException invalidOperationEx)
            {
                result = new FailedResult(invalidOperationEx);
            }
            catch (Exception ex)
            {
                // Do not throw for whatever reason.
                result = new FailedResult(ex);
                // Unlike TryStartService and TryStopService, this also passes unexpected errors to
                // the handler as well as returning them.
                ExceptionHandler.HandleException(ex);
            }

            return result;
        }

        public static void SetRestartOnFailure(string serviceName)
        {
            try
            {
                using (var proxy = new ServiceControlManager())
                {
                    // Checking first skips the write when restart on failure is already
                    // configured, so repeated calls leave existing settings unchanged.
                    if (!proxy.HasRestartOnFailure(serviceName))
                    {
                        proxy.SetRestartOnFailure(serviceName);
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are passed to the handler and never reach the caller, so there is no way
                // to tell from here whether the setting was applied.
                ExceptionHandler.HandleException(ex);
            }
        }

        public static Result TryCreateService(string serviceName, string displayName, ServiceTypes serviceType, string serviceFilePath, string loadOrderGroup, System.Collections.Generic.IEnumerable<string> dependencies)
        {
            return ServiceControlManager.TryCreateService(serviceName, displayName, serviceType, serviceFilePath, loadOrderGroup, dependencies);
        }

        public static Result TryCreateService(string serviceName, string displayName, ServiceTypes serviceType, string serviceFilePath, ServiceStartOptions startType, string loadOrderGroup, System.Collections.Generic.IEnumerable<string> dependencies)
        {
            return ServiceControlManager.TryCreateService(serviceName, displayName, serviceType, serviceFilePath, startType, loadOrderGroup, dependencies);
        }

        public static Result TryDeleteService(string serviceName)
        {
            return ServiceControlManager.TryDeleteService(serviceName);
        }
    }
}
