/*
 * Gives the base crypto provider an AES algorithm object, created by name in the constructor and
 * set up with a 256-bit key, a 128-bit IV and PKCS7 padding.
 */
using System.Security.Cryptography;

namespace GalvoMex.Security
{
    public class AesCryptoProvider : CryptoProviderBase
    {
        readonly SymmetricAlgorithm _cryptoTransform = null;
        override protected SymmetricAlgorithm CryptoTransform => _cryptoTransform;

        public AesCryptoProvider()
        {
            _cryptoTransform =  SymmetricAlgorithm.Create("AesCryptoServiceProvider");
			_cryptoTransform.Key = new byte[32]; // placeholder: 256-bit key
            _cryptoTransform.IV = new byte[16]; // placeholder: 128-bit IV
            _cryptoTransform.Padding = PaddingMode.PKCS7;
        }
    }
}
