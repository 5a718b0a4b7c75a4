/*
 * Keeps a separate Random for each thread, each seeded from the hash code of a new GUID, and adds
 * a List extension that returns a random element or the given default.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;


namespace GalvoMex
{
    public static class ELROVANRandom
    {
        private static ThreadLocal<Random> r;

        static ELROVANRandom()
        {
            r = new ThreadLocal<Random>(Create);
        }

        public static Random Instance { get { return r.Value; } }

        public static Random Create()
        {
            Guid guid = Guid.NewGuid();
            Random r = new Random(guid.GetHashCode());
            return r;
        }

        public static T GetRandomMember<T>(this List<T> list, T defaultValue = default(T))
        {
            int index;
            T retVal = defaultValue;

            try
            {
                var listLoaded = (list != null && list.Count > 0);
                if (listLoaded)
                {
                    // The upper bound is exclusive, so index falls in 0..Count-1; a null or empty
                    // list returns defaultValue.
                    index = r.Value.Next(0, list.Count);
                    retVal = list[index];
                }
            }
            catch
            {
            }

            return retVal;
        }
    }
}
