/*
 * Carries a list of printer names with a connect method each. The list goes through
 * SerializationHelper, and each PrinterInfo writes its name and then its method as an Int32.
 */
using System.Collections.Generic;
using System.IO;

namespace TorneLix.Messages
{
    [MessageType(MessageType.ConnectPrinters)]
    public class ConnectPrintersMessage : BaseMessage
    {
        public List<PrinterInfo> Printers { get; set; }

        public ConnectPrintersMessage()
        {
            Printers = new List<PrinterInfo>();
        }

        protected override void DoSerialize(BinaryWriter writer)
        {
            SerializationHelper.SerializeList<PrinterInfo>(Printers, writer);
        }

        protected override void DoDeserialize(BinaryReader reader)
        {
            SerializationHelper.DeserializeList<PrinterInfo>(Printers, reader);
        }

        public class PrinterInfo : IBinarySerialize
        {
            public string Name { get; set; }
            public ConnectMethods ConnectMethod { get; set; }

            public PrinterInfo()
            {
                Name = string.Empty;
                // A new entry is set to Fast, which has the value 1.
                ConnectMethod = ConnectMethods.Fast;
            }

            public void DoSerialize(BinaryWriter writer)
            {
                writer.Write(Name);
                // The method is written as an Int32 after the name; DoDeserialize reads it in the
                // same order.
                writer.Write((int)ConnectMethod);
            }

            public void DoDeserialize(BinaryReader reader)
            {
                Name = reader.ReadString();
                ConnectMethod = (ConnectMethods)reader.ReadInt32();
            }

            /// <summary>
            /// Local shares the value 1 with Fast, so the two cannot be told apart once they are
            /// written as an Int32.
            /// </summary>
            public enum ConnectMethods { Normal = 0, Fast = 1, Local = Fast }
        }
    }
}
