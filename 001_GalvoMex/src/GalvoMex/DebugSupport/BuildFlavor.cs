using System.Diagnostics;
using System.Linq;
using System.Reflection;

namespace GalvoMex.DebugSupport
{
    /// <summary>
    /// This class provides support for things that need to be done for debug builds (which don't need to be done in release builds).
    /// </summary>
    public static class BuildFlavor
    {
        #region Fields

        /// <summary>
        /// Unknown means no override is set, so the flavor comes from the calling assembly's
        /// attributes. Any other value replaces that check for every caller until it is set back to
        /// Unknown.
        /// </summary>
        private static FlavorType _FlavorOverride = FlavorType.Unknown;

        #endregion

        #region Properties

        /// <summary>
        /// Checks whether the calling assembly built as a Debug assembly.
        /// </summary>
        public static bool IsDebugFlavor
        {
            get
            {
                // GetCallingAssembly resolves to whoever called this getter. If the getter is
                // inlined or called through another helper in this library, the assembly checked
                // may not be the one intended.
                return _FlavorOverride == FlavorType.Unknown ? IsDebugFlavorAssembly(Assembly.GetCallingAssembly()) : _FlavorOverride == FlavorType.Debug;
            }
        }

        /// <summary>
        /// Checks whether the calling assembly built as a Release assembly.
        /// </summary>
        public static bool IsReleaseFlavor
        {
            get
            {
                return _FlavorOverride == FlavorType.Unknown ? IsReleaseFlavorAssembly(Assembly.GetCallingAssembly()) : _FlavorOverride == FlavorType.Release;
            }
        }

        /// <summary>
        /// Identifies the build "flavor" of the code that is calling the GetFlavor method.
        /// </summary>
        public static FlavorType Flavor
        {
            get
            {
                // With no override, the result is only ever Debug or Release, because
                // GetFlavorForAssembly never returns Unknown.
                return _FlavorOverride == FlavorType.Unknown ? GetFlavorForAssembly(Assembly.GetCallingAssembly()) : _FlavorOverride;
            }
        }

        #endregion

        #region Methods

        #region Flavor Overrides

        /// <summary>
        /// Sets the flavor for all assemblies as Debug
        /// </summary>
        /// <example>Use this method to set the code as Debug if some of the referenced assembly are released as such that the code is referring to both at the same time</example>
        public static void OverrideFlavorToDebug()
        {
            _FlavorOverride = FlavorType.Debug;
        }

        /// <summary>
        /// Sets the flavor for all assemblies as Release
        /// </summary>
        /// <example>Use this method to set the code as Release if some of the referenced assembly are released as such that the code is referring to both at the same time</example>
        public static void OverrideFlavorToRelease()
        {
            _FlavorOverride = FlavorType.Release;
        }

        /// <summary>
        /// Sets the flavor for all assemblies as specified
        /// </summary>
        /// <example>Use this method to set the code as Debug/Release if some of the referenced assembly are released as such that the code is referring to both at the same time</example>
        public static void OverrideFlavor(FlavorType overrideFlavor)
        {
            // Passing Unknown clears the override, so detection goes back to reading the calling
            // assembly's attributes.
            _FlavorOverride = overrideFlavor;
        }

        #endregion
        #region Assembly Flavor

        /// <summary>
        /// Identifies whether the specified assembly is specified as a Debug assembly or not.
        /// </summary>
        /// <param name="assembly"></param>
        /// <returns></returns>
        public static bool IsDebugFlavorAssembly(Assembly assembly)
        {
            return GetFlavorForAssembly(assembly) == FlavorType.Debug;
        }

        /// <summary>
        /// Identifies whether the specified assembly is specified as a Release assembly or not.
        /// </summary>
        /// <param name="assembly"></param>
        /// <returns></returns>
        public static bool IsReleaseFlavorAssembly(Assembly assembly)
        {
            return GetFlavorForAssembly(assembly) == FlavorType.Release;
        }

        /// <summary>
        /// Identifies the build flavor that VS assigned to the specified assembly.
        /// </summary>
        /// <remarks>This method _assumes_ that just-in-time tracking isn't a meaningful characteristic of 
        /// "release" flavor.  There may be a way via the VS API to identify the build configuration for a given assembly, but this is
        /// good enough for our purposes (though not, as always, perfect).</remarks>
        /// <seealso cref="http://msdn.microsoft.com/en-us/library/d2s2d5ax.aspx"/>
        public static FlavorType GetFlavorForAssembly(Assembly assembly)
        {
            // Only attributes declared on the assembly itself are read. A null assembly throws
            // here.
            object[] givenAssemblyAttrs = assembly.GetCustomAttributes(false); //don't need inherited attrs

            //Microsoft trickery in naming, the DebuggableAttribute class provides Property site setters for setting flags that are
            //found in the DebuggableAttribute.DebuggingModes flag enumeration used to instantiate DebuggableAttribute objects.
            DebuggableAttribute foundDebuggableAttr = givenAssemblyAttrs
                .Where(a => a is DebuggableAttribute)
                .Select(a => (DebuggableAttribute)a)
                .FirstOrDefault();

            // An assembly with no DebuggableAttribute falls through and counts as Release.
            if (foundDebuggableAttr != null)
            {
                // JIT tracking is the only signal used. An assembly that has the attribute but no
                // tracking flag counts as Release, even if it has other debugging modes set.
                bool jitTrackingEnabled = foundDebuggableAttr.IsJITTrackingEnabled;

                // The result is always Debug or Release, never Unknown. As a result, IsDebugFlavor
                // and IsReleaseFlavor are exact opposites when no override is set.
                return jitTrackingEnabled ? FlavorType.Debug : FlavorType.Release;
            }

            //if no debuggable attr, the assembly is treated as a release build.
            return FlavorType.Release;
        }

        #endregion

        #endregion

        #region Helper Classes

        /// <summary>
        /// Defines the various BuildFlavors that we support.
        /// </summary>
        public enum FlavorType
        {
            /// <summary>
            /// Indicates that the flavor has not been identified.
            /// </summary>
            Unknown = 0,
            /// <summary>
            /// Indicates that the build flavor is debug mode.
            /// </summary>
            Debug = 1,
            /// <summary>
            /// Indicates that the build flavor is release mode.
            /// </summary>
            Release = 2
        }

        #endregion
    }
}
