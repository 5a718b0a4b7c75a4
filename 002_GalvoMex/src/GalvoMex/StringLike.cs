using System.Text;
using System.Text.RegularExpressions;

namespace GalvoMex
{
    public static class StringLike
    {
        public enum CompareMethod
        {
            Binary,
            Text
        }

        public static bool Like(this string source, string pattern)
        {
            return Like(source, pattern, CompareMethod.Binary);
        }

        public static bool Like(this string source, string pattern, CompareMethod compareMethod)
        {
            var options = RegexOptions.Singleline | RegexOptions.CultureInvariant;
            if (compareMethod == CompareMethod.Text)
                options |= RegexOptions.IgnoreCase;
            return Regex.IsMatch(source ?? string.Empty, ToRegex(pattern ?? string.Empty), options);
        }

        private static string ToRegex(string pattern)
        {
            var regex = new StringBuilder("^");
            for (int i = 0; i < pattern.Length; i++)
            {
                var c = pattern[i];
                switch (c)
                {
                    case '?':
                        regex.Append('.');
                        break;
                    case '*':
                        regex.Append(".*");
                        break;
                    case '#':
                        regex.Append("[0-9]");
                        break;
                    case '[':
                        var end = pattern.IndexOf(']', i + 1);
                        var list = pattern.Substring(i + 1, end - i - 1);
                        regex.Append('[');
                        if (list.StartsWith("!"))
                        {
                            regex.Append('^');
                            list = list.Substring(1);
                        }
                        regex.Append(list.Replace(@"\", @"\\").Replace("^", @"\^").Replace("[", @"\["));
                        regex.Append(']');
                        i = end;
                        break;
                    default:
                        regex.Append(Regex.Escape(c.ToString()));
                        break;
                }
            }
            return regex.Append('$').ToString();
        }
    }
}
