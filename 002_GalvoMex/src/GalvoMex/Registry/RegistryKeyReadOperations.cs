using System;
using System.Collections.Generic;
using System.ComponentModel;
using Microsoft.Win32;
using Microsoft.Win32.SafeHandles;
using GalvoMex.Registry.Interop;

namespace GalvoMex.Registry
{
	/// <summary>
	/// Base class for deriving registry key read operators.
	/// </summary>
	internal class RegistryKeyReadOperations : IRegistryKeyReadOperations, IDisposable
	{
		#region Fields

		protected const int FILE_NOT_FOUND = 2; // winerror.h

		/// <summary>
		/// Flag indicating if the target key is performance data.
		/// </summary>
		protected readonly bool IsPerfData;

		/// <summary>
		/// The registry key handle.
		/// </summary>
		protected readonly SafeRegistryHandle KeyHandle;

		#endregion

		#region Properties

		/// <summary>
		/// The registry location this instance represents.
		/// </summary>
		public RegistryLocation RegistryLocation { get; private set; }

		#endregion

		/// <summary>
		/// Initializes a new instance of the <see cref="RegistryKeyReadOperations"/> class.
		/// </summary>
		public RegistryKeyReadOperations( RegistryLocation location ) : this( location, false, false, false )
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="RegistryKeyReadOperations"/> class, 
		/// to provide convenience operations on the specified registry key.
		/// </summary>
		protected RegistryKeyReadOperations( RegistryLocation registryLocation,
											bool writable,
											bool createIfNotExists = false,
											bool createVolatile = false )
		{
			RegistryLocation = registryLocation;
			// Performance data is flagged once here and passed to every native open, query and
			// enumeration call.
			IsPerfData = ( registryLocation.Hive == RegistryHive.PerformanceData );

			try
			{
				// The create-capable open is used only when both writable and createIfNotExists
				// are set. A writable request without creation opens an existing key and so can
				// still hit the missing-key case below.
				KeyHandle = ( writable && createIfNotExists )
								? Win32Native.OpenRegKeyWrite( registryLocation, createIfNotExists, createVolatile, IsPerfData )
								: Win32Native.OpenRegKey( registryLocation, writable, IsPerfData );
			}
			catch ( Win32Exception e )
			{
				// Only a missing key is tolerated here. KeyHandle then stays null, IsValid is
				// false, and every read returns its fallback or an empty result instead of
				// throwing. Any other open failure, such as access denied, propagates to the
				// caller.
				if ( e.NativeErrorCode != FILE_NOT_FOUND )
				{
					throw;
				}
			}
		}

		/// <summary>
		/// Gets a value indicating whether backing registry key is valid.
		/// </summary>
		public bool IsValid => ( KeyHandle != null && !KeyHandle.IsInvalid );

		/// <summary>
		/// Finalizes an instance of the <see cref="RegistryKeyReadOperations"/> class.
		/// </summary>
		~RegistryKeyReadOperations()
		{
			// This runs only when Dispose was never called, since Dispose suppresses finalization.
			// KeyHandle may be null if the open failed.
			Dispose();
		}

		/// <summary>
		/// Releases all resources used by an instance of the <see cref="RegistryKeyReadOperations"/> class.
		/// </summary>
		public void Dispose()
		{
			if ( KeyHandle != null )
			{
				KeyHandle.Dispose();
			}

			// Suppressing finalization after the handle is released means the finalizer cannot run
			// again for an object that has been disposed explicitly.
			GC.SuppressFinalize( this );
		}

		#region Methods

		/// <summary>
		/// Gets the <see cref="RegKeyInfo"/> for this registry key.
		/// </summary>
		public RegKeyInfo GetKeyInfo()
		{
			// An invalid key reports zero sub keys and zero values, which makes the enumerations
			// below yield nothing.
			var keyInfo = new RegKeyInfo( 0, 0 );

			if ( IsValid )
			{
				keyInfo = Win32Native.RegQueryKeyInfo( KeyHandle );
			}

			return keyInfo;
		}

		public bool SubKeyExists( string subKeyName )
		{
			bool isValid = IsValid;
			if ( isValid )
			{
				var registryLocation = new RegistryLocation( this.RegistryLocation, System.IO.Path.Combine( this.RegistryLocation.Key, subKeyName ) );
				using ( var registryOperations = new RegistryKeyReadOperations( registryLocation ) )
					return registryOperations.IsValid;
			}
			return isValid;
		}

		public RegistryValueKind GetValueKind( string valueName )
		{
			if ( !IsValid )
			{
				return RegistryValueKind.Unknown;
			}

			return Win32Native.RegQueryValueKind( KeyHandle, valueName );
		}

		public bool ValueExists( string valueName )
		{
			return IsValid && Win32Native.RegValueExists( KeyHandle, valueName );
		}

		/// <summary>
		/// Gets sub key names from this key.
		/// </summary>
		public string[] GetSubKeyNames()
		{
			if ( IsValid )
			{
				return Win32Native.RegQuerySubKeyNames( KeyHandle );
			}

			// An invalid key gives an empty array, never null, so callers can iterate the result
			// without a null check.
			return new string[ 0 ];
		}

		/// <summary>
		/// Gets the registry value names for this registry key.
		/// </summary>
		/// <returns>
		/// A collection of registry value names for this registry key.
		/// </returns>
		public IEnumerable<String> GetValueNames()
		{
			if ( IsValid )
			{
				// This is an iterator, so IsValid and the key info are evaluated on the first
				// MoveNext, not when GetValueNames is called.
				var info = GetKeyInfo();

				// ValueCount is a snapshot taken before enumeration. If values are removed
				// meanwhile, ERROR_NO_MORE_ITEMS ends the loop early. Any other failing index is
				// skipped silently rather than ending the enumeration.
				for ( uint i = 0; i < info.ValueCount; i++ )
				{
					string name;

					var status = Win32Native.RegEnumValueName( KeyHandle, i, out name );

					if ( status == Win32Native.ERROR_NO_MORE_ITEMS )
					{
						break;
					}

					if ( status == Win32Native.ERROR_SUCCESS )
					{
						yield return name;
					}
				}
			}
		}

		/// <summary>
		/// Lazily yields the name and data of each value that can be read. The value kind reported
		/// by the enumeration is discarded, and doNotExpandStringValues is passed through to
		/// control environment variable expansion.
		/// </summary>
		public IEnumerable<RegistryValue> GetValues( bool doNotExpandStringValues )
		{
			if ( IsValid )
			{
				var info = GetKeyInfo();

				for ( uint i = 0; i < info.ValueCount; i++ )
				{
					string name;
					object obj;
					RegistryValueKind kind;

					var status = Win32Native.RegEnumValue( KeyHandle, i, doNotExpandStringValues, IsPerfData, out name, out obj, out kind );

					if ( status == Win32Native.ERROR_NO_MORE_ITEMS )
					{
						break;
					}

					if ( status == Win32Native.ERROR_SUCCESS )
					{
						yield return new RegistryValue( name, kind, obj );
					}
				}
			}
		}

		/// <summary>
		/// Retrieves 32-bit DWORD value from this key.
		/// If the value does not exist or is inaccessible, <b>defaultValue</b> will be returned.
		/// </summary>
		/// <param name="valueName">
		/// The name of the value to be read.
		/// </param>
		/// <param name="defaultValue">
		/// Value to return if the requested value does not exist or this key is inaccessible.
		/// </param>
		/// <returns>
		/// Registry data for the requested value, or <b>defaultValue</b> if the value does not exist or the key is inaccessible.
		/// </returns>
		public int GetDWord( string valueName, int defaultValue )
		{
			return GetObjectAs( valueName, defaultValue );
		}

		/// <summary>
		/// Retrieves unsigned 32-bit DWORD value from this key.
		/// If the value does not exist or is inaccessible, <b>defaultValue</b> will be returned.
		/// </summary>
		/// <param name="valueName">
		/// The name of the value to be read.
		/// </param>
		/// <param name="defaultValue">
		/// Value to return if the requested value does not exist or this key is inaccessible.
		/// </param>
		/// <returns>
		/// Registry data for the requested value, or <b>defaultValue</b> if the value does not exist or the key is inaccessible.
		/// </returns>
		public uint GetDWordUnsigned( string valueName, uint defaultValue )
		{
			return GetObjectAs( valueName, defaultValue );
		}

		/// <summary>
		/// Retrieves 64-bit QWORD value from this key.
		/// If the value does not exist or is inaccessible, <b>defaultValue</b> will be returned.
		/// </summary>
		/// <param name="valueName">
		/// The name of the value to be read.
		/// </param>
		/// <param name="defaultValue">
		/// Value to return if the requested value does not exist or this key is inaccessible.
		/// </param>
		/// <returns>
		/// Registry data for the requested value, or <b>defaultValue</b> if the value does not exist or the key is inaccessible.
		/// </returns>
		public long GetQWord( string valueName, long defaultValue )
		{
			return GetObjectAs( valueName, defaultValue );
		}

		/// <summary>
		/// Retrieves unsigned 64-bit QWORD value from this key.
		/// If the value does not exist or is inaccessible, <b>defaultValue</b> will be returned.
		/// </summary>
		/// <param name="valueName">
		/// The name of the value to be read.
		/// </param>
		/// <param name="defaultValue">
		/// Value to return if the requested value does not exist or this key is inaccessible.
		/// </param>
		/// <returns>
		/// Registry data for the requested value, or <b>defaultValue</b> if the value does not exist or the key is inaccessible.
		/// </returns>
		public ulong GetQWordUnsigned( string valueName, ulong defaultValue )
		{
			return GetObjectAs( valueName, defaultValue );
		}

		/// <summary>
		/// Retrieves boolean value from a String value.
		/// If the value does not exist or is inaccessible, <b>defaultValue</b> will be returned.
		/// </summary>
		/// <param name="valueName">
		/// The name of the value to be read.
		/// </param>
		/// <param name="defaultValue">
		/// Value to return if the requested value does not exist or this key is inaccessible.
		/// </param>
		/// <returns>
		/// Registry data for the requested value, or <b>defaultValue</b> if the value does not exist or the key is inaccessible.
		/// </returns>
		public bool GetBooleanFromString( string valueName, bool defaultValue )
		{
			// defaultValue serves twice: as the string fallback when the value is missing, and as
			// the argument ToBool receives along with the text read.
			var objStr = defaultValue.ToBoolString();

			var valStr = GetString( valueName, objStr );

			return valStr.ToBool( defaultValue );
		}

		/// <summary>
		/// Retrieves boolean value from a DWORD value.
		/// If the value does not exist or is inaccessible, <b>defaultValue</b> will be returned.
		/// </summary>
		/// <param name="valueName">
		/// The name of the value to be read.
		/// </param>
		/// <param name="defaultValue">
		/// Value to return if the requested value does not exist or this key is inaccessible.
		/// </param>
		/// <returns>
		/// Registry data for the requested value, or <b>defaultValue</b> if the value does not exist or the key is inaccessible.
		/// </returns>
		public bool GetBooleanFromDWord( string valueName, bool defaultValue )
		{
			// The fallback is converted to an int so that a missing or unreadable DWORD comes back
			// as the caller's default before the bool conversion.
			var objInt = defaultValue.ToInt();

			var valInt = GetDWord( valueName, objInt );

			return valInt.ToBool();
		}

		/// <summary>
		/// Retrieves binary byte[] value from this key.
		/// If the value does not exist or is inaccessible, <b>defaultValue</b> will be returned.
		/// </summary>
		/// <param name="valueName">
		/// The name of the value to be read.
		/// </param>
		/// <param name="defaultValue">
		/// Value to return if the requested value does not exist or this key is inaccessible.
		/// </param>
		/// <returns>
		/// Registry data for the requested value, or <b>defaultValue</b> if the value does not exist or the key is inaccessible.
		/// </returns>
		public byte[] GetBinary( string valueName, byte[] defaultValue )
		{
			return GetObjectAs( valueName, defaultValue );
		}

		/// <summary>
		/// Retrieves a sting value from this key.
		/// If the value does not exist or is inaccessible, <b>defaultValue</b> will be returned.
		/// </summary>
		/// <param name="valueName">
		/// The name of the value to be read.
		/// </param>
		/// <param name="defaultValue">
		/// Value to return if the requested value does not exist or this key is inaccessible.
		/// </param>
		/// <param name="options">
		/// Additional modifiers on how this value is to read.
		/// </param>
		/// <returns>
		/// Registry data for the requested value, or <b>defaultValue</b> if the value does not exist or the key is inaccessible.
		/// </returns>
		public string GetString( string valueName, string defaultValue, RegistryValueOptions options = RegistryValueOptions.None )
		{
			return GetObjectAs( valueName, defaultValue, options );
		}

		/// <summary>
		/// Retrieves sting list values from this key.
		/// If the value does not exist or is inaccessible, <b>defaultValue</b> will be returned.
		/// </summary>
		/// <param name="valueName">
		/// The name of the value to be read.
		/// </param>
		/// <param name="defaultValue">
		/// Value to return if the requested value does not exist or this key is inaccessible.
		/// </param>
		/// <returns>
		/// Registry data for the requested value, or <b>defaultValue</b> if the value does not exist or the key is inaccessible.
		/// </returns>
		public string[] GetMultiString( string valueName, string[] defaultValue )
		{
			return GetObjectAs( valueName, defaultValue );
		}

		/// <summary>
		/// Retrieves an object from this key.
		/// If the value does not exist or is inaccessible, <b>defaultValue</b> will be returned.
		/// </summary>
		/// <typeparam name="T">
		/// Type of object to return.
		/// </typeparam>
		/// <param name="valueName">
		/// The name of the value to be read.
		/// </param>
		/// <param name="defaultValue">
		/// Value to return if the requested value does not exist or this key is inaccessible.
		/// </param>
		/// <param name="options">
		/// Additional modifiers on how this value is to read.
		/// </param>
		/// <returns>
		/// Registry data for the requested value, or <b>defaultValue</b> if the value does not exist or the key is inaccessible.
		/// </returns>
		private T GetObjectAs<T>( string valueName, T defaultValue, RegistryValueOptions options = RegistryValueOptions.None )
		{
			T anObject;

			try
			{
				var obj = GetObject( valueName, defaultValue, options );

				// For value-type T this is an unbox, which needs the boxed object to be exactly T.
				// A boxed value of another type throws InvalidCastException, which lands in the
				// catch below and yields defaultValue.
				anObject = (T) obj;
			}
			catch ( Exception e )
			{
				// Failures are reported but never rethrown, so typed getters always return either
				// the registry data or the caller's fallback.
				anObject = defaultValue;
				ExceptionHandler.HandleException( e );
			}

			return anObject;
		}

		/// <summary>
		/// Retrieves an object from this key.
		/// If the value does not exist or is inaccessible, <b>defaultValue</b> will be returned.
		/// </summary>
		/// <param name="valueName">
		/// The name of the value to be read.
		/// </param>
		/// <param name="defaultValue">
		/// Value to return if the requested value does not exist or this key is inaccessible.
		/// </param>
		/// <param name="options">
		/// Additional modifiers on how this value is to read.
		/// </param>
		/// <returns>
		/// Registry data for the requested value, or <b>defaultValue</b> if the value does not exist or the key is inaccessible.
		/// </returns>
		public object GetObject( string valueName, object defaultValue, RegistryValueOptions options = RegistryValueOptions.None )
		{
			return GetObject( valueName, defaultValue, out _, options );
		}

		/// <summary>
		/// Retrieves an object from this key.
		/// If the value does not exist or is inaccessible, <b>defaultValue</b> will be returned.
		/// "RegistryValueKind" for the value will also be returned.
		/// </summary>
		/// <param name="valueName">
		/// The name of the value to be read.
		/// </param>
		/// <param name="defaultValue">
		/// Value to return if the requested value does not exist or this key is inaccessible.
		/// </param>
		/// <param name="valueKind">
		/// <see cref="RegistryValueKind"/> of value when returned
		/// </param>
		/// <param name="options">
		/// Additional modifiers on how this value is to read.
		/// </param>
		/// <returns>
		/// Registry data for the requested value, or <b>defaultValue</b> if the value does not exist or the key is inaccessible.
		/// "RegistryValueKind" for the value will also be returned.
		/// </returns>
		public object GetObject( string valueName, object defaultValue, out RegistryValueKind valueKind, RegistryValueOptions options = RegistryValueOptions.None )
		{
			string objName = null;
			object obj = defaultValue;

			// valueKind stays Unknown when the key is invalid, because the query is never
			// attempted.
			valueKind = RegistryValueKind.Unknown;

			if ( !IsValid )
			{
				return obj;
			}

			// Expansion is skipped only when options equals DoNotExpandEnvironmentNames exactly.
			// None keeps the default expansion.
			var skipVariableExpansion = ( options == RegistryValueOptions.DoNotExpandEnvironmentNames );

			try
			{
				obj = Win32Native.RegQueryValue( KeyHandle, valueName, defaultValue, skipVariableExpansion, IsPerfData, out valueKind );
			}
			catch ( Exception e )
			{
				// The location identifier is built only on failure, for the report. obj still
				// holds defaultValue at this point.
				objName = RegistryOperations.ConstructUniqueID( RegistryLocation.Hive, RegistryLocation.View, RegistryLocation.Key );
				ExceptionHandler.HandleException( e, "Name: {0} Value: {1}", objName, valueName );
			}

			return obj;
		}


		#endregion
	}
}
