/*
 * Turns a ReqTagDetails object into the signed XML string that goes to the switch. The object is
 * serialized with the etc prefix bound to the schema namespace and with no XML declaration, then
 * reloaded into an XmlDocument. It is signed with the private key of the certificate file named by
 * the two settings. The reference covers the whole document and the signature lands inside the
 * root, so a receiver has to drop it through the enveloped transform before recomputing the
 * digest.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using ReqRespTagDetails.Models.XmlReq;

namespace ReqRespTagDetails.XmlFileProcess
{
    public class CreateXML
    {
        readonly string SSLCertificatePath = Convert.ToString(System.Configuration.ConfigurationManager.AppSettings["SSLCertificatePath"]);
        /// <summary>
        /// The bank's PKCS#12 file in SSLCertificatePath, whose private key signs each request.
        /// </summary>
        readonly string SignCertificateName = Convert.ToString(System.Configuration.ConfigurationManager.AppSettings["SignCertificateName"]);

        /// <summary>
        /// Serializes the request and signs it: an enveloped XML signature, RSA-SHA256, appended as
        /// the root's last child.
        /// </summary>
        public string CreatedXML(ReqTagDetails ReqTagobj)
        {
            XmlSerializerNamespaces namespaces = new XmlSerializerNamespaces();
            // A namespaces object with an entry replaces the serializer's default xsi and xsd
            // declarations, so the root carries only the etc prefix.
            namespaces.Add("etc", "http://npci.org/etc/schema/");
            StringBuilder xml = new StringBuilder();
            using (XmlWriter writer = XmlWriter.Create(xml, new XmlWriterSettings { OmitXmlDeclaration = true }))
            {
                new XmlSerializer(typeof(ReqTagDetails)).Serialize(writer, ReqTagobj, namespaces);
            }
            XmlDocument doc = new XmlDocument();
            // Keeps whitespace nodes, so the digest is taken over the same text that is sent; if
            // only one side drops them, the digests differ.
            doc.PreserveWhitespace = true;
            doc.LoadXml(xml.ToString());

            // The folder and file name are joined with a backslash, and the PKCS#12 file is opened
            // with no password.
            X509Certificate2 cert = new X509Certificate2(SSLCertificatePath + "\\" + SignCertificateName);
            SignedXml signedXml = new SignedXml(doc);
            signedXml.SigningKey = cert.PrivateKey;
            signedXml.SignedInfo.SignatureMethod = "http://www.w3.org/2001/04/xmldsig-more#rsa-sha256";
            // An empty URI refers to the whole document.
            Reference reference = new Reference("");
            // The Signature element is added into the document it signs, so this transform removes
            // it before the digest is taken; without it the digest could never match.
            reference.AddTransform(new XmlDsigEnvelopedSignatureTransform());
            reference.DigestMethod = "http://www.w3.org/2001/04/xmlenc#sha256";
            signedXml.AddReference(reference);
            signedXml.ComputeSignature();
            // GetXml builds the Signature element in its own document, so ImportNode copies it
            // into doc before it is appended.
            doc.DocumentElement.AppendChild(doc.ImportNode(signedXml.GetXml(), true));
            return doc.OuterXml;
        }
    }
}
