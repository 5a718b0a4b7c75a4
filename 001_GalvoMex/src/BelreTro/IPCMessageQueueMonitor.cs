/*
 * Queued key messages, each pairing a key string with a plugin Guid, are turned into IPCKeyMessage
 * objects as they are dequeued and sent over a named-pipe client. Every send opens a new
 * PipeClient, writes the message header followed by the serialized body as one byte array, and
 * then stops the client. A static lock serializes all sends across instances. Failures are traced,
 * never thrown to the caller.
 */
using GalvoMex.Collections;
using static GalvoMex.Tracer;
using ELROVAN.IO.Pipes;
using ELROVAN.IPCMessaging;
using ELROVAN.IPCMessaging.Messages;
using System;
using System.IO;
using System.Threading;

namespace BelreTro
{
    #region Class IPCMessageQueueMonitor
    /// <summary>
    /// Monitors the queue of outgoing IPC messages
    /// </summary>
    internal class IPCMessageQueueMonitor : MonitoredQueue<IPCMessageQueueMonitor.KeyMessage>
    {
        /// <summary>
        /// The lock is static, so only one pipe connection and send runs at a time in the whole
        /// process.
        /// </summary>
        private static object sendLock = new object();

        public class KeyMessage
        {
            public string KeyString { get; set; }
            public Guid PluginId { get; set; }
        }

        /// <summary>
        /// Queue item processed, we do not need to wait and send in this class
        /// </summary>
        /// <param name="ipcBaseEvent">Event dequeued</param>
        protected override void ItemDequeued(KeyMessage ipcBaseEvent)
        {
            TraceInfo($"KeyMessage dequeued : {ipcBaseEvent.KeyString} - {ipcBaseEvent.PluginId.ToString()}");
            IPCKeyMessage keyMessage = new IPCKeyMessage
            {
                keyString = ipcBaseEvent.KeyString
            };
            SendPluginMessage(ipcBaseEvent.PluginId, keyMessage);
        }

        /// <summary>
        /// A new client is created and started with keyHelperGuid on every call, and no connection
        /// is reused between messages.
        /// </summary>
        internal static void SendPluginMessage(Guid keyHelperGuid, IPCBaseMessage message)
        {
            PipeClient pipeClient = null;

            try
            {
                lock (sendLock)
                {
                    TraceInfo("Pipe Not connected creating a new one");
                    pipeClient = new PipeClient(1000, 5, connectThroughAgent: true);
                    pipeClient.Start(keyHelperGuid);

                    if (pipeClient.IsConnected)
                    {
                        MemoryStream messageStream = new MemoryStream();
                        message.Serialize(messageStream);

                        IPCMessageHeader header = message.Header;

                        byte[] headerBytes = header.CreateHeader();

                        // The buffer is the header bytes followed by the body. For example, a
                        // 12-byte header and a 30-byte body give 42 bytes, with the body starting
                        // at offset 12.
                        byte[] totalByteArrayToSend = new byte[headerBytes.Length + messageStream.Length];
                        // The stream must be rewound because writing in Serialize leaves the
                        // position at the end, and Read would then copy nothing.
                        messageStream.Position = 0;
                        headerBytes.CopyTo(totalByteArrayToSend, 0);
                        messageStream.Read(totalByteArrayToSend, headerBytes.Length, (int)messageStream.Length);

                        if (pipeClient.SendMessage(totalByteArrayToSend).IsFailed)
                        {
                            TraceWarning($"Failed sending message {header.MessageType}");
                        }

                        // Stop and the 20 ms sleep both happen inside the lock, so the next queued
                        // send waits at least that long.
                        pipeClient.Stop();
                        Thread.Sleep(20);
                    }
                    else
                    {
                        TraceError("Pipeclient already conected failed creating a new one");
                    }
                }
            }
            catch (Exception exp)
            {
                // Only the exception message is traced, so the caller cannot tell that the send
                // failed.
                TraceError("Failed sending message : {0}", exp.Message);
            }
        }
    }
    #endregion
}
