// Stand-in for the switch, which can't be had here: an HTTP server on 127.0.0.1 that takes a signed
// ReqTagDetails, checks its signature with the bank's certificate, looks the vehicle up in its data
// file (vehicles.txt) by tagId, else vehicleRegNo, else TID, and answers a RespTagDetails signed
// with the switch's key: an enveloped RSA-SHA256 signature as the root's last child.
// Usage: Switch.exe <port> <bank certificate> <switch PKCS#12 file> <data file>
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Text;
using System.Xml;

namespace Switch
{
    public static class Program
    {
        const string Etc = "http://npci.org/etc/schema/";
        static readonly string[] DetailNames = { "TAGID", "REGNUMBER", "TID", "VEHICLECLASS", "TAGSTATUS", "EXCCODE", "BANKID", "COMVEHICLE" };

        public static void Main(string[] args)
        {
            X509Certificate2 bank = new X509Certificate2(args[1]);
            X509Certificate2 own = new X509Certificate2(args[2]);
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + args[0] + "/");
            listener.Start();
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
                byte[] answer;
                try
                {
                    XmlDocument request = new XmlDocument { PreserveWhitespace = true };
                    request.LoadXml(body);
                    SignedXml signed = new SignedXml(request);
                    signed.LoadXml((XmlElement)request.GetElementsByTagName("Signature", SignedXml.XmlDsigNamespaceUrl)[0]);
                    if (!signed.CheckSignature(bank.PublicKey.Key))
                    {
                        throw new CryptographicException("The request's signature does not verify.");
                    }
                    XmlDocument reply = Answer(request, File.ReadAllLines(args[3]));
                    Sign(reply, own.PrivateKey);
                    answer = Encoding.UTF8.GetBytes(reply.OuterXml);
                    context.Response.ContentType = "application/xml";
                }
                catch (Exception ex)
                {
                    context.Response.StatusCode = 400;
                    answer = Encoding.UTF8.GetBytes(ex.Message);
                }
                context.Response.OutputStream.Write(answer, 0, answer.Length);
                context.Response.Close();
            }
        }

        static XmlDocument Answer(XmlDocument request, string[] vehicles)
        {
            XmlElement head = (XmlElement)request.DocumentElement.SelectSingleNode("Head");
            XmlElement txn = (XmlElement)request.DocumentElement.SelectSingleNode("Txn");
            XmlElement vehicle = (XmlElement)txn.SelectSingleNode("Vehicle");
            string[][] rows = vehicles.Where(l => l.Length > 0 && !l.StartsWith("#")).Select(l => l.Split('\t')).ToArray();
            string[] found = null;
            foreach (int column in new[] { 0, 1, 2 })
            {
                string wanted = vehicle.GetAttribute(new[] { "tagId", "vehicleRegNo", "TID" }[column]);
                found = found ?? rows.FirstOrDefault(r => wanted != "" && r[column] == wanted);
            }

            XmlDocument reply = new XmlDocument();
            XmlElement root = (XmlElement)reply.AppendChild(reply.CreateElement("etc", "RespTagDetails", Etc));
            XmlElement replyHead = Child(root, "Head", "ver", head.GetAttribute("ver"), "ts", DateTime.Now.ToString("s"), "orgId", "NPCI", "msgId", head.GetAttribute("msgId"));
            XmlElement replyTxn = (XmlElement)root.AppendChild(reply.ImportNode(txn, false));
            XmlElement resp = Child(replyTxn, "Resp", "ts", DateTime.Now.ToString("s"), "result", found != null ? "SUCCESS" : "FAILURE",
                "respCode", found != null ? "000" : "101", "totReqCnt", "1", "successReqCnt", found != null ? "1" : "0");
            if (found != null)
            {
                XmlElement details = Child(Child(resp, "Vehicle", "errCode", "000"), "VehicleDetails");
                for (int i = 0; i < DetailNames.Length; i++)
                {
                    Child(details, "Detail", "name", DetailNames[i], "value", found[i]);
                }
            }
            return reply;
        }

        static XmlElement Child(XmlElement parent, string name, params string[] attributes)
        {
            XmlElement child = (XmlElement)parent.AppendChild(parent.OwnerDocument.CreateElement(name));
            for (int i = 0; i < attributes.Length; i += 2)
            {
                child.SetAttribute(attributes[i], attributes[i + 1]);
            }
            return child;
        }

        static void Sign(XmlDocument doc, AsymmetricAlgorithm key)
        {
            SignedXml signed = new SignedXml(doc) { SigningKey = key };
            signed.SignedInfo.SignatureMethod = "http://www.w3.org/2001/04/xmldsig-more#rsa-sha256";
            Reference reference = new Reference("") { DigestMethod = "http://www.w3.org/2001/04/xmlenc#sha256" };
            reference.AddTransform(new XmlDsigEnvelopedSignatureTransform());
            signed.AddReference(reference);
            signed.ComputeSignature();
            doc.DocumentElement.AppendChild(doc.ImportNode(signed.GetXml(), true));
        }
    }
}
