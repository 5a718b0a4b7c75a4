/*
 * Keeps one process-wide list of license data that is saved to and loaded from a binary file, and
 * copied into and out of license message parts. The static constructor creates the single
 * instance, registers the "licensing" trace category and makes sure the storage folder exists
 * before any method runs. All persistence and message copying goes through Serialize and
 * Deserialize, which read and write the list with its own DoSerialize/DoDeserialize. Exceptions
 * are caught and passed to ExceptionHandler rather than left to reach the caller's catch blocks.
 */
namespace VDXClient.Licensing
{
    using System;
    using System.IO;
    using GalvoMex;
    using ELROVAN.OperatingSystem.FileSystem;
    using TorneLix.Messages;
    using SELLEVEL.Configuration;

    class LicenseCache
    {
        static LicenseCache()
        {
            Instance = new LicenseCache();
            Tracer.AddCategoryAssociation(typeof(LicenseCache), "licensing");

            // Creates the folder at type initialization, so that save and load can write and read
            // there without checking for it.
            Directory.CreateDirectory(Instance.GetCacheDataStorePath());
        }

        private LicenseCache()
        {
            CachedLicenseData = new VDXLicenseDataList();
        }

        public static readonly LicenseCache Instance;

        public VDXLicenseDataList CachedLicenseData { get; private set; }

        public void LoadFromCacheDatastore()
        {
            try
            {
                var pathToDataStoreFile = Path.Combine(GetCacheDataStorePath(), CacheFileName);
                if (FileOperations.FileExists(pathToDataStoreFile) == true)
                {
                    // Reads into the current list object through DoDeserialize. If that fails,
                    // Deserialize puts an empty list in its place.
                    Deserialize(File.ReadAllBytes(pathToDataStoreFile));

                    Tracer.TraceInfo(string.Format("Cached license datastore loaded ({0} entries)", CachedLicenseData.Count));
                }
                else
                {
                    CachedLicenseData = new VDXLicenseDataList();
                }
            }
            catch (Exception e)
            {
                ExceptionHandler.HandleException(e);
                CachedLicenseData = new VDXLicenseDataList();
            }

            // Runs after every outcome, including a successful load, a missing file and an
            // exception. A loaded cache therefore starts with status Unknown whatever was saved.
            CachedLicenseData.LicenseStatus = VDXLicenseDataList.VDXLicenseStatuses.Unknown;
        }

        public void SaveToCacheDatastore()
        {
            try
            {
                var pathToDataStoreFile = Path.Combine(GetCacheDataStorePath(), CacheFileName);
                File.WriteAllBytes(pathToDataStoreFile, Serialize());
                // Changes the access rights on the file after each write, through
                // FileAccessHelper.
                FileAccessHelper.AllowEveryOneFullControl(pathToDataStoreFile);

                Tracer.TraceInfo(string.Format("Cached license datastore saved ({0} entries)", CachedLicenseData.Count));
            }
            catch (Exception e)
            {
                ExceptionHandler.HandleException(e);
            }
        }

        /// <summary>
        /// With Conditional("DEBUG"), calls to this method are removed from builds that do not
        /// define DEBUG. It writes to a separate file next to the data store, and any exception is
        /// only traced.
        /// </summary>
        [System.Diagnostics.Conditional("DEBUG")]
        private void ConditionalDEBUGSaveToStore()
        {
            try
            {
                var ms = new MemoryStream();
                var bw = new BinaryWriter(ms);
                CachedLicenseData.DoSerialize(bw);
                string saveFilename = Path.Combine(GetCacheDataStorePath(), "!!LicenseCache.bin");
                var d = ms.ToArray();
                File.WriteAllBytes(saveFilename, d);
                Tracer.TraceInfo(string.Format("DEBUG Cached license datastore saved ({0} entries)", CachedLicenseData.Count));
            }
            catch (Exception e)
            {
                Tracer.TraceDebug("DEBUG Exception saving LicenseCache data to file - " + e.ToString());
            }
        }

        private string GetCacheDataStorePath()
        {
            return Path.Combine
                (Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                @"VDX\VDXClient\LicenseCache");
        }

        /// <summary>
        /// The file name used by both LoadFromCacheDatastore and SaveToCacheDatastore.
        /// </summary>
        private string CacheFileName { get { return @"DataStore.bin"; } }

        public void CopyFrom(LicenseMessagePart licenseInfoInMessage)
        {
            try
            {
                // If License is null, the MemoryStream constructor inside Deserialize throws
                // ArgumentNullException before Deserialize's own try block starts. This catch
                // handles it, and the list keeps its earlier contents.
                Deserialize(licenseInfoInMessage.License);
                Tracer.TraceDebug(string.Format("LicenseCache.CopyFrom: doing deserialize - number of elements = {0}", CachedLicenseData.Count));
            }
            catch (Exception e)
            {
                Tracer.TraceDebug("LicenseCache.CopyFrom: Exception performing deserialization");
                ExceptionHandler.HandleException(e);
            }

            // Replaces a null payload with an empty array, so the message part never holds a null
            // License after this call.
            if ((ReferenceEquals(licenseInfoInMessage.License, null) == true))
            {
                licenseInfoInMessage.License = new byte[] { };
            }
        }

        public void CopyTo(LicenseMessagePart licenseInfoInMessage)
        {
            try
            {
                // IsTrial is true only for the Demo status. Every other status, Unknown included,
                // sends false.
                licenseInfoInMessage.IsTrial = (CachedLicenseData.LicenseStatus == VDXLicenseDataList.VDXLicenseStatuses.Demo);
                licenseInfoInMessage.License = Serialize();

                Tracer.TraceDebug(string.Format("LicenseCache.CopyTo: serializing for transmission - number of elements = {0}", CachedLicenseData.Count));
            }
            catch (Exception e)
            {
                Tracer.TraceDebug("LicenseCache.CopyTo: Exception performing serialization");
                ExceptionHandler.HandleException(e);
            }

            if ((ReferenceEquals(licenseInfoInMessage.License, null) == true))
            {
                licenseInfoInMessage.License = new byte[] { };
            }
        }

        /// <summary>
        /// Produces the same byte layout that Deserialize reads back. It is used for both the file
        /// and the message payload.
        /// </summary>
        private byte[] Serialize()
        {
            MemoryStream ms = new MemoryStream();
            BinaryWriter bw = new BinaryWriter(ms);
            CachedLicenseData.DoSerialize(bw);
            return ms.ToArray();
        }

        /// <summary>
        /// Deserializes into the existing CachedLicenseData instance. On failure it replaces that
        /// instance, so references to the old list obtained earlier no longer see the cache.
        /// </summary>
        private void Deserialize(byte[] input)
        {
            BinaryReader reader = new BinaryReader(new MemoryStream(input));
            try
            {
                CachedLicenseData.DoDeserialize(reader);
            }
            catch (Exception e)
            {
                ExceptionHandler.HandleException(e);
                CachedLicenseData = new VDXLicenseDataList();
            }
        }
    }
}
