/*
 * Wraps each message body between a 0xFE start marker and a 0xFF end marker, and subclasses read
 * and write only the fields in between. The header is filled from IPCMessageManager at
 * construction but is written and read apart from the body. A receiver therefore reads the header
 * first, creates the matching message, and then calls Deserialize on the same stream.
 */
using System.Text;
using System.IO;

namespace ELROVAN.IPCMessaging.Messages
{
    public abstract class IPCBaseMessage
    {
        public IPCMessageHeader Header { get; private set; }

        private const byte BOM_MARKER = 0xFE;
        private const byte EOM_MARKER = 0xFF;

        protected abstract void DoDeserialize( BinaryReader reader );
        protected abstract void DoSerialize( BinaryWriter writer );

        public IPCBaseMessage() {
            this.Header = new IPCMessageHeader();
            this.Header.MessageType = IPCMessageManager.LookupMessageType( this.GetType() );
        }

        /// <summary>
        /// Some messages are only a header; others have stuff inside them
        /// </summary>
        /// <param name="inputStream"></param>
        public void Deserialize( Stream inputStream ) {
            // Both sides use UTF-16 strings, and the string length prefix counts bytes, so a
            // different encoding on one side would misread every string.
            var reader = new BinaryReader( inputStream, Encoding.Unicode );
            var bom = reader.ReadByte();
            if ( bom != BOM_MARKER ) throw new InvalidDataException( "Unable to read the message body" );
            else {
                this.DoDeserialize( reader );
                
                if ( reader.ReadByte() != EOM_MARKER )
                    throw new InvalidDataException( "Unable to read the message body.  EOM missing" );
            }

        }

        public void Serialize( Stream outputStream ) {

            // The writer is flushed but not disposed, which leaves the caller's stream open for
            // further writes.
            var writer = new BinaryWriter( outputStream, Encoding.Unicode );
            writer.Write( BOM_MARKER );
            this.DoSerialize( writer );
            writer.Write( EOM_MARKER );
            writer.Flush();

        }

    }
}
