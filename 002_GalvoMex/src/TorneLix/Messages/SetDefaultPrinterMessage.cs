/*
 * Sends one printer entry, reusing ConnectPrintersMessage.PrinterInfo and its field order as the
 * payload.
 */
using System.IO;

namespace TorneLix.Messages
{
    [MessageType(MessageType.SetDefaultPrinter)]
    public class SetDefaultPrinterMessage : BaseMessage
    {
        public ConnectPrintersMessage.PrinterInfo DefaultPrinter { get; set; }

        public SetDefaultPrinterMessage()
        {
            // The entry is created up front because DoDeserialize fills this instance instead of
            // creating one.
            DefaultPrinter = new ConnectPrintersMessage.PrinterInfo();
        }

        protected override void DoSerialize(BinaryWriter writer)
        {
            DefaultPrinter.DoSerialize(writer);
        }

        protected override void DoDeserialize(BinaryReader reader)
        {
            DefaultPrinter.DoDeserialize(reader);
        }
    }
}
