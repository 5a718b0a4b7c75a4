/*
 * Keeps a two-way map between IPCMessageType values and the message classes tagged with
 * IPCMessageTypeAttribute, filled once by the static constructor. The IPCBaseMessage constructor
 * calls LookupMessageType to stamp its header. A receiver calls CreateInstanceFor to turn a
 * header's type into an empty message that is ready for Deserialize.
 */
using System;
using System.Collections.Generic;
using ELROVAN.IPCMessaging.Messages;
using GalvoMex.Reflection;

namespace ELROVAN.IPCMessaging
{
    public static class IPCMessageManager
    {
        private static Dictionary<IPCMessageType, Type> _MessageTypeMap;
        private static Dictionary<Type, IPCMessageType> _TypeMessageMap;

        static IPCMessageManager() {
            _MessageTypeMap = new Dictionary<IPCMessageType, Type>();
            _TypeMessageMap = new Dictionary<Type, IPCMessageType>();
            Initialize();
        }

        private static void Initialize()
        {
            foreach (var attr in ReflectionHelper.GetELROVANAttributes<IPCMessageTypeAttribute>( typeof( IPCBaseMessage ), false ) )
            {
                // Dictionary.Add throws on a repeated message type or class, which fails the type
                // initializer and every later use of the manager.
                _MessageTypeMap.Add( attr.MessageType, attr.TechnicalClassType );
                _TypeMessageMap.Add( attr.TechnicalClassType, attr.MessageType );
            }
        }

        public static IPCMessageType LookupMessageType(Type type)
        {
            IPCMessageType type2;
            // For a class that was never registered, TryGetValue leaves the enum's default value.
            _TypeMessageMap.TryGetValue( type, out type2 );
            return type2;
        }

        /// <summary>
        /// Creates an instance for a type that was registered with the IPCMessageTypeAttribute
        /// </summary>
        public static IPCBaseMessage CreateInstanceFor(IPCMessageType messageType)
        {
            Type theType = null;
            IPCBaseMessage elrovan = null;

            _MessageTypeMap.TryGetValue( messageType, out theType );
            // Returns null for an unregistered type, and Activator needs the class to have a
            // public parameterless constructor.
            if ( theType != null )
                elrovan = (IPCBaseMessage)Activator.CreateInstance( theType );
            return elrovan;
        }
        
    }
}
