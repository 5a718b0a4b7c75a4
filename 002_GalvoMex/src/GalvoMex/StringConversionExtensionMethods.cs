using System;
using System.Runtime.InteropServices;
using GalvoMex.ExtensionMethods;

namespace GalvoMex
{
    public static partial class StringExtensionMethods
    {
        public static string ToBoolString(this bool original, BooleanStringRepresentation representation)
        {
            switch (representation)
            {
                case BooleanStringRepresentation.OneZero:
                    return original ? "1" : "0";
                case BooleanStringRepresentation.TrueFalse:
                    return original ? "True" : "False";
                case BooleanStringRepresentation.YN:
                    return original ? "Y" : "N";
                case BooleanStringRepresentation.OnOff:
                    return original ? "On" : "Off";
                case BooleanStringRepresentation.EnabledDisabled:
                    return original ? "Enabled" : "Disabled";
                default:
                    return original ? "Yes" : "No";
            }
        }

        private static string ReplaceInternal(string expression, string find, string replacement, StringLike.CompareMethod compareMethod)
        {
            var comparison = compareMethod == StringLike.CompareMethod.Text ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;
            var result = new System.Text.StringBuilder();
            int start = 0;
            int index;
            while ((index = expression.IndexOf(find, start, comparison)) >= 0)
            {
                result.Append(expression, start, index - start);
                result.Append(replacement);
                start = index + find.Length;
            }
            result.Append(expression, start, expression.Length - start);
            return result.ToString();
        }

        private static string PtrToStringBSTR(IntPtr bstr)
        {
            try
            {
                return Marshal.PtrToStringBSTR(bstr);
            }
            finally
            {
                Marshal.ZeroFreeBSTR(bstr);
            }
        }
    }
}
