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

        /// <summary>
        /// Creates an instance for a message type that was registered with the MessageTypeAttribute.
        /// </summary>
        /// <param name="messageType">Message type to create the class for.</param>
        /// <returns>New message object, or null if no class is registered for the type.</returns>
        public static BaseMessage CreateInstanceFor(MessageType messageType)
        {
            Type theType = null;
            BaseMessage message = null;

            _MessageTypeMap.TryGetValue(messageType, out theType);
            if (theType != null)
                message = (BaseMessage)Activator.CreateInstance(theType);
            return message;
        }

        /// <summary>
        /// Rebuilds a received message from its raw header and its body.
        /// </summary>
        /// <param name="headerBytes">Raw header content as byte array.</param>
        /// <param name="bodyStream">Stream from which the message body is deserialized.</param>
        /// <returns>The message carrying the header it arrived with, or null if its type is not registered.</returns>
        public static BaseMessage CreateMessage(byte[] headerBytes, System.IO.Stream bodyStream)
        {
            MessageHeader header = MessageHeader.FromBytes(headerBytes);
            BaseMessage message = CreateInstanceFor(header.MessageType);
            if (message != null)
            {
                message.Deserialize(bodyStream);
                message.ReplaceHeader(header);
            }
            return message;
        }
    }
}
