/*
 * Attribute holding a type reference that only its own assembly can set.
 */
using System;
using GalvoMex;

namespace GalvoMex.Reflection
{
    public class ELROVANAttribute : System.Attribute
    {
        public Type TechnicalClassType { get; internal set; }        
    }
}
