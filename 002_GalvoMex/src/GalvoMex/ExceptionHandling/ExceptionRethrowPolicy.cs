using System;

namespace GalvoMex.ExceptionHandling
{
	/// <summary>
	/// Denotes how the Exception Renderer should re-throw this Exception after printing it.
	/// </summary>
	public enum ExceptionRethrowPolicy
	{
		/// <summary>
		/// Dont re-throw anything.
		/// </summary>
		Swallows,
		/// <summary>
		/// Re-throw complete exception
		/// </summary>
		Spitz,
		None = Swallows
	}
}
