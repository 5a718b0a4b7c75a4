/*
 * An empty subclass that acts just as PipeServerInstanceManager does; the attribute raises a
 * compiler warning at each use.
 */
using System;

namespace ELROVAN.IO.Pipes
{
	[Obsolete("Use the PipeServerInstanceManager (formerly called "
		+ nameof(PipeServerEventHandlers) + ") instead, usage: "
		+ "ctor, attach eventhandlers, then Start(pipeID)...Dispose when finished.")]
	public class PipeServerEventHandlers : PipeServerInstanceManager
	{ }
}
