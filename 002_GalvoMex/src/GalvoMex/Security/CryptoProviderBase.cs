/*
 * Encrypts and decrypts byte arrays, files and streams with a symmetric algorithm that a subclass
 * supplies through CryptoTransform. The array and file helpers all go through GetEncryptStream or
 * GetDecryptStream, which wrap a stream in a CryptoStream with a new encryptor or decryptor.
 * Encryption writes through that stream, and decryption reads through it. Disposal releases the
 * algorithm once, guarded by a flag and a lock.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace GalvoMex.Security
{
	public abstract class CryptoProviderBase : IDisposable
	{
		private volatile bool _disposed;

		protected abstract SymmetricAlgorithm CryptoTransform { get; }

		public CryptoStream GetDecryptStream(Stream input)
		{
			if (input == null)
			{
				throw new ArgumentNullException("input");
			}
			// Reading this stream pulls ciphertext from input and yields plaintext. The caller
			// owns the returned stream, and disposing it also closes input.
			CryptoStream result = new CryptoStream(input, CryptoTransform.CreateDecryptor(), CryptoStreamMode.Read);
			return result;
		}

		public CryptoStream GetEncryptStream(Stream input)
		{
			if (input == null)
			{
				throw new ArgumentNullException("input");
			}
			CryptoStream result = new CryptoStream(input, CryptoTransform.CreateEncryptor(), CryptoStreamMode.Write);
			return result;
		}

		public byte[] Encrypt(byte[] toEncrypt)
		{
			byte[] result;
			using (MemoryStream memoryStream = new MemoryStream())
			{
				using (CryptoStream encryptStream = GetEncryptStream(memoryStream))
				{
					using (MemoryStream memoryStream2 = new MemoryStream(toEncrypt))
					{
						memoryStream2.CopyTo(encryptStream);
						// The last block and its padding are written only here, so reading
						// memoryStream before this call would lose the last block.
						encryptStream.FlushFinalBlock();
						result = memoryStream.ToArray();
					}
				}
			}
			return result;
		}

		public byte[] Decrypt(byte[] encrypted)
		{
			byte[] result;
			using (MemoryStream memoryStream = new MemoryStream(encrypted))
			{
				using (CryptoStream decryptStream = GetDecryptStream(memoryStream))
				{
					using (MemoryStream memoryStream2 = new MemoryStream())
					{
						// Reading to the end lets the stream handle the final block and strip its
						// padding.
						decryptStream.CopyTo(memoryStream2);
						result = memoryStream2.ToArray();
					}
				}
			}
			return result;
		}

		public void EncryptFile(string sourceFile, string destinationFile)
		{
			using (FileStream fileStream = File.OpenRead(sourceFile))
			{
				using (FileStream fileStream2 = File.Create(destinationFile))
				{
					using (CryptoStream encryptStream = GetEncryptStream(fileStream2))
					{
						fileStream.CopyTo(encryptStream);
						encryptStream.FlushFinalBlock();
					}
				}
			}
		}

		public void DecryptFile(string sourceFile, string destinationFile)
		{
			using (FileStream fileStream = File.OpenRead(sourceFile))
			{
				using (FileStream fileStream2 = File.Create(destinationFile))
				{
					using (CryptoStream decryptStream = GetDecryptStream(fileStream))
					{
						decryptStream.CopyTo(fileStream2);
					}
				}
			}
		}

		~CryptoProviderBase()
		{
			Dispose(disposing: false);
		}

		public void Dispose()
		{
			Dispose(disposing: true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			// This check skips the lock once disposal is done. The flag is checked again inside
			// the lock, so a second caller changes nothing.
			if (_disposed)
			{
				return;
			}
			lock (this)
			{
				if (!_disposed && CryptoTransform != null)
				{
					CryptoTransform.TryDispose(false);
				}
				_disposed = true;
			}
		}
	}
}
