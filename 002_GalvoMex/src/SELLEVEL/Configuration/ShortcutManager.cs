/*
 * Writes desktop and Start menu shortcuts that start an application launcher, and records per
 * server what it creates so that a later run can undo it. The static constructor builds the single
 * instance once, after polling the desktop for its icon positions. CreateShortcuts first loads the
 * previous run's records from per-user isolated storage, deleting each file it reads, and hands
 * any records it finds to RestoreShortcuts. It then writes a .lnk file for each configured
 * shortcut, moves preserved icons back into place and saves the new records under the server name.
 * Each link's arguments carry the client executable, its parameters and its working folder as
 * prompt elements, and SetLaunchVariables supplies the launcher that every link targets.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.IO.IsolatedStorage;
using System.Xml.Serialization;
using DesktopExtender.Configuration;
using DesktopExtender.Configuration.Schemas;
using GalvoMex;
using ELROVAN.FileSystem;
using ELROVAN.OperatingSystem;
using ELROVAN.OperatingSystem.FileSystem;

namespace SELLEVEL.Configuration
{
    public partial class ShortcutManager
    {
		private static ShortcutManager _instance;

		/// <summary>
		/// Returns null if Initialize threw before it assigned the instance. The static constructor
		/// runs only once, so there is no second attempt.
		/// </summary>
		public static ShortcutManager Instance
		{
			get
			{
				return ShortcutManager._instance;
			}
		}

		/// <summary>
		/// Runs once, before the first use of any static member, so the first read of Instance can
		/// block for the whole icon-polling wait in Initialize.
		/// </summary>
		static ShortcutManager()
		{
			Type type = typeof(ShortcutManager);
			Tracer.AddCategoryAssociation(type, "Shortcut Manager");
			bool flag = ShortcutManager.Initialize();
			if (!flag)
			{
				Tracer.TraceDebug("ShortcutManager.Initialize() succeeded.", new object[0]);
			}
		}

		private static bool Initialize()
		{
			bool result = false;
			bool flag = ShortcutManager._instance == null;
			if (flag)
			{
				try
				{
					// Makes six attempts (i = 5 down to 0) and sleeps 2 s after each attempt that
					// finds no icons. When no icons are ever reported, the wait is 6 × 2 s = 12 s.
					for (int i = 5; i >= 0; i--)
					{
						ShortcutManager._locations = DesktopInfo.GetDesktopIconInfo();
						bool flag2 = ShortcutManager._locations != null && ShortcutManager._locations.Count > 0;
						if (flag2)
						{
							result = true;
							break;
						}
						System.Threading.Thread.Sleep(2000);
					}

					// The instance is created even when no icon positions arrived; result only
					// reports whether positions were found. Any exception is caught and dropped
					// here, and _instance stays null if the exception came before this line.
					ShortcutManager._instance = new ShortcutManager();
					ShortcutManager._config = ConfigurationHelper.Instance.CurrentConfiguration.ServerConfiguration;
				}
				catch (Exception)
				{
				}
			}
			return result;
		}

        /// <summary>
        /// The last five constants are file-name suffixes inside the VDX storage folder, each
        /// prefixed with the server name. For example, server "SRV1" gives
        /// "VDX\SRV1NewShortcuts.xml". PreservedLocations has no .xml extension.
        /// </summary>
        private const string LAUNCHSOURCE_SHORTCUT = "lnk";
        private const string VDX_DIRECTORY = "VDX";
        private const string REPLACED_SHORTCUTS = "ReplacedShortcuts.xml";
        private const string NEW_SHORTCUTS = "NewShortcuts.xml";
        private const string REPLACED_INTERNETSHORTCUTS = "ReplacedInternetShortcuts.xml";
        private const string NEW_DIRECTORIES = "NewDirectories.xml";
        private const string PRESERVED_LOCATIONS = "PreservedLocations";
        /// <summary>
        /// These lists hold what this session replaced or created. They are saved per server and
        /// reloaded at the next CreateShortcuts, which restores from them.
        /// </summary>
        private List<ELROVAN.OperatingSystem.FileSystem.ShellLink> _replacedShortcuts = new List<ELROVAN.OperatingSystem.FileSystem.ShellLink>();
        private List<InternetShortcut> _replacedInternetShortcuts = new List<InternetShortcut>();
        private List<ELROVAN.OperatingSystem.FileSystem.ShellLink> _newShortcuts = new List<ELROVAN.OperatingSystem.FileSystem.ShellLink>();
        private List<string> _newDirectories = new List<string>();
        private string _appLauncherLocation = string.Empty;
        private string _requestHandlerID = string.Empty;

        /// <summary>
        /// PreserveLocation compares against this path with an exact, case-sensitive string match.
        /// </summary>
        private string desktop =
            FileOperations.ExpandEnvironmentVariablesSpecial(@"%USERPROFILE%\Desktop");

        private List<Shortcut> _configuredShortcuts = new List<Shortcut>();
        private static DesktopExtenderConfigurationServerConfiguration _config;
        /// <summary>
        /// A static snapshot of icon positions taken once in Initialize. SetPosition reads it and
        /// it is never refreshed.
        /// </summary>
        private static Dictionary<string, Point> _locations;
        /// <summary>
        /// PreserveLocation looks up positions here, so it must be non-null before that method
        /// runs.
        /// </summary>
        private Dictionary<string, Point> _currentBeforeEndLocations;
        /// <summary>
        /// An icon string longer than this many characters is treated as base64 icon data rather
        /// than as a path.
        /// </summary>
        private const int MAX_PATH = 260;

		/// <summary>
		/// Positions loaded from storage; SetDesktopIconPositions applies them again after links
		/// are written.
		/// </summary>
		private Dictionary<string, Point> _preservedLocations;


		private ShortcutManager()
		{
		}

        /// <summary>
        /// Must be called before CreateShortcuts. The launcher location becomes the target of every
        /// link that CreateShellLink writes.
        /// </summary>
        public void SetLaunchVariables(string requestHandlerID, string appLauncherLocation)
        {
            _appLauncherLocation = appLauncherLocation;
            _requestHandlerID = requestHandlerID;
        }

		public void CreateShortcuts(List<Shortcut> configuration, string serverName)
		{
			// An error is only traced here; links are still written, and their target is the empty
			// launcher location.
			if (string.IsNullOrEmpty(_appLauncherLocation) || string.IsNullOrEmpty(_requestHandlerID))
			{
				Tracer.TraceError("The launch source has not been configured. After this point no icons can be modified.", new object[0]);
			}

			// Preserved locations are loaded first. The extensionless file they live in is not
			// matched by the *.xml listing in DeserializeFromStorage.
			DeserializePreservedLocationsFromStorage(serverName);
			DeserializeFromStorage(serverName);

			// Any leftover record means a previous run was not undone, so it is handed to
			// RestoreShortcuts before new links are written.
			if (_newDirectories.Count > 0 || _replacedShortcuts.Count > 0 || _newShortcuts.Count > 0 || _replacedInternetShortcuts.Count > 0)
			{
				RestoreShortcuts(serverName);
			}

			using (List<Shortcut>.Enumerator enumerator = configuration.GetEnumerator())
			{
				for (;enumerator.MoveNext();)
				{
					Shortcut current = enumerator.Current;
					CreateShortcut(current, serverName);
				}
			}
			// Positions are applied only after every link exists, so the shell has icons to move.
			// The records are then saved so that the next run can restore from them.
			SetDesktopIconPositions();
			SerializeToStorage(serverName);
		}

		private void SetDesktopIconPositions()
		{
			if (_preservedLocations == null)
			{
				_preservedLocations = new Dictionary<string, Point>();
			}
			int num = _preservedLocations.Count;

			foreach (KeyValuePair<string, Point> current in _preservedLocations)
			{
				var point = new Point(-1, -1);

				// The key comes from the same dictionary, so this lookup always succeeds.
				if (_preservedLocations.TryGetValue(current.Key, out point))
				{
					int num2 = 0;
					// Short-circuiting means num2 grows only after a failed call. That allows up
					// to 11 calls and 10 sleeps of 250 ms, so at most 2.5 s per icon.
					while (!DesktopInfo.SetDesktopIconLocation(current.Key, point) && num2++ < 10)
					{
						System.Threading.Thread.Sleep(250);
					}
				}
			}
		}

		private void SerializeToStorage(string serverName)
		{
			try
			{
				// The scope is per user and per assembly; the two Deserialize methods open the
				// same store.
				using (IsolatedStorageFile store = IsolatedStorageFile.GetStore(IsolatedStorageScope.Assembly | IsolatedStorageScope.User, null, null))
				{
					if (store.GetDirectoryNames("VDX").Length == 0)
					{
						store.CreateDirectory("VDX");
					}
					// FileMode.Create truncates the file, so an empty list leaves a zero-length
					// file. DeserializeFromStorage skips reading such a file but still deletes it.
					using (IsolatedStorageFileStream isolatedStorageFileStream = new IsolatedStorageFileStream(Path.Combine("VDX", serverName + "ReplacedShortcuts.xml"), System.IO.FileMode.Create, store))
					{
						if (isolatedStorageFileStream != null && _replacedShortcuts != null && _replacedShortcuts.Count > 0)
						{
							XmlSerializer xmlSerializer = new XmlSerializer(typeof(List<ELROVAN.OperatingSystem.FileSystem.ShellLink>));
							xmlSerializer.Serialize(isolatedStorageFileStream, _replacedShortcuts);
							isolatedStorageFileStream.Flush();
							isolatedStorageFileStream.Close();
						}
					}
					using (IsolatedStorageFileStream isolatedStorageFileStream2 = new IsolatedStorageFileStream(Path.Combine("VDX", serverName + "NewShortcuts.xml"), System.IO.FileMode.Create, store))
					{
						if (isolatedStorageFileStream2 != null && _newShortcuts != null && _newShortcuts.Count > 0)
						{
							XmlSerializer xmlSerializer2 = new XmlSerializer(typeof(List<ELROVAN.OperatingSystem.FileSystem.ShellLink>));
							xmlSerializer2.Serialize(isolatedStorageFileStream2, _newShortcuts);
							isolatedStorageFileStream2.Flush();
							isolatedStorageFileStream2.Close();

						}
					}
					using (IsolatedStorageFileStream isolatedStorageFileStream3 = new IsolatedStorageFileStream(Path.Combine("VDX", serverName + "ReplacedInternetShortcuts.xml"), System.IO.FileMode.Create, store))
					{
						if (isolatedStorageFileStream3 != null && _replacedInternetShortcuts != null && _replacedInternetShortcuts.Count > 0)
						{
							XmlSerializer xmlSerializer3 = new XmlSerializer(typeof(List<InternetShortcut>));
							xmlSerializer3.Serialize(isolatedStorageFileStream3, _replacedInternetShortcuts);
							isolatedStorageFileStream3.Flush();
							isolatedStorageFileStream3.Close();
						}
					}
					using (IsolatedStorageFileStream isolatedStorageFileStream4 = new IsolatedStorageFileStream(Path.Combine("VDX", serverName + "NewDirectories.xml"), System.IO.FileMode.Create, store))
					{
						if (isolatedStorageFileStream4 != null && _newDirectories != null && _newDirectories.Count > 0)
						{
							XmlSerializer xmlSerializer4 = new XmlSerializer(typeof(List<string>));
							xmlSerializer4.Serialize(isolatedStorageFileStream4, _newDirectories);
							isolatedStorageFileStream4.Flush();
							isolatedStorageFileStream4.Close();
						}
					}
				}
			}
			catch (Exception ex)
			{
				// An exception stops the remaining files from being written; only its message is
				// traced.
				Tracer.TraceError(ex.Message);
			}
		}

		private void SerializePreservedLocationsToStorage(string serverName)
		{
			try
			{
				using (IsolatedStorageFile store = IsolatedStorageFile.GetStore(IsolatedStorageScope.Assembly | IsolatedStorageScope.User, null, null))
				{
					if (store.GetDirectoryNames("VDX").Length == 0)
					{
						store.CreateDirectory("VDX");
					}
					// The binary file is named with the server name plus "PreservedLocations" and
					// has no extension, matching the exact name
					// DeserializePreservedLocationsFromStorage asks for.
					using (IsolatedStorageFileStream isolatedStorageFileStream = new IsolatedStorageFileStream(Path.Combine("VDX", serverName + "PreservedLocations"), System.IO.FileMode.Create, store))
					{
						if (isolatedStorageFileStream != null && _preservedLocations != null && _preservedLocations.Count > 0)
						{
							WritePreservedLocations(isolatedStorageFileStream, _preservedLocations);
							isolatedStorageFileStream.Flush();
							isolatedStorageFileStream.Close();
						}
					}
				}
			}
			catch (Exception ex)
			{
				Tracer.TraceError(ex.Message);
			}
		}

		/// <summary>
		/// The layout is an Int32 count, then for each entry a length-prefixed string followed by
		/// Int32 X and Int32 Y. For example, one entry "A" at (10,20) takes 4 + 1 + 1 + 4 + 4 = 14
		/// bytes.
		/// </summary>
		private static void WritePreservedLocations(Stream stream, Dictionary<string, Point> locations)
		{
			// The writer is flushed but not disposed, so the caller's stream stays open for its
			// own Flush and Close.
			BinaryWriter binaryWriter = new BinaryWriter(stream);
			binaryWriter.Write(locations.Count);
			foreach (KeyValuePair<string, Point> location in locations)
			{
				binaryWriter.Write(location.Key);
				binaryWriter.Write(location.Value.X);
				binaryWriter.Write(location.Value.Y);
			}
			binaryWriter.Flush();
		}

		/// <summary>
		/// Reads exactly what WritePreservedLocations writes. A truncated stream throws
		/// EndOfStreamException, which the calling method's catch handles.
		/// </summary>
		private static Dictionary<string, Point> ReadPreservedLocations(Stream stream)
		{
			BinaryReader binaryReader = new BinaryReader(stream);
			int count = binaryReader.ReadInt32();
			var locations = new Dictionary<string, Point>();
			for (int i = 0; i < count; i++)
			{
				string key = binaryReader.ReadString();
				int x = binaryReader.ReadInt32();
				int y = binaryReader.ReadInt32();
				// The indexer is used, so a repeated key keeps its last position instead of
				// throwing.
				locations[key] = new Point(x, y);
			}
			return locations;
		}

		/// <summary>
		/// Loads each list for this server and deletes every file it handled, so each record is
		/// read only once. A file whose name does not start with serverName is skipped and left in
		/// place.
		/// </summary>
		private void DeserializeFromStorage(string serverName)
		{
			int index = default(int);

			try
			{
				using (IsolatedStorageFile store = IsolatedStorageFile.GetStore(IsolatedStorageScope.Assembly | IsolatedStorageScope.User, null, null))
				{
					if (store.GetDirectoryNames("VDX").Length > 0)
					{
						// Only names ending in .xml are listed, so the extensionless
						// preserved-locations file is never seen here.
						string[] fileNames = store.GetFileNames(Path.Combine("VDX", "*.xml"));
						for (; index < fileNames.Length; index++)
						{
							string text = fileNames[index];
							try
							{
								// The prefix test ignores case, while the remainder below is
								// compared with exact, case-sensitive equality.
								if (!text.StartsWith(serverName, StringComparison.OrdinalIgnoreCase))
								{
									continue;
								}
								// flag becomes false only for the PreservedLocations suffix. Every
								// other file is deleted, including unrecognized names and
								// zero-length files that were never read.
								bool flag = true;
								using (IsolatedStorageFileStream isolatedStorageFileStream = new IsolatedStorageFileStream(Path.Combine("VDX", text), System.IO.FileMode.Open, store))
								{
									if (isolatedStorageFileStream != null && isolatedStorageFileStream.Length > 0L)
									{
										// For example, server "srv1" and file
										// "SRV1NewShortcuts.xml" leave the remainder
										// "NewShortcuts.xml", which selects _newShortcuts.
										string text2 = text.Substring(serverName.Length);

										XmlSerializer xmlSerializer;

										if (text2 == "ReplacedShortcuts.xml")
										{
											xmlSerializer = new XmlSerializer(typeof(List<ELROVAN.OperatingSystem.FileSystem.ShellLink>));
											_replacedShortcuts = (List<ELROVAN.OperatingSystem.FileSystem.ShellLink>)xmlSerializer.Deserialize(isolatedStorageFileStream);
										}
										else if (text2 == "NewShortcuts.xml")
										{
											xmlSerializer = new XmlSerializer(typeof(List<ELROVAN.OperatingSystem.FileSystem.ShellLink>));
											_newShortcuts = (List<ELROVAN.OperatingSystem.FileSystem.ShellLink>)xmlSerializer.Deserialize(isolatedStorageFileStream);
										}
										else if (text2 == "ReplacedInternetShortcuts.xml")
										{
											xmlSerializer = new XmlSerializer(typeof(List<InternetShortcut>));
											_replacedInternetShortcuts = (List<InternetShortcut>)xmlSerializer.Deserialize(isolatedStorageFileStream);
										}
										else if (text2 == "NewDirectories.xml")
										{
											xmlSerializer = new XmlSerializer(typeof(List<string>));
											_newDirectories = (List<string>)xmlSerializer.Deserialize(isolatedStorageFileStream);
										}
										else if (text2 == "PreservedLocations")
										{
											_preservedLocations = ReadPreservedLocations(isolatedStorageFileStream);
											flag = false;
										}
										else
										{
											Tracer.TraceInfo(string.Format("Unhandled isolated storage item '{0}' found!!", text), new object[0]);
										}
										isolatedStorageFileStream.Close();
									}
								}
								if (flag)
								{
									store.DeleteFile(Path.Combine("VDX", text));
								}
							}
							catch (Exception exce)
							{
								// A failure in one file is handed off and the loop continues. A
								// file that threw before DeleteFile stays in storage.
								ExceptionHandler.HandleException(exce);
							}
						}
					}
				}
			}
			catch (Exception e)
			{
				ExceptionHandler.HandleException(e);
			}
		}

		private void DeserializePreservedLocationsFromStorage(string serverName)
		{
			int index = default(int);

			try
			{
				using (IsolatedStorageFile store = IsolatedStorageFile.GetStore(IsolatedStorageScope.Assembly | IsolatedStorageScope.User, null, null))
				{
					if (store.GetDirectoryNames("VDX").Length > 0)
					{
						// The pattern has no wildcard, so at most the one file with this exact
						// name is returned.
						string[] fileNames = store.GetFileNames(Path.Combine("VDX", serverName + "PreservedLocations"));

						for (; index < fileNames.Length; index++)
						{
							string text = fileNames[index];
							try
							{
								using (IsolatedStorageFileStream isolatedStorageFileStream = new IsolatedStorageFileStream(Path.Combine("VDX", text), System.IO.FileMode.Open, store))
								{
									if (isolatedStorageFileStream != null && isolatedStorageFileStream.Length > 0L)
									{
										string text2 = text.Substring(serverName.Length);

										if (text2 == "PreservedLocations")
										{
											_preservedLocations = ReadPreservedLocations(isolatedStorageFileStream);
										}
										else
										{
											Tracer.TraceInfo(string.Format("Unhandled isolated storage item '{0}' found!!", text), new object[0]);
										}
										isolatedStorageFileStream.Close();
									}
								}

								// The file is deleted even when it is empty, so the positions
								// serve one CreateShortcuts run unless they are saved again.
								store.DeleteFile(Path.Combine("VDX", text));
							}
							catch (Exception ex)
							{
								ExceptionHandler.HandleException(ex);
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				ExceptionHandler.HandleException(ex);
			}
		}

		/// <summary>
		/// Calls to this method are removed by the compiler unless DEBUG is defined. It writes all
		/// four lists, even empty ones, to %TEMP%, overwriting earlier copies.
		/// </summary>
		[System.Diagnostics.Conditional("DEBUG")]
		private void ConditionalWriteTempFiles(string serverName)
		{
			XmlSerializer xmlSerializer = new XmlSerializer(typeof(List<ELROVAN.OperatingSystem.FileSystem.ShellLink>));
			var streamWriter = new StreamWriter(Path.Combine(Environment.ExpandEnvironmentVariables("%TEMP%"), string.Format("{0}{1}", serverName, "ReplacedShortcuts.xml")));
			xmlSerializer.Serialize(streamWriter, _replacedShortcuts);
			streamWriter.Close();
			streamWriter = new StreamWriter(Path.Combine(Environment.ExpandEnvironmentVariables("%TEMP%"), string.Format("{0}{1}", serverName, "NewShortcuts.xml")));
			XmlSerializer xmlSerializer2 = new XmlSerializer(typeof(List<ELROVAN.OperatingSystem.FileSystem.ShellLink>));

			xmlSerializer2.Serialize(streamWriter, _newShortcuts);
			streamWriter.Close();

			streamWriter = new StreamWriter(Path.Combine(Environment.ExpandEnvironmentVariables("%TEMP%"), string.Format("{0}{1}", serverName, "ReplacedInternetShortcuts.xml")));
			var replacedInternetShortcuts = new XmlSerializer(typeof(List<InternetShortcut>));
			replacedInternetShortcuts.Serialize(streamWriter, _replacedInternetShortcuts);
			streamWriter.Close();

			streamWriter = new StreamWriter(Path.Combine(Environment.ExpandEnvironmentVariables("%TEMP%"), string.Format("{0}{1}", serverName, "NewDirectories.xml")));
			var xmlSerializer4 = new XmlSerializer(typeof(List<string>));
			xmlSerializer4.Serialize(streamWriter, _newDirectories);
			streamWriter.Close();
		}

		private void PreserveLocation(string file, string name)
		{
			if (!file.Substring(0, file.IndexOf(name) - 1).Equals(desktop))
			{
				return; // It's not a file on the desktop
			}

			var point = new Point(-1,-1); 

			if (_currentBeforeEndLocations.TryGetValue(name, out point))
			{
				// Add throws if this name is already preserved.
				_preservedLocations.Add(name, point);
			}		
		}

		private void CreateShortcut(Shortcut shortCut, string serverName)
		{
			Point point;

			// SaveOriginalShellLink's returned string becomes the replaced argument, and its point
			// output is not used. remember is true, so created folders and links are recorded for
			// the next restore.
			string text = SaveOriginalShellLink(shortCut, out point);

			CreateShellLink(shortCut, text, serverName, true);
		}

		public void RemoveClientLinks(string serverName)
		{
			try
			{
				// Both base folders are resolved under the Programs folder. Path.Combine returns
				// the configured value alone if it is rooted. Each folder is deleted recursively.
				string path = FileOperations.ExpandEnvironmentVariablesSpecial(Path.Combine(Environment.GetFolderPath(System.Environment.SpecialFolder.Programs), _config.ServerOptions.CheckedStartMenuBaseLocation));
				if (Directory.Exists(path))
				{
					Directory.Delete(path, true);
				}
				path = FileOperations.ExpandEnvironmentVariablesSpecial(Path.Combine(Environment.GetFolderPath(System.Environment.SpecialFolder.Programs), _config.ServerOptions.CheckedDesktopBaseLocation));
				if (Directory.Exists(path))
				{
					Directory.Delete(path, true);
				}
				ConfigurationHelper.DeleteIconTempDir();
			}
			catch (Exception ex)
			{
				Tracer.TraceError(ex.Message);
			}
		}

		public void CreateClientStartMenuLinks(List<ConfigurationStartmenuShortcut> shortcuts, string serverName)
		{
			string text = _config.ServerOptions.CheckedStartMenuBaseLocation;
			using (List<ConfigurationStartmenuShortcut>.Enumerator enumerator = shortcuts.GetEnumerator())
			{
				for (;enumerator.MoveNext();)
				{
					ConfigurationStartmenuShortcut current = enumerator.Current;

					// Location is overwritten in place. Because the result is rooted, calling
					// again with the same objects gives the same path, since Path.Combine keeps
					// only the last rooted part.
					string location = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Programs), text, current.Location);
					current.Location = location;

					// An empty replaced value and remember false mean these links are not
					// recorded. They are cleared only by the folder deletes in RemoveClientLinks.
					CreateShellLink(current, "", serverName, false);
				}
			}
		}

		public void CreateClientDesktopLinks(List<ConfigurationDesktopShortcut> shortcuts, string serverName)
		{
			string text = _config.ServerOptions.CheckedDesktopBaseLocation;
			using (List<ConfigurationDesktopShortcut>.Enumerator enumerator = shortcuts.GetEnumerator())
			{
				for (;enumerator.MoveNext();)
				{
					ConfigurationDesktopShortcut current = enumerator.Current;
					// Desktop links are also placed under the Programs folder, inside the desktop
					// base location.
					string location = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Programs), text, current.Location);
					current.Location = location;

					CreateShellLink(current, "", serverName, false);
					
				}
			}
		}

		private void CreateShellLink(Shortcut shortcut, string replaced, string serverName, bool remember)
		{
			int index = default(int);

			string item = default(string);

			int num2 = default(int);

			ELROVAN.OperatingSystem.FileSystem.ShellLink shellLink = null;

			string text = "";

			string text2 = "";

			string text3 = "";
			try
			{
				text = FileOperations.ExpandEnvironmentVariablesSpecial(shortcut.Location);
				// When the folder is missing, the path is rebuilt one segment at a time and each
				// missing level is created. With remember set, each created level is recorded,
				// parent first.
				if (!Directory.Exists(text))
				{
					var array = text.Split(new char[] { Path.DirectorySeparatorChar }, StringSplitOptions.None);

					text = "";

					for (; index < array.Length; index++)
					{
						text = Path.Combine(text, array[index]);
						if (text.EndsWith("<unreadable>"))
						{
							text += Path.DirectorySeparatorChar.ToString();
						}
						if (!Directory.Exists(text))
						{
							Directory.CreateDirectory(text);
							ShellHelper.ItemCreated(text);
							if (remember)
							{
								_newDirectories.Add(text);
							}
						}
					}
				}

				text3 = Path.Combine(text, shortcut.ShortcutName + ".lnk");

				shellLink = new ELROVAN.OperatingSystem.FileSystem.ShellLink();
				shellLink.Arguments = shortcut.Arguments;
				shellLink.Description = shortcut.ShortcutName;
				shellLink.DisplayMode = ELROVAN.OperatingSystem.FileSystem.ShellLink.LinkDisplayMode.edmNormal;
				if (shortcut.Icon != null)
				{
					// A string longer than MAX_PATH (260) is decoded as base64 and written out as
					// an .ico file in the icon temp folder.
					if (shortcut.Icon.Length > MAX_PATH)
					{
						byte[] array2 = Convert.FromBase64String(shortcut.Icon);

						string iconTempDir = ConfigurationHelper.IconTempDir;

						var guid = Guid.NewGuid();
						item = Path.Combine(iconTempDir, string.Format("{0}.ico", guid.ToString()));

						num2 = 1;
						string text4 = item;
						// On a name clash, a counter is inserted before the extension of the
						// original name, so "g.ico" is tried as "g1.ico", then "g2.ico", and so
						// on.
						while (File.Exists(text4))
						{
							text4 = Path.Combine(Path.GetDirectoryName(item), string.Concat(new object[]
							{
								Path.GetFileNameWithoutExtension(item),
								num2++,
								Path.GetExtension(item)
							}));
						}
						item = text4;

						using (FileStream fileStream = new FileStream(item, System.IO.FileMode.Create))
						{
							using (MemoryStream memoryStream = new MemoryStream(array2))
							{
								Icon icon = new Icon(memoryStream);
								icon.Save(fileStream);
								fileStream.Flush();
								fileStream.Close();
							}
						}

						shellLink.IconPath = item;

						shellLink.IconIndex = 0;
					}
					else if (!string.IsNullOrWhiteSpace(shortcut.Icon))
					{
						// The format is "path" or "path,index". For example, "C:\x.dll,3" gives
						// path "C:\x.dll" and index 3. A non-integer index makes int.Parse throw,
						// and the outer catch then skips saving the link.
						var array3 = shortcut.Icon.Split(new char[] { ',' });

						var num3 = array3.Length;

						if (num3 == 1)
						{
							shellLink.IconPath = array3[0];
						}
						else if (num3 == 2)
						{
							shellLink.IconPath = array3[0];
							shellLink.IconIndex = int.Parse(array3[1]);
						}
						else
						{
							throw new Exception("Shortcut icon path is not a valid format.");
						}
					}
					else
					{
						shellLink.IconIndex = 0;
					}
				}

				shellLink.ShortCutFile = text3;

				var list = new List<string>();

				// With no client path, only a trace is written. The list stays empty, so the link
				// is saved with empty arguments.
				if (string.IsNullOrWhiteSpace(shortcut.ClientExecutablePath))
				{
					Tracer.TraceCritical("Invalid client application path");
				}
				else
				{
					list.Add("hostProduct");

					text2 = MaskEnvironmentVariables(shortcut.ClientExecutablePath);

					list.Add(string.Format("<prompt text=\"%applicationPath%\" execmd=\"{0}\" />", text2));

					if (!string.IsNullOrWhiteSpace(shortcut.Arguments))
					{
						// Character 160 is U+00A0, the no-break space. Every '%' in the arguments
						// is replaced with it.
						var c = Convert.ToChar(160);

						var text5 = shortcut.Arguments.Replace('%', c);
						list.Add(string.Format("<prompt text=\"%applicationParameters%\" execmd=\"{0}\" />", text5));
					}

					if (!string.IsNullOrWhiteSpace(shortcut.ClientWorkingDirectory))
					{
						var text6 = MaskEnvironmentVariables(shortcut.ClientWorkingDirectory);

						// Trailing backslashes are trimmed after masking, so "C:\App\" becomes
						// "C:\App".
						text6 = text6.TrimEnd(new char[] { '\\' });

						list.Add(string.Format("<prompt text=\"%applicationFolder%\" execmd=\"{0}\" />", text6));
					}
				}

				// The parts are joined with spaces, for example: hostProduct <prompt
				// text="%applicationPath%" execmd="..." /> followed by the optional parameter and
				// folder elements.
				string text7 = string.Join(" ", list.ToArray());

				Tracer.TraceDebug("Shortcut commands set to {0}", new object[]
				{
					text7
				});

				// This replaces the Arguments value set earlier from shortcut.Arguments; the built
				// command string is what gets saved.
				shellLink.Arguments = text7;

				shellLink.Target = _appLauncherLocation;

				shellLink.Save();

				ShellHelper.ItemCreated(shellLink.ShortCutFile);

				// A link is recorded only when replaced is non-empty and remember is true. Both
				// branches add it to _newShortcuts.
				if (replaced != "")
				{
					if (replaced == "lnk")
					{
						if (remember)
						{
							_newShortcuts.Add(shellLink);
						}
					}
					else if (remember)
					{
						_newShortcuts.Add(shellLink);
					}
				}
			}
			catch (Exception ex)
			{
				// text3 is still empty if the failure came before the link path was built.
				ExceptionHandler.HandleException(ex, text3);
			}
		}

		/// <summary>
		/// Each path segment wrapped entirely in '%' is rewritten. For example, "%APPDATA%\x.exe"
		/// becomes "%[^F]APPDATA%[^F]\x.exe", where F is U+00A0. Segments with '%' only inside are
		/// kept as they are.
		/// </summary>
		private static string MaskEnvironmentVariables(string path)
		{
			int index = default(int);

			string vari = default(string), fr = default(string);

			var list = new List<string>();

			try
			{
				var array = path.Split(new char[] { '\\' });

				for (; index < array.Length; index++)
				{
					vari = array[index];

					if (vari.StartsWith("%") && vari.EndsWith("%"))
					{
						fr = Convert.ToChar(160).ToString();
						// A segment that is a lone "%" passes both tests, and Substring(1, -1)
						// then throws. A null path also throws. Both cases end in the catch, and
						// the method returns "".
						list.Add(string.Format("%[^{0}]{1}%[^{2}]", fr, vari.Substring(1, vari.Length - 2), fr));
					}
					else
					{
						list.Add(vari);
					}
					
				}

				var result = string.Join("\\", list.ToArray());
				return result;
			}
			catch (Exception ex)
			{
				Tracer.TraceError(ex.Message);
			}

			return "";
		}

		/// <summary>
		/// Uses the static startup snapshot, so _locations must be non-null. It retries up to 11
		/// times, as SetDesktopIconPositions does.
		/// </summary>
		private void SetPosition(string shortcutName)
		{
			int num = 0;
			Point point;

			bool flag = ShortcutManager._locations.TryGetValue(shortcutName, out point);

			if (flag)
			{
				while (!DesktopInfo.SetDesktopIconLocation(shortcutName, point) && num++ < 10)
				{
					System.Threading.Thread.Sleep(250);
				}
			}

		}

		private bool IsUri(string supposedURL)
		{
			Uri uri = null;
			try
			{
				uri = new Uri(supposedURL);

				if (uri.IsFile)
				{
					return false;
				}
			}
			catch
			{
			}
			return uri != null;
		}
    }
}
