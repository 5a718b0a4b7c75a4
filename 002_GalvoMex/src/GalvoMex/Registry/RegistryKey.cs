/*
 * Writes to and deletes from the registry through a chain of classes. The delete layer extends the
 * read layer with recursive subkey deletion and value removal. The modify layer extends the delete
 * layer with subkey creation and typed setters that all go through one native write. The public
 * methods catch exceptions, report them through ExceptionHandler with an identifier built from
 * hive, view and key, and return a FailedResult instead of throwing; during deletion, a not-found
 * error counts as success.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Security;
using System.Security.AccessControl;
using Microsoft.Win32;
using Microsoft.Win32.SafeHandles;
using GalvoMex.Registry.Interop;

namespace GalvoMex.Registry
{
	internal class RegistryKeyDeleteOperations : RegistryKeyReadOperations, IRegistryKeyDeleteOperations
	{
		/// <summary>
		/// Passes createIfNotExists and createVolatile through to the base, along with a fixed
		/// true. The public constructor below passes false for both flags.
		/// </summary>
		protected RegistryKeyDeleteOperations(RegistryLocation location, bool createIfNotExists, bool createVolatile) : base(location, true, createIfNotExists, createVolatile)
		{
		}

		public RegistryKeyDeleteOperations(RegistryLocation location) : this(location, false, false)
		{
		}

		/// <summary>
		/// Deletes depth-first. It opens the child as its own deleter, has that deleter remove
		/// every grandchild through the child's handle, and then deletes the now-empty child
		/// through this key's handle. For example, deleting "A" when "A\B" exists opens A, deletes
		/// B via A's handle, then deletes A via this handle.
		/// </summary>
		void DeleteSubKeyInternal(string subkey)
		{
			try
			{
				// try opening the key to make sure it exists, after opening the key we must remember to dispose of our object at some point	
				using (var deleter = new RegistryKeyDeleteOperations(new RegistryLocation(RegistryLocation.Hive, RegistryLocation.View, Path.Combine(RegistryLocation.Key, subkey))))
				{
					// only recurse and delete if it's actually valid, otherwise don't bother
					if (deleter.IsValid)
					{
						// The key info is read only so enumeration can be skipped when the child
						// has no subkeys.
						var keyinfo = deleter.GetKeyInfo();

						// only recurse if there are subkeys
						if (keyinfo.SubKeyCount > 0)
						{
							// Delete all child keys
							var subKeys = deleter.GetSubKeyNames();

							for (var i = 0; i < subKeys.Length; i++)
							{
								deleter.DeleteSubKeyInternal(subKeys[i]);
							}
						}

						// Deletion goes through the parent handle and the relative name, so it
						// runs on this instance, not on the child deleter.
						Win32Native.DeleteRegKey(KeyHandle, RegistryLocation.View, subkey);
					}
				}
			}
			catch (Win32Exception e)
			{
				// if this is nativeerrorcode.fileNotFound then don't worry about it, we're trying to delete a key that doesn't exist
				if (e.NativeErrorCode != (int)Win32Native.Win32ErrorCode.SystemFileNotFoundError)
					throw;
			}
		}

		/// <summary>
		/// If this key is not valid, nothing is deleted and OK is returned. Any error other than
		/// not-found is reported and wrapped in a FailedResult.
		/// </summary>
		public Result DeleteSubKey(string subKeyName)
		{
			try
			{
				if (IsValid)
				{
					DeleteSubKeyInternal(subKeyName);
				}

				return Result.OKResult;
			}
			catch (Exception e)
			{
				// The identifier names the parent key; the failing subkey name is passed
				// separately in the message arguments.
				var uid = RegistryOperations.ConstructUniqueID(RegistryLocation.Hive, RegistryLocation.View, RegistryLocation.Key);
				ExceptionHandler.HandleException(e, "Error deleting registry key, Key = '{0}', SubKey = '{1}'", uid, subKeyName);
				return new FailedResult(e);
			}
		}

		public Result DeleteValue(string valueName)
		{
			try
			{
				// only delete this value if the key actually exists
				if (IsValid)
				{
					Win32Native.DeleteRegValue(KeyHandle, valueName);
				}
				
				return Result.OKResult;
			}
			catch (Exception e)
			{
				// if this is nativeerrorcode.fileNotFound then don't worry about it, we're trying to delete a value that doesn't exist
				if (e is Win32Exception && ((Win32Exception)e).NativeErrorCode == (int)Win32Native.Win32ErrorCode.SystemFileNotFoundError)
				{
					return Result.OKResult;
				}

				// otherwise generate an error
				var message = new FailedResult(e);
				var uid = RegistryOperations.ConstructUniqueID(RegistryLocation.Hive, RegistryLocation.View, RegistryLocation.Key);
				ExceptionHandler.HandleException(e, "Error deleting registry value, Key = '{0}', Value = '{1}'", uid, valueName);
				return message;
			}
		}
	}

	internal class RegistryKeyModifyOperations : RegistryKeyDeleteOperations, IRegistryKeyModifyOperations
	{
		/// <summary>
		/// The modify layer always asks the delete layer to create the key if it does not exist.
		/// </summary>
		public RegistryKeyModifyOperations(RegistryLocation location, bool createVolatile = false) : base(location, true, createVolatile)
		{
		}

		public IRegistryKeyModifyOperations CreateSubKey(string name, bool createVolatile = false)
		{
			// Keeps this key's hive and view and appends the name to its path.
			var location = new RegistryLocation(RegistryLocation, Path.Combine(RegistryLocation.Key, name));

			// Returns a new instance that the caller owns and should dispose, as
			// DeleteSubKeyInternal does with the instances it creates.
			var result = new RegistryKeyModifyOperations(location, createVolatile);
			return result;
		}

		public Result SetDWord(string valueName, int value)
		{
			var result = SetRegistryObject(valueName, value, RegistryValueKind.DWord);
			return result;
		}

		/// <summary>
		/// Signed and unsigned 32-bit values are both stored as DWord, and the 64-bit overloads
		/// below as QWord.
		/// </summary>
		public Result SetDWord(string valueName, uint value)
		{
			var result = SetRegistryObject(valueName, value, RegistryValueKind.DWord);
			return result;
		}

		public Result SetBooleanAsDWord(string valueName, bool value)
		{
			// Converts the boolean with ToInt, then stores it through the int DWord overload.
			var intValue = value.ToInt();
			var result = SetDWord(valueName, intValue);
			return result;
		}

		public Result SetQWord(string valueName, long value)
		{
			var result = SetRegistryObject(valueName, value, RegistryValueKind.QWord);
			return result;
		}

		public Result SetQWord(string valueName, ulong value)
		{
			var result = SetRegistryObject(valueName, value, RegistryValueKind.QWord);
			return result;
		}

		public Result SetMultiString(string valueName, string[] value)
		{
			var result = SetRegistryObject(valueName, value, RegistryValueKind.MultiString);
			return result;
		}

		public Result SetString(string valueName, string value)
		{
			var result = SetRegistryObject(valueName, value, RegistryValueKind.String);
			return result;
		}

		public Result SetExpandString(string valueName, string value)
		{
			var result = SetRegistryObject(valueName, value, RegistryValueKind.ExpandString);
			return result;
		}

		public Result SetBooleanAsString(string valueName, bool value, ExtensionMethods.BooleanStringRepresentation representation)
		{
			// Converts the boolean to text in the requested representation and stores it as a
			// plain String value.
			var stringValue = value.ToBoolString(representation);
			var result = SetString(valueName, stringValue);
			return result;
		}

		public Result SetBinary(string valueName, Byte[] value)
		{
			var result = SetRegistryObject(valueName, value, RegistryValueKind.Binary);
			return result;
		}

		/// <summary>
		/// Every typed setter ends here. Unlike the delete methods, it does not check IsValid first
		/// and makes no not-found exception. Any exception is reported and returned as a
		/// FailedResult.
		/// </summary>
		public Result SetRegistryObject(string valueName, object value, RegistryValueKind valueKind)
		{
			Result Result;
			string KeyUID = default(string);

			try
			{
				Win32Native.SetValue(KeyHandle, valueName, value, valueKind);
				Result = Result.OKResult;
			}
			catch (Exception e)
			{
				// The key identifier is built only on failure, for the error report.
				KeyUID = RegistryOperations.ConstructUniqueID(RegistryLocation.Hive, RegistryLocation.View, RegistryLocation.Key);

				ExceptionHandler.HandleException(ex: e, extraInfo: "Message=Failed creating registry value " +
				                                                 "for registry key:\n" + "{0}\n" +
				                                                 "Value name is: {1}",
				                                 args: new object[]
				                                       {
					                                       KeyUID,
					                                       valueName
				                                       });

				Result = new FailedResult(e);
			}
			Result FinalResult = Result;

			return FinalResult;
		}
	}
}
