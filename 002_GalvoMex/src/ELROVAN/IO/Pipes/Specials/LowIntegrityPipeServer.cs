/*
 * Builds each server stream through PipeServerBase and limits it to one instance. It then calls
 * AllowLowerIntegrityLevel on the stream's raw handle and traces the result.
 */
using System;
using System.IO.Pipes;
using GalvoMex;
using static GalvoMex.Security.ResourceIntegrity;

namespace ELROVAN.IO.Pipes.Specials
{
    //same as PipeServer but it allows clients with a lower
    //integrity level to connect to the pipe.
    internal sealed class LowIntegrityPipeServer : PipeServerBase
    {
        
        static LowIntegrityPipeServer()
        {
            GalvoMex.Tracer.AddCategoryAssociation(typeof(LowIntegrityPipeServer), ELROVANStrings.RESERVICE_VERBOSITY_CATEGORY);
        }
        /// <summary>
        /// The Guid overload wraps the ID in a UniquePipeIDGenerator and defers to the other
        /// constructor.
        /// </summary>
        internal LowIntegrityPipeServer(Guid mainPipeID, PipeServerInstanceManager eventHandlers) : this(new UniquePipeIDGenerator(mainPipeID), eventHandlers) { }
        internal LowIntegrityPipeServer(IPipeIDGenerator pipeIDGenerator, PipeServerInstanceManager eventHandlers) : base(pipeIDGenerator, eventHandlers) { }

        protected override PipeAccessRights DefaultAccessRights
        {
            get
            {
                // Reports only TakeOwnership as the default pipe access rights, replacing the base
                // value.
                PipeAccessRights pipeAccessRights = PipeAccessRights.TakeOwnership;

                return pipeAccessRights;
            }
        }

        protected override NamedPipeServerStream CreateNewServerPipeStream(Guid pipeID, int maxInstances)
        {
            // Whatever count the caller passes is overridden, so each stream allows a single
            // instance.
            maxInstances = 1;

            NamedPipeServerStream newServerPipeStream = null;

            try
            {
                newServerPipeStream = base.CreateNewServerPipeStream(pipeID, maxInstances);

                var allowLowerIntegrityLevel = AllowLowerIntegrityLevel(newServerPipeStream.SafePipeHandle.DangerousGetHandle());
                Tracer.TraceDebug(ELROVANStrings.DBG_ALLOWLOWER, pipeID, allowLowerIntegrityLevel);
            }
            catch (Exception ex)
            {
                // Failures are traced, not thrown: null comes back if the base call failed, and
                // the created stream comes back if a later step threw.
                Tracer.TraceCritical(ELROVANStrings.EXC_REESTABLISH_LOWER, ex);
            }

            return newServerPipeStream;
        }
    }
}
