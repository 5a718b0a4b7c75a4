/*
 * Checks whether a string carries a valid detached PKCS#7 signature from an accepted signer,
 * calling Windows crypt32 through P/Invoke. The public entry hands off to a private routine that
 * decodes the base64 signature into a crypt message, feeds it the content, requires exactly one
 * signer, and tries each embedded certificate until one verifies the signature. That certificate
 * must then build a chain, have an issuer name containing one of a fixed list of authority names,
 * and have a subject name containing one of two fixed names. The native message handle and
 * certificate context are shared across these steps and released in a finally block. Any failed
 * step or exception yields false.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using System.Text;
namespace GalvoMex.Obsolete.XmlSigning {
public static class Cryptography {
  /// <summary>
  /// Mirrors the native certificate context layout so Marshal.PtrToStructure can read it. Only
  /// pCertInfo is used, handed to CryptMsgControl as the candidate signer's certificate info.
  /// </summary>
  private struct CERT_CONTEXT {
    public uint dwCertEncodingType;
    public System.IntPtr pbCertEncoded;
    public uint cbCertEncoded;
    public System.IntPtr pCertInfo;
    public System.IntPtr hCertStore;
  }
  /// <summary>
  /// The two encoding flags are ORed together when opening the message and when creating
  /// certificate contexts.
  /// </summary>
  private const int PKCS_7_ASN_ENCODING = 65536;
  private const int X509_ASN_ENCODING = 1;
  /// <summary>
  /// Detached means the signed content is not inside the signature blob and must be fed to the
  /// message separately, after the signature.
  /// </summary>
  private const int CMSG_DETACHED_FLAG = 4;
  private const int CMSG_SIGNER_COUNT_PARAM = 5;
  private const int CMSG_CERT_COUNT_PARAM = 11;
  private const int CMSG_CERT_PARAM = 12;
  private const int CERT_NAME_RDN_TYPE = 2;
  private const int CERT_NAME_ISSUER_FLAG = 1;
  private const int CMSG_CTRL_VERIFY_SIGNATURE = 1;
  [DllImport("crypt32.dll", SetLastError = true)]
  private static extern System.IntPtr CryptMsgOpenToDecode(uint dwMsgEncodingType, uint dwFlags, uint dwMsgType, System.IntPtr hCryptProv, System.IntPtr pRecipientInfo, System.IntPtr pStreamInfo);
  /// <summary>
  /// The CryptMsgGetParam overloads marshal the output differently: a raw pointer, a byte buffer
  /// for certificate bytes, or a ref int for the signer and certificate counts.
  /// </summary>
  [DllImport("crypt32.dll", SetLastError = true)]
  private static extern bool CryptMsgGetParam(System.IntPtr hCryptMsg, uint dwParamType, int dwIndex, IntPtr pvData, ref uint pcbData);
  [DllImport("crypt32.dll", SetLastError = true)]
  private static extern bool CryptMsgGetParam(System.IntPtr hCryptMsg, uint dwParamType, int dwIndex, [Out(), In] byte[] pvData, ref int pcbData);
  [DllImport("crypt32.dll", SetLastError = true)]
  private static extern bool CryptMsgGetParam(System.IntPtr hCryptMsg, uint dwParamType, int dwIndex, ref int pvData, ref int pcbData);
  [DllImport("crypt32.dll", SetLastError = true)]
  private static extern bool CryptMsgUpdate(System.IntPtr hCryptMsg, byte[] pbData, int cbData, bool fFinal);
  [DllImport("crypt32.dll", SetLastError = true)]
  private static extern bool CryptMsgClose(System.IntPtr hCryptMsg);
  [DllImport("crypt32.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
  private static extern System.IntPtr CertCreateCertificateContext(int dwCertEncodingType, byte[] pbCertEncoded, int cbCertEncoded);
  [DllImport("crypt32.dll")]
  private static extern bool CertFreeCertificateContext(System.IntPtr pCertContext);
  [DllImport("crypt32.dll", SetLastError = true)]
  private static extern bool CryptMsgControl(System.IntPtr hCryptMsg, int dwFlags, int dwCtrlType, System.IntPtr pvCtrlPara);
  /// <summary>
  /// With a null buffer and zero length, CertGetNameString only reports the size needed; the
  /// StringBuilder overload receives the name itself.
  /// </summary>
  [DllImport("crypt32.dll", SetLastError = true, CharSet = CharSet.Auto)]
  private static extern uint CertGetNameString(System.IntPtr pCertContext, uint lType, uint lFlags, System.IntPtr pTypeParameter, System.IntPtr pszNameString, uint cchNameString);
  [DllImport("crypt32.dll", SetLastError = true, CharSet = CharSet.Auto)]
  private static extern uint CertGetNameString(System.IntPtr pCertContext, uint lType, uint lFlags, System.IntPtr pTypeParameter, StringBuilder pszNameString, uint cchNameString);
  /// <summary>
  /// Registers the class under a trace category before any member runs, so Tracer output from these
  /// methods is grouped together.
  /// </summary>
  static Cryptography (  ) {
    Tracer.AddCategoryAssociation(typeof(Cryptography), "ObsoleteXmlSigning");
  }
  ///<summary>
  ///Determines whether a SIGNATURE and a body of content are ELROVAN signed
  ///</summary>
  ///<returns>Whether the signed by ELROVAN</returns>
  ///<param name="content">Body of content to check (e.g. memberlist xml)</param>
  ///<param name="signature">Signature to check</param>
  public static bool IsContentSigned(string content, string signature) {
    var ret = default(bool);
    try {
      var isValid = IsValidELROVANContent(content, signature);
      if (isValid) {
        ret = true;
      }
    } catch (Exception ex) {
      ExceptionHandler.HandleException(ex);
    }
    return ret;
  }
  /// <summary>
  /// Early returns inside the try still run the finally. Exceptions, such as a non-base64 signature
  /// or null content, go to the handler and leave the result false.
  /// </summary>
  private static bool IsValidELROVANContent(string content, string signature) {
    var checkValid = false;
    IntPtr hCryptMsg = IntPtr.Zero;
    IntPtr pCertContext = IntPtr.Zero;
    string message = string.Empty;
    string issuer = string.Empty;
    try { byte[] bSignature = null;
      // The do/while(false) only scopes the steps. Each failing step returns false, and only
      // reaching the end sets checkValid.
      do {
        Tracer.TraceDebug("Attempting to get handle to open cryptmsg for content validation");
        hCryptMsg = CryptMsgOpenToDecode(PKCS_7_ASN_ENCODING | X509_ASN_ENCODING, CMSG_DETACHED_FLAG, 0, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero);
        var valid = !((hCryptMsg == IntPtr.Zero));
        if (!valid) {
          return false;
        }
        Tracer.TraceDebug("Acquired handle for decoding message");
        bSignature = System.Convert.FromBase64String(signature);
        bool bRet = default(bool);
        Tracer.TraceDebug("Attempting to update cryptmsg with the signature");
        bRet = CryptMsgUpdate(hCryptMsg, bSignature, bSignature.Length, true);
        var invalid = !bRet;
        if (invalid) {
          message = (new Win32Exception(Marshal.GetLastWin32Error())).Message;
          return false;
        }
        Tracer.TraceDebug("Crypt message handle updated with signature");
        byte[] bContent = null;
        // The content is verified as UTF-16 little-endian bytes. A signature made over the same
        // text encoded as UTF-8 hashes different bytes and fails.
        bContent = System.Text.Encoding.Unicode.GetBytes(content);
        Tracer.TraceDebug("Attempting to update cryptmsg with the object content");
        bRet = CryptMsgUpdate(hCryptMsg, bContent, bContent.Length, true);
        var invalid1 = !bRet;
        if (invalid1) {
          message = (new Win32Exception(Marshal.GetLastWin32Error())).Message;
          return false;
        }
        Tracer.TraceDebug("Crypt message handle updated with signature");
        var dwSignerCount = 0;
        var dwSignerCountLen = 4;
        Tracer.TraceDebug("Attempting to get count of signers");
        bRet = CryptMsgGetParam(hCryptMsg, CMSG_SIGNER_COUNT_PARAM, 0, ref dwSignerCount, ref dwSignerCountLen);
        invalid1 = !bRet;
        if (invalid1) {
          message = (new Win32Exception(Marshal.GetLastWin32Error())).Message;
          return false;
        }
        // Exactly one signer is required. A message with zero or two signers is rejected, even if
        // one of the signatures would verify.
        var invalid2 = dwSignerCount != 1;
        if (invalid2) {
          return false;
        }
        Tracer.TraceDebug("Got a signer count of 1");
        var dwCertCount = 0;
        var dwCertCountLen = 4;
        Tracer.TraceDebug("Attempting to get the count of the certificates");
        bRet = CryptMsgGetParam(hCryptMsg, CMSG_CERT_COUNT_PARAM, 0, ref dwCertCount, ref dwCertCountLen);
        invalid1 = !bRet;
        if (invalid1) {
          message = (new Win32Exception(Marshal.GetLastWin32Error())).Message;
          return false;
        }
        Tracer.TraceDebug("Got a signer count of 1");
        // With no embedded certificates there is nothing to verify against.
        invalid2 = dwCertCount <= 0;
        if (invalid2) {
          return false;
        }
        var check = false;
        var iSign = 0;
        // Embedded certificates are tried in order as the signer, and the loop stops at the first
        // whose key verifies. For example, with three certificates where the second matches, the
        // first context is freed and the second is kept.
        for (iSign = 0; (iSign <= (dwCertCount - 1)); iSign++) {
          // The first call passes a size of zero, so it fails and writes the needed size into
          // dwData. The buffer is then resized and the call repeated to fetch the certificate
          // bytes.
          byte[] pvData = new byte[1];
          var dwData = 0;
          Tracer.TraceDebug("Attempting to get signing certificate");
          bRet = CryptMsgGetParam(hCryptMsg, CMSG_CERT_PARAM, iSign, pvData, ref dwData);
          var valid1 = !bRet;
          if (valid1) {
            invalid = dwData > 0;
            if (invalid) {
              pvData = new byte[dwData];
              bRet = CryptMsgGetParam(hCryptMsg, CMSG_CERT_PARAM, iSign, pvData, ref dwData);
            }
            invalid1 = !bRet;
            if (invalid1) {
              message = (new Win32Exception(Marshal.GetLastWin32Error())).Message;
              return false;
            }
          }
          Tracer.TraceDebug("Got a signer count of 1");
          Tracer.TraceDebug("Attempting to use first cert in list");
          // This context stays in pCertContext only if its key verifies; otherwise it is freed
          // before the next iteration.
          pCertContext = CertCreateCertificateContext(PKCS_7_ASN_ENCODING | X509_ASN_ENCODING, pvData, dwData);
          var invalid3 = (IntPtr.Zero == pCertContext);
          if (invalid3) {
            message = (new Win32Exception(Marshal.GetLastWin32Error())).Message;
            return false;
          }
          Tracer.TraceDebug("First cert retrieved without error");
          Tracer.TraceDebug("Converted word cert to readable format");
          var cert = new CERT_CONTEXT();
          cert = ((CERT_CONTEXT)(Marshal.PtrToStructure(pCertContext, typeof(CERT_CONTEXT))));
          Tracer.TraceDebug("Attempting to check cert signature in message");
          check = CryptMsgControl(hCryptMsg, 0, CMSG_CTRL_VERIFY_SIGNATURE, cert.pCertInfo);
          if (!check) {
            if (!(pCertContext == IntPtr.Zero)) {
              CertFreeCertificateContext(pCertContext);
              pCertContext = IntPtr.Zero;
            }
          }
          if (check) {
            break;
          }
        }
        // If no certificate matched, the last Win32 error is captured for the trace message.
        invalid = !check;
        if (invalid) {
          message = (new Win32Exception(Marshal.GetLastWin32Error())).Message;
          Tracer.TraceDebug($"Reporting back content was not signed by Google: {message}");
          return false;
        }
        Tracer.TraceDebug("Content was signed by google");
        Tracer.TraceDebug("Attempting to build certificate chain for signer");
        // The chain must build up to a root authority. Revocation is not checked, and certificates
        // outside their validity period are not rejected on time alone.
        var signerCert = new X509Certificate2(pCertContext);
        var chain = new X509Chain();
        try {
          chain.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;
          chain.ChainPolicy.VerificationFlags = X509VerificationFlags.IgnoreNotTimeValid;
          if (!chain.Build(signerCert)) {
            Tracer.TraceDebug("Signer certificate chain could not be built to a root authority");
            return false;
          }
        } finally {
          chain.Reset();
          signerCert.Reset();
        }
        // Anonymous holder for the issuer name, used only in the trace message.
        var i = new {
          issuer = string.Empty
        };
        Tracer.TraceDebug("Attempting to get length of string builder for issuer name");
        // The returned size includes the terminating null. Zero means the name could not be read.
        var dwLen = CertGetNameString(pCertContext, CERT_NAME_RDN_TYPE, CERT_NAME_ISSUER_FLAG, IntPtr.Zero, IntPtr.Zero, 0);
        invalid = dwLen == 0;
        if (invalid) {
          return false;
        }
        // Allocate the buffer.
        StringBuilder sNameissuer = new StringBuilder(((int)(dwLen)));
        dwLen = CertGetNameString(pCertContext, CERT_NAME_RDN_TYPE, CERT_NAME_ISSUER_FLAG, IntPtr.Zero, sNameissuer, (uint)sNameissuer.Capacity);
        invalid1 = (dwLen == 0);
        if (invalid1) {
          return false;
        }
        // Substring match: the issuer passes if its full RDN string contains any listed name
        // anywhere, not only as an exact common name.
        var trustedIssuers = new List<string> {
          "DigiCert EV Code Signing CA",
          "GeoTrust EV Code Signing CA",
          "Symantec Class 3 Code Signing CA",
          "VeriSign Class 3 Code Signing CA",
          "Go Daddy Secure Certificate Authority",
          "Go Daddy Class 2 Certification Authority"
        };
        i = new {
          issuer = sNameissuer.ToString()
        };
        Tracer.TraceDebug($"Valid issuer of {i.issuer}");
        var trusted = false;
        foreach (var trustedIssuer in trustedIssuers) {
          if (sNameissuer.ToString().Contains(trustedIssuer)) {
            trusted = true;
            break;
          }
        }
        var invalid4 = !trusted;
        if (invalid4) {
          return false;
        }
        Tracer.TraceDebug("Attempting to get length of string builder for subject name");
        // Flag 0 asks for the subject name instead of the issuer name.
        dwLen = CertGetNameString(pCertContext, CERT_NAME_RDN_TYPE, 0, IntPtr.Zero, IntPtr.Zero, 0);
        invalid = dwLen == 0;
        if (invalid) {
          return false;
        }
        // Allocate the buffer.
        StringBuilder sNameSubject = new StringBuilder(((int)(dwLen)));
        dwLen = CertGetNameString(pCertContext, CERT_NAME_RDN_TYPE, 0, IntPtr.Zero, sNameSubject, (uint)sNameSubject.Capacity);
        invalid1 = (dwLen == 0);
        if (invalid1) {
          return false;
        }
        Tracer.TraceDebug($"Subject Name: {sNameSubject.ToString()}");
        // The subject must contain one of two fixed names, matched case-sensitively. The
        // non-short-circuit | runs both Contains calls but gives the same result as ||.
        var match = (sNameSubject.ToString().Contains("Google") | sNameSubject.ToString().Contains("Blackfoot"));
        invalid = !match;
        if (invalid) {
          return false;
        }
        // Reached only after the signature, chain, issuer and subject checks all pass.
        checkValid = true;
      }
                while (false);
    } catch (Exception ex) { ExceptionHandler.HandleException(ex); } finally {
      // Runs on every exit path, including early returns and exceptions. Each handle is released
      // once and then zeroed.
      var invalid = hCryptMsg != IntPtr.Zero;
      if (invalid) {
        CryptMsgClose(hCryptMsg);
        hCryptMsg = IntPtr.Zero;
      }
      var invalid1 = pCertContext != IntPtr.Zero;
      if (invalid1) {
        CertFreeCertificateContext(pCertContext);
        pCertContext = IntPtr.Zero;
      }
    }
    return checkValid;
  }
}
}
