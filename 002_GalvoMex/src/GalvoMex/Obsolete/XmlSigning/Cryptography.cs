/*
 * Checks whether a piece of text carries a valid detached PKCS#7 signature from an accepted
 * publisher, calling Win32 crypt32 functions through P/Invoke. IsContentSigned is the public entry
 * point and passes the work to IsValidELROVANContent. That method decodes the base64 signature and
 * feeds in the UTF-16 bytes of the text as the detached content. It then requires exactly one
 * signer, finds the embedded certificate that verifies the signature, matches the issuer name
 * against a fixed list, builds a certificate chain and checks the subject name. Native handles
 * live in locals and are released in a finally block, so early returns free them as well.
 */
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using System.ComponentModel;
using System.Text;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GalvoMex.Obsolete.XmlSigning
{
    /// <summary>
    /// Holds no static fields, so concurrent calls share no native handles; each handle belongs to
    /// a single call of IsValidELROVANContent.
    /// </summary>
    public static class Cryptography
    {
        #region Extern Microsoft Crypt32.dll

        /// <summary>
        /// These two encoding constants are OR'd together wherever crypt32 takes an encoding type,
        /// so both X.509 and PKCS#7 ASN.1 data are accepted.
        /// </summary>
        private const Int32 PKCS_7_ASN_ENCODING = 0x00010000;
        private const Int32 X509_ASN_ENCODING = 0x00000001;
        /// <summary>
        /// Marks the message as detached: the signature blob carries no content, and the signed
        /// bytes must be supplied by a later CryptMsgUpdate call.
        /// </summary>
        private const Int32 CMSG_DETACHED_FLAG = 0x00000004;

        /// <summary>
        /// Parameter IDs for CryptMsgGetParam: the signer count, the embedded certificate count,
        /// and one certificate's encoded bytes at a given index.
        /// </summary>
        private const Int32 CMSG_SIGNER_COUNT_PARAM = 5;
        private const Int32 CMSG_CERT_COUNT_PARAM = 11;
        private const Int32 CMSG_CERT_PARAM = 12;

        /// <summary>
        /// Name options for CertGetNameString: return the name in RDN string form, and with the
        /// issuer flag read the issuer's name instead of the subject's.
        /// </summary>
        private const Int32 CERT_NAME_RDN_TYPE = 2;
        private const Int32 CERT_NAME_ISSUER_FLAG = 1;

        /// <summary>
        /// CryptMsgControl request that checks the message signature against the public key in a
        /// CERT_INFO.
        /// </summary>
        private const Int32 CMSG_CTRL_VERIFY_SIGNATURE = 1;

        /// <summary>
        /// Returns a message handle, or IntPtr.Zero on failure; the handle must be closed with
        /// CryptMsgClose.
        /// </summary>
        [DllImport("crypt32.dll", SetLastError = true)]
        private static extern IntPtr CryptMsgOpenToDecode(
            UInt32 dwMsgEncodingType,
            UInt32 dwFlags,
            UInt32 dwMsgType,
            IntPtr hCryptProv,
            IntPtr pRecipientInfo,
            IntPtr pStreamInfo);

        /// <summary>
        /// Overload that takes a raw native buffer pointer.
        /// </summary>
        [DllImport("crypt32.dll", SetLastError = true)]
		private static extern bool CryptMsgGetParam(
			IntPtr hCryptMsg,
			UInt32 dwParamType,
			Int32 dwIndex,
			IntPtr pvData,
			ref UInt32 pcbData);

		/// <summary>
		/// Overload that fills a managed byte array; calling it with a too-small buffer reports the
		/// required size through pcbData.
		/// </summary>
		[DllImport("crypt32.dll", SetLastError = true)]
		private static extern bool CryptMsgGetParam(
			IntPtr hCryptMsg,
			UInt32 dwParamType,
			Int32 dwIndex,
			[Out][In] Byte[] pvData,
			ref Int32 pcbData);

		/// <summary>
		/// Overload that reads a single 32-bit value, used for the signer and certificate counts.
		/// </summary>
		[DllImport("crypt32.dll", SetLastError = true)]
		private static extern bool CryptMsgGetParam(
			IntPtr hCryptMsg,
			UInt32 dwParamType,
			Int32 dwIndex,
			ref Int32 pvData,
			ref Int32 pcbData);

        [DllImport("crypt32.dll", SetLastError = true)]
        private static extern bool CryptMsgUpdate(
            IntPtr hCryptMsg,
            Byte[] pbData,
            Int32 cbData,
            Boolean fFinal);

        [DllImport("crypt32.dll", SetLastError = true)]
        private static extern Boolean CryptMsgClose(IntPtr hCryptMsg);


        /// <summary>
        /// Builds a certificate context from DER bytes; a non-zero result must be released with
        /// CertFreeCertificateContext.
        /// </summary>
        [DllImport("crypt32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        private static extern IntPtr CertCreateCertificateContext(
            int dwCertEncodingType,
            byte[] pbCertEncoded,
            int cbCertEncoded);

        [DllImport("crypt32.dll")]
        private static extern bool CertFreeCertificateContext(
            IntPtr pCertContext);

		[DllImport("crypt32.dll", SetLastError = true)]
		private static extern bool CryptMsgControl(
			IntPtr hCryptMsg,
			Int32 dwFlags,
			Int32 dwCtrlType,
			IntPtr pvCtrlPara);

		/// <summary>
		/// Overload with a pointer buffer, used with IntPtr.Zero and a size of 0 to ask for the
		/// required length in characters, terminator included.
		/// </summary>
		[DllImport("crypt32.dll", SetLastError = true, CharSet = CharSet.Auto)]
        private static extern uint CertGetNameString(
		   IntPtr pCertContext,
		   uint lType,
		   uint lFlags,
		   IntPtr pTypeParameter,
		   IntPtr pszNameString,
		   uint cchNameString);

        /// <summary>
        /// Overload that writes the name into a StringBuilder, whose capacity is taken from the
        /// earlier size query.
        /// </summary>
        [DllImport("crypt32.dll", SetLastError = true, CharSet = CharSet.Auto)]
        private static extern uint CertGetNameString(
           IntPtr pCertContext,
           uint lType,
           uint lFlags,
           IntPtr pTypeParameter,
           StringBuilder pszNameString,
           uint cchNameString);

        /// <summary>
        /// Managed mirror of the native certificate context, read with Marshal.PtrToStructure; only
        /// pCertInfo is used.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct CERT_CONTEXT
        {
            public uint dwCertEncodingType;
            public IntPtr pbCertEncoded;
            public uint cbCertEncoded;
            public IntPtr pCertInfo;
            public IntPtr hCertStore;
        }

       
        #endregion Externs

        /// <summary>
        /// Runs once before the class is first used, so the XmlSigning category association is made
        /// before any call traces.
        /// </summary>
        static Cryptography()
        {
            Tracer.AddCategoryAssociation(typeof(Cryptography), "XmlSigning");
        }

		/// <summary>
		/// Verify the authenticity of the metadata
		/// </summary>
		/// <returns>True if valid</returns>
        public static bool IsContentSigned(string content, string signature)
        {
            bool contentIsSigned = false;

            // An exception thrown by the check goes to ExceptionHandler.HandleException instead of
            // leaving this try, and the result stays false.
            try
            {
                if (IsValidELROVANContent(content, signature))
                {
                    contentIsSigned = true;

                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }

            return contentIsSigned;
        }

        /// <summary>
        /// Returns true only when every step below succeeds. Each failed native call, count
        /// mismatch or failed name check returns false at once, and the finally block releases
        /// whatever handles are open.
        /// </summary>
        private static bool IsValidELROVANContent(string content, string signature)
        {
            bool processWorks = false;
            IntPtr hDecodedMsg = IntPtr.Zero;
            IntPtr hCertEngine = System.IntPtr.Zero;

            try
            {
                Byte[] pbContent = null;
                Byte[] pbDecodedMsg = null;
                String hash = String.Empty;

                String issuer = String.Empty;

                // Get a hCryptMsg by calling CryptMsgOpenToDecode.
                Tracer.TraceDebug("Getting the prepare the CryptMsgOpenToDecode");
                // Message type 0 lets crypt32 read the type from the encoded message itself.
                hDecodedMsg = CryptMsgOpenToDecode(
                   X509_ASN_ENCODING | PKCS_7_ASN_ENCODING,    // Encoding type.
                   CMSG_DETACHED_FLAG,                         // Flags.
                   0,                                          // Message type (get from message)
                   IntPtr.Zero,                                // Cryptographic provider.
                   IntPtr.Zero,                                // Recipient information.
                   IntPtr.Zero);                               // Stream information (not used).
                if (hDecodedMsg == IntPtr.Zero)
                {
                    return false;
                }
                else
                    Tracer.TraceDebug("CryptMsgOpenToDecode has completed successfully");

                // A malformed base64 string throws FormatException here, which the catch below
                // turns into a false result.
                pbDecodedMsg = Convert.FromBase64String(signature);
                Tracer.TraceDebug("Decode A signature message");
                // The encoded signature goes in first, with fFinal true. Because the handle was
                // opened as detached, the next update is treated as the signed content.
                processWorks = CryptMsgUpdate(hDecodedMsg, pbDecodedMsg, pbDecodedMsg.Length, true);
                if (!processWorks)
                {
                    Win32Exception exception = new Win32Exception(Marshal.GetLastWin32Error());
                    hash = exception.Message; return false;
                }

                Tracer.TraceDebug("CryptMsgUpdate has completed successfully");
                // The content is signed as UTF-16 little-endian, so the signature must have been
                // made over those bytes. For example, "AB" becomes 4 bytes: 41 00 42 00.
                pbContent = System.Text.Encoding.Unicode.GetBytes(content);
                Tracer.TraceDebug("Encode source to binary");
                processWorks = CryptMsgUpdate(hDecodedMsg, pbContent, pbContent.Length, true);
                if (!processWorks)
                {
                    Win32Exception exception = new Win32Exception(Marshal.GetLastWin32Error());
                    hash = exception.Message; return false;
                }
                Tracer.TraceDebug("CryptMsgUpdate has completed successfully");

                Int32 cSignerCertificates = 0;
                // The size in bytes of the Int32 that receives the count.
                Int32 cbCount = 4;

                Tracer.TraceDebug("Get the number of signer certificates.");
                processWorks = CryptMsgGetParam(
                    hDecodedMsg,               // Handle to the message.
                    CMSG_SIGNER_COUNT_PARAM,   // Parameter type.
                    0,
                    ref cSignerCertificates,  // Receives the count.
                    ref cbCount);             // Size of the value.

                if (!processWorks)
                {
                    Win32Exception exception = new Win32Exception(Marshal.GetLastWin32Error());
                    hash = exception.Message;
                    return false;
                }

                // Exactly one signer is required; messages with zero or with several signers are
                // rejected.
                if (cSignerCertificates != 1)
                    return false;

                Tracer.TraceDebug("Quering CryptMsgGetParam completed successfully!!");

                Int32 cCertificates = 0;
                Int32 cbCertificates = 4;

                Tracer.TraceDebug("Get the number of certificates.");
                processWorks = CryptMsgGetParam(hDecodedMsg, CMSG_CERT_COUNT_PARAM, 0, ref cCertificates, ref cbCertificates);
                if (!processWorks)
                {
                    Win32Exception exception = new Win32Exception(Marshal.GetLastWin32Error());
                    hash = exception.Message;
                    return false;
                }
                Tracer.TraceDebug("Quering CryptMsgGetParam completed successfully!!");

                // With no embedded certificates there is nothing to verify the signature with, so
                // the check fails.
                if (cCertificates <= 0)
                    return false;

                bool verified = false;
                int i = 0;

                {
                    // Tries each embedded certificate in turn. The first one whose public key
                    // verifies the signature ends the loop, and hCertEngine keeps that
                    // certificate's context for the issuer, chain and subject checks that follow.
                    for (i = 0; (i < cCertificates); i++)
                    {
                        Byte[] pbCert = new Byte[1];

                        // Now that a signature certificate was found, the handle to the certificate must be retrieved.
                        // it must be verified that the certificate can be verified.
                        Int32 cCertCount = 0;

                        Tracer.TraceDebug("Get a handle to the certificate.");
                        // With a size of 0, this first call fails and writes the certificate's
                        // true length into cCertCount. The buffer is then resized to that length
                        // and the call repeated.
                        processWorks = CryptMsgGetParam(hDecodedMsg, CMSG_CERT_PARAM, i, pbCert, ref cCertCount);
                        if (!processWorks)
                        {
                            if (cCertCount > 0)
                            {
                                pbCert = new Byte[cCertCount];

                                processWorks = CryptMsgGetParam(hDecodedMsg, CMSG_CERT_PARAM, i, pbCert, ref cCertCount);
                            }

                            if (!processWorks)
                            {
                                Win32Exception exception = new Win32Exception(Marshal.GetLastWin32Error());
                                hash = exception.Message;
                                return false;
                            }
                        }

                        Tracer.TraceDebug("Quering CryptMsgGetParam completed successfully!!");
                        Tracer.TraceDebug("Continue on cert");
                        // cCertCount now holds the exact DER length written into pbCert.
                        hCertEngine = CertCreateCertificateContext(X509_ASN_ENCODING | PKCS_7_ASN_ENCODING, pbCert, cCertCount);
                        if (System.IntPtr.Zero == hCertEngine)
                        {
                            Win32Exception exception = new Win32Exception(Marshal.GetLastWin32Error());
                            hash = exception.Message;
                            return false;
                        }
                        else
                        {
                            Tracer.TraceDebug("Get the pointer to Cert context");
                            Tracer.TraceDebug("Read the certificate context");
                            // pCertInfo points into the native context, so it stays valid only
                            // until hCertEngine is freed.
                            CERT_CONTEXT certContext = (CERT_CONTEXT)Marshal.PtrToStructure(hCertEngine, typeof(CERT_CONTEXT));
                            Tracer.TraceDebug("Verify the detached signature.");
                            if (hCertEngine != IntPtr.Zero)
                                verified = CryptMsgControl(hDecodedMsg, 0, CMSG_CTRL_VERIFY_SIGNATURE, certContext.pCertInfo);
                        }

                        // A certificate that did not verify is freed here and its handle cleared,
                        // so the next iteration starts without a stale context.
                        if (!verified)
                        {
                            if (hCertEngine != IntPtr.Zero)
                            {
                                CertFreeCertificateContext(hCertEngine);
                                hCertEngine = IntPtr.Zero;
                            }
                        }
                        if (verified)
                            break;
                    }

                    // If no certificate verified the signature, the last Win32 error text is
                    // traced and the check fails.
                    if (!verified)
                    {
                        Win32Exception exception = new Win32Exception(Marshal.GetLastWin32Error());
                        hash = exception.Message;
                        Tracer.TraceDebug(String.Format("Signed content not verified!! {0}", hash));
                        return false;
                    }
                    Tracer.TraceDebug("Signed content verified successfully");
                }

                Tracer.TraceDebug("Start retrieving the issuer from the certificate");
                // Two-step pattern: the first call returns the needed length with its terminator,
                // and the second fills a buffer of that capacity. A zero count from either call
                // ends with false.
                UInt32 pszNameStringLengthIssuer = CertGetNameString(hCertEngine, CERT_NAME_RDN_TYPE, CERT_NAME_ISSUER_FLAG, IntPtr.Zero, IntPtr.Zero, 0);
                if (pszNameStringLengthIssuer == 0)
				{
					return false;
				}

				StringBuilder pszNameStringIssuer = new StringBuilder((int)pszNameStringLengthIssuer);
                pszNameStringLengthIssuer = CertGetNameString(hCertEngine, CERT_NAME_RDN_TYPE, CERT_NAME_ISSUER_FLAG, IntPtr.Zero, pszNameStringIssuer, (uint)pszNameStringIssuer.Capacity);
				if (pszNameStringLengthIssuer == 0)
				{
					return false;
				}

				// Fixed list of accepted issuer names.
				List<string> trustedIssuers = new List<string>
                {
					"ELROVAN Software",
					"EvteTo",
                    "Citrix",
                    "Software Reliability Foundation",
					"Software Reliability Foundation Test",
					"Trusted Signing Authority"
				};

				issuer = pszNameStringIssuer.ToString();

                Tracer.TraceDebug(String.Format("Issuer from temp file --> {0}", issuer));

                // Uses a case-sensitive substring match, so an issuer string that contains a
                // listed name anywhere in its RDN text passes. A name that differs only in case
                // fails.
                if (!trustedIssuers.Any(trustedIssuer => issuer.ToString().Contains(trustedIssuer)))
                    return false;                

                // The signer certificate must chain to a trusted root
                var chain = new X509Chain();
                // Revocation is not checked, and expired or not-yet-valid certificates do not fail
                // the chain. The chain must still build to a root that the machine trusts.
                chain.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;
                chain.ChainPolicy.VerificationFlags = X509VerificationFlags.IgnoreNotTimeValid;
                if (!chain.Build(new X509Certificate2(hCertEngine)))
                    return false;

                Tracer.TraceDebug("Retrieving the Signer");

                // Flags of 0 select the subject name instead of the issuer, using the same
                // two-call length pattern as above.
                UInt32 pszNameStringLength = CertGetNameString(hCertEngine, CERT_NAME_RDN_TYPE, 0, IntPtr.Zero, IntPtr.Zero, 0);
                if (pszNameStringLength == 0)
                {
                    return false;
                }

                StringBuilder pszNameString = new StringBuilder((int)pszNameStringLength);
                pszNameStringLength = CertGetNameString(hCertEngine, CERT_NAME_RDN_TYPE, 0, IntPtr.Zero, pszNameString, (uint)pszNameString.Capacity);
                if (pszNameStringLength == 0)
                {
                    return false;
                }

				// The subject name must contain one of two fixed organization strings as a
				// case-sensitive substring; otherwise the check fails.
				string fromCert = pszNameString.ToString();
				Tracer.TraceDebug(String.Format("Signer --> {0}", fromCert));

				// Check the signer of the embedded signature
				if (!fromCert.Contains("Wellanix") && !fromCert.Contains("ELROVAN Software"))
				{
					return false;
				}

				// Reached only after the signature, the signer count, the issuer, the chain and
				// the subject have all passed.
				return true;
            }
            catch (Exception exception)
            {
                // After an exception the handler runs, and execution falls through to the final
                // return false once the finally block has run.
                ExceptionHandler.HandleException(exception);
            }
            finally
            {
                // Runs on every exit path, including early returns. Each handle is closed only if
                // set, and clearing it to zero keeps it from being freed twice.
                if (hDecodedMsg != IntPtr.Zero)
                {
                    CryptMsgClose(hDecodedMsg);
                    hDecodedMsg = IntPtr.Zero;
                }

                if (hCertEngine != IntPtr.Zero)
                {
                    CertFreeCertificateContext(hCertEngine);
                    hCertEngine = IntPtr.Zero;
                }
            }

            //The signature or signer is not trusted
            return false;
        }
    }
}
