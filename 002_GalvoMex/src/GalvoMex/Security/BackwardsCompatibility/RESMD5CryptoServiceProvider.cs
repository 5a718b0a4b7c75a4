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
		///     Using <see cref="CapiHashAlgorithm" />, directly invokes MD5 (RC4).
		/// </summary>
		readonly CapiHashAlgorithm _hashAlgorithm = new CapiHashAlgorithm("Microsoft RSA Full MD5 Provider (RC4)", CapiNative.ProviderType.RsaFull, CapiNative.AlgorithmId.MD5);

		/// <summary>
		///     Initializes a new <see cref="RESMD5CryptoServiceProvider" />.
		/// </summary>
		public RESMD5CryptoServiceProvider() => HashSizeValue = 128;

		/// <inheritdoc />
		[SecurityCritical]
		protected override void HashCore(byte[] array, int ibStart, int cbSize) => _hashAlgorithm.HashCore(array, ibStart, cbSize);

		/// <inheritdoc />
		[SecurityCritical]
		protected override byte[] HashFinal() => _hashAlgorithm.HashFinal();

		/// <inheritdoc />
		[SecurityCritical]
		public override void Initialize() => _hashAlgorithm.Initialize();
	}
}
