/*
 * Scans every assembly loaded in the current app domain for concrete types assignable to a given
 * base type, and yields the TAttribute attributes declared on each of them. Each yielded attribute
 * is stamped with the type it came from. Results are produced lazily, so the scanning happens only
 * as the caller enumerates. Assemblies whose types cannot be loaded are traced and contribute no
 * types.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;

namespace GalvoMex.Reflection
{
    public static class ReflectionHelper
    {
        /// <summary>
        /// Leaves forDescendentsOfClassType itself out of the results.
        /// </summary>
        public static IEnumerable<TAttribute> GetELROVANAttributes<TAttribute>(Type forDescendentsOfClassType)
            where TAttribute : ELROVANAttribute
        {
            return GetELROVANAttributes<TAttribute>(forDescendentsOfClassType, false);
        }

        public static IEnumerable<TAttribute> GetELROVANAttributes<TAttribute>(Type forDescendentsOfClassType, bool includeClassType)
            where TAttribute : ELROVANAttribute
        {
            Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
            // Starts at 1 so the trace reads as "n of count".
            int assemblyIndex = 1;
            int assemblyCount = assemblies.Length;

            foreach (Assembly forEachAssembly in assemblies)
            {
                Tracer.TraceInfo("Scanning assembly {0} ({1} of {2})", forEachAssembly.FullName, assemblyIndex++, assemblyCount);

                // Lowercased so the prefix and substring checks below match regardless of case.
                string asmFullName = forEachAssembly.FullName.ToLower();

                //Skip item template assemblies
                if (asmFullName.StartsWith("itemtemplate"))
                    continue;

                //Skip microsoft assemblies
                if (asmFullName.Contains("microsoft.") ||
                    asmFullName.Contains("web.management"))
                    continue;

                // If GetTypes throws, this stays empty, so that assembly yields no attributes.
                Type[] allTypes = Type.EmptyTypes;

                try
                {
                    allTypes = forEachAssembly.GetTypes();
                }
                catch (TypeLoadException tlex)
                {
                    Tracer.TraceCriticalWithCategory("Application Load", tlex.ToString());
                }
                catch (ReflectionTypeLoadException rtlex)
                {
                    ReflectionHelper.HandleTypeLoadException(rtlex);
                }
                catch (Exception ex)
                {
                    ExceptionHandler.HandleException(ex);
                }


                foreach (TAttribute forEachAttr in GetELROVANAttributesFromTypes<TAttribute>(forDescendentsOfClassType, includeClassType, allTypes))
                    yield return forEachAttr;
            }//foreach
        }

        /// <summary>
        /// Builds one trace message from the outer message followed by each loader exception on its
        /// own line, because the outer message alone does not say which types failed.
        /// </summary>
        private static void HandleTypeLoadException(ReflectionTypeLoadException rtlex)
        {
            StringBuilder builder = new StringBuilder(rtlex.Message);
            builder.AppendLine();
            {
                foreach (Exception exception in rtlex.LoaderExceptions)
                {
                    builder.AppendLine(exception.ToString());
                }
            }

            string strMessage = builder.ToString();
            Tracer.TraceCriticalWithCategory("Application Load", strMessage);
        }

        public static IEnumerable<TAttribute> GetELROVANAttributesFromTypes<TAttribute>(Type forDescendentsOfClassType, bool includeClassType, Type[] types)
            where TAttribute : ELROVANAttribute
        {
            // A null array yields nothing.
            if (types != null)
            {
                string attrName = typeof(TAttribute).Name;
                foreach (Type forEachType in types)
                {
                    // Keeps concrete types that derive from or implement the base type; the base
                    // type itself passes only when includeClassType is true. Example: with base A
                    // and concrete B : A, B is kept, and A is kept only when the flag is set.
                    if (!forEachType.IsAbstract && (includeClassType || forEachType != forDescendentsOfClassType) && forDescendentsOfClassType.IsAssignableFrom(forEachType))
                    {
                        bool bFoundAttribute = false;
                        // Passing false considers only attributes declared on the type itself, not
                        // inherited ones.
                        using (IEnumerator<TAttribute> e = forEachType.GetCustomAttributes(false).OfType<TAttribute>().GetEnumerator())
                        {
                            while (e.MoveNext())
                            {
                                // Sets the decorated type on the attribute instance before
                                // yielding it, so the caller can tell which type each attribute
                                // belongs to.
                                e.Current.TechnicalClassType = forEachType;
                                bFoundAttribute = true;
                                yield return e.Current;
                            }
                        }

                        // A matching type without the attribute is traced rather than skipped
                        // silently.
                        if (!bFoundAttribute)
                        {
                            Tracer.Trace(string.Format("Could not find technical type for table {0} in attribute {1}", forEachType.Name, attrName));
                        }
                    }
                }//foreach
            }
        }
    }
}
