/*
 * Map returns the given text unchanged, and Initialize ignores its stream and does nothing.
 */
using System.IO;

namespace GalvoMex.Diagnostics
{
	public static class DeobfuscationSupport
	{
		static DeobfuscationSupport()
		{
		}

		public static string Map(string text)
		{
			string s = text;
			return s;
		}

		public static void Initialize(Stream data)
		{ }
	}

}
