/*
 * Carries two counts, SubKeyCount and ValueCount, fixed at construction by code in this assembly
 * and read-only to other callers.
 */
using System;

namespace GalvoMex
{
    public class RegKeyInfo
    {
        public Int32 SubKeyCount { get; private set; }

        public Int32 ValueCount { get; private set; }

        internal RegKeyInfo(Int32 subKeyCount, Int32 valueCount)
        {
            SubKeyCount = subKeyCount;
            ValueCount = valueCount;
        }
    }
}
