/*
 * Manages X.509 certificates in the current user's stores and uses them to sign and verify XML
 * with enveloped XML-DSig signatures. A certificate can be picked in the Windows selection dialog
 * and passed to SignXml, which appends the signature to the root element; for signing, the choice
 * is limited to certificates holding a private key. VerifySignature checks the first Signature
 * element against its embedded key. It can then look up that certificate's thumbprint in a named
 * store to report whether its private key is present there.
 */
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using System.Security.Cryptography.X509Certificates;
using System.Xml;
using GalvoMex.Diagnostics;

namespace GalvoMex.Security
{
    public partial class X509CertificateHelper : Singleton<X509CertificateHelper>
    {
        public class CertificateSignature
        {
            public byte[] SignatureData { get; set; }

            public KeyInfoX509Data SignerInfo { get; set; }
        }

        /// <summary>
        /// These are Win32 flags for CertUnregisterSystemStore; OR-ed together, they select the
        /// current user's store location and ask for the store to be deleted, not just
        /// unregistered.
        /// </summary>
        const int CERT_STORE_DELETE_FLAG = 0x00000010;
        const int CERT_SYSTEM_STORE_CURRENT_USER = 0x00010000;

        [System.Runtime.InteropServices.DllImport("Crypt32.dll", SetLastError = true, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        private static extern uint CertUnregisterSystemStore(string pvSystemStoreName, uint dwFlags);

        static X509CertificateHelper()
        {
            Tracer.AddCategoryAssociation(typeof(X509CertificateHelper), "");
        }
        protected X509CertificateHelper()
        {
        }

		public void RemoveCertificateStore(string storeName)
		{
			var result = CertUnregisterSystemStore(storeName, CERT_SYSTEM_STORE_CURRENT_USER |
				                 CERT_STORE_DELETE_FLAG);
		}

		public void CreateCertificateStore(string storeName)
		{
            X509Store store;

            store = new X509Store(storeName, StoreLocation.CurrentUser);
            // Opening read-write without OpenExistingOnly creates the store if it does not exist
            // yet, and it is closed straight away, so this call only ensures the store exists.
            store.Open(OpenFlags.ReadWrite);
            
            store.Close();
		}

		public Result TrySelectCertificate(string storeName, string title, string message, bool onlyValid, bool forSigning, out X509Certificate2 certificate )
		{
			Result result = null;
			certificate = null;
			X509Store store = null;

			try
			{
				store = new X509Store(storeName, StoreLocation.CurrentUser);
				// OpenExistingOnly makes a missing store throw instead of being created, and the
				// catch below turns that into a FailedResult.
				store.Open(OpenFlags.OpenExistingOnly | OpenFlags.ReadOnly);

				// This keeps certificates whose validity period covers the current time; when
				// onlyValid is true, Find also drops those that fail chain validation.
				X509Certificate2Collection valid = store.Certificates.Find(X509FindType.FindByTimeValid, DateTime.Now, onlyValid);

				X509Certificate2Collection inspected;

				if (forSigning)
				{
					inspected = new X509Certificate2Collection();

					foreach (X509Certificate2 cert in valid)
					{
						if (cert.HasPrivateKey)
						{
							inspected.Add(cert);
						}
					}
				}
				else
				{
					inspected = valid;
				}


				// An empty selection from the picker means the user closed it without choosing.
				X509Certificate2Collection selection = X509Certificate2UI.SelectFromCollection(inspected, title, message, X509SelectionFlag.SingleSelection);
				if (selection.Count > 0)
				{
					X509Certificate2 cert = selection[0];

					certificate = cert;
					result = Result.OKResult;
				}
				else
				{
					result = new FailedResult( $"User canceled selecting certificate for saving by the Active Directory GPO Scripts Editor.");
				}

			}
			catch (Exception ex)
			{
				result = new FailedResult(ex);
			}
			finally
			{
				if (store != null)
				{
					try
					{
						store.Close();
					}
					catch (Exception Ex)
					{
					}
				}
			}

			return result;
		}

		public void SignXml(XmlDocument xmlDocumentToSign, X509Certificate2 certificate)
		{
			SignedXml signedXml = new SignedXml(xmlDocumentToSign);

            Reference messageReference = new Reference();

            // An empty URI references the whole document, and the enveloped transform leaves the
            // Signature element out of the digest, so it can be appended inside the signed
            // document afterwards.
            messageReference.Uri = "";

            // Add an enveloped transformation to the reference.
            XmlDsigEnvelopedSignatureTransform enveloped = new XmlDsigEnvelopedSignatureTransform();

            messageReference.AddTransform(enveloped);

            // Add the reference to the SignedXml object.
            signedXml.AddReference(messageReference);

            // Add an X509Data KeyInfo (helps recipient find key to validate).
            KeyInfo keyInfo = new KeyInfo();
            keyInfo.AddClause(new KeyInfoX509Data(certificate));


            signedXml.KeyInfo = keyInfo;

            // The certificate must carry a private key, such as one picked by TrySelectCertificate
            // with forSigning set.
            signedXml.SigningKey = certificate.PrivateKey;

			// Compute the signature.
			signedXml.ComputeSignature();
			// Get the XML representation of the signature and save
			// it to an XmlElement object.
			XmlElement xmlSignature = signedXml.GetXml();

            // Append the element to the XML document.
            xmlDocumentToSign.DocumentElement.AppendChild(xmlDocumentToSign.ImportNode(xmlSignature, true));

        }


		/// <summary>
		/// Verifies the message of the supplied xml document has a valid digital signature. Although the
		/// X509 certificate used in the signature must be valid, since the files are expected to be signed
		/// with internally generated certificates, this check result can be omitted.
		/// </summary>
		public bool VerifySignature(XmlDocument xmlDocumentToVerify)
        {
            // With no store name, the private-key lookup is skipped, so only the signature check
            // decides the result.
            return VerifySignature(xmlDocumentToVerify, null, out var _);
        }

		public bool VerifySignature(XmlDocument xmlDocumentToVerify, string storeName, out bool privateKeyOnSite)
		{
			bool result;
			privateKeyOnSite = false;

			SignedXml signedXml = new SignedXml(xmlDocumentToVerify);

			XmlNodeList nodeList = xmlDocumentToVerify.GetElementsByTagName("Signature", SignedXml.XmlDsigNamespaceUrl);
			// Only the first Signature element in the XML-DSig namespace is loaded; if there is
			// none, nodeList[0] is null and LoadXml throws.
			signedXml.LoadXml((XmlElement)nodeList[0]);
			// Without arguments, CheckSignature validates against the key in the signature's own
			// KeyInfo, not against any store.
			result = signedXml.CheckSignature();

			if (result && (!String.IsNullOrEmpty(storeName))) {
				System.Collections.IEnumerator e = signedXml.KeyInfo.GetEnumerator();
				if (e.MoveNext()) {
					KeyInfoX509Data keyInfo = (KeyInfoX509Data)e.Current;
					if (keyInfo.Certificates.Count > 0) {
						X509Certificate2 certificate = keyInfo.Certificates[0] as X509Certificate2;
						if (certificate != null) {
							X509Certificate2 certificateWithPrivateKey;
							// privateKeyOnSite only reports whether the local store holds the
							// signer's private key; it never changes the returned result.
							if (TryGetCertificateWithPrivateKey(storeName, certificate.Thumbprint, out certificateWithPrivateKey)) {
								privateKeyOnSite = true;
							}
							else {
								Tracer.TraceInfo("Certificate ({0}) with private key is not present in certificate store '{1}'", certificate.Thumbprint, storeName);
							}
						}
						else {
							Tracer.TraceWarning("first certificate object is not an X509Certificate2 object");
						}

					}
					else {
						Tracer.TraceWarning("No certs to verify signature");
					}
				}
				else {
					Tracer.TraceWarning("No signatures in verification document.");
				}
			} else {
				// This branch is reached when the signature check failed or no store name was
				// given.
				Tracer.TraceWarning("Invalid node count for search key: {0}", SignedXml.XmlDsigNamespaceUrl);
			}
			return result;
		}


        public bool TryGetCertificateWithPrivateKey(string storeName, string thumbprint, out X509Certificate2 certificate)
		{
			bool result = false;
			certificate = null;

			X509Store store = new X509Store(storeName, StoreLocation.CurrentUser);
            try
            {
                store.Open(OpenFlags.OpenExistingOnly | OpenFlags.ReadOnly);
            }
            catch (CryptographicException)
            {
                result = false;
                return result;
            }

            // Because validOnly is false, expired or untrusted certificates still match by
            // thumbprint, and only the first match is then checked for a private key.
            X509Certificate2Collection certificatesFiltered = store.Certificates.Find(X509FindType.FindByThumbprint, thumbprint, false);

			if (certificatesFiltered.Count > 0 && certificatesFiltered[0].HasPrivateKey)
			{
				certificate = certificatesFiltered[0];
				result = true;
			}
            else
            {
                result = false;
            }

            return result;
        }

    }
}
