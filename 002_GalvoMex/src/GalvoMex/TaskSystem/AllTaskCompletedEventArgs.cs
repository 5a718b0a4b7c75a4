using System;

namespace GalvoMex.TaskSystem
{
	/// <summary>
	/// EventArgs for use in the AllTaskCompleted event.
	/// </summary>
	public class AllTaskCompletedEventArgs : EventArgs
	{		
	}
}
