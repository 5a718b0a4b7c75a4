/*
 * Finds the process that created a given process by asking ntdll's NtQueryInformationProcess for
 * the process's basic information block and looking up the parent id stored there. GetParent is
 * the public entry point: it calls the nested native helper and turns any exception into a traced
 * warning and a null result. The private struct and enum exist only to shape that native call.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Security.Permissions;

namespace GalvoMex
{
	public static class ProcessExtensionMethods
	{
		#region Public Extension Methods

		/// <summary>
		/// Retrieves the parent process of a child process.
		/// </summary>
		public static Process GetParent( this Process process )
		{
			Process parentProcess;
			parentProcess = null;

			try
			{
				// Exceptions thrown while reading the handle, querying or looking up the parent id
				// all land in the catch below.
				parentProcess = NativeMethods.GetParentProcess( process );
			}
			catch (Exception e)
			{
				Tracer.TraceWarning(
					"Unable to retrieve parent process. {0}", e );
			}

			return parentProcess;
		}

		#endregion

		private static class NativeMethods
		{
			#region Public Methods

			public static Process GetParentProcess( Process process )
			{
				ProcessBasicInformation processInformation;
				// This starts zero-filled and is passed by ref for the native call to fill, and
				// its marshalled size tells the call how much room it has.
				processInformation = new ProcessBasicInformation();

				int status;
				status = NtQueryInformationProcess(
					process.Handle,
					ProcessInformationClass.ProcessBasicInformation,
					ref processInformation,
					Marshal.SizeOf( processInformation ),
					out _ );

				// Any status other than zero is treated as a failed query, so the struct contents
				// are not used.
				if (status != 0)
				{
					throw new System.ComponentModel.Win32Exception( status );
				}

				int processId;
				// The parent id sits in a pointer-sized field, and on a 64-bit process ToInt32
				// throws OverflowException if the value does not fit in 32 bits.
				processId = processInformation
					.InheritedFromUniqueProcessId.ToInt32();

				Process parentProcess;
				// This throws ArgumentException when no running process has that id, for example
				// after the parent has exited.
				parentProcess = Process.GetProcessById( processId );
				return parentProcess;
			}

			#endregion

			#region Private Extern Methods

			[DllImport( "ntdll.dll", SetLastError = true )]
			private static extern int NtQueryInformationProcess(
				IntPtr processHandle,
				ProcessInformationClass processInformationClass,
				ref ProcessBasicInformation processInformation,
				int processInformationLength,
				out int returnLength );

			/// <summary>
			/// The field order and pointer-sized fields set the layout the native call writes into,
			/// and removing or reordering a field changes both the size and the offsets.
			/// </summary>
			private struct ProcessBasicInformation
			{
				#region Public Fields

				// These members must match PROCESS_BASIC_INFORMATION

				internal IntPtr Reserved1;
				internal IntPtr PebBaseAddress;

				internal IntPtr Reserved2_0;
				internal IntPtr Reserved2_1;

				internal IntPtr UniqueProcessId;
				internal IntPtr InheritedFromUniqueProcessId;

				#endregion
			}

			#endregion

			#region Private Enums

			/// <summary>
			/// These values are passed directly as the native information class, and only
			/// ProcessBasicInformation is used here.
			/// </summary>
			private enum ProcessInformationClass
			{
				ProcessBasicInformation = 0, // 0, q: PROCESS_BASIC_INFORMATION, PROCESS_EXTENDED_BASIC_INFORMATION
				ProcessDebugPort = 7, // q: HANDLE
				ProcessWow64Information = 26, // q: ULONG_PTR
				ProcessImageFileName = 27, // q: UNICODE_STRING
			}
			#endregion

		}
	}
}
