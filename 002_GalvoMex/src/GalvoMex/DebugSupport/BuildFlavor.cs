using System.Diagnostics;
using System.Linq;
using System.Reflection;

namespace GalvoMex.DebugSupport
{
    /// <summary>
    /// This class contains APIs to determine information about the build flavor (Debug/Release) of
    /// the currently executing code.
    /// </summary>
    public static class BuildFlavor
    {
        #region APIs

        /// <summary>
        /// Determine if the currently executing code has been built as a Debug flavor or not.
        /// </summary>
        public static bool IsDebugFlavor
        {
            get
            {
                // A set override wins over the assembly check; only Unknown falls through to
                // inspecting the caller's assembly.
                return _FlavorOverride != FlavorType.Unknown ?
                    _FlavorOverride == FlavorType.Debug :
                    IsDebugFlavorAssembly(Assembly.GetCallingAssembly());
            }
        }

        /// <summary>
        /// Determine if the currently executing code has been built as a Release flavor or not.
        /// </summary>
        public static bool IsReleaseFlavor
        {
            get
            {
                return _FlavorOverride != FlavorType.Unknown ?
                    _FlavorOverride == FlavorType.Release :
                    IsReleaseFlavorAssembly(Assembly.GetCallingAssembly());
            }
        }

        /// <summary>
        /// With respect to the currently executing code, determine if the currently configured build
        /// flavor (Release/Debug) that has been configured for this code.
        /// </summary>
        public static FlavorType Flavor
        {
            get
            {
                // Returns Debug or Release only; Unknown never comes back, because the override is
                // skipped when Unknown and the assembly check yields one of the two.
                return _FlavorOverride != FlavorType.Unknown ?
                    _FlavorOverride :
                    GetFlavorForAssembly(Assembly.GetCallingAssembly());
            }
        }

        /// <summary>
        /// Forces us to interpret the CurrentFlavor as Debug, no matter what we designate this
        /// assembly to be.
        /// </summary>
        public static void OverrideFlavorToDebug()
        {
            _FlavorOverride = FlavorType.Debug;
        }

        /// <summary>
        /// Forces us to interpret the CurrentFlavor as Release, no matter what we designate this
        /// assembly to be.
        /// </summary>
        public static void OverrideFlavorToRelease()
        {
            _FlavorOverride = FlavorType.Release;
        }

        /// <summary>
        /// Set a specific override for the flavor
        /// </summary>
        public static void OverrideFlavor(FlavorType overrideFlavor)
        {
            // Passing Unknown clears any earlier override so later queries inspect the calling
            // assembly again.
            _FlavorOverride = overrideFlavor;
        }

        /// <summary>
        /// Determines what the build flavor (Debug/Release) is of the specified assembly.
        /// </summary>
        public static bool IsDebugFlavorAssembly(Assembly assembly)
        {
            return GetFlavorForAssembly(assembly) == FlavorType.Debug;
        }

        /// <summary>
        /// Determines what the build flavor (Debug/Release) is of the specified assembly.
        /// </summary>
        public static bool IsReleaseFlavorAssembly(Assembly assembly)
        {
            return GetFlavorForAssembly(assembly) == FlavorType.Release;
        }

        /// <summary>
        /// Given an assembly, this API will determine if it was built as a Debug flavor or a Release
        /// flavor.  Build flavors are configured by the build environment either by the general
        /// configuration type (i.e. Debug, Release), or by the optimize-code option.
        /// </summary>
        /// <param name="assembly">
        /// The assembly for which to determine the build flavor that it was built with.
        /// </param>
        /// <returns>
        /// Returns one of the BuildFlavor enumeration values indicating which flavor the specified
        /// assembly was built in.
        /// </returns>
        public static FlavorType GetFlavorForAssembly(Assembly assembly)
        {
            // Defaults to Release, so an assembly with no DebuggableAttribute counts as Release.
            bool isDebug = false;

            // Only the first DebuggableAttribute on the assembly itself is read; inherited
            // attributes are not searched.
            DebuggableAttribute debuggingAttribute = assembly.GetCustomAttributes(
                false).Where(a => a is DebuggableAttribute).Select(
                    a => (DebuggableAttribute)a).FirstOrDefault();
            // JIT tracking is the flag used to tell Debug from Release here; the optimizer setting
            // on the attribute is not consulted.
            if (debuggingAttribute != null && debuggingAttribute.IsJITTrackingEnabled)
            {
                isDebug = true;
            }
            return isDebug ? FlavorType.Debug : FlavorType.Release;
        }

        #endregion //APIs

        #region Data Members

        /// <summary>
        /// Static and shared by every caller in the process, so an override made anywhere changes
        /// the answer everywhere.
        /// </summary>
        private static BuildFlavor.FlavorType _FlavorOverride = BuildFlavor.FlavorType.Unknown;

        #endregion // Data Members

        #region

        /// <summary>
        /// Simple enumeration indentifying the build flavor as recognized by this class.
        /// </summary>
        public enum FlavorType
        {
            /// <summary>
            /// The build flavor type is unknown.  This is usually the result of an error.
            /// </summary>
            Unknown = 0,
            /// <summary>
            /// Debug build flavor type.
            /// </summary>
            Debug = 1,
            /// <summary>
            /// Release build flavor type.
            /// </summary>
            Release = 2
        }

        #endregion //FlavorType
    }
}
