/*
 * Checks XML digital signatures in files against an RSA public key read from a certificate
 * embedded as a manifest resource beside this type, and reports whether a file carries a signature
 * at all. Both public methods read the file through the shared loader. Verification needs exactly
 * one Signature element: zero or several throw a CryptographicException instead of returning
 * false.
 */
using System;
using System.Reflection;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Xml;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Utils
{
    public class FileSignature
    {
        public static bool IsSignatureValid(string xmlFilePath)
        {
            var xmlToVerify = LoadXmlDocument(xmlFilePath);
            var rsaKey = new RSACryptoServiceProvider(new CspParameters { KeyContainerName = "XML_DSIG_RSA_KEY" });

            using (var publicKeyFile = Assembly.GetExecutingAssembly().GetManifestResourceStream(typeof(FileSignature), "certificate.cer"))
            {
                if (publicKeyFile != null)
                {
                    var publicKeyCert = new byte[publicKeyFile.Length];
                    // Reads the resource one byte at a time into a buffer sized to the stream
                    // length, giving the raw certificate bytes for import.
                    for (var i = 0; i < publicKeyFile.Length; i++)
                    {
                        publicKeyCert[i] = (byte)publicKeyFile.ReadByte();
                    }

                    var cert = new X509Certificate2();
                    cert.Import(publicKeyCert);

                    rsaKey = (RSACryptoServiceProvider)cert.PublicKey.Key;
                }
                else
                {
                    // Without the package's certificate no signer is trusted; a key carried in the
                    // file itself proves nothing, so the signature is never valid.
                    rsaKey = null;
                }
            }

            // Matches elements named Signature at any depth in the document.
            var signatureNodes = xmlToVerify.GetElementsByTagName("Signature");
            if (signatureNodes.Count < 1)
            {
                throw new CryptographicException(Dyn_ConPackUtilities.NoSignature);
            }
            if (signatureNodes.Count > 1)
            {
                throw new CryptographicException(Dyn_ConPackUtilities.ManySignatures);
            }

            var signedXml = new SignedXml(xmlToVerify);
            signedXml.LoadXml((XmlElement)signatureNodes[0]);
            // Runs only after the count checks, so a missing or duplicated signature still throws
            // even when no key was loaded.
            return rsaKey != null && signedXml.CheckSignature(rsaKey);
        }

        public static bool ContainsSignature(string xmlFilePath)
        {
            var xmlToVerify = LoadXmlDocument(xmlFilePath);

            // True for any element named Signature, whether or not it verifies.
            return xmlToVerify.GetElementsByTagName("Signature").Count > 0;
        }

        private static XmlDocument LoadXmlDocument(string xmlFilePath)
        {
            if (xmlFilePath == null)
            {
                throw new ArgumentNullException("xmlFilePath");
            }

            // With no resolver, external DTDs and entities are not fetched while loading.
            var doc = new XmlDocument { PreserveWhitespace = false, XmlResolver = null };
            doc.Load(xmlFilePath);

            // A document with no root element is rejected here.
            if (doc.DocumentElement == null)
            {
                throw new NullReferenceException();
            }

            return doc;
        }
    }    
}
