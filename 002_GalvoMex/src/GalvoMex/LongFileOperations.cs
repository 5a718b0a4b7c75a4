/*
 * Static helpers that run file queries and changes through LongFile, LongPath and LongDirectory
 * and report failure by return value instead of throwing. Failures are caught and passed to
 * ExceptionHandler or Tracer, or silently swallowed, and a default comes back: false, 0, null, an
 * empty string or a FailedResult. GetFileAttributes unwraps the Result from TryGetFileAttributes,
 * FileLength goes through TryGetFileInfo, and MoveFile calls DeleteFile to discard its backup. No
 * state is kept between calls.
 */
using System;
using System.IO;
using GalvoMex;
using GalvoMex.IO;

namespace GalvoMex
{
	public static partial class LongFileOperations
	{
		/// <summary>
		/// A path whose first segment is SPECIALFOLDER, in any case, and whose second names an
		/// Environment.SpecialFolder member has those two segments replaced by that folder's path;
		/// otherwise %VAR% tokens are expanded. Segments SPECIALFOLDER, Desktop, a, b give the
		/// Desktop folder combined with a and b. Null or whitespace input, and any input that
		/// throws, comes back unchanged.
		/// </summary>
		public static string ExpandEnvironmentVariablesSpecial(string path)
		{
			string result;
			if (string.IsNullOrWhiteSpace(path))
			{
				result = path;
			}
			else
			{
				string[] array = path.Split(new char[]
				{
					LongPath.DirectorySeparatorChar
				});
				string text = "";
				Environment.SpecialFolder specialFolder;
				try
				{
					// With a single SPECIALFOLDER segment, array[1] throws and the catch returns
					// the path as given; a non-matching first segment short-circuits before that
					// index.
					bool flag = array[0].ToUpper().Equals("SPECIALFOLDER");
					if (flag && Enum.TryParse<Environment.SpecialFolder>(array[1], out specialFolder))
					{
						// DoNotVerify returns the folder path even if the folder does not exist
						// yet.
						text = Environment.GetFolderPath(specialFolder, Environment.SpecialFolderOption.DoNotVerify);
						// Joining from index 2 with count Length - 2 keeps only the segments after
						// the folder name; with exactly two segments nothing is appended.
						text = LongPath.Combine(text, string.Join(LongPath.DirectorySeparatorChar.ToString(System.Globalization.CultureInfo.InvariantCulture), array, 2, array.Length - 2));
					}
					else
					{
						text = Environment.ExpandEnvironmentVariables(path);
					}
				}
				catch (Exception ex)
				{
					ExceptionHandler.HandleException(ex, "ExpandEnvironmentVariablesSpecial " + path, new object[0]);
					text = path;
				}
				result = text;
			}
			return result;
		}

		/// <summary>
		/// True means only that the LongFileInfo constructor did not throw; existence is not
		/// checked here.
		/// </summary>
		public static bool TryGetFileInfo(string filePath, out LongFileInfo fileInfo)
		{
			bool result = false;
			fileInfo = null;
			try
			{
				fileInfo = new LongFileInfo(filePath);
				result = (fileInfo != null);
			}
			catch
			{
			}
			return result;
		}

		public static bool FileExists(string filePath)
		{
			bool result = false;
			try
			{
				result = LongFile.Exists(filePath);
			}
			catch (Exception ex)
			{
				ExceptionHandler.HandleException(ex);
			}
			return result;
		}

		/// <summary>
		/// Zero stands for both a failed lookup and an empty file.
		/// </summary>
		public static long FileLength(string filePath)
		{
			long result = 0L;
			try
			{
				LongFileInfo longFileInfo;
				if (LongFileOperations.TryGetFileInfo(filePath, out longFileInfo))
				{
					result = longFileInfo.Length;
				}
			}
			catch (Exception ex)
			{
				ExceptionHandler.HandleException(ex);
			}
			return result;
		}

		/// <summary>
		/// On failure the error is reported and 0 is returned, not Normal, because
		/// TryGetFileAttributes resets the out value before trying.
		/// </summary>
		public static FileAttributes GetFileAttributes(string filePath)
		{
			FileAttributes fileAttributes = FileAttributes.Normal;
			Result result = TryGetFileAttributes(filePath, out fileAttributes);
			if (!(bool)result)
			{
				Exception exception = ((FailedResult)result).Exception;
				ExceptionHandler.HandleException(exception);
			}
			return fileAttributes;
		}

		public static Result TryGetFileAttributes(string filePath, out FileAttributes fileAttributes)
		{
			Result result = Result.OKResult;
			fileAttributes = 0;
			try
			{
				fileAttributes = LongFile.GetAttributes(filePath);
			}
			catch (Exception ex)
			{
				result = new FailedResult(ex);
			}
			return result;
		}

		public static bool SetFileAttributes(string filePath, FileAttributes attributes)
		{
			bool result = false;
			try
			{
				FileAttributes settableAttributes = LongFileOperations.GetSettableAttributes(attributes);
				LongFile.SetAttributes(filePath, settableAttributes);
				result = true;
			}
			catch (Exception ex)
			{
				ExceptionHandler.HandleException(ex);
			}
			return result;
		}

		public static bool DeleteFile(string filePath)
		{
			bool result = false;
			try
			{
				bool flag = LongFile.Exists(filePath);
				if (flag)
				{
					// Clearing attributes first lets a read-only file be deleted. A missing file
					// still counts as success.
					LongFile.SetAttributes(filePath, FileAttributes.Normal);
					LongFile.Delete(filePath);
				}
				result = true;
			}
			catch (Exception ex)
			{
				Tracer.TraceError("DeleteFile {0} failed {1}", new object[]
				{
					filePath,
					ex.Message
				});
			}
			return result;
		}

		/// <summary>
		/// The destination is set aside first, giving overwrite behaviour, and is put back if the
		/// move fails; a folder at the destination is left alone and false is returned.
		/// </summary>
		public static bool MoveFile(string sourceFileName, string destinationFileName)
		{
			bool result = false;
			try
			{
				bool flag = !LongDirectory.Exists(destinationFileName);
				if (flag)
				{
					string backupFileName = null;
					if (LongFile.Exists(destinationFileName))
					{
						// The suffix is a dot plus 32 hex digits, so the backup name is unlikely
						// to clash with an existing file.
						backupFileName = destinationFileName + "." + Guid.NewGuid().ToString("N");
						LongFile.Move(destinationFileName, backupFileName);
					}
					try
					{
						LongFile.Move(sourceFileName, destinationFileName);
					}
					catch
					{
						// The destination is restored before rethrowing so the outer catch can log
						// and return false.
						if (backupFileName != null) LongFile.Move(backupFileName, destinationFileName);
						throw;
					}
					// DeleteFile's result is ignored, so a failed cleanup leaves the backup behind
					// while still returning true.
					if (backupFileName != null) LongFileOperations.DeleteFile(backupFileName);
					result = true;
				}
			}
			catch (Exception ex)
			{
				Tracer.TraceError("MoveFile failed {0} {1} {2}", new object[]
				{
					sourceFileName,
					destinationFileName,
					ex.Message
				});
			}
			return result;
		}

		/// <summary>
		/// A plain move without MoveFile's backup step; any failure is traced and false returned.
		/// </summary>
		public static bool RenameFile(string sourceFileName, string destinationFileName)
		{
			bool result = false;
			try
			{
				LongFile.Move(sourceFileName, destinationFileName);
				result = true;
			}
			catch (Exception ex)
			{
				Tracer.TraceError("RenameFile failed {0} {1} {2}", new object[]
				{
					sourceFileName,
					destinationFileName,
					ex.Message
				});
			}
			return result;
		}

		public static string ReadFile(string filePath)
		{
			string result = null;
			try
			{
				byte[] bytes = LongFile.ReadAllBytes(filePath);
				// Bytes are decoded as UTF-16 little-endian; a leading byte order mark stays in
				// the string as U+FEFF.
				result = System.Text.Encoding.Unicode.GetString(bytes);
			}
			catch (Exception ex)
			{
				ExceptionHandler.HandleException(ex);
			}
			return result;
		}

		public static string GetTempFile()
		{
			string result = string.Empty;
			try
			{
				result = LongPath.GetTempFileName();
			}
			catch (Exception ex)
			{
				ExceptionHandler.HandleException(ex);
			}
			return result;
		}

		public static string GetTempPath()
		{
			string result = string.Empty;
			try
			{
				result = LongPath.GetTempPath();
			}
			catch (Exception ex)
			{
				ExceptionHandler.HandleException(ex);
			}
			return result;
		}

		/// <summary>
		/// Splits at the last backslash: "C:\dir\f.txt" gives "C:\dir", while no backslash, one at
		/// index 0, or null input gives an empty string.
		/// </summary>
		public static string GetPath(string filePath)
		{
			string result = string.Empty;
			try
			{
				int num = filePath.LastIndexOf("\\");
				bool flag = num > 0;
				if (flag)
				{
					result = filePath.Substring(0, num);
				}
			}
			catch (Exception ex)
			{
				ExceptionHandler.HandleException(ex);
			}
			return result;
		}

		/// <summary>
		/// Same split rule: "C:\dir\f.txt" gives "f.txt", but a bare name without a backslash gives
		/// an empty string, not the name.
		/// </summary>
		public static string GetFile(string filePath)
		{
			string result = string.Empty;
			try
			{
				int num = filePath.LastIndexOf("\\");
				bool flag = num > 0;
				if (flag)
				{
					result = filePath.Substring(num + 1);
				}
			}
			catch (Exception ex)
			{
				ExceptionHandler.HandleException(ex);
			}
			return result;
		}

		public static bool OpenFileForWrite(string filePath, out FileStream fileStream)
		{
			bool result = false;
			fileStream = null;
			try
			{
				bool flag = !string.IsNullOrEmpty(filePath);
				if (flag)
				{
					try
					{
						// OpenOrCreate creates a missing file and keeps existing contents; open
						// failures are swallowed without logging. On success the caller owns the
						// stream and must dispose it.
						fileStream = LongFile.Open(filePath, FileMode.OpenOrCreate, FileAccess.ReadWrite);
						result = true;
					}
					catch
					{
					}
				}
			}
			catch (Exception ex)
			{
				ExceptionHandler.HandleException(ex);
			}
			return result;
		}
	}
}
