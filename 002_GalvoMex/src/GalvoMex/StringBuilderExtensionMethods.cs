using System;
using System.Text;

namespace GalvoMex
{
    /// <summary>
    /// Provides a set of useful extension methods for <see cref="StringBuilder"/> class.
    /// </summary>
    public static class StringBuilderExtensionMethods
    {
        /// <summary>
        /// Combines all functionality of <see cref="StringBuilder.AppendFormat(string,object)"/> method and <see cref="StringBuilder.AppendLine()"/>.
        /// </summary>
        /// <param name="instance">This parameter is not involved in static invocation.</param>
        /// <param name="format">Format sting.</param>
        /// <param name="arg0"></param>
        /// <returns>Returns the same instance of <see cref="StringBuilder"/> used with extension method 
        /// so that other methods can be invoked one after another.</returns>
        public static StringBuilder AppendLineFormat(this StringBuilder instance, string format, string arg0)
        {
            // The line break follows the formatted text, so the method returns the same builder
            // and calls can be chained.
            return instance.AppendFormat(format, arg0).AppendLine();
        }

        /// <summary>
        /// Combines all functionality of <see cref="StringBuilder.AppendFormat(string,object,object)"/> method and <see cref="StringBuilder.AppendLine()"/>.
        /// </summary>
        /// <param name="instance">This parameter is not involved in static invocation.</param>
        /// <param name="format">Format sting.</param>
        /// <param name="arg0"></param>
        /// <param name="arg1"></param>
        /// <returns>Returns the same instance of <see cref="StringBuilder"/> used with extension method 
        /// so that other methods can be invoked one after another.</returns>
        public static StringBuilder AppendLineFormat(this StringBuilder instance, string format, string arg0, string arg1)
        {
            // Each string argument fills one placeholder in turn: arg0 fills {0} and arg1 fills
            // {1}, followed by a line break.
            return instance.AppendFormat(format, arg0, arg1).AppendLine();
        }

        /// <summary>
        /// Combines all functionality of <see cref="StringBuilder.AppendFormat(string,object,object,object)"/> method and <see cref="StringBuilder.AppendLine()"/>.
        /// </summary>
        /// <param name="instance">This parameter is not involved in static invocation.</param>
        /// <param name="format">Format sting.</param>
        /// <param name="arg0"></param>
        /// <param name="arg1"></param>
        /// <param name="arg2"></param>
        /// <returns>Returns the same instance of <see cref="StringBuilder"/> used with extension method 
        /// so that other methods can be invoked one after another.</returns>
        public static StringBuilder AppendLineFormat(this StringBuilder instance, string format, string arg0, string arg1, string arg2)
        {
            // Three placeholders are filled in order, {0}, {1} and {2}; a format that references
            // {3} or above throws a FormatException.
            return instance.AppendFormat(format, arg0, arg1, arg2).AppendLine();
        }

        /// <summary>
        /// Combines all functionality of <see cref="StringBuilder.AppendFormat(string,object[])"/> method and <see cref="StringBuilder.AppendLine()"/>.
        /// </summary>
        /// <param name="instance">This parameter is not involved in static invocation.</param>
        /// <param name="format">Format sting.</param>
        /// <param name="args"></param>
        /// <returns>Returns the same instance of <see cref="StringBuilder"/> used with extension method 
        /// so that other methods can be invoked one after another.</returns>
        public static StringBuilder AppendLineFormat(this StringBuilder instance, string format, params object[] args)
        {
            // Covers any number of arguments; an index in the format outside the args array throws
            // a FormatException before the line break is added.
            return instance.AppendFormat(format, args).AppendLine();
        }

        /// <summary>
        /// Combines all functionality of <see cref="StringBuilder.AppendFormat(IFormatProvider,string,object[])"/> method and <see cref="StringBuilder.AppendLine()"/>.
        /// </summary>
        /// <param name="instance">This parameter is not involved in static invocation.</param>
        /// <param name="provider">The provider.</param>
        /// <param name="format">Format sting.</param>
        /// <param name="args"></param>
        /// <returns>Returns the same instance of <see cref="StringBuilder"/> used with extension method 
        /// so that other methods can be invoked one after another.</returns>
        public static StringBuilder AppendLineFormat(this StringBuilder instance, IFormatProvider provider, string format, params object[] args)
        {
            // The provider sets culture-specific formatting for the arguments, for example the
            // decimal separator in numbers or the layout of dates.
            return instance.AppendFormat(provider, format, args).AppendLine();
        }
    }
}
