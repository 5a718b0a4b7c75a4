/*
 * Win32 event-hook option bits; OUTOFCONTEXT is zero, so it is the default.
 */
using System;

namespace ELROVAN.WindowManagement.WinEvents
{
	[Flags]
	public enum WinEventHookFlags : uint
	{
		WINEVENT_OUTOFCONTEXT = 0U,
		WINEVENT_SKIPOWNTHREAD = 1U,
		WINEVENT_SKIPOWNPROCESS = 2U,
		WINEVENT_INCONTEXT = 4U
	}
}
