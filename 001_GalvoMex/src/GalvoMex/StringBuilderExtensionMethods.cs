/*
 * Adds StringBuilder extension methods that append composite-formatted text and then a line
 * terminator, returning the same builder so calls can be chained.
 */
using System;
using System.Text;

namespace GalvoMex
{
    public static class StringBuilderExtensionMethods
    {
        /// <summary>
        /// The string-typed overloads forward to the matching AppendFormat overload; for example
        /// format "{0}={1}" with "a" and "b" appends "a=b" followed by a newline.
        /// </summary>
        public static StringBuilder AppendLineFormat(this StringBuilder instance, string format, string arg0)
        {
            return instance.AppendFormat(format, arg0).AppendLine();
        }

        public static StringBuilder AppendLineFormat(this StringBuilder instance, string format, string arg0, string arg1)
        {
            return instance.AppendFormat(format, arg0, arg1).AppendLine();
        }

        public static StringBuilder AppendLineFormat(this StringBuilder instance, string format, string arg0, string arg1, string arg2)
        {
            return instance.AppendFormat(format, arg0, arg1, arg2).AppendLine();
        }


        public static StringBuilder AppendLineFormat(this StringBuilder instance, string format, params object[] args)
        {
            return instance.AppendFormat(format, args).AppendLine();
        }

        /// <summary>
        /// The provider controls culture-specific formatting of the arguments, such as number and
        /// date formatting.
        /// </summary>
        public static StringBuilder AppendLineFormat(this StringBuilder instance, IFormatProvider provider, string format, params object[] args)
        {
            return instance.AppendFormat(provider, format, args).AppendLine();
        }
    }
}
