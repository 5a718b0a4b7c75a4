/*
 * Runs a named-pipe server whose instance IDs are recorded in a named memory-mapped file. Start
 * derives the mapping name from the pipe ID. It then picks a unique or static ID generator,
 * depending on whether lower-integrity clients are allowed, and starts listening. After each
 * client connects, another server instance is created until StopCreatingNewInstances is set. The
 * handler for a created server instance adds its ID to the registry, and the handler for a
 * connected client removes it. LowIntegrityPipeServer creates single-instance pipes whose handles
 * are relabelled to admit lower-integrity clients.
 */
using System;
using System.IO;
using System.IO.MemoryMappedFiles;
using System.IO.Pipes;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using GalvoMex;
using GalvoMex.Security;
using System.Security.AccessControl;
using System.Security.Principal;

namespace ELROVAN.IO.Pipes.Specials
{
    public sealed partial class IDChangingPipeServerInstanceManager : PipeServerInstanceManager
    {
        #region Static methods and / or fields
        static IDChangingPipeServerInstanceManager()
        {
            Tracer.AddCategoryAssociation(typeof(IDChangingPipeServerInstanceManager), Tracer.CA_IO_Pipes);
        }
        #endregion

        #region members
        private readonly bool _allowLowerIntegrity;
        private IPipeIDGenerator _idGenerator;        
        /// <summary>
        /// Static, so it is shared by every manager in the process; Dispose removes only the ID
        /// most recently added by any of them.
        /// </summary>
        private static Guid _LastAddedID = Guid.Empty;
        private MemoryMappedFile _mmf;
        private string _mmfName;
        private readonly MemoryMappedFileSecurity _customSecurity;
        private readonly SecurityIdentifier _sid;
        #endregion

        #region events and properties
        public Guid PipeID { get; private set; }
        #endregion

        public override void Start(Guid pipeID)
        {
            // Start refuses to run once Dispose has set the stop flag.
            if (StopCreatingNewInstances) throw new InvalidOperationException(Messages.ID0011470);
            PipeID = pipeID;
            _mmfName = pipeID.ToELROVANString();
            var allowLowerIntegrity = _allowLowerIntegrity;
            var uniqueInstanceID = allowLowerIntegrity;
            // With lower integrity allowed, each instance gets a UniquePipeIDGenerator; otherwise
            // every instance uses a StaticPipeIDGenerator for the same pipeID.
            _idGenerator = uniqueInstanceID ? new UniquePipeIDGenerator(pipeID) : (IPipeIDGenerator)new StaticPipeIDGenerator(pipeID);
            StartPipeListener();
        }

        internal override void CreateNewAfterClientConnect(IPipeIDGenerator pipeIDGenerator)
        {
            if (!StopCreatingNewInstances)
            {
                // Both server types are built from the generator chosen in Start and register
                // themselves with this manager.
                if (_allowLowerIntegrity) new LowIntegrityPipeServer(_idGenerator, this);
                else new PipeServer(_idGenerator, this);
            }
        }

        private void _eventHandlers_ServerPipeInstanceCreated(object sender, PipeConnectedEventArgs e)
        {
            AddToClientRegistry(e.PipeID);
        }

        private void _eventHandlers_ClientPipeConnected(object sender, PipeConnectedEventArgs e)
        {
            RemoveFromClientRegistry(e.PipeID);
        }
        
        public override void Dispose()
        {
            // Set before taking the lock so that CreateNewAfterClientConnect stops spawning
            // servers while teardown runs.
            StopCreatingNewInstances = true;
            GC.SuppressFinalize(this);
            lock (this)
            {
                RemoveFromClientRegistry(_LastAddedID);
                if (_mmf != null)
                {                    
                    _mmf.Dispose();
                    _mmf = null;
                }
            }
            _idGenerator = null;
            base.Dispose();
        }

        #region Generation of additional client IDs    

        private void AddToClientRegistry(Guid id)
        {
            bool isNewMMF = false;
            try
            {                                
                _customSecurity.AddAccessRule(new AccessRule<MemoryMappedFileRights>(
                        _sid,
                        MemoryMappedFileRights.ReadWrite,
                        AccessControlType.Allow
                    ));

                do
                {
                    // OpenExisting throws FileNotFoundException when no mapping of that name
                    // exists yet; swallowing it lets the create branch below run when _mmf is
                    // still null.
                    try { _mmf = MemoryMappedFile.OpenExisting(_mmfName, MemoryMappedFileRights.ReadWrite, HandleInheritability.None); } catch (FileNotFoundException) { }
                    if(_mmf == null)
                    {
                        // With 1024 bytes the mapping holds a 4-byte count plus up to 63 GUIDs.
                        // isNewMMF makes ModifyClientRegistry treat the count as 0 instead of
                        // reading fresh memory.
                        _mmf = MemoryMappedFile.CreateOrOpen(_mmfName, 1024, MemoryMappedFileAccess.ReadWrite, MemoryMappedFileOptions.None, _customSecurity, HandleInheritability.None);
                        isNewMMF = true;
                    }
                    _LastAddedID = id;
                    ModifyClientRegistry(id, isNewMMF, false);
                    break;
                } while (true);
            }
            catch (Exception e)
            {
                // Failures are reported and traced but not rethrown, so a registry error does not
                // reach the event that triggered it.
                ExceptionHandler.HandleException(e);
                Tracer.TraceCritical(Messages.ID0011471, e);
            }
        }

        private void ModifyClientRegistry(Guid id, bool isNewMMF, bool remove)
        {
            // Layout: an Int32 count at offset 0, followed by that many 16-byte GUIDs starting at
            // offset 4.
            using (MemoryMappedViewAccessor acc = _mmf.CreateViewAccessor())
            {
                int count = 0;
                if (!isNewMMF) count = acc.ReadInt32(0);
                // Caps the stored count to what fits, so a corrupt count cannot overrun the view;
                // for example, capacity 1024 gives (1024 - 4) / 16 = 63.
                int maxCount = (int)Math.Max(0L, (acc.Capacity - sizeof(int)) / Marshal.SizeOf(typeof(Guid)));
                if (count > maxCount) count = maxCount;

                List<Guid> ids = new List<Guid>();
                if (count > 0)
                {
                    Guid[] newIDs = new Guid[count];
                    acc.ReadArray<Guid>(4, newIDs, 0, count);
                    ids.AddRange(newIDs);                    
                }

                if (remove)
                {                    
                    // Removal also drops any Guid.Empty entries.
                    ids.RemoveAll(guid => guid == id || guid == Guid.Empty);
                }
                else
                {

                    // Adding is idempotent, so a repeated ID is stored once.
                    if (!ids.Contains(id)) ids.Add(id);
                }
                count = ids.Count;                
                bool hasEmpty = count > 0;
                acc.Write(0, count);
                // When the list is empty only the count is written; the old GUID bytes stay, but
                // reads stop at the count.
                if (hasEmpty) acc.WriteArray<Guid>(4, ids.ToArray(), 0, count);                
                acc.Flush();                
            }
        }

        #endregion
        
    }

    internal sealed class LowIntegrityPipeServer : PipeServerBase
    {
        static LowIntegrityPipeServer()
        {
            Tracer.AddCategoryAssociation(typeof(LowIntegrityPipeServer), Tracer.CA_IO_Pipes);
        }        
                
        protected override PipeAccessRights DefaultAccessRights
        {
            get
            {
                // Pipes from this server use TakeOwnership as their default access right.
                return PipeAccessRights.TakeOwnership;
            }
        }        

        internal LowIntegrityPipeServer(Guid mainPipeID, PipeServerInstanceManager eventHandlers)
            : this(new UniquePipeIDGenerator(mainPipeID), eventHandlers)
        {
        }

        internal LowIntegrityPipeServer(IPipeIDGenerator pipeIDGenerator, PipeServerInstanceManager eventHandlers)
            : base(pipeIDGenerator, eventHandlers)
        {
        }
                
        protected override NamedPipeServerStream CreateNewServerPipeStream(Guid pipeID, int maxInstances)
        {
            bool result = default(bool);
            // Each pipe is created as a single instance, whatever maxInstances the caller passed.
            maxInstances = 1; NamedPipeServerStream pipe = null;
            try
            {
                pipe = base.CreateNewServerPipeStream(pipeID, maxInstances);
                // Lowers the integrity label on the pipe handle so clients running at lower
                // integrity can open it; the result is only traced.
                result = ResourceIntegrity.AllowLowerIntegrityLevel(pipe.SafePipeHandle.DangerousGetHandle());
                Tracer.TraceDebug(Messages.ID0011472, pipeID, result);
            }
            catch (Exception e)
            {
                Tracer.TraceCritical(Messages.ID0011473, e);

            }
            // Returns null if base creation threw, or the created pipe if only the relabelling
            // failed.
            return pipe;
        }
    }
}
