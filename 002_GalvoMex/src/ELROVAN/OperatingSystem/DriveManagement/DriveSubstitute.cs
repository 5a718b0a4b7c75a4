/*
 * Creates and removes a DOS device name for a drive letter through the Win32 DefineDosDevice call,
 * so that the letter points at a target path. TryMake and TryUnMake build the same \??\X: device
 * name from DriveLetter and choose the same order of attempts from the shape of TargetPath, so a
 * removal follows the way the definition was made. A false return is turned into a FailedResult
 * built from the last Win32 error, and any thrown exception is caught and returned as a
 * FailedResult instead of being rethrown. Two substitutes are equal when both device and target
 * match, ignoring case.
 */
using GalvoMex;
using System;
using System.Collections.Concurrent;
using System.Runtime.InteropServices;

namespace ELROVAN.OperatingSystem.DriveManagement
{
    public class DriveSubstitute : VirtualDrive
    {

        /// <summary>
        /// SetLastError = true makes the runtime keep the Win32 error code after a call, so
        /// GetHRForLastWin32Error can read it once DefineDosDevice returns false.
        /// </summary>
        [DllImport("Kernel32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        static extern bool DefineDosDevice(uint dwFlags, string lpDeviceName, [MarshalAs(UnmanagedType.LPWStr)] string lpTargetPath);

        [Flags]
        enum DDDFlags : uint
        {
            DDD_RAW_TARGET_PATH = 0x00000001,
            DDD_REMOVE_DEFINITION = 0x00000002,
            DDD_EXACT_MATCH_ON_REMOVE = 0x00000004,
            DDD_NO_BROADCAST_SYSTEM = 0x00000008,
        }

        public DriveSubstitute(string localDevice, string targetPath)
            : base(localDevice, targetPath)
        {
            // Every substitute gets the Normal connect method, whatever the arguments.
            ConnectMethod = DeviceConnectMethod.Normal;
        }

        public override string ToString()
        {
            return string.Format("{0} -> {1}", LocalDevice, TargetPath);
        }

        public override bool Equals(object obj)
        {
            bool result;
            if (obj is DriveSubstitute)
            {
                DriveSubstitute target = (DriveSubstitute)obj;
                // Both fields must match ignoring case, so "x:" -> "d:\data" equals "X:" ->
                // "D:\Data", and GetHashCode gives them the same hash.
                result = (target.LocalDevice.Equals(this.LocalDevice, StringComparison.InvariantCultureIgnoreCase) && target.TargetPath.Equals(this.TargetPath, StringComparison.InvariantCultureIgnoreCase));
            }
            else
                result = false;
            return result;
        }

        public override int GetHashCode()
        {
            // Hashed ignoring case, as Equals compares.
            return StringComparer.InvariantCultureIgnoreCase.GetHashCode(LocalDevice + TargetPath);
        }

        public override Result TryMake()
        {
            Result result = null;

            try
            {
                // The name is built from DriveLetter under the \?? prefix as a bare drive name
                // such as "X:".
                string dosDevice = string.Format("\\??\\{0}:", DriveLetter);

                bool ok = false;


                // Targets that look like "C:\..." or contain Software\SAP\ are first tried as a
                // raw NT path to the full target.
                if (StringLike.Like(TargetPath, @"*:\*") || StringLike.Like(TargetPath, @"*Software\SAP\*"))
                {
                    // The whole target is used, e.g. "D:\Data" gives \??\D:\Data, so this
                    // first attempt maps to the folder and not the drive root.
                    ok = DefineDosDevice((uint)DDDFlags.DDD_RAW_TARGET_PATH, dosDevice, string.Format("\\??\\{0}", TargetPath));
                    // If the raw NT form is rejected, the plain call is tried with the target
                    // exactly as given, without the \?? prefix.
                    if (!ok)
                        ok = DefineDosDevice(0, dosDevice, TargetPath);
                }
                else
                    ok = DefineDosDevice(0, dosDevice, TargetPath);

                // Whichever branch ran, ok holds the result of the last DefineDosDevice call, so
                // the error read below belongs to that call.
                if(!ok)
                {
                    // The Win32 error is turned into an HRESULT and then into a managed exception,
                    // so the caller gets a typed error instead of a bare code.
                    var ex = Marshal.GetExceptionForHR(Marshal.GetHRForLastWin32Error());

                    var inEx = ex.ToString();
                    Tracer.TraceError(@"DefineDosDevice Fail {0} -> {1} : {2}", LocalDevice, TargetPath, inEx);
                    result = new FailedResult(ex);
                }
                else
                {
                    Tracer.TraceInfo(@"DefineDosDevice OK {0} -> {1}", LocalDevice, TargetPath);
                    result = Result.OKResult;
                }

            }
            catch(Exception ex)
            {
                result = new FailedResult(ex);
            }
            return result;
        }

        

        /// <summary>
        /// Removal uses the same device name and branch test as TryMake, so each attempt here
        /// matches one that TryMake could have made.
        /// </summary>
        public override Result TryUnMake(bool force = false)
        {
            Result result = null;

            try
            {
                string dosDevice = string.Format("\\??\\{0}:", DriveLetter);

                bool ok = false;


                if (StringLike.Like(TargetPath, @"*:\*") || StringLike.Like(TargetPath, @"*Software\SAP\*"))
                {
                    // DDD_REMOVE_DEFINITION combined with the same raw flag and prefixed target as
                    // TryMake's first attempt targets the definition that attempt created; the
                    // plain removal below matches TryMake's fallback.
                    ok = DefineDosDevice((uint)(DDDFlags.DDD_RAW_TARGET_PATH | DDDFlags.DDD_REMOVE_DEFINITION), dosDevice, string.Format("\\??\\{0}", TargetPath));
                    if (!ok)
                        ok = DefineDosDevice((uint)DDDFlags.DDD_REMOVE_DEFINITION, dosDevice, TargetPath);
                }
                else
                    ok = DefineDosDevice((uint)DDDFlags.DDD_REMOVE_DEFINITION, dosDevice, TargetPath);
                
                if (!ok)
                {
                    var ex = Marshal.GetExceptionForHR(Marshal.GetHRForLastWin32Error());

                    var inEx = ex.ToString();
                    Tracer.TraceError(@"DefineDosDevice Removal Fail {0} -> {1} : {2}", LocalDevice, TargetPath, inEx);
                    // Only the message text goes into this FailedResult, while TryMake passes the
                    // whole exception.
                    result = new FailedResult(ex.Message);
                }
                else
                {
                    Tracer.TraceInfo(@"DefineDosDevice Removal OK {0} -> {1}", LocalDevice, TargetPath);
                    result = Result.OKResult;
                }

            }
            catch (Exception ex)
            {
                result = new FailedResult(ex);
            }
            return result;
        }

    }
}
