using System;
using System.Linq;
using System.Runtime.InteropServices;

using GalvoMex;

namespace ELROVAN.OperatingSystem.DriveManagement
{
    /// <summary>
    /// A drive substitute is a <see cref="VirtualDrive"/> implementation
    /// that performs the subst operations.
    /// </summary>
    public class DriveSubstitute : VirtualDrive
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DriveSubstitute"/> class.
        /// </summary>
        /// <param name="localDevice">The local device - drive letter or port name - to redirect.</param>
        /// <param name="targetPath">The path to redirect to.</param>
        /// <exception cref="ArgumentException">Thrown with a description of the problem.</exception>
        public DriveSubstitute(string localDevice, string targetPath)
            : base(localDevice, targetPath)
        {
            // Subst mappings use the plain connect method; other virtual drive kinds may choose
            // differently.
            ConnectMethod = DeviceConnectMethod.Normal;
        }

        /// <summary>
        /// Flag bit usage.
        /// </summary>
        [Flags]
        enum DDDFlags
        {
            /// <summary>
            /// 1
            /// </summary>
            DDD_RAW_TARGET_PATH = 0x00000001,
            /// <summary>
            /// 2
            /// </summary>
            DDD_REMOVE_DEFINITION = 0x00000002,
            /// <summary>
            /// 4
            /// </summary>
            DDD_EXACT_MATCH_ON_REMOVE = 0x00000004,
            /// <summary>
            /// 8
            /// </summary>
            DDD_NO_BROADCAST_SYSTEM = 0x00000008
        }

        /// <summary>
        /// Defines the <see href="https://learn.microsoft.com/en-gb/windows/win32/api/fileapi/nf-fileapi-definedosdevicew">DefineDosDevice</see> Windows API.
        /// </summary>
        /// <param name="dwFlags">The submit flags to use. <see cref="DDDFlags"/>.</param>
        /// <param name="lpDeviceName">The device name (Letter + Colon).</param>
        /// <param name="lpTargetPath">The target path to substitute to.</param>
        /// <returns>
        /// A <see cref="bool"/> indicating the success of the operation. If <see langword="false"/> then the last error
        /// from the Windows API call can be found by a call to <see href="https://learn.microsoft.com/en-gb/dotnet/api/system.runtime.interopservices.marshal.getlastwin32error">Marshal.GetLastWin32Error()</see>.
        /// </returns>
        [DllImport("kernel32.dll", EntryPoint = "DefineDosDeviceW", CharSet = CharSet.Unicode, SetLastError = true)]
        static extern bool DefineDosDevice(uint dwFlags, string lpDeviceName, string lpTargetPath);

        /// <summary>
        /// Returns a <see cref="string"/> description of this instance.
        /// </summary>
        /// <returns>A <see cref="string"/> value indicating the state of this instance.</returns>
        public override string ToString()
        {
            return string.Format(@"Drive [{0}] Target [{1}]", LocalDevice, TargetPath);
        }

        /// <inheritdoc/>
        public override bool Equals(object obj)
        {
            // Two substitutes are equal only when both the device and the target match, ignoring
            // case.
            var otherSubst = obj is DriveSubstitute;
            bool equeals = false;
            if (otherSubst)
            {
                var other = (DriveSubstitute)obj;
                if (other.LocalDevice.Equals(LocalDevice, StringComparison.InvariantCultureIgnoreCase))
                {
                    equeals = other.TargetPath.Equals(TargetPath, StringComparison.InvariantCultureIgnoreCase);
                }
            }
            return equeals;
        }

        /// <inheritdoc/>
        public override int GetHashCode()
        {
            int hash;
            // Both parts are hashed together ignoring case, matching Equals, so values that
            // differ only in case give the same hash.
            hash = StringComparer.InvariantCultureIgnoreCase.GetHashCode(LocalDevice + TargetPath);
            return hash;
        }

        /// <inheritdoc/>
        public override Core.Result TryMake()
        {
            Core.Result result = null;
            
            try
            {
                string theLocalDevice;
                bool wasSuccessful;

                // The device name is built from the drive letter, not the raw local device, so
                // both make and unmake address the same name.
                theLocalDevice = string.Format(Strings.DosDeviceNameFormat, DriveLetter);

                
                // Printer targets are first tried as a raw NT path built from the first two
                // characters of the target, so the device name resolves straight to that object;
                // if that call fails, the plain mapping below is tried with the full target path.
                if (StringLike.Like(TargetPath, Win32Constants.NetworkPrinter) || StringLike.Like(TargetPath, Win32Constants.LocalPrinter))
                {
                    wasSuccessful = DefineDosDevice((uint)DDDFlags.DDD_RAW_TARGET_PATH, theLocalDevice,
                        $@"\??\{TargetPath.Substring(0, 2)}");
                    if (!wasSuccessful)
                    {
                        // Fallback with no flags: the target is treated as an ordinary DOS path,
                        // so a printer target can still be mapped when the raw form is rejected.
                        wasSuccessful = DefineDosDevice(0, theLocalDevice, TargetPath);
                    }
                }
                else
                {
                    wasSuccessful = DefineDosDevice(0, theLocalDevice, TargetPath);
                }
                
                if (!wasSuccessful)
                {
                    // The last Win32 error is read right after the failing call; any other API
                    // call made first could overwrite it.
                    var exception = Marshal.GetExceptionForHR(Marshal.GetHRForLastWin32Error());
                    Tracer.TraceError(Strings.CouldNotMakeSubstitute, LocalDevice, TargetPath, exception.ToString());
                    result = new Core.FailedResult(exception);
                }
                else
                {
                    Tracer.TraceInfo(Strings.SubstituteCreated, LocalDevice, TargetPath);
                    result = Core.Result.OKResult;
                }
            }
            catch (Exception unknownException)
            {
                // Any exception is turned into a failed result, so callers never see an exception
                // from this method.
                result = new Core.FailedResult(unknownException);
            }
            return result;
        }

        /// <inheritdoc/>
        public override Core.Result TryUnMake(bool force)
        {
            Core.Result result = null;

            try
            {
                string theLocalDevice;
                bool wasSuccessful;
                
                theLocalDevice = string.Format(Strings.DosDeviceNameFormat, DriveLetter);
                
                // Removal has to use the same raw or plain form the mapping was made with, so this
                // mirrors the branch order in TryMake.
                if (StringLike.Like(TargetPath, Win32Constants.NetworkPrinter) || StringLike.Like(TargetPath, Win32Constants.LocalPrinter))
                {
                    // Remove together with raw target: the raw target string must match the one
                    // used when the mapping was made.
                    wasSuccessful = DefineDosDevice((uint)DDDFlags.DDD_REMOVE_DEFINITION | (uint)DDDFlags.DDD_RAW_TARGET_PATH,
                                        theLocalDevice,
                                        $@"\??\{TargetPath.Substring(0, 2)}");
                    if (!wasSuccessful)
                    {
                        wasSuccessful = DefineDosDevice((uint)DDDFlags.DDD_REMOVE_DEFINITION, theLocalDevice, TargetPath);
                    }
                }
                else
                {
                    wasSuccessful = DefineDosDevice((uint)DDDFlags.DDD_REMOVE_DEFINITION, theLocalDevice, TargetPath);
                }

                if (!wasSuccessful)
                {
                    var exception = Marshal.GetExceptionForHR(Marshal.GetHRForLastWin32Error());
                    Tracer.TraceError(Strings.CouldNotDeleteSubstitute, LocalDevice, TargetPath, exception.ToString());
                    // Unlike TryMake, only the message is kept here, so the failed result carries
                    // no exception object.
                    result = new Core.FailedResult(exception.Message);
                }
                else
                {
                    Tracer.TraceInfo(Strings.SubstituteDeleted, LocalDevice, TargetPath);
                    result = Core.Result.OKResult;
                }
            }
            catch (Exception unknownException)
            {
                result = new Core.FailedResult(unknownException);
            }
            return result;
        }
    }
}
