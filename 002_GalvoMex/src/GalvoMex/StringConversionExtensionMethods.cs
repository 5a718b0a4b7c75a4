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
                    return original ? ey.acf(57541) : ey.acf(57543);
                case BooleanStringRepresentation.TrueFalse:
                    return original ? ey.acf(44610) : ey.acf(44476);
                case BooleanStringRepresentation.YN:
                    return original ? ey.acf(57545) : ey.acf(57547);
                case BooleanStringRepresentation.OnOff:
                    return original ? ey.acf(57549) : ey.acf(57550);
                case BooleanStringRepresentation.EnabledDisabled:
                    return original ? ey.acf(57554) : ey.acf(57562);
                default:
                    return original ? ey.acf(39931) : ey.acf(57536);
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
