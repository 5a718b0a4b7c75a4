using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using TorneLix.Messages;
using GalvoMex.Reflection;
using GalvoMex;

namespace TorneLix
{
    /// <summary>
    /// Custom attribute used for discovering supported message types that we can handle.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class MessageTypeAttribute : ELROVANAttribute
    {

        /// <summary>
        /// Gets or sets MessageType class implements.
        /// </summary>
        public MessageType MessageType { get; set; }

        /// <summary>
        /// Initializes class with specified message type.
        /// </summary>
        /// <param name="messageType">Message type this class implements.</param>
        public MessageTypeAttribute(MessageType messageType)
        {
            MessageType = messageType;
        }
    }

    /// <summary>
    /// Class that resolves message types.
    /// </summary>
    public static class MessageManager
    {
        /// <summary>
        /// These two maps are the inverse of each other and are filled once in the static
        /// constructor.
        /// </summary>
        private static Dictionary<MessageType, Type> _MessageTypeMap = new Dictionary<MessageType, Type>();
        private static Dictionary<Type, MessageType> _TypeMessageMap = new Dictionary<Type, MessageType>();

        static MessageManager()
        {
            Initialize();
        }

        /// <summary>
        /// Initializes message manager using reflection by discovering all message types marked with MessageType Attribute.
        /// </summary>
        private static void Initialize()
        {
            foreach (MessageTypeAttribute att in ReflectionHelper.GetELROVANAttributes<MessageTypeAttribute>(typeof(BaseMessage), false))
            {
                // Add throws on duplicates, so two classes claiming the same MessageType, or one
                // class listed twice, make type initialization fail.
                _MessageTypeMap.Add(att.MessageType, att.TechnicalClassType);
                _TypeMessageMap.Add(att.TechnicalClassType, att.MessageType);
            }
        }

        /// <summary>
        /// Returns message type for specified .NET type
        /// </summary>
        /// <param name="type">Type we are looking for the message type</param>
        /// <returns>Message type</returns>
        public static MessageType LookupMessageType(Type type)
        {
            MessageType t;
            // An unknown type yields default(MessageType), which is the enum's zero value, not
            // necessarily MessageType.Unknown.
            _TypeMessageMap.TryGetValue(type, out t);
            return t;
        }
    }
}
