/*
 * Carries display geometry for both ends as one fixed-order binary record. For the server and the
 * client it holds monitor rectangles, work-area rectangles and DPI, and it also holds the client
 * session window's rectangle and handle. SerializationHelper writes and reads the rectangles and
 * the rectangle arrays, and both methods must visit the fields in the same sequence. The static
 * logging helper traces only the server monitors and server work areas of a message, at debug
 * level.
 */
using GalvoMex;
using System;
using System.Drawing;
using System.IO;

namespace TorneLix.Messages {

    [MessageType(MessageType.SystemInfo)]
    public class SystemInfoMessage : BaseMessage {

        /// <summary>
        /// This function logs server parts of SystemInfoMessage message
        /// </summary>
        public static void LogServerPartsFromSystemInfo(SystemInfoMessage systemInfoMessage, bool outgoing)
        {
            // This title goes at the start of every trace line and tells outgoing messages apart
            // from incoming ones.
            string messageTitle = outgoing ? "Sent '" : "Received '";

            // Any exception, for example from a null message, is passed to ExceptionHandler and
            // not rethrown here.
            try
            {
                //Log server info
                Rectangle[] screens = systemInfoMessage.ServerScreenSizes;

                // A null array and an empty array are logged the same way, and logging goes on to
                // the work areas in either case.
                if (screens == null || screens.Length == 0)
                    Tracer.TraceDebug("{0}' message does not have server monitors info", messageTitle);
                else
                {
                    Tracer.TraceDebug("{0}' message has {1} monitors", messageTitle, screens.Length);

                    for (int i = 0; i < screens.Length; i++)
                        Tracer.TraceDebug("{0}' message has monitor at index '{1}' of size '{2}", messageTitle, i, screens[i]);
                }


                //Log server work area info
                Rectangle[] workingAreas = systemInfoMessage.ServerWorkingAreas;

                // Returning here skips only the per-area loop, because nothing else follows it.
                if ((workingAreas == null) || (workingAreas.Length == 0))
                {
                    Tracer.TraceDebug("{0}' message does not have server monitors work area info", messageTitle);
                    return;
                }

                Tracer.TraceDebug("{0}' message has {1} monitor work-areas", messageTitle, workingAreas.Length);

                for (int i = 0; i < workingAreas.Length; i++)
                    Tracer.TraceDebug("{0}' message has monitor at index '{1}' of work area size '{2}", messageTitle, i, workingAreas[i]);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, "SystemInfoMessage.LogServerPartsFromSystemInfo");
            }                                      
        }

        public Rectangle[] ServerScreenSizes { get; set; }

        public int ServerDPI { get; set; }

        public Rectangle[] ServerWorkingAreas { get; set; }

        public Rectangle[] ClientScreenSizes { get; set; }

        public Rectangle[] ClientWorkingAreas { get; set; }

        public int ClientDPI { get; set; }

        public IntPtr ClientSessionWindowHandle { get; set; }

        public Rectangle ClientSessionWindowSize { get; set; }


        /// <summary>
        /// Arrays start empty, DPI values start at -1, the handle at zero and the window rectangle
        /// empty, so a message built without data still serializes.
        /// </summary>
        public SystemInfoMessage() {
            ServerScreenSizes = new Rectangle[0];
            ServerDPI = -1;
            ServerWorkingAreas = new Rectangle[0];
            ClientScreenSizes = new Rectangle[0];
            ClientWorkingAreas = new Rectangle[0];
            ClientDPI = -1;
            ClientSessionWindowHandle = IntPtr.Zero;
            ClientSessionWindowSize = Rectangle.Empty;
        }


        /// <summary>
        /// Reads in exactly the order DoSerialize writes: server arrays, server DPI, client arrays,
        /// client DPI, window rectangle, then handle.
        /// </summary>
        protected override void DoDeserialize(BinaryReader reader) {
            ServerScreenSizes = SerializationHelper.DeserializeArray(reader);
            ServerWorkingAreas = SerializationHelper.DeserializeArray(reader);
            ServerDPI = reader.ReadInt32();
            ClientScreenSizes = SerializationHelper.DeserializeArray(reader);
            ClientWorkingAreas = SerializationHelper.DeserializeArray(reader);
            ClientDPI = reader.ReadInt32();
            ClientSessionWindowSize = SerializationHelper.Deserialize(reader);
            // The handle always travels as 64 bits. In a 32-bit process, new IntPtr(long) throws
            // OverflowException if the value does not fit in 32 bits.
            ClientSessionWindowHandle = new IntPtr(reader.ReadInt64());
        }

        protected override void DoSerialize(BinaryWriter writer) {
            SerializationHelper.SerializeArray(ServerScreenSizes, writer);
            SerializationHelper.SerializeArray(ServerWorkingAreas, writer);
            writer.Write(ServerDPI);
            SerializationHelper.SerializeArray(ClientScreenSizes, writer);
            SerializationHelper.SerializeArray(ClientWorkingAreas, writer);
            writer.Write(ClientDPI);
            SerializationHelper.Serialize(ClientSessionWindowSize, writer);
            // ToInt64 widens a 32-bit handle, so the field is eight bytes wide whatever the
            // bitness of the sending process.
            writer.Write(ClientSessionWindowHandle.ToInt64());
        }
    }
}
