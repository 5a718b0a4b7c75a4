/*
 * Wraps one directory path, kept in the inherited _sFullName, and passes each operation on to
 * static helpers: LongDirectory, LongHelper, LongPath and LongFile. Search results come back as
 * LongDirectoryInfo or LongFileInfo objects, either as arrays or as sequences.
 */
using System.Collections.Generic;
using System.Linq;

namespace GalvoMex.IO {
	public class LongDirectoryInfo : LongFileSystemInfo {

		public LongDirectoryInfo ( string dir ) : base( dir ) { }

		internal LongDirectoryInfo ( string file, Interop.WIN32_FIND_DATAW structFindData ) : base( file, structFindData ) { }

		public void Create ( ) {
			LongDirectory.CreateDirectory( _sFullName );
		}
		/// <summary>
		/// The override passes false for recursive, so it is the non-recursive form of
		/// Delete(bool).
		/// </summary>
		public override bool Delete ( ) {
			return LongDirectory.Delete( _sFullName, false );
		}
		public bool Delete ( bool recursive ) {
			return LongDirectory.Delete( _sFullName, recursive );
		}

		public static string[] FindDirectories ( string source, string searchPattern ) {
			return LongDirectory.GetDirectories( source , searchPattern ); 
		}

		public System.Security.AccessControl.DirectorySecurity GetAccessControl ( ) {
			return LongDirectory.GetAccessControl( _sFullName );
		}
		public LongDirectoryInfo[] GetDirectories ( ) {
			// ToArray copies the search result into an array, while the EnumerableDirectories
			// overloads return the same helper's sequence without copying it.
			return LongHelper.FindDirectoriesInfos( _sFullName ).ToArray();
		}
		public LongDirectoryInfo[] GetDirectories ( string searchPattern ) {
			return LongHelper.FindDirectoriesInfos( _sFullName ,searchPattern ).ToArray();
		}
		public LongDirectoryInfo[] GetDirectories ( string searchPattern, System.IO.SearchOption searchOption ) {
			return LongHelper.FindDirectoriesInfos( _sFullName ,searchPattern, searchOption).ToArray();
		}
		/// <summary>
		/// Unlike EnumerateFiles, which goes through LongDirectory.GetFiles, this overload lists
		/// files through LongHelper.FindFilesInfos.
		/// </summary>
		public LongFileInfo[] GetFiles ( ) {
			return LongHelper.FindFilesInfos( _sFullName ).ToArray();
		}

		public bool MoveTo ( string destination ) {
			// The directory is moved with LongFile.MoveFile, and _sFullName is not changed
			// afterwards, so this object still holds the old path.
			return LongFile.MoveFile( _sFullName, destination );
		}
		public override bool Exists {
			get {
				return LongDirectory.Exists( _sFullName );
			}
		}
		public override string Name {
			get {
				// GetFileName takes the last path segment, which is then passed through
				// GetNormalPath.
				return LongPath.GetNormalPath( LongPath.GetFileName( _sFullName ) );
			}
		}
		public LongDirectoryInfo Parent {
			get {
				// Each read builds a new object from GetDirectoryName of the full path.
				return new LongDirectoryInfo( LongPath.GetDirectoryName( _sFullName ) );
			}
		}
		public string Root {
			get {
				return LongPath.GetPathRoot( _sFullName );
			}
		}

		public IEnumerable<LongDirectoryInfo> EnumerableDirectories ( ) {
			return LongHelper.FindDirectoriesInfos( _sFullName );
		}
		public IEnumerable<LongDirectoryInfo> EnumerableDirectories ( string searchPattern ) {
			return LongHelper.FindDirectoriesInfos( _sFullName , searchPattern );
		}
		public IEnumerable<LongDirectoryInfo> EnumerableDirectories ( string searchPattern, System.IO.SearchOption searchOption ) {
			return LongHelper.FindDirectoriesInfos( _sFullName , searchPattern, searchOption );
		}


		// File stuff
		public IEnumerable<LongFileInfo> EnumerateFiles ( ) {
			// Defaults to every name ("*") in this directory only, without subdirectories.
			return EnumerateFiles( "*", System.IO.SearchOption.TopDirectoryOnly );
		}

		public IEnumerable<LongFileInfo> EnumerateFiles ( string searchPattern ) {
			return EnumerateFiles( searchPattern, System.IO.SearchOption.TopDirectoryOnly );
		}
		public IEnumerable<LongFileInfo> EnumerateFiles ( string searchPattern, System.IO.SearchOption searchOption ) {
			var files = LongDirectory.GetFiles( _sFullName , searchPattern, searchOption );
			// GetFiles runs when this method is called, but Select is deferred, so each
			// LongFileInfo is built only as the caller iterates.
			return files.Select(file => new LongFileInfo( file ));
		}
	}
}
