using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace GalvoMex
{
    internal sealed class ServiceControlManager : IDisposable
    {
        private const int ERROR_INSUFFICIENT_BUFFER = 122;
        private const int DELETE = 0x10000;

        private IntPtr _handle;

        public ServiceControlManager()
            : this(ServiceControlAccessRights.SC_MANAGER_CONNECT)
        {
        }

        private ServiceControlManager(ServiceControlAccessRights access)
        {
            _handle = OpenSCManager(null, null, access);
            if (_handle == IntPtr.Zero)
            {
                throw new Win32Exception(Marshal.GetLastWin32Error());
            }
        }

        public bool HasRestartOnFailure(string serviceName)
        {
            IntPtr service = OpenService(serviceName, ServiceAccessRights.SERVICE_QUERY_CONFIG);
            IntPtr buffer = IntPtr.Zero;
            try
            {
                int needed;
                QueryServiceConfig2(service, ServiceConfig2InfoLevel.SERVICE_CONFIG_FAILURE_ACTIONS, IntPtr.Zero, 0, out needed);
                if (Marshal.GetLastWin32Error() != ERROR_INSUFFICIENT_BUFFER)
                {
                    throw new Win32Exception(Marshal.GetLastWin32Error());
                }

                buffer = Marshal.AllocHGlobal(needed);
                if (!QueryServiceConfig2(service, ServiceConfig2InfoLevel.SERVICE_CONFIG_FAILURE_ACTIONS, buffer, needed, out needed))
                {
                    throw new Win32Exception(Marshal.GetLastWin32Error());
                }

                var failureActions = (SERVICE_FAILURE_ACTIONS)Marshal.PtrToStructure(buffer, typeof(SERVICE_FAILURE_ACTIONS));
                int actionSize = Marshal.SizeOf(typeof(SC_ACTION));
                for (int i = 0; i < failureActions.cActions; i++)
                {
                    var action = (SC_ACTION)Marshal.PtrToStructure(new IntPtr(failureActions.lpsaActions.ToInt64() + i * actionSize), typeof(SC_ACTION));
                    if (action.Type == SC_ACTION_TYPE.SC_ACTION_RESTART)
                    {
                        return true;
                    }
                }
                return false;
            }
            finally
            {
                if (buffer != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(buffer);
                }
                CloseServiceHandle(service);
            }
        }

        public void SetRestartOnFailure(string serviceName)
        {
            IntPtr service = OpenService(serviceName, ServiceAccessRights.SERVICE_CHANGE_CONFIG | ServiceAccessRights.SERVICE_START);
            IntPtr actions = IntPtr.Zero;
            try
            {
                var action = new SC_ACTION { Type = SC_ACTION_TYPE.SC_ACTION_RESTART, Delay = 60000 };
                actions = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(SC_ACTION)));
                Marshal.StructureToPtr(action, actions, false);

                var failureActions = new SERVICE_FAILURE_ACTIONS
                {
                    dwResetPeriod = 86400,
                    lpRebootMsg = null,
                    lpCommand = null,
                    cActions = 1,
                    lpsaActions = actions
                };

                if (!ChangeServiceConfig2(service, ServiceConfig2InfoLevel.SERVICE_CONFIG_FAILURE_ACTIONS, ref failureActions))
                {
                    throw new Win32Exception(Marshal.GetLastWin32Error());
                }
            }
            finally
            {
                if (actions != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(actions);
                }
                CloseServiceHandle(service);
            }
        }

        public static Result TryCreateService(string serviceName, string displayName, ServiceTypes serviceType, string serviceFilePath, string loadOrderGroup, IEnumerable<string> dependencies)
        {
            return TryCreateService(serviceName, displayName, serviceType, serviceFilePath, ServiceStartOptions.SERVICE_AUTO_START, loadOrderGroup, dependencies);
        }

        public static Result TryCreateService(string serviceName, string displayName, ServiceTypes serviceType, string serviceFilePath, ServiceStartOptions startType, string loadOrderGroup, IEnumerable<string> dependencies)
        {
            Result result;
            try
            {
                using (var manager = new ServiceControlManager(ServiceControlAccessRights.SC_MANAGER_CREATE_SERVICE))
                {
                    string dependencyList = dependencies == null ? null : string.Join("\0", dependencies) + "\0\0";
                    IntPtr service = CreateService(manager._handle, serviceName, displayName, ServiceAccessRights.SERVICE_ALL_ACCESS, serviceType, startType,
                        ServiceErrorTypes.SERVICE_ERROR_NORMAL, serviceFilePath, loadOrderGroup, IntPtr.Zero, dependencyList, null, null);
                    if (service == IntPtr.Zero)
                    {
                        throw new Win32Exception(Marshal.GetLastWin32Error());
                    }
                    CloseServiceHandle(service);
                    result = Result.OKResult;
                }
            }
            catch (Exception ex)
            {
                result = new FailedResult(ex);
            }
            return result;
        }

        public static Result TryDeleteService(string serviceName)
        {
            Result result;
            try
            {
                using (var manager = new ServiceControlManager())
                {
                    IntPtr service = manager.OpenService(serviceName, (ServiceAccessRights)DELETE);
                    try
                    {
                        if (!DeleteService(service))
                        {
                            throw new Win32Exception(Marshal.GetLastWin32Error());
                        }
                    }
                    finally
                    {
                        CloseServiceHandle(service);
                    }
                    result = Result.OKResult;
                }
            }
            catch (Exception ex)
            {
                result = new FailedResult(ex);
            }
            return result;
        }

        private IntPtr OpenService(string serviceName, ServiceAccessRights access)
        {
            IntPtr service = OpenService(_handle, serviceName, access);
            if (service == IntPtr.Zero)
            {
                throw new Win32Exception(Marshal.GetLastWin32Error());
            }
            return service;
        }

        public void Dispose()
        {
            if (_handle != IntPtr.Zero)
            {
                CloseServiceHandle(_handle);
                _handle = IntPtr.Zero;
            }
        }

        [DllImport("advapi32.dll", EntryPoint = "OpenSCManagerW", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern IntPtr OpenSCManager(string machineName, string databaseName, ServiceControlAccessRights desiredAccess);

        [DllImport("advapi32.dll", EntryPoint = "OpenServiceW", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern IntPtr OpenService(IntPtr hSCManager, string serviceName, ServiceAccessRights desiredAccess);

        [DllImport("advapi32.dll", EntryPoint = "CreateServiceW", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern IntPtr CreateService(IntPtr hSCManager, string serviceName, string displayName, ServiceAccessRights desiredAccess, ServiceTypes serviceType,
            ServiceStartOptions startType, ServiceErrorTypes errorControl, string binaryPathName, string loadOrderGroup, IntPtr tagId, string dependencies,
            string serviceStartName, string password);

        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern bool DeleteService(IntPtr hService);

        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern bool CloseServiceHandle(IntPtr hSCObject);

        [DllImport("advapi32.dll", EntryPoint = "QueryServiceConfig2A", CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern bool QueryServiceConfig2(IntPtr hService, ServiceConfig2InfoLevel infoLevel, IntPtr buffer, int bufferSize, out int bytesNeeded);

        [DllImport("advapi32.dll", EntryPoint = "ChangeServiceConfig2A", CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern bool ChangeServiceConfig2(IntPtr hService, ServiceConfig2InfoLevel infoLevel, ref SERVICE_FAILURE_ACTIONS info);
    }
}
