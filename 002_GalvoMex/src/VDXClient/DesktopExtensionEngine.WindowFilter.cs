/*
 * Decides which top-level windows this engine manages and records them in the shared _windows
 * dictionary, which maps handles to VDXWindowInfo and is guarded by locking on itself.
 * AreWeGoingToManage accepts a window only after the handshake flag is set and the window passes
 * process and class checks. CreateWindowInfo then waits for the window to become visible, builds
 * its info and registers it with both _windows and WindowManager. IsUnwantedProcess and
 * IsUnwantedClass read backtick-separated lists from the registry once and cache them in fields
 * for later calls.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Microsoft.Win32;
using GalvoMex;
using ELROVAN.WindowManagement;

namespace VDXClient
{
	public partial class DesktopExtensionEngine
	{
		/// <summary>
		/// Returns null when the handle is already tracked, when the add fails or when an exception
		/// occurs; otherwise it returns the new info.
		/// </summary>
		private VDXWindowInfo CreateWindowInfo(IntPtr windowHandle, string title, bool showInTaskbar)
		{
			VDXWindowInfo			result = null;
			try
			{
				lock (_windows)
				{
					if (_windows.ContainsKey(windowHandle))
					{
						Tracer.TraceDebug("IGNORE because the windowHandle is already in _windows: " + windowHandle.ToInt64());
						return null;
					}

					// Either this flag or UseReverseSilhouetteLogic makes the info be created in
					// no-virtual-z-order mode.
					bool ourNoVirtualZOrder = _noVirtualZOrderManager.IsNoVirtualZOrder(windowHandle);
					if (ourNoVirtualZOrder)
					{
						Tracer.TraceDebug("IsNoVirtualZOrder == true");
					}

					if (Win32WindowHelper.GetProcessNameForWindow(windowHandle).ToLower().EqualTo(("procexp64"), false))
					{
						Win32WindowHelper.SetWindowToTopMost(windowHandle);
					}

					int idx = 40;
					// Polls up to 40 times at 250 ms, so it waits at most 10 seconds for
					// WS_VISIBLE before creating the info anyway. Each wait releases the lock on
					// _windows, so other callers do not block for the whole wait.
					while (idx > 0 && !Win32WindowHelper.GetWindowStyle(windowHandle).HasFlag(WindowStyles.WS_VISIBLE))
					{
						Monitor.Wait(_windows, 250);
						idx--;
					}
					// If the window was visible at once, idx stays 40 and nothing is logged; if it
					// became visible after six polls, idx is 34 and the log reports (40 - 34) *
					// 0.25 = 1.5 seconds.
					if (idx < 40)
					{
						Tracer.TraceInfo("waited additional {0} seconds for window to become visible", (40 - idx) * 0.25);
					}

					VDXWindowInfo windowInfo = VDXWindowInfo.Create(
						windowHandle, 
						title, 
						ourNoVirtualZOrder || UseReverseSilhouetteLogic,
						showInTaskbar,
						this._engineID
						);

					try
					{
						Tracer.TraceDebug("Adding window to _windows: " + windowHandle.ToInt64());
						// Dictionary.Add throws on a duplicate key; that is caught here and result
						// stays null. This happens when another caller added the handle while the
						// wait above had released the lock.
						_windows.Add(windowHandle, windowInfo);
						result = windowInfo;
						// This runs only after the dictionary add succeeded, so WindowManager
						// never receives a handle that _windows rejected as a duplicate.
						WindowManager.AddManagedWindow(windowHandle);
					}
					catch (Exception ihateyou)
					{
						Tracer.TraceDebug("why oh why oh why: {0}", ihateyou.ToString());
					}
				}
			}
			catch (Exception exc)
			{
				// Catches failures outside the inner try, such as the process-name lookup or
				// VDXWindowInfo.Create, and leaves result null.
				ExceptionHandler.HandleException(exc);
			}
			finally
			{
				if (SELLEVEL.Configuration.ExceptionsAndLoggingSettings.EnableMicroLogging)
				{
					Tracer.TraceDebug("_windows.Count: {0}", _windows.Count);
					int i;
					lock (_windows)
					{
						// The loop walks a copy of the entries taken under the lock.
						KeyValuePair<IntPtr, VDXWindowInfo>[] ar = _windows.ToArray();
						for (i = 0; i < ar.Length; ++i)
						{
							var info = ar[i];
							Tracer.TraceDebug("[{0}]: Handle[{1}], ParentHandle[{2}], OwnerHandle[{3}], FirstParentlessOwnerHandle[{4}]", i, info.Value.Handle.ToInt64(), info.Value.ParentHandle.ToInt64(), info.Value.OwnerHandle.ToInt64(), info.Value.FirstParentlessOwnerHandle.ToInt64());
						}
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Applies the checks in order and rejects at the first one that fails: handshake done,
		/// known process ID, own or manager process, then unwanted process or class.
		/// </summary>
		private bool AreWeGoingToManage(IntPtr windowHandle)
		{
			if (!_shookHands)
			{
				Tracer.TraceDebug("SHOOKHANDS HAS NOT HAPPENED for window: " + windowHandle.ToInt64());
				return false;
			}

			var parentHandle = Win32WindowHelper.GetProcessIDForWindow(windowHandle);
			// A process ID of 0 rejects the window before any registry read.
			if (parentHandle == 0)
			{
				Tracer.TraceDebug("PARENT HANDLE == 0 for window: " + windowHandle.ToInt64());
				return false;
			}

			// Reads the manager's process ID from the current user's registry and defaults to 0
			// when the value is absent. Because ID 0 was already rejected above, that default can
			// never match.
			int processIDManagerWindow = RegistryOperations.GetDWord(RegistryHive.CurrentUser, RegistryView.Registry64, @"Software\Recover", RegistryHelper.StopManagingWindowsReg, 0);

			int processIDForManagerWindow = Win32WindowHelper.GetProcessIDForWindow(windowHandle);
			if (processIDForManagerWindow == Process.GetCurrentProcess().Id || processIDForManagerWindow == processIDManagerWindow)
			{
				// Windows of this process or of the manager process are only managed when they are core windows or belong to procexp64.
				String szWindowClass = GetClassName(windowHandle).ToLower();
				String szProc = Win32WindowHelper.GetProcessNameForWindow(windowHandle).ToLower();
				if (!szWindowClass.Equals("windows.ui.core.corewindow") && !szProc.EqualTo(("procexp64"), false))
				{
					Tracer.TraceDebug("IGNORE because this DLL is a client of the application: {0}", windowHandle.ToInt64());
					return false;
				}
			}

			if (IsUnwantedProcessesOrClass(windowHandle))
			{
				Tracer.TraceDebug("IGNORE because the process or class feels unwanted for window: {0}", windowHandle.ToInt64());
				return false;
			}

			Tracer.TraceDebug("MANAGE - THANK GOD: {0}", windowHandle.ToInt64());
			return true;
		}

		/// <summary>
		/// The lowercased list is wrapped in backticks, so each entry sits between backticks. For
		/// example, a registry value "a`bb" becomes "`a`bb`". Then "bb" matches as "`bb`", but "b"
		/// does not. processName must already be lowercase to match.
		/// </summary>
		private bool IsUnwantedProcess(string processName)
		{
			bool isUnwantedProcess = false;
			try
			{
            	if (!_ysnUnwantedProcesessesRetrieved)
            	{
                    var desiredUnwantedProcs = RegistryOperations.GetString(RegistryHive.LocalMachine, RegistryView.Registry64, VDXClient.VDXConstants.ServerPluginsRegPathProAgent, "DesktopManagerUnwantedProcs", "");
                    if (!string.IsNullOrEmpty(desiredUnwantedProcs))
                    {
                        _strUnwantedProcs = "`" + desiredUnwantedProcs.ToLowerInvariant() + "`";
                        Tracer.TraceDebug("EXISTINGUNWANTEDPROCS: {0}", _strUnwantedProcs);
                    }
                    else
                    {
                        Tracer.TraceDebug("NO UNWANTED PROCS");
                    }

                    // The flag is set even when the list is empty, so the registry is read once
                    // and later changes are not picked up.
                    _ysnUnwantedProcesessesRetrieved = true;
                }
            
				if (!string.IsNullOrEmpty(_strUnwantedProcs) && _strUnwantedProcs.Contains("`" + processName + "`"))
				{
					Tracer.TraceDebug("UNWANTED PROCESS: " + processName);
	                isUnwantedProcess = true;
	            }
	       	}
			catch (Exception exc)
			{
				// On any exception the method reports it and returns false, so the process counts
				// as wanted.
				ExceptionHandler.HandleException(exc);
			}
            return isUnwantedProcess;
		}

		/// <summary>
		/// Uses the same read-once, backtick-delimited scheme as IsUnwantedProcess, with the
		/// DesktopManagerUnwantedClasses value and its own cache fields.
		/// </summary>
		private bool IsUnwantedClass(string className)
		{
			bool isUnwantedClass = false;
			try
			{
            	if (!_ysnUnwantedClassesRetrieved)
            	{
                    var desiredUnwantedClasses = RegistryOperations.GetString(RegistryHive.LocalMachine, RegistryView.Registry64, VDXClient.VDXConstants.ServerPluginsRegPathProAgent, "DesktopManagerUnwantedClasses", "");
                    if (!string.IsNullOrEmpty(desiredUnwantedClasses))
                    {
                        _strUnwantedClasses = "`" + desiredUnwantedClasses.ToLowerInvariant() + "`";
                        Tracer.TraceDebug("EXISTINGUNWANTEDCLASSES: {0}", _strUnwantedClasses);
                    }
                    else
                    {
                        Tracer.TraceDebug("NO UNWANTED CLASSES");
                    }

                    _ysnUnwantedClassesRetrieved = true;
                }
            
				if (!string.IsNullOrEmpty(_strUnwantedClasses) && _strUnwantedClasses.Contains("`" + className + "`"))
				{
					Tracer.TraceDebug("UNWANTED CLASS: " + className);
	                isUnwantedClass = true;
	            }
	       	}
			catch (Exception exc)
			{
				ExceptionHandler.HandleException(exc);
			}
            return isUnwantedClass;
		}
	}
}
