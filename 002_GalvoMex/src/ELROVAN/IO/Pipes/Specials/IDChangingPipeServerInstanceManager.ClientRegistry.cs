using System;
using System.IO.MemoryMappedFiles;
using System.Security.Principal;
using GalvoMex;

namespace ELROVAN.IO.Pipes.Specials
{
    public sealed partial class IDChangingPipeServerInstanceManager
    {
        public IDChangingPipeServerInstanceManager(Boolean allowLowerIntegrity)
        {
            _allowLowerIntegrity = allowLowerIntegrity;
            _customSecurity = new MemoryMappedFileSecurity();
            _sid = new SecurityIdentifier(WellKnownSidType.WorldSid, null);
        }

        private void RemoveFromClientRegistry(Guid id)
        {
            try
            {
                if (_mmf != null)
                {
                    this.ModifyClientRegistry(id, false, true);
                }
            }
            catch (Exception ex)
            {
                Tracer.TraceCritical(ELROVANStrings.EXC_UNRELEASEDMMF, ex);

                ExceptionHandler.HandleException(ex);
            }
        }
    }
}
