/*
 * Supplies an AES algorithm to the base class through the overridden CryptoTransform property; the
 * constructor sets its key, IV and padding once.
 */
using System.Security.Cryptography;

namespace GalvoMex.Security
{
    public class AesCryptoProvider : CryptoProviderBase
    {
        #region Data Members

        private readonly SymmetricAlgorithm _cryptoTransform = null;

        protected override SymmetricAlgorithm CryptoTransform
        {
            get { return _cryptoTransform; }
        }

        #endregion // Data Members.

        #region Constructors and Destructors

        public AesCryptoProvider()
        {
            _cryptoTransform = SymmetricAlgorithm.Create("AesCryptoServiceProvider");
            // Placeholder key material.
            _cryptoTransform.Key = new byte[32] {
                0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00
                , 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00
            };
            // AES blocks are 16 bytes, so the IV must be 16 bytes; the 32-byte key selects
            // AES-256.
            _cryptoTransform.IV = new byte[16] {
                0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00
            };
            // PKCS7 pads plaintext of any length to whole blocks; decryption must use the same
            // mode.
            _cryptoTransform.Padding = PaddingMode.PKCS7;
        }

        #endregion
    }
}
