using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using System.Security.Cryptography.X509Certificates;
using System.Runtime.InteropServices;

namespace GalvoMex.Security
{
	public class X509CertificateHelper : Singleton<X509CertificateHelper>
	{
		#region Properties and Data Members

		const int CERT_SYSTEM_STORE_CURRENT_USER = 0x00010000;
		const int CERT_STORE_DELETE_FLAG         = 0x00000010;

		#endregion // Properties / Data.

		#region Constructors and Destructors

		/// <summary>
		/// Protected constructor for the singleton pattern.
		/// </summary>
		protected X509CertificateHelper() { }

		/// <summary>
		/// Class initializer.
		/// </summary>
		static X509CertificateHelper()
		{
			Tracer.AddCategoryAssociation(typeof(X509CertificateHelper), "CRYP");
		}
		#endregion //Constructors and Destructors

		#region P/Invoke

		[DllImport("crypt32.dll", CharSet = CharSet.Auto, SetLastError = true)]
		static extern uint CertUnregisterSystemStore(string pvSystemStoreName, uint dwFlags);

		#endregion // P/Invoke

		#region Methods

		public void RemoveCertificateStore(string storeName)
		{
			// The flags combine to 0x00010010: the current-user location plus the delete flag,
			// which removes the store.
			uint result = CertUnregisterSystemStore(storeName, (uint)(X509CertificateHelper.CERT_SYSTEM_STORE_CURRENT_USER | X509CertificateHelper.CERT_STORE_DELETE_FLAG));
		}

		public void CreateCertificateStore(string storeName)
		{
			X509Store store = new X509Store(storeName, StoreLocation.CurrentUser);
			// ReadWrite without OpenExistingOnly creates the store if it is absent, so this leaves
			// an empty store behind.
			store.Open(OpenFlags.ReadWrite);
			store.Close();
		}
		/// <summary>
		/// Gets a certificate from the current user's certificate collection within the given store.
		/// </summary>
		/// <param name="storeName">The X509Store to enumerate</param>
		/// <param name="certificate">If successful, this parameter will receive the certificate object.</param>
		public Result TrySelectCertificate(string storeName, string title, string message, bool onlyValid, bool forSigning, out X509Certificate2 certificate)
		{
			Result result = null;
			certificate = null;
			X509Store store = null;
			try {
				store = new X509Store(storeName, StoreLocation.CurrentUser);
				// OpenExistingOnly makes a missing store throw, which turns into a FailedResult
				// instead of creating the store.
				store.Open(OpenFlags.OpenExistingOnly);
				// Certificates outside their validity period are always dropped; onlyValid also
				// requires that the certificate pass chain validation.
				X509Certificate2Collection certificates = store.Certificates.Find(X509FindType.FindByTimeValid, DateTime.Now, onlyValid);

				X509Certificate2Collection workingCollection = null;

				if (forSigning) {
					// Select only certificates with a private key.
					workingCollection = new X509Certificate2Collection();
					foreach (X509Certificate2 certificateEntry in certificates) {
						bool hasPrivateKey = certificateEntry.HasPrivateKey;
						if (hasPrivateKey) {
							workingCollection.Add(certificateEntry);
						}
					}
				}
				else {
					workingCollection = certificates;
				}

				// This opens a modal dialog and needs an interactive desktop. An empty collection
				// or a cancelled dialog gives zero selections.
				X509Certificate2Collection selection = X509Certificate2UI.SelectFromCollection(workingCollection, title, message, X509SelectionFlag.SingleSelection);
				if (selection.Count > 0) {
					X509Certificate2 selectedCertificate = selection[0];
					certificate = selectedCertificate;
					result = Result.OKResult;
				}
				else {
					result = new FailedResult("No certificates were selected");
				}
			}
			catch (Exception ex) {
				result = new FailedResult(ex);
			}
			finally {
				if (store != null) {
					// Close failures are swallowed so that they cannot replace the result already
					// set.
					try { store.Close(); }
					catch (Exception) { }
				}
			}
			return result;
		}

		#endregion // Operations

		/// <summary>
		/// The signing certificate needs a private key. The signature is appended under the
		/// document element, and the enveloped transform excludes it from the digest.
		/// </summary>
		public void SignXml(XmlDocument xmlDocumentToSign, X509Certificate2 certificate)
		{
			// Create a SignedXml object.
			SignedXml signedXml = new SignedXml(xmlDocumentToSign);

			// Add the key to the SignedXml document
			signedXml.SigningKey = certificate.PrivateKey;

			// Create a reference to be signed
			Reference reference = new Reference();
			// An empty Uri references the whole document.
			reference.Uri = "";

			// Add an enveloped transformation to the reference.
			XmlDsigEnvelopedSignatureTransform envelope = new XmlDsigEnvelopedSignatureTransform();
			reference.AddTransform(envelope);

			// Add the reference to the SignedXml object.
			signedXml.AddReference(reference);

			// Include the signer's certificate in the signature.
			KeyInfo keyInfo = new KeyInfo();
			keyInfo.AddClause(new KeyInfoX509Data(certificate));
			signedXml.KeyInfo = keyInfo;

			// Compute the signed XML.
			signedXml.ComputeSignature();

			// Get the XML representation of the signature and save
			// it to an XmlElement object.
			XmlElement xmlDigitalSignature = signedXml.GetXml();

			// Append the element to the XML document.
			xmlDocumentToSign.DocumentElement.AppendChild(xmlDocumentToSign.ImportNode(xmlDigitalSignature, true));
		}

		public class CertificateSignature
		{
			public byte[] SignatureData { get; set; }
			public KeyInfoX509Data SignerInfo { get; set; }
		}

		public bool VerifySignature(XmlDocument xmlDocumentToVerify)
		{
			bool privateKeyOnSite;
			return VerifySignature(xmlDocumentToVerify, null, out privateKeyOnSite);
		}

		public bool VerifySignature(XmlDocument xmlDocumentToVerify, string storeName, out bool privateKeyOnSite)
		{
			bool result;
			privateKeyOnSite = false;

			// Create a new SignedXml object and pass it
			// the XML document class.
			SignedXml signedXml = new SignedXml(xmlDocumentToVerify);

			// Only the first Signature element is checked. With none, nodeList[0] is null and
			// LoadXml throws.
			XmlNodeList nodeList = xmlDocumentToVerify.GetElementsByTagName("Signature", SignedXml.XmlDsigNamespaceUrl);
			// Load the first <signature> node.
			signedXml.LoadXml((XmlElement)nodeList[0]);
			// Check the signature and return the result.
			result = signedXml.CheckSignature();

			// The overload without a store passes null, so privateKeyOnSite stays false there.
			if (result && (!String.IsNullOrEmpty(storeName))) {
				IEnumerator e = signedXml.KeyInfo.GetEnumerator();
				if (e.MoveNext()) {
					//Get the first key from the signature - only one should exist.
					KeyInfoX509Data keyInfo = (KeyInfoX509Data)e.Current;
					if (keyInfo.Certificates.Count > 0) {
						X509Certificate2 certificate = keyInfo.Certificates[0] as X509Certificate2;
						if (certificate != null) {
							X509Certificate2 certificateWithPrivateKey;
							// The certificate is matched by thumbprint, and only the first match
							// is examined.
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
				Tracer.TraceWarning("Invalid node count for search key: {0}", SignedXml.XmlDsigNamespaceUrl);
			}
			return result;
		}

		public bool TryGetCertificateWithPrivateKey(string storeName, string thumbprint, out X509Certificate2 certificate)
		{
			bool result;
			certificate = null;
			X509Store store = new X509Store(storeName, StoreLocation.CurrentUser);
			X509Certificate2Collection selection;
			try {
				store.Open(OpenFlags.OpenExistingOnly);
			} catch(CryptographicException) {
				// A missing store reports false rather than throwing.
				return false;
			}
			// validOnly is false, so expired certificates still match.
			selection = store.Certificates.Find(X509FindType.FindByThumbprint, thumbprint, false);
			if (selection.Count > 0) {
				if (selection[0].HasPrivateKey) {
					result = true;
					certificate = selection[0];
				}
				else {
					result = false;
				}
			}
			else {
				result = false;
			}
			return result;
		}

	}
}
