using System;
using System.IO;
using Microsoft.Win32;
using GalvoMex.ExtensionMethods;
using GalvoMex.Registry.Interop;

namespace GalvoMex.Registry
{
	/// <inheritdoc cref="IRegistryKeyModifyOperations" />
	/// <summary>
	/// Class used to perform registry key modifications.
	/// </summary>
	class RegistryKeyModifyOperations : RegistryKeyDeleteOperations, IRegistryKeyModifyOperations
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="location">
		/// Registry location used when performing modifications.
		/// </param>
		/// <param name="createVolatile">
		/// When set to TRUE then volatile registry hive will be used if new registry key must be created. <para />
		/// Volatile hive wil be used only if underlying OS supports.
		/// </param>
		public RegistryKeyModifyOperations(RegistryLocation location, bool createVolatile = false) : base(location, true, createVolatile) { }

		#region Create sub-key methods

		/// <inheritdoc cref="IRegistryKeyModifyOperations.CreateSubKey" />
		public IRegistryKeyModifyOperations CreateSubKey(string name, bool createVolatile = false)
		{
			// Path.Combine joins with a backslash, which matches registry key syntax. If name is
			// rooted, the combine drops the parent key, so name is expected to be relative.
			var location = new RegistryLocation(RegistryLocation, Path.Combine(RegistryLocation.Key, name));
			// The new key gets its own volatile flag. It does not inherit the parent's
			// createVolatile setting.
			IRegistryKeyModifyOperations resultingKey = new RegistryKeyModifyOperations(location, createVolatile);

			return resultingKey;
		}

		#endregion // Create sub-key methods

		#region Set DWord methods

		/// <inheritdoc cref="IRegistryKeyModifyOperations.SetDWord(string,int)" />
		public Result SetDWord(string valueName, int value)
		{
			Result CheckResult = SetRegistryObject(valueName, value, RegistryValueKind.DWord);

			Result FinalResult = CheckResult;

			return FinalResult;
		}

		/// <inheritdoc cref="IRegistryKeyModifyOperations.SetDWord(string,uint)" />
		public Result SetDWord(string valueName, uint value)
		{
			// An unsigned value passes through as uint, not int, so values above int.MaxValue
			// reach the DWord write unchanged and are not cast first.
			Result CheckResult = SetRegistryObject(valueName, value, RegistryValueKind.DWord);

			Result FinalResult = CheckResult;

			return FinalResult;
		}

		/// <inheritdoc cref="IRegistryKeyModifyOperations.SetBooleanAsDWord" />
		public Result SetBooleanAsDWord(string valueName, bool value)
		{
			// Convert boolean value to INT.
			int IntValue = value.ToInt();
			// ToInt turns the boolean into an int, so the int overload stores the value as a
			// DWord.
			Result SetDWordResult = SetDWord(valueName, IntValue);

			Result FinalResult = SetDWordResult;

			return FinalResult;
		}

		#endregion // Set DWord methods

		#region Set QWord methods

		/// <inheritdoc cref="IRegistryKeyModifyOperations.SetQWord(string,long)" />
		public Result SetQWord(string valueName, long value)
		{
			Result CheckResult = SetRegistryObject(valueName, value, RegistryValueKind.QWord);

			Result FinalResult = CheckResult;

			return FinalResult;
		}

		/// <inheritdoc cref="IRegistryKeyModifyOperations.SetQWord(string,ulong)" />
		public Result SetQWord(string valueName, ulong value)
		{
			// As with the uint DWord overload, ulong is passed as is, so the full 64-bit range
			// reaches the QWord write.
			Result CheckResult = SetRegistryObject(valueName, value, RegistryValueKind.QWord);

			Result FinalResult = CheckResult;

			return FinalResult;
		}
		#endregion // Set QWord methods

		#region Set String(s) methods

		/// <inheritdoc cref="IRegistryKeyModifyOperations.SetMultiString" />
		public Result SetMultiString(string valueName, string[] value)
		{
			Result SetMultiStringResult = SetRegistryObject(valueName, value, RegistryValueKind.MultiString);

			Result FinalResult = SetMultiStringResult;

			return FinalResult;
		}

		/// <inheritdoc cref="IRegistryKeyModifyOperations.SetString" />
		public Result SetString(string valueName, string value)
		{
			Result SetStringResult = SetRegistryObject(valueName, value, RegistryValueKind.String);

			Result FinalResult = SetStringResult;

			return FinalResult;
		}

		/// <inheritdoc cref="IRegistryKeyModifyOperations.SetExpandString" />
		public Result SetExpandString(string valueName, string value)
		{
			// ExpandString keeps placeholders such as %SystemRoot% unexpanded in the stored value.
			Result SetExpandStringResult = SetRegistryObject(valueName, value, RegistryValueKind.ExpandString);

			Result FinalResult = SetExpandStringResult;

			return FinalResult;
		}

		/// <inheritdoc cref="IRegistryKeyModifyOperations.SetBooleanAsString" />
		public Result SetBooleanAsString(string valueName, bool value, ExtensionMethods.BooleanStringRepresentation representation)
		{
			// Convert boolean value to string value with specified representation.
			string StringValue = value.ToBoolString(representation);
			// This goes through SetString, so the text form is stored as a plain String and its
			// exact spelling depends on representation.
			Result SetStringResult = SetString(valueName, StringValue);

			Result FinalResult = SetStringResult;

			return FinalResult;
		}

		#endregion // Set String(s) methods

		#region Set Binary methods

		/// <inheritdoc cref="IRegistryKeyModifyOperations.SetBinary" />
		public Result SetBinary(string valueName, byte[] value)
		{
			Result SetBinaryValueResult = SetRegistryObject(valueName, value, RegistryValueKind.Binary);

			Result FinalResult = SetBinaryValueResult;

			return FinalResult;
		}
		#endregion // Set Binary methods

		#region Generic Set method

		/// <inheritdoc cref="IRegistryKeyModifyOperations.SetRegistryObject" />
		/// <remarks>
		/// Value kind and .NET type must "match", else result will be a failed result.
		/// </remarks>
		public Result SetRegistryObject(string valueName, object value, RegistryValueKind valueKind)
		{
			Result Result;
			string KeyUID = default(string);

			// Every failure surfaces as a FailedResult and is never rethrown, so callers must
			// check the returned Result and not rely on a try/catch around these setters.
			try
			{
				// Set registry value.
				Win32Native.SetValue(KeyHandle, valueName, value, valueKind);
				Result = Result.OKResult;
			}
			catch (Exception e)
			{
				// Oops.
				// KeyUID will now be set - used for better reporting.
				KeyUID = RegistryOperations.ConstructUniqueID(RegistryLocation.Hive, RegistryLocation.View, RegistryLocation.Key);

				// Call exception handler.
				ExceptionHandler.HandleException(ex: e, comment: "Message=Failed creating registry value " +
				                                                 "for registry key:\n" + "{0}\n" +
				                                                 "Value name is: {1}",
				                                 args: new object[]
				                                       {
					                                       KeyUID,
					                                       valueName
				                                       });

				// The original exception is kept inside the failed result so the caller can
				// inspect the cause after it has already been reported.
				Result = new FailedResult(e);
			}
			Result FinalResult = Result;

			return FinalResult;
		}

		#endregion // Generic Set method
	}
}
