/*
 * Passes strings through unchanged: Map returns its argument as given, and Initialize reads
 * nothing from its stream.
 */
using System.IO;

namespace GalvoMex.Diagnostics {
    public static class DeobfuscationSupport {
        static DeobfuscationSupport() {
        }
        public static string Map(string text) {
            return text;
        }
        public static void Initialize(Stream data) {
        }
    }
}
