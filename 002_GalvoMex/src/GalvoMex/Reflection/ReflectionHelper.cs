/*
 * Scans the types of every assembly loaded in the current AppDomain and lazily yields each
 * attribute of a requested kind found on concrete types derived from a given base type. Each
 * attribute is stamped with the type that carried it. Assemblies whose lowercased full name
 * matches one of the exclusion constants are skipped. Type-loading failures are traced or passed
 * to the exception handler, and the scan moves on to the next assembly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace GalvoMex.Reflection
{
	//------------------------------------------------------------------------------
	/// <summary>
	/// Instrumentation: Reflection.
	/// </summary>
	public static class ReflectionHelper
	{
		private const string TraceCategory = "ReflectionCategory";
		private const string ExcludedAssemblyPrefix = "excluded-assembly-prefix";
		private const string ExcludedAssemblyPart1 = "excluded-assembly-part-1";
		private const string ExcludedAssemblyPart2 = "excluded-assembly-part-2";

		#region DeclareClasses

		//------------------------------------------------------------------------------
		public static IEnumerable<TAttribute> GetELROVANAttributes<TAttribute>(Type forDescendentsOfClassType)
			where TAttribute : ELROVANAttribute
		{
			// The given base type itself is left out of the results.
			IEnumerable<TAttribute> ret = GetELROVANAttributes<TAttribute>(forDescendentsOfClassType, false);
			return ret;
		}

		//------------------------------------------------------------------------------
		public static IEnumerable<TAttribute> GetELROVANAttributes<TAttribute>(Type forDescendentsOfClassType, bool includeClassType)
			where TAttribute : ELROVANAttribute
		{
			// Because this method is an iterator, the scan only runs when the result is
			// enumerated, and it runs again on every enumeration.
			Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
			int noOfAssembliesMax = assemblies.Length;
			// One-based counter used only in the trace message.
			int noOfAssemblies = 1;
			foreach (Assembly assembly in assemblies)
			{
				Tracer.TraceInfo("Checking assembly '{0}' with no of assembly {1} (Max no of assemblies {2})",
					assembly.FullName,
					noOfAssemblies++,
					noOfAssembliesMax);
				// Lowercased so the exclusion checks ignore case.
				string assemblyName = assembly.FullName.ToLower();
				if (assemblyName.StartsWith(ExcludedAssemblyPrefix) ||
					assemblyName.Contains(ExcludedAssemblyPart1) ||
					assemblyName.Contains(ExcludedAssemblyPart2))
				{
					continue;
				}

				// If GetTypes throws, the array stays empty and this assembly yields nothing.
				Type[] types = Type.EmptyTypes;
				try
				{
					types = assembly.GetTypes();
				}
				catch (TypeLoadException tlex)
				{
					Tracer.TraceCriticalWithCategory(TraceCategory, tlex.ToString());
				}
				catch (ReflectionTypeLoadException rtlex)
				{
					HandleTypeLoadException(rtlex);
				}
				catch (Exception ex)
				{
					ExceptionHandler.HandleException(ex);
				}

				var attributes = GetELROVANAttributesFromTypes<TAttribute>(
					forDescendentsOfClassType,
					includeClassType,
					types);

				// Do not use yield return within try-catch block!
				foreach (TAttribute attribute in attributes)
				{
					yield return attribute;
				}
			}
		}

		/// <summary>
		/// Traces the exception message followed by every loader exception, one per line.
		/// </summary>
		private static void HandleTypeLoadException(ReflectionTypeLoadException rtlex)
		{
			var strBuilder = new System.Text.StringBuilder(rtlex.Message);
			strBuilder.AppendLine();
			foreach (Exception loaderException in rtlex.LoaderExceptions)
			{
				strBuilder.AppendLine(loaderException.ToString());
			}
			string critical = strBuilder.ToString();
			Tracer.TraceCriticalWithCategory(TraceCategory, critical);
		}

		//------------------------------------------------------------------------------
		public static IEnumerable<TAttribute> GetELROVANAttributesFromTypes<TAttribute>(
			Type forDescendentsOfClassType,
			bool includeClassType,
			params Type[] types)
			where TAttribute : ELROVANAttribute
		{
			string typeName = typeof(TAttribute).Name;
			if (types != null)
			{
				foreach (Type type in types)
				{
					// For example, with base type B and types {B, C : B, abstract A : B}, only C
					// passes, plus B when includeClassType is true.
					if (!type.IsAbstract &&
						(includeClassType || type != forDescendentsOfClassType) &&
						forDescendentsOfClassType.IsAssignableFrom(type))
					{
						bool found = false;
						foreach (TAttribute attribute in type.GetCustomAttributes(false).OfType<TAttribute>())
						{
							if (attribute != null)
							{
								// Records which concrete type declared this attribute, so callers
								// know which class it belongs to.
								attribute.TechnicalClassType = type;
								found = true;
								yield return attribute;
							}
						}
						if (!found)
						{
							// Traced for a type that qualifies but carries no attribute of the
							// requested kind.
							Tracer.Trace(string.Format("Nothing to examine for {0} in {1}", type.Name, typeName));
						}
					}
				}
			}
		}
		#endregion DeclareClasses

	}
}
