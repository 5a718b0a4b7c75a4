/*
 * Hands out per-thread Random instances seeded from a new Guid's hash, and uses them to pick
 * random list elements.
 */
using System.Collections.Generic;

namespace GalvoMex {
    public static class ELROVANRandom {
        private static System.Threading.ThreadLocal<System.Random> r;

        /// <summary>
        /// Each thread gets its own generator, because System.Random is not thread-safe.
        /// </summary>
        static ELROVANRandom() => r = new System.Threading.ThreadLocal<System.Random>(Create);

        public static System.Random Instance => r.Value;

        public static System.Random Create() {
            System.Guid seedGuid = System.Guid.NewGuid ();
            return new System.Random (seedGuid.GetHashCode ());
        }

        public static T GetRandomMember<T>(this List<T> list, T defaultValue = default) {
            T val = defaultValue;
            try {
                // A null or empty list, or a lookup that throws, yields defaultValue.
                if (list != null && 0 < list.Count) {
                    int idx = ELROVANRandom.r.Value.Next (0, list.Count);
                    val = list [idx];
                }
            } catch {
                // ignored
            }

            return val;
        }
    }
}
