/*
 * Declares a pre-handshake message that reuses the handshake's fields and wire layout unchanged.
 */
namespace TorneLix.Messages {

    [MessageType(MessageType.PreHandshake)]
    public class PreHandshakeMessage : HandshakeMessage {
    }
}
