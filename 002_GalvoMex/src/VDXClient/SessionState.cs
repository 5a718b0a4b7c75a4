/*
 * Records what a session added to the local machine: its printers, its default printer and its
 * mapped drives, along with the default printer that was in place when the object was created.
 * Restore undoes these changes in order. It puts the original default printer back, removes the
 * session printers and then unmaps the drives. Each step catches its own exceptions, so a failure
 * in one step does not stop the steps after it.
 */
using ELROVAN.OperatingSystem.Printing;
using ELROVAN.OperatingSystem.DriveManagement;
using System.Collections.Generic;
using GalvoMex;


namespace VDXClient
{
    /// <summary>
    /// Summary description for SessionState.
    /// </summary>
    public class SessionState
    {
        /// <summary>
        /// Read once, when the object is created; it may be null, which RestoreDefaultPrinter
        /// checks for.
        /// </summary>
        private readonly Printer _originalDefaultPrinter = PrinterManager.GetDefaultPrinter();
        private Printer _sessionDefaultPrinter;
        private readonly List<Printer> _sessionPrinters = new List<Printer>();
        /// <summary>
        /// The public field and the SessionsDrives property expose the same list.
        /// </summary>
        public readonly VirtualDriveList _sessionDrives = new VirtualDriveList();
        public Printer OriginalDefaultPrinter { get { return _originalDefaultPrinter; } }
        public Printer SessionDefaultPrinter { get { return _sessionDefaultPrinter; } set { _sessionDefaultPrinter = value; } }
        public List<Printer> SessionPrinters { get { return _sessionPrinters; } }
        public VirtualDriveList SessionsDrives { get { return _sessionDrives; } }

        private void RestoreDefaultPrinter()
        {
            try
            {
                // Without a session default there is nothing to undo, and without an original
                // there is nothing to go back to.
                if (OriginalDefaultPrinter != null && SessionDefaultPrinter != null)
                {
                    Tracer.TraceInfo(ey.acf(53140), new object[]{OriginalDefaultPrinter.FullName});
                    PrinterManager.MakeDefaultPrinter(OriginalDefaultPrinter, false, true);
                }
            }
            catch
            {
            }
            
            // Cleared even if the restore failed, so a second call does not try it again.
            SessionDefaultPrinter = null;
        }

        /// <summary>
        /// Restores the original default printer and removes the printers and drives of the session
        /// </summary>
            public void Restore()
            {
                Tracer.TraceDebug(ey.acf(53181));
  
                RestoreDefaultPrinter();

                try
                {
                    Tracer.TraceInfo(ey.acf(61532), new object[]{SessionPrinters.Count});
                    PrinterManager.RemovePrinters(SessionPrinters);
                }
                catch
                {
                    
                }
                
                // The list is emptied whether or not the removal succeeded.
                SessionPrinters.Clear();

                try
                {
                    Tracer.TraceInfo(ey.acf(61442), new object[]{SessionsDrives.Count});
                    // The drive list is not cleared afterwards, so calling Restore again passes
                    // the same drives to UnmapDrives a second time.
                    DriveManager.UnmapDrives(SessionsDrives, true);
                }
                catch{       

                    }
            }
    }
}
