/*
 * Keeps a registry of pending pipe IDs in a named memory-mapped file while a chain of pipe server
 * instances runs. Start sets the mapping name and an ID generator from the pipe ID.
 * StartPipeListener then wires two event handlers and creates the first server, passing it this
 * manager. Each created server instance adds its ID to the mapping, and each client connection
 * removes one. CreateNewAfterClientConnect starts the next instance unless
 * StopCreatingNewInstances is set. Dispose stops new instances and releases the mapping.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.MemoryMappedFiles;
using System.IO.Pipes;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.AccessControl;
using System.Security.Principal;
using GalvoMex;

namespace ELROVAN.IO.Pipes.Specials
{
    public sealed partial class IDChangingPipeServerInstanceManager : PipeServerInstanceManager
    {
        static IDChangingPipeServerInstanceManager()
        {
            GalvoMex.Tracer.AddCategoryAssociation(typeof(IDChangingPipeServerInstanceManager), ELROVANStrings.RESERVICE_VERBOSITY_CATEGORY);
        }

        public Guid PipeID { get; private set; }
        private readonly Boolean _allowLowerIntegrity;

        private IPipeIDGenerator _idGenerator = null;
        /// <summary>
        /// Static, so it is shared by every manager in the process and holds whichever ID any of
        /// them registered last; Dispose removes only that one ID.
        /// </summary>
        private static Guid _LastAddedID = Guid.Empty;

        private System.IO.MemoryMappedFiles.MemoryMappedFile _mmf = null;
        private string _mmfName;
        private readonly MemoryMappedFileSecurity _customSecurity;
        private readonly SecurityIdentifier _sid;

        public override void Start(Guid pipeID)
        {            

            // Once StopCreatingNewInstances is set, as Dispose does, Start refuses to run.
            if (StopCreatingNewInstances)
                throw new InvalidOperationException(ELROVANStrings.EXC_DONOTCREATENEWINSTANCES);

            PipeID = pipeID;

            // The mapping name is derived from the pipe ID alone.
            _mmfName = pipeID.ToELROVANString();

            // Both generators are seeded with the pipe ID, and the chosen one is reused for every
            // later server instance.
            if (_allowLowerIntegrity)
            {
                _idGenerator = new UniquePipeIDGenerator(pipeID);
            }
            else
            {
                _idGenerator = new StaticPipeIDGenerator(pipeID);
            }

            this.StartPipeListener();
        }

        private void StartPipeListener()
        {            
            // Removing before adding keeps each handler subscribed once, so a second Start does
            // not register or remove IDs twice per event.
            ServerPipeInstanceCreated -= _eventHandlers_ServerPipeInstanceCreated;
            ClientPipeConnected -= _eventHandlers_ClientPipeConnected;
            ServerPipeInstanceCreated += _eventHandlers_ServerPipeInstanceCreated;
            ClientPipeConnected += _eventHandlers_ClientPipeConnected;

            if (_allowLowerIntegrity)
            {
                // The server object is not stored; it only gets this manager as its eventHandlers
                // argument.
                new LowIntegrityPipeServer(_idGenerator, this);
            }
            else
            {
                new PipeServer(_idGenerator, this);
            }
        }

        internal override void CreateNewAfterClientConnect(IPipeIDGenerator pipeIDGenerator)
        {
            // Each client connection creates one replacement server of the kind Start chose, so
            // the chain continues until StopCreatingNewInstances is set.
            if (StopCreatingNewInstances == false)
            {
                if (_allowLowerIntegrity)
                {
                    new LowIntegrityPipeServer(_idGenerator, this);
                }
                else
                {
                    new PipeServer(_idGenerator, this);
                }
            }
        }

        //we simply add a client's id to the MMF.
        private void _eventHandlers_ServerPipeInstanceCreated(object sender, PipeConnectedEventArgs e)
        {
            this.AddToClientRegistry(e.PipeID);
        }

        //an instance is connected so its id is removed from the mmf.
        private void _eventHandlers_ClientPipeConnected(object sender, PipeConnectedEventArgs e)
        {
            this.RemoveFromClientRegistry(e.PipeID);
        }

        //this class instance is released and all mem is released, including the mmf
        public override void Dispose()
        {
            // Set first so no replacement server is created while the registry is being torn down.
            StopCreatingNewInstances = true;

            GC.SuppressFinalize(this);

            // The removal and the disposal of _mmf happen together under the lock, and _mmf is
            // nulled so a later AddToClientRegistry opens or creates a fresh mapping.
            lock (this)
            {
                this.RemoveFromClientRegistry(_LastAddedID);

                if (_mmf != null)
                {
                    _mmf.Dispose();
                    _mmf = null;
                }
            }

            _idGenerator = null;

            base.Dispose();
        }

        private void AddToClientRegistry(Guid id)
        {
            bool isNewMMF;

            try
            {
                // Grants the stored SID read/write access in the security object used when the
                // mapping has to be created.
                this._customSecurity.AddAccessRule(new AccessRule<MemoryMappedFileRights>(this._sid, MemoryMappedFileRights.ReadWrite, AccessControlType.Allow));

                // The body runs once and always ends at the break; a failure leaves through the
                // outer catch.
                while (true)
                {
                    isNewMMF = false;

                    try
                    {
                        // Opening first reuses a registry that already exists under this name; a
                        // FileNotFoundException means none exists yet.
                        _mmf = System.IO.MemoryMappedFiles.MemoryMappedFile.OpenExisting(_mmfName, MemoryMappedFileRights.ReadWrite, HandleInheritability.None);
                    }
                    catch (FileNotFoundException) { }

                    // When _mmf is still null, CreateOrOpen makes a 1024-byte map with the custom
                    // security, and isNewMMF tells ModifyClientRegistry not to read a count from
                    // it.
                    if (_mmf == null)
                    {
                        _mmf = System.IO.MemoryMappedFiles.MemoryMappedFile.CreateOrOpen(
                        _mmfName,
                        1024,
                        MemoryMappedFileAccess.ReadWrite,
                        MemoryMappedFileOptions.None,
                        this._customSecurity,
                        HandleInheritability.None);

                        isNewMMF = true;
                    }

                    // Recorded before the write, so Dispose can still remove it if
                    // ModifyClientRegistry throws.
                    _LastAddedID = id;

                    this.ModifyClientRegistry(id, isNewMMF, false);

                    break;
                }
            }
            catch (Exception ex)
            {
                // Failures are traced as critical and handed to ExceptionHandler.
                Tracer.TraceCritical(ELROVANStrings.EXC_UNRELEASEDMMF, ex);

                ExceptionHandler.HandleException(ex);
            }
        }

        /// <summary>
        /// Rewrites the whole registry: an Int32 count at offset 0, then that many 16-byte GUIDs
        /// from offset 4. It reads the list, adds or removes one ID, and writes the count and list
        /// back. A 1024-byte map fits at most 63 IDs, since 4 + 63 × 16 = 1012. Example: a count of
        /// 2 plus a new ID gives 3, written at offset 0, followed by 48 bytes of GUIDs from offset
        /// 4.
        /// </summary>
        private void ModifyClientRegistry(Guid id, bool isNewMMF, bool remove)
        {
            using (System.IO.MemoryMappedFiles.MemoryMappedViewAccessor MMVA = _mmf.CreateViewAccessor())
            {
                Int32 clientCount = 0;

                // A new map holds no count yet, so reading is skipped and the list starts empty.
                if (isNewMMF == false)
                {
                    clientCount = MMVA.ReadInt32(0);
                }

                List<Guid> clients = new List<Guid>();
                if (clientCount > 0)
                {
                    var cciListArray = new Guid[clientCount];
                    MMVA.ReadArray<Guid>(4, cciListArray, 0, clientCount);

                    clients.AddRange(cciListArray);
                }

                //remove or add ID
                if (remove)
                {
                    //also remove the case where the guid empty
                    clients.RemoveAll(guid => guid == id || guid == Guid.Empty);
                }
                else
                {
                    // Adding an ID already listed changes nothing, so duplicates never enter the
                    // registry.
                    if (clients.Contains(id) == false)
                    {
                        clients.Add(id);
                    }
                }

                clientCount = clients.Count;

                MMVA.Write(0, clientCount);

                // For an empty list only the zero count is written; old GUIDs past it stay in
                // memory but are never read, since reads take only count entries.
                if (clientCount > 0)
                {
                    MMVA.WriteArray<Guid>(4, clients.ToArray(), 0, clientCount);
                }

                MMVA.Flush();
            }
        }
    }
}
