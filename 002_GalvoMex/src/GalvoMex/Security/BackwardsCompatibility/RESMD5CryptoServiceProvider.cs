using System.Security;
using System.Security.Cryptography;
using System.Security.Permissions;

namespace GalvoMex.Security.BackwardsCompatibility
{
	/// <summary>
	///     Internal replacement for MD5CryptoServiceProvider class.
	/// </summary>
	[HostProtection(SecurityAction.LinkDemand, MayLeakOnAbort = true)]
	public sealed class RESMD5CryptoServiceProvider : HashAlgorithm
	{
		/// <summary>
		///     Using <see cref="MD5" />, directly invokes MD5.
		/// </summary>
		readonly HashAlgorithm _hashAlgorithm = MD5.Create();

		/// <summary>
		///     Initializes a new <see cref="RESMD5CryptoServiceProvider" />.
		/// </summary>
		public RESMD5CryptoServiceProvider() => HashSizeValue = 128;

		/// <inheritdoc />
		[SecurityCritical]
		protected override void HashCore(byte[] array, int ibStart, int cbSize) => _hashAlgorithm.TransformBlock(array, ibStart, cbSize, null, 0);

		/// <inheritdoc />
		[SecurityCritical]
		protected override byte[] HashFinal()
		{
			_hashAlgorithm.TransformFinalBlock(new byte[0], 0, 0);
			return _hashAlgorithm.Hash;
		}

		/// <inheritdoc />
		[SecurityCritical]
		public override void Initialize() => _hashAlgorithm.Initialize();

		/// <inheritdoc />
		protected override void Dispose(bool disposing)
		{
			if (disposing)
				_hashAlgorithm.Dispose();
			base.Dispose(disposing);
		}
	}
}
