using System;

namespace ELROVAN.OperatingSystem.Utils
{
    /// <summary>
    /// VistaToolsException
    /// </summary>
    /// <seealso cref="System.ApplicationException" />
    public class VistaToolsException : ApplicationException
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="VistaToolsException" /> class.
        /// </summary>
        public VistaToolsException()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="VistaToolsException" /> class.
        /// </summary>
        /// <param name="message">Текст сообщения об ошибке</param>
        public VistaToolsException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="VistaToolsException" /> class.
        /// </summary>
        /// <param name="message">Текст сообщения об ошибке</param>
        /// <param name="inner">Внутреннее исключение</param>
        public VistaToolsException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }
}
