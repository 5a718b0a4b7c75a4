/*
 * Static directory operations that work with long paths by turning each path into its long Win32
 * form through LongHelper before calling Interop or LongFile. Creation walks up from the target to
 * the first existing ancestor and then creates the missing levels from the shallowest down.
 * Deletion and listing delegate to LongHelper's finders. Timestamps go through a new
 * LongDirectoryInfo on each call. Copying mixes System.IO listing with LongFile copies.
 */
using System;
using System.Security;
using System.IO;
using System.Collections.Generic;
using System.Collections;
using System.Security.AccessControl;
using Microsoft.Win32.SafeHandles;
using System.Linq;
namespace GalvoMex.IO
{
	public static class LongDirectory
	{
		internal static bool IsDirectorySeparator(char c)
		{
			return c == LongPath.DirectorySeparatorChar || c == LongPath.AltDirectorySeparatorChar;
		}
		/// <summary>
		/// A trailing separator is ignored when sizing the path. Each loop pass checks one prefix,
		/// records it if missing, then moves the index back past the previous separator; the walk
		/// stops at the first existing ancestor, so the root itself is never checked. Trace for
		/// C:\a\b with only C:\ present: rootLength is 3, the walk records C:\a\b and then C:\a,
		/// and they are created in reverse order.
		/// </summary>
		internal static void InternalCreateDirectory(string fullPath)
		{
			int length = fullPath.Length;
			if (length >= 2 && IsDirectorySeparator(fullPath[length - 1]))
			{
				length--;
			}
			int rootLength = GetRootLength(fullPath);
			// A two-character path whose second character is a separator is rejected before any
			// directory is touched.
			if (length == 2 && IsDirectorySeparator(fullPath[1]))
			{
				throw new IOException("Directory Not Found");
			}
			List<string> dirsToCreate = new List<string>();
			bool parentExists = false;
			if (length > rootLength)
			{
				int index = length - 1;
				while (index >= rootLength && !parentExists)
				{
					string dir = fullPath.Substring(0, index + 1);
					if (!Exists(dir))
					{
						dirsToCreate.Add(dir);
					}
					else
					{
						parentExists = true;
					}
					while (index > rootLength && fullPath[index] != LongPath.DirectorySeparatorChar && fullPath[index] != LongPath.AltDirectorySeparatorChar)
					{
						index--;
					}
					index--;
				}
			}
			// Items are taken from the end of the list, so the shallowest missing directory is
			// created first and each parent exists before its child.
			while (dirsToCreate.Count > 0)
			{
				string dirToCreate = dirsToCreate[dirsToCreate.Count - 1];
				dirsToCreate.RemoveAt(dirsToCreate.Count - 1);
				// Any single level of 32767 characters or more stops creation; levels created
				// earlier in this loop stay on disk.
				if (dirToCreate.Length >= 32767)
				{
					throw new PathTooLongException("Path Too Long");
				}
				// On failure the exception is built from the normal form of the path.
				if (!Interop.CreateDirectory(LongHelper.GetLongWin32Path(dirToCreate), IntPtr.Zero))
				{
					LongHelper.ThrowExceptionForHR(LongHelper.GetNormalPath(dirToCreate), new int[]
					{
						183
					});
				}
			}
		}
		/// <summary>
		/// Returns how many leading characters make up the root. One leading separator gives 1. Two
		/// leading separators give a UNC root that runs up to the separator after the share name,
		/// so \\server\share\x gives 14. A drive letter with the volume separator gives 2, or 3
		/// when a separator follows it. Anything else gives 0.
		/// </summary>
		internal static int GetRootLength(string path)
		{
			int rootLength = 0;
			int length = path.Length;
			if (length >= 1 && IsDirectorySeparator(path[0]))
			{
				rootLength = 1;
				if (length >= 2 && IsDirectorySeparator(path[1]))
				{
					rootLength = 2;
					int separatorsLeft = 2;
					// The decrement runs only on a separator, so the first separator after the
					// server name is passed over and the second one ends the scan.
					while (rootLength < length && (path[rootLength] != LongPath.DirectorySeparatorChar && path[rootLength] != LongPath.AltDirectorySeparatorChar || --separatorsLeft > 0))
					{
						rootLength++;
					}
				}
				return rootLength;
			}
			if (length >= 2 && path[1] == LongPath.VolumeSeparatorChar)
			{
				rootLength = 2;
				if (length >= 3 && IsDirectorySeparator(path[2]))
				{
					rootLength++;
				}
			}
			return rootLength;
		}
		public static void CreateDirectory(string directory)
		{
			InternalCreateDirectory(directory);
		}
		public static void Decrypt(string path)
		{
			LongHelper.DecryptFile(path);
		}
		public static bool Delete(string path)
		{
			return DeleteDirectory(path, false);
		}
		public static bool Delete(string path, bool recursive)
		{
			return DeleteDirectory(path, recursive);
		}
		/// <summary>
		/// A missing path counts as success. With recursion, subdirectories are removed before
		/// files and the directory itself; the results of the nested calls are discarded, so only
		/// the final RemoveDirectory result is returned.
		/// </summary>
		private static bool DeleteDirectory(string path, bool recursive)
		{
			if (!Exists(path))
			{
				return true;
			}
			if (recursive)
			{
				string[] directories = GetDirectories(path);
				for (int i = 0; i < directories.Length; i++)
				{
					string dir = directories[i];
					DeleteDirectory(dir, recursive);
				}
				string[] files = GetFiles(path);
				for (int i = 0; i < files.Length; i++)
				{
					string file = files[i];
					LongFile.Delete(LongHelper.GetLongWin32Path(file));
				}
			}
			return Interop.RemoveDirectory(LongHelper.GetLongWin32Path(path));
		}
		public static void Encrypt(string path)
		{
			LongFile.EncryptFile(path);
		}
		public static bool Exists(string dir)
		{
			// The first '*' lying in the last two characters sends the check to Directory.Exists
			// on the normal path. Because a missing '*' gives -1, a string of at most one
			// character also takes this branch.
			if (dir.IndexOf("*", StringComparison.CurrentCulture) >= dir.Length - 2)
			{
				return Directory.Exists(LongHelper.GetNormalPath(dir));
			}
			if (dir.IndexOf("PATH_PREFIX", StringComparison.CurrentCulture) != 0)
			{
				// A path starting with two backslashes whose only later separator is the one after
				// the server name, from index 3 on, is checked directly with Directory.Exists.
				if (dir.IndexOf("\\\\", StringComparison.CurrentCulture) == 0)
				{
					int firstSeparator = dir.IndexOf(LongPath.DirectorySeparatorChar, 3);
					if (dir.LastIndexOf(LongPath.DirectorySeparatorChar, dir.Length - 1) == firstSeparator)
					{
						return Directory.Exists(dir);
					}
				}
			}
			else
			{
				// With the literal prefix at index 0, the separator search starts at index 8. A
				// single remaining separator sends the normal form of the path to
				// Directory.Exists.
				int firstSeparator = dir.IndexOf(LongPath.DirectorySeparatorChar, 8);
				if (dir.LastIndexOf(LongPath.DirectorySeparatorChar, dir.Length - 1) == firstSeparator)
				{
					return Directory.Exists(LongHelper.GetNormalPath(dir));
				}
			}
			// A trailing separator is removed before the long-path existence check.
			if (dir.LastIndexOf(LongPath.DirectorySeparatorChar, dir.Length - 1) == dir.Length - 1)
			{
				dir = dir.Remove(dir.Length - 1);
			}
			return LongHelper.PathExists(dir);
		}
		/// <summary>
		/// The destination is created and files are listed with System.IO, while each file is
		/// copied through LongFile. Files are copied before subdirectories. Each child keeps its
		/// source name under the destination.
		/// </summary>
		public static void CopyDirectory(string source, string destination, bool recursive, bool overwrite)
		{
			if (!Directory.Exists(destination))
			{
				Directory.CreateDirectory(destination);
			}
			string[] array = Directory.GetFiles(source);
			for (int i = 0; i < array.Length; i++)
			{
				string sourceFilePath = array[i];
				LongFile.Copy(sourceFilePath, LongPath.Combine(destination, LongPath.GetFileName(sourceFilePath)), overwrite);
			}
			if (recursive)
			{
				string[] directories = Directory.GetDirectories(source);
				for (int j = 0; j < directories.Length; j++)
				{
					string sourceDirPath = directories[j];
					CopyDirectory(sourceDirPath, LongPath.Combine(destination, LongPath.GetFileName(sourceDirPath)), recursive, overwrite);
				}
			}
		}
		public static DateTime GetCreationTime(string dir)
		{
			return new LongDirectoryInfo(dir).CreationTime;
		}
		public static DateTime GetCreationTimeUtc(string path)
		{
			return new LongDirectoryInfo(path).CreationTimeUtc;
		}
		/// <summary>
		/// The Get overloads below copy LongHelper's results into an array, while the matching
		/// Enumerate overloads return the sequence unchanged.
		/// </summary>
		public static string[] GetDirectories(string dir)
		{
			return LongHelper.FindDirectories(dir).ToArray<string>();
		}
		public static string[] GetDirectories(string dir, string searchPattern)
		{
			return LongHelper.FindDirectories(dir, searchPattern).ToArray<string>();
		}
		public static string[] GetDirectories(string dir, string searchPattern, SearchOption searchOption)
		{
			return LongHelper.FindDirectories(dir, searchPattern, searchOption).ToArray<string>();
		}
		public static IEnumerable<string> EnumerateDirectories(string path)
		{
			return LongHelper.FindDirectories(path);
		}
		public static IEnumerable<string> EnumerateDirectories(string path, string searchPattern)
		{
			return LongHelper.FindDirectories(path, searchPattern);
		}
		public static IEnumerable<string> EnumerateDirectories(string path, string searchPattern, SearchOption searchOption)
		{
			return LongHelper.FindDirectories(path, searchPattern, searchOption);
		}
		public static string[] GetFiles(string dir)
		{
			return LongHelper.FindFiles(dir).ToArray<string>();
		}
		public static string[] GetFiles(string dir, string searchPattern)
		{
			return LongHelper.FindFiles(dir, searchPattern).ToArray<string>();
		}
		public static string[] GetFiles(string dir, string searchPattern, SearchOption searchOption)
		{
			return LongHelper.FindFiles(dir, searchPattern, searchOption).ToArray<string>();
		}
		public static IEnumerable<string> EnumerateFiles(string path)
		{
			return LongHelper.FindFiles(path);
		}
		public static IEnumerable<string> EnumerateFiles(string path, string searchPattern)
		{
			return LongHelper.FindFiles(path, searchPattern);
		}
		public static IEnumerable<string> EnumerateFiles(string path, string searchPattern, SearchOption searchOption)
		{
			return LongHelper.FindFiles(path, searchPattern, searchOption);
		}
		public static DateTime GetLastAccessTime(string dir)
		{
			return new LongDirectoryInfo(dir).LastAccessTime;
		}
		public static DateTime GetLastAccessTimeUtc(string path)
		{
			return new LongDirectoryInfo(path).LastAccessTimeUtc;
		}
		public static DateTime GetLastWriteTime(string dir)
		{
			return new LongDirectoryInfo(dir).LastWriteTime;
		}
		public static DateTime GetLastWriteTimeUtc(string path)
		{
			return new LongDirectoryInfo(path).LastWriteTimeUtc;
		}
		/// <summary>
		/// Collects the Name of each drive that DriveInfo reports, in the same order.
		/// </summary>
		public static string[] GetLogicalDrives()
		{
			DriveInfo[] drives = DriveInfo.GetDrives();
			List<string> list = new List<string>(drives.Length);
			DriveInfo[] array = drives;
			for (int i = 0; i < array.Length; i++)
			{
				DriveInfo driveInfo = array[i];
				list.Add(driveInfo.Name);
			}
			return list.ToArray();
		}
		/// <summary>
		/// The parent comes from LongPath.GetDirectoryName, so the path does not have to exist.
		/// </summary>
		public static LongDirectoryInfo GetParent(string path)
		{
			return new LongDirectoryInfo(LongPath.GetDirectoryName(path));
		}
		/// <summary>
		/// Directory moves use the same call as file moves and return its result.
		/// </summary>
		public static bool Move(string source, string destination)
		{
			return LongFile.MoveFile(source, destination);
		}
		/// <summary>
		/// Each setter builds a fresh LongDirectoryInfo and assigns the one property.
		/// </summary>
		public static void SetCreationTime(string path, DateTime time)
		{
			new LongDirectoryInfo(path).CreationTime = time;
		}
		public static void SetCreationTimeUtc(string path, DateTime time)
		{
			new LongDirectoryInfo(path).CreationTimeUtc = time;
		}
		public static void SetLastAccessTime(string path, DateTime time)
		{
			new LongDirectoryInfo(path).LastAccessTime = time;
		}
		public static void SetLastAccessTimeUtc(string path, DateTime time)
		{
			new LongDirectoryInfo(path).LastAccessTimeUtc = time;
		}
		public static void SetLastWriteTime(string path, DateTime time)
		{
			new LongDirectoryInfo(path).LastWriteTime = time;
		}
		public static void SetLastWriteTimeUtc(string path, DateTime time)
		{
			new LongDirectoryInfo(path).LastWriteTimeUtc = time;
		}
		/// <summary>
		/// These overloads mirror GetFiles and GetDirectories but use LongHelper's combined entry
		/// search.
		/// </summary>
		public static string[] GetFileSystemEntries(string path)
		{
			return LongHelper.FindFileSystemEntries(path).ToArray<string>();
		}
		public static string[] GetFileSystemEntries(string path, string searchPattern)
		{
			return LongHelper.FindFileSystemEntries(path, searchPattern).ToArray<string>();
		}
		public static string[] GetFileSystemEntries(string path, string searchPattern, SearchOption searchOption)
		{
			return LongHelper.FindFileSystemEntries(path, searchPattern, searchOption).ToArray<string>();
		}
	}
}
