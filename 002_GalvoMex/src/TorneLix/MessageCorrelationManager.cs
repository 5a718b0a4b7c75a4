using System;
using System.Collections.Generic;
using TorneLix.Messages;
using GalvoMex;

namespace TorneLix
{
	/// <summary>
	/// Maps a sent message's MessageID to the callback run once, when a reply whose CorrelationID
	/// equals that ID arrives. The map is static and shared by all callers.
	/// </summary>
	public class MessageCorrelationManager
	{
		/// <summary>
		/// Delegate used for callback when correlated message is received.
		/// </summary>
		/// <param name="correlatedMessage">Correlated message.</param>
		/// <returns>True if operation is complete.</returns>
		public delegate bool CorrelatedMessageDelegate(BaseMessage correlatedMessage);

		/// <summary>
		/// List of all currently registered correlations.
		/// </summary>
		public static Dictionary<Guid, CorrelatedMessageDelegate> _registeredCorrelations = new Dictionary<Guid, CorrelatedMessageDelegate>();

		/// <summary>
		/// Registers correlated message, i.e. message having response, and callback delegate that's going to be fired when response is available.
		/// </summary>
		/// <param name="message">Message for which callback is going to be registered.</param>
		/// <param name="onCorrelationReceived">Callback handler.</param>
		public static void RegisterForCorrelation(BaseMessage message, CorrelatedMessageDelegate onCorrelationReceived)
		{
			Tracer.TraceDebug("MessageCorrelationManager.Register", new object[] { message.Header.MessageType.ToString(), message.Header.MessageID });

			// Dictionary.Add throws ArgumentException if this MessageID is already registered, so
			// a message can be registered only once until its reply is handled or it is
			// unregistered.
			_registeredCorrelations.Add(message.Header.MessageID, onCorrelationReceived);
		}

		/// <summary>
		/// Unregisters correlated message.
		/// </summary>
		/// <param name="message">Message for which correlated is going to be unregistered.</param>
		/// <remarks>Please use this method only if correlation timeout has expired, or other failure has occured.</remarks>
		public static void Unregister(BaseMessage message)
		{
			CorrelatedMessageDelegate d;
			// The lookup only decides whether to trace; Remove below is a no-op when the ID is
			// absent.
			if (_registeredCorrelations.TryGetValue(message.Header.MessageID, out d))
				Tracer.TraceDebug("MessageCorrelationManager.Unregister", new object[] { message.Header.MessageID });

			_registeredCorrelations.Remove(message.Header.MessageID);
		}

		/// <summary>
		/// Checks for registered correlation, and executes callback if exists.
		/// </summary>
		/// <param name="header">Received message header.</param>
		/// <param name="responseMessage">Received message body.</param>
		/// <returns>Result of the callback, or false if no callback has been found.</returns>
		public static bool HandleCorrelation(MessageHeader header, BaseMessage responseMessage)
		{
			bool result = false;

			// Is there any registered correlatation that fits this response message?
			Guid correlationId = header.CorrelationID;
			CorrelatedMessageDelegate correlationDelegate;

			// A reply with no matching registration, or whose registered callback is null, returns
			// false and leaves the map unchanged.
			if (_registeredCorrelations.TryGetValue(correlationId, out correlationDelegate))
			{
				// It is handled only if delegate is assigned.
				if (correlationDelegate != null)
				{
					Tracer.TraceDebug("MessageCorrelationManager.HandleCorrelationNotFound", new object[] { correlationId });

					// Unregister message before processing.
					_registeredCorrelations.Remove(correlationId);

					// The entry is removed before the callback runs, so a callback that throws
					// still leaves no stale registration, and the same reply cannot fire it twice.
					result = correlationDelegate(responseMessage);

					Tracer.TraceDebug("MessageCorrelationManager.HandleCorrelation", new object[] { correlationId, result });
				}
			}
			
			return result;
		}

	}
}
